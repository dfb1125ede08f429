/*
 * Wraps a model of type T together with the shared GlobalDataModel singleton, and counts live
 * ModelBase models in a process-wide static counter. The constructor initializes a ModelBase
 * model, stores it and raises the counter. FinalizeEx must be called later to finalize that model,
 * clear it and lower the counter. The counter only returns to its starting value when every
 * wrapper that counted a model has been finalized.
 */
using BridaRex.Utils;
using System;
using GalaSoft.MvvmLight;

namespace BridaRex.Models.Common
{
    public class ExportedDataCounter
    {
        /// <summary>
        /// Shared by every ExportedData&lt;T&gt; whatever T is: wrapping two models gives 2, and
        /// finalizing one of them leaves 1.
        /// </summary>
        public static Int64 ModelsCounters = 0; //Incremented and decremented in ExportedData
    }
    public class ExportedData<T> : ObservableObject
    {
        public T                    localDataModel;
        public GlobalDataModel      globalDataModel;

        public ExportedData(T localModel)
        {
                // Only ModelBase instances are initialized, counted and stored; any other T leaves
                // LocalData at default(T), while GlobalData is still set.
                if (localModel is ModelBase)
                {
                    ExportedDataCounter.ModelsCounters ++;
                    Logger.GetLogger().TraceMessage(Logger.CONSOLE_AREAS.GENERIC_AREA, Logger.LogLevel.Verbose, "ExportedData -> Initialize local model. " + localModel.ToString());
                    Logger.GetLogger().TraceMessage(Logger.CONSOLE_AREAS.GENERIC_AREA, Logger.LogLevel.Verbose, "ExportedData -> Number of created models: " + ExportedDataCounter.ModelsCounters.ToString());
                    ((ModelBase)((object)localModel)).InitializeEx();
                    LocalData = localModel;
                }
                GlobalData = GlobalDataModel.Instance;
        }

        public GlobalDataModel GlobalData
        {
            get
            {
                return globalDataModel;
            }

            set
            {
                globalDataModel = value;
            }
        }

        public T LocalData
        {
            get
            {
                return localDataModel;
            }

            set
            {
                localDataModel = value;
            }
        }

        public void FinalizeEx()
        {
            if (LocalData != null)
            {
                if (LocalData is ModelBase)
                {
                    Logger.GetLogger().TraceMessage(Logger.CONSOLE_AREAS.GENERIC_AREA, Logger.LogLevel.Verbose, "ExportedData -> Finalize local model. " + localDataModel.ToString());
                    ((ModelBase)((object)localDataModel)).FinalizeEx();
                    ExportedDataCounter.ModelsCounters--;
                    Logger.GetLogger().TraceMessage(Logger.CONSOLE_AREAS.GENERIC_AREA, Logger.LogLevel.Verbose, "ExportedData -> Number of created models: " + ExportedDataCounter.ModelsCounters.ToString());
                }
                else
                {
                    Logger.GetLogger().TraceMessage(Logger.CONSOLE_AREAS.GENERIC_AREA, Logger.LogLevel.Error, "ExportedData -> Error. Local model not valid. " + localDataModel.ToString());
                }

                // Clearing LocalData sends a second FinalizeEx call to the null branch, so the
                // same model is never finalized or uncounted twice.
                LocalData = default(T);
            }
            else
            {
                Logger.GetLogger().TraceMessage(Logger.CONSOLE_AREAS.GENERIC_AREA, Logger.LogLevel.Error, "ExportedData -> Error. Local model is null.");
            }
        }
    }
}
