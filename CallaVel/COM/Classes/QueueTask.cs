/*
 * Bundles an asynchronous delegate with a listener queue and an argument object so the work can be
 * started later: Run awaits the delegate, passing it the stored queue and arguments unchanged.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using NdkCoreApiLib;

namespace CallaVel.COM.Classes
{
    internal class QueueTask
    {
        private Func<ConcurrentQueue<INDKListener>, object, Task> task;
        private object parameters;

        public ConcurrentQueue<INDKListener> qListener = new ConcurrentQueue<INDKListener>();
        public TaskType type = TaskType.Custom;
        public bool isCancelled;
        public bool isProcessingByQueueTask;

        public QueueTask(Func<ConcurrentQueue<INDKListener>, object, Task> _task, ConcurrentQueue<INDKListener> _qListener, object _parameters, TaskType _type = TaskType.Custom)
        {
            task = _task;
            // Replaces the field's initial empty queue with the caller's queue, including null.
            qListener = _qListener;
            parameters = _parameters;
            type = _type;
        }

        public async Task Run()
        {
            // With no delegate stored, Run completes without doing anything.
            if (task is object)
            {
                await task.Invoke(qListener, parameters);
            }
        }
    }
}
