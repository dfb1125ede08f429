// Stand-in for ALNEROApiLib, the white-label twin of PSUAApiLib in the host suite's COM interop:
// the service interface ToastManager implements and the action interface ScanManager calls.
using NdkCoreApiLib;

namespace ALNEROApiLib
{
    public interface IUAService
    {
        void Start();
        void Stop();
    }

    public interface IUAAction
    {
        object Exec(string action, object args);
        string AddToActionCache(INDKExtendedAction action);
    }
}
