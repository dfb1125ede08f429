/*
 * Gives models MvvmLight change notification plus empty InitializeEx, FinalizeEx and Refresh hooks
 * to override.
 */
using GalaSoft.MvvmLight;

namespace BridaRex.Models {
    public class ModelBase : ObservableObject {

        public virtual void InitializeEx() { }
        public virtual void FinalizeEx() { }
        public virtual void Refresh() {


        }
    }
}
