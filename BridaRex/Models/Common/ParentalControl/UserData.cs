/*
 * Holds one user for the parental-control list and turns changes to Active into a request to the
 * native parental-control object. The setter first sends the new state for the user's sid with a
 * listener attached. Only if that call succeeds is the field changed and notified. The listener
 * later reports the outcome, and the callback reverts the field when the outcome is a failure.
 */
using System;
using PSCCGUIUtilsLib;
using NdkCoreApiLib;
using BridaRex.Utils;
using BridaRex.Models.Listeners;

namespace BridaRex.Models.Common.ParentalControl
{
   public class UserData : ModelBase
   {
       public string name = "";
       public string Name
       {
           get
           {
               return name;
           }
           set
           {
               Set(() => Name, ref name, value);
           }
       }

       public string domain = "";
       public string Domain
       {
           get
           {
               return domain;
           }
           set
           {
               Set(() => Domain, ref domain, value);
           }
       }

       public string sid = "";
       public string Sid
       {
           get
           {
               return sid;
           }
           set
           {
               Set(() => Sid, ref sid, value);
           }
       }

       public bool active = false;
       public bool Active
       {
           get
           {
               return active;
           }
           set
           {
               // A rejected request leaves active untouched and raises no notice, so the model
               // keeps its old value.
               if (SetActive(value))
                   Set(() => Active, ref active, value);
           }
       }

       /// <summary>
       /// One listener per user, wired in the constructor so it is ready before any SetActive call
       /// passes it out.
       /// </summary>
       private GenericListener activationStatuslistener = new GenericListener();
        public UserData()
        {
            activationStatuslistener.NotifCallback += ActivationResultCallback;
        }
        private bool SetActive(bool value)
        {
            // False when the native object is missing or the call reports failure.
            bool res = false;
            NDKProxy ndkInstance = BridaRex.Utils.NDKProxy.getInstance("BridaRex.dat", true);
            ICCGUIParentalCtrlInfo objParentCtrlInfo = ndkInstance.getObject("PSCCGUIUtils.ParentalCtrlInfo") as ICCGUIParentalCtrlInfo;

            if (objParentCtrlInfo != null)
            {
                int userInfo = COMUtils.CallMethod(() => { objParentCtrlInfo.SetUserState(sid, value, activationStatuslistener); });
                if (COMUtils.SUCCEEDED(userInfo))
                    res = true;
            }
            return res;
        }
        /// <summary>
        /// Flips active back when the event data cannot be read or reports a failed activation. Active is raised either way
        /// so bindings read it again.
        /// </summary>
        private void ActivationResultCallback(INDKEvent data)
        {
            if (data != null)
            {
                bool result = false;
                if (!COMUtils.SUCCEEDED(COMUtils.CallMethod(() => { result = Convert.ToBoolean(data.GetEventData()); })) || !result)
                {
                    // Negation undoes the value the setter stored, returning to the state before
                    // the request.
                    active = !active;
                }
                RaisePropertyChanged("Active");
            }
        }
   }
}
