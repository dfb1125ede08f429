/*
 * Holds the application's launch time as a single model property, stored through the base class
 * Set helper.
 */
using System;

namespace BridaRex.Models {

    public class PerformanceModel : ModelBase {
        private DateTime appLaunchedTime;

        public DateTime AppLaunchedTime {
            get {
                return appLaunchedTime;
            }
            set {
                Set(() => this.AppLaunchedTime, ref appLaunchedTime, value);
            }
        }
    }
}
