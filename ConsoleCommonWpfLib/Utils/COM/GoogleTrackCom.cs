/*
 * Exposes analytics tracking to COM clients through the IGoogleTracker and IUAService interfaces,
 * with no class interface of its own. Every tracking method takes the same path: it rejects a null
 * trackingID and uses it as a key into the product properties to get the real tracking ID. It then
 * turns empty optional strings into null with setParameter, calls NDKProxy.getInstanceFromManaged
 * with this object and the dispatcher captured at construction, and forwards to the matching
 * GoogleTracker static method. Start and Stop do nothing.
 */
using System;
using BridaRex.Utils;

namespace ConsoleCommonWpfLib.Utils.COM
{
    /// <summary>
    /// Implementation of class for google analytics handling
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ProgId("ConsoleCommonWpfLib.GoogleTracker")]
    [System.Runtime.InteropServices.Guid("71CA26E6-3C27-4432-85D5-CBB9DC6FCF65")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComSourceInterfaces(typeof(PSCCGUIUtilsLib.IGoogleTracker), typeof(PSUAApiLib.IUAService))]
    public class GoogleTrackCom : PSCCGUIUtilsLib.IGoogleTracker, PSUAApiLib.IUAService
    {
        /// <summary>
        /// Dispatcher of the thread that created the object
        /// </summary>
        private System.Windows.Threading.Dispatcher ppalDispatcher = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public GoogleTrackCom()
        {
            // Captures the dispatcher of the constructing thread once; every tracking call passes
            // this same dispatcher to NDKProxy.
            ppalDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
        }

        /// <summary>
        /// Checks if the paremeter value is valid or not
        /// </summary>
        /// <param name="value">Value to check</param>
        /// <returns>Null if is not valid</returns>
        private string setParameter(string value)
        {
            // Empty and null both become null, so, for example, an empty label is forwarded as
            // null rather than as "".
            return (string.IsNullOrEmpty(value)) ? null : value;
        }

        //Methods to implement
        /// <summary>
        /// <see cref="IGoogleTracker.ecommerceItem"/>
        /// </summary>
        public void ecommerceItem(string trackingID, string id, string name, string price, string quantity, string code, string category, string currency)
        {
            //Tracking ID is mandatory
            if (trackingID == null)
                throw new ArgumentNullException("trackingId is null");

            // Runs before every forward to GoogleTracker, with this object and the dispatcher from
            // the constructor.
            NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            // The caller's trackingID is a property name, not the ID itself. The value is read
            // from ProductProperties and cast with as, so a missing or non-string entry reaches
            // GoogleTracker as null. Only a null trackingID is rejected above; an empty one is
            // still looked up.
            GoogleTracker.ecommerceItem((GlobalDataModel.Instance.ProductInfoData.ProductProperties[trackingID] as string), setParameter(id), setParameter(name), setParameter(price), setParameter(quantity), setParameter(code), setParameter(category), setParameter(currency));
        }

        /// <summary>
        /// <see cref="IGoogleTracker.ecommerceTransaction"/>
        /// </summary>
        public void ecommerceTransaction(string trackingID, string id, string affiliation, string revenue, string shipping, string tax, string currency)
        {
            //Tracking ID is mandatory
            if (trackingID == null)
                throw new ArgumentNullException("trackingId is null");

            NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            // Same lookup as ecommerceItem, with six optional fields, each normalized by
            // setParameter.
            GoogleTracker.ecommerceTransaction((GlobalDataModel.Instance.ProductInfoData.ProductProperties[trackingID] as string), setParameter(id), setParameter(affiliation), setParameter(revenue), setParameter(shipping), setParameter(tax), setParameter(currency));
        }

        /// <summary>
        /// <see cref="PSUAApiLib.IUAService.Start"/>
        /// </summary>
        public void Start()
        {

        }

        /// <summary>
        /// <see cref="PSUAApiLib.IUAService.Stop"/>
        /// </summary>
        public void Stop()
        {

        }

        /// <summary>
        /// <see cref="IGoogleTracker.trackEvent"/>
        /// </summary>
        public void trackEvent(string trackingID, string category, string action, string label, string value)
        {
            //Tracking ID is mandatory
            if (trackingID == null)
                throw new ArgumentNullException("trackingId is null");

            NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            // Category, action, label and value all go through setParameter; value is forwarded as
            // a string.
            GoogleTracker.trackEvent((GlobalDataModel.Instance.ProductInfoData.ProductProperties[trackingID] as string), setParameter(category), setParameter(action), setParameter(label), setParameter(value));
        }

        /// <summary>
        /// <see cref="IGoogleTracker.trackException"/>
        /// </summary>
        public void trackException(string trackingID, string description, bool fatal)
        {
            //Tracking ID is mandatory
            if (trackingID == null)
                throw new ArgumentNullException("trackingId is null");

            NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            // fatal is passed through unchanged, since only strings need the empty-to-null step.
            GoogleTracker.trackException((GlobalDataModel.Instance.ProductInfoData.ProductProperties[trackingID] as string), setParameter(description), fatal);
        }

        /// <summary>
        /// <see cref="IGoogleTracker.trackPage"/>
        /// </summary>
        public void trackPage(string trackingID, string hostname, string page, string title)
        {
            //Tracking ID is mandatory
            if (trackingID == null)
                throw new ArgumentNullException("trackingId is null");

            NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            // Hostname, page and title are normalized, and the resolved tracking ID comes first,
            // as in every method here.
            GoogleTracker.trackPage((GlobalDataModel.Instance.ProductInfoData.ProductProperties[trackingID] as string), setParameter(hostname), setParameter(page), setParameter(title));
        }

        /// <summary>
        /// <see cref="IGoogleTracker.trackScreenSpecificVisit"/>
        /// </summary>
        public void trackScreenSpecificVisit(string trackingID, string mainScreenName, string secondaryScreenName, string thirdScreenName)
        {
            //Tracking ID is mandatory
            if (trackingID == null)
                throw new ArgumentNullException("trackingId is null");

            NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            // Forwards to the four-argument GoogleTracker.trackScreenVisit call, passing the three
            // screen names in order.
            GoogleTracker.trackScreenVisit((GlobalDataModel.Instance.ProductInfoData.ProductProperties[trackingID] as string), setParameter(mainScreenName), setParameter(secondaryScreenName), setParameter(thirdScreenName));
        }

        /// <summary>
        /// <see cref="IGoogleTracker.trackScreenVisit"/>
        /// </summary>
        public void trackScreenVisit(string trackingID, string screenName)
        {
            //Tracking ID is mandatory
            if (trackingID == null)
                throw new ArgumentNullException("trackingId is null");

            NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            // Single-name form of the same GoogleTracker.trackScreenVisit call used by
            // trackScreenSpecificVisit.
            GoogleTracker.trackScreenVisit((GlobalDataModel.Instance.ProductInfoData.ProductProperties[trackingID] as string), setParameter(screenName));
        }

        /// <summary>
        /// <see cref="IGoogleTracker.trackSocial"/>
        /// </summary>
        public void trackSocial(string trackingID, string action, string network, string target)
        {
            //Tracking ID is mandatory
            if (trackingID == null)
                throw new ArgumentNullException("trackingId is null");
            NDKProxy.getInstanceFromManaged(this, ppalDispatcher);
            // Action, network and target are normalized before the forward.
            GoogleTracker.trackSocial((GlobalDataModel.Instance.ProductInfoData.ProductProperties[trackingID] as string), setParameter(action), setParameter(network), setParameter(target));
        }
    }
}
