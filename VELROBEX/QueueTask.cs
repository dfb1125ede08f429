/*
 * Wraps an asynchronous delegate with its listener queue and an argument object so it can be run
 * later. Run passes the stored queue and parameters to the delegate. The cancelled, processing and
 * type fields are public flags that this class never reads.
 */
using NdkCoreApiLib;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace VELROBEX
{
    class QueueTask
    {
        private System.Func<ConcurrentQueue<INDKListener>, object, Task> task;
        private object parameters;
        public bool isCancelled = false;
        public bool isProcessingByQueueTask = false;
        public TaskType type = TaskType.Custom;
        public ConcurrentQueue<INDKListener> qListener = new ConcurrentQueue<INDKListener>();

        public QueueTask(System.Func<ConcurrentQueue<INDKListener>, object, Task> _task, ConcurrentQueue<INDKListener> _qListener, object _parameters, TaskType _type = TaskType.Custom)
        {
            task = _task;
            qListener = _qListener;
            parameters = _parameters;
            type = _type;
        }
        public async Task Run()
        {
            // A null delegate makes Run finish without doing anything.
            if (task != null)
                await task(qListener, parameters);
        }
    }
}
