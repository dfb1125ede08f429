/*
 * Holds one Wi-Fi device's details for binding. Most properties just store their value through
 * Set, but Trusted and Alias first push the change to a COM Wifi object fetched through NDKProxy,
 * keyed by Mac. They keep the new value only when that call reports success. Mac must therefore
 * already hold the device's address before Trusted or Alias is changed.
 */
using BridaRex.Utils;

namespace BridaRex.Models.Dialogs.Common.Wifi
{
  public class DeviceData :ModelBase
  {
    /// <summary>
    /// These backing fields are public, so writing them directly changes the value without the COM
    /// call or Set.
    /// </summary>
    public bool trusted = false;
    public string name = "";
    public string alias = "";
    public string vendor = "";
    public string mac = "";
    public string date = "";
    /// <summary>
    /// The nullable timestamps start at 0, not null.
    /// </summary>
    public uint? timeStamp = 0;
    public string lastDetection = "";
    public uint? lastDetectionTimeStamp = 0;
    public string firstDetection = "";
    public uint? firstDetectionTimeStamp = 0;
    #region properties

    public bool Trusted
    {
      get { return trusted; }
      set
      {
        // An unchanged value returns early with no COM call, unlike Alias, which calls out on
        // every set.
        if (trusted != value)
        {
          // If the Wifi object is missing or the call fails, trusted keeps its old value.
          if (SetTrusted(value))
            Set(() => Trusted, ref trusted, value);
        }
      }
    }
    private bool SetTrusted(bool value)
    {
      bool result = false;

      // The proxy and Wifi object are looked up again on every change rather than cached.
      NDKProxy proxy = NDKProxy.getInstance("PSUAConsole.dat", true);
      PSCCGUIUtilsLib.ICGUIWifi wifi = proxy.getObject("PSCCGUIUtils.Wifi") as PSCCGUIUtilsLib.ICGUIWifi;

      if (wifi != null)
      {
        int hr = 0;

        // The bool is mapped onto the two trust levels: true gives Trusted and false gives
        // Untrusted.
        if (value == true)
          hr = COMUtils.CallMethod(() => { wifi.SetDeviceTrustLevel(Mac, PSCCGuiUtilsDefs.Wifi.TRUST_LEVEL.Trusted); }, false);
        else
          hr = COMUtils.CallMethod(() => { wifi.SetDeviceTrustLevel(Mac, PSCCGuiUtilsDefs.Wifi.TRUST_LEVEL.Untrusted); }, false);

        // The result code from CallMethod is tested with SUCCEEDED; any failing code leaves result
        // false.
        if (COMUtils.SUCCEEDED(hr))
          result = true;
      }

      return result;
    }

    public string Name
    {
      get { return name; }
      set { Set(() => Name, ref name, value); }
    }

    public string Alias
    {
      get { return alias; }
      set
      {
        // There is no equality check, so assigning the current alias still makes a COM call.
        if (SetAlias(value))
          Set(() => Alias, ref alias, value);
      }
    }
    private bool SetAlias(string value)
    {
      bool result = false;

      NDKProxy proxy = NDKProxy.getInstance("PSUAConsole.dat", true);
      PSCCGUIUtilsLib.ICGUIWifi wifi = proxy.getObject("PSCCGUIUtils.Wifi") as PSCCGUIUtilsLib.ICGUIWifi;

      if (wifi != null)
      {
        int hr = COMUtils.CallMethod(() => { wifi.SetDeviceAlias(Mac, value); }, false);

        if (COMUtils.SUCCEEDED(hr))
          result = true;
      }
      return result; 
    }

    public string Vendor
    {
      get { return vendor; }
      set { Set(() => Vendor, ref vendor, value); }
    }

    public string Mac
    {
      get { return mac; }
      set { Set(() => Mac, ref mac, value); }
    }

    public string Date
    {
      get { return date; }
      set { Set(() => Date, ref date, value); }
    }

    public uint? TimeStamp
    {
      get { return timeStamp; }
      set { Set(() => TimeStamp, ref timeStamp, value); }
    }


    public string LastDetection
    {
      get { return lastDetection; }
      set { Set(() => LastDetection, ref lastDetection, value); }
    }
    
    public uint? LastDetectionTimeStamp
    {
      get { return lastDetectionTimeStamp; }
      set { Set(() => LastDetectionTimeStamp, ref lastDetectionTimeStamp, value); }
    }
    
    public string FirstDetection
    {
      get { return firstDetection; }
      set { Set(() => FirstDetection, ref firstDetection, value); }
    }

    public uint? FirstDetectionTimeStamp
    {
      get { return firstDetectionTimeStamp; }
      set { Set(() => FirstDetectionTimeStamp, ref firstDetectionTimeStamp, value); }
    }
    #endregion
  }
}
