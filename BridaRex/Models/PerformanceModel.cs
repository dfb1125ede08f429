/*
 * Holds the application's launch time as a settable model property; it stays DateTime.MinValue
 * until a caller assigns it.
 */
using System;

namespace BridaRex.Models
{
    public class PerformanceModel : ModelBase
    {

        DateTime appLaunchedTime = DateTime.MinValue;

        #region Constructors

        public PerformanceModel()
        {
        }
        #endregion

        #region Properteis
        public DateTime AppLaunchedTime
        {
            get
            {
                return appLaunchedTime;
            }
            set
            {
                Set(() => AppLaunchedTime, ref appLaunchedTime, value);
            }
        }

        #endregion
    }
}
