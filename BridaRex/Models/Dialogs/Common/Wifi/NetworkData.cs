/*
 * Holds one Wi-Fi network's details together with the devices seen on it. Most properties just
 * store their value through Set. Inspectable first asks the COM Wifi object, keyed by Ssid, to
 * change the network's inspectable state, and stores the value only if that call succeeds. Turning
 * it off also empties ListDevices. Index keeps Position one higher, so that Position gives a
 * 1-based number.
 */
using System;
using BridaRex.Utils;

namespace BridaRex.Models.Dialogs.Common.Wifi
{
  public class NetworkData : ModelBase
  {
    #region properties

    public FastObservableCollection<DeviceData> ListDevices
    {
      get
      {
        // Every read of ListDevices writes a debug trace, so a binding that reads it often adds
        // one log line each time.
        Logger.GetLogger().TraceMessage("DASHBOARD_WIFI_AREA", Logger.LogLevel.DEBUG, "NetData -> ListDevices");
        return listDevices;
      }
      set { Set(() => ListDevices, ref listDevices, value); }
    }

    public string Ssid
    {
      get { return ssid; }
      set { Set(() => Ssid, ref ssid, value); }
    }

    public string Bssid
    {
      get { return bssid; }
      set { Set(() => Bssid, ref bssid, value); }
    }

    public string CipherAlgorithm
    {
      get { return cipherAlgorithm; }
      set { Set(() => CipherAlgorithm, ref cipherAlgorithm, value); }
    }

    public string AuthAlgorithm
    {
      get { return authAlgorithm; }
      set { Set(() => AuthAlgorithm, ref authAlgorithm, value); }
    }

    public bool Inspectable
    {
      get { return inspectable; }
      set
      {
        // There is no equality check, so assigning the current value still makes a COM call; on
        // failure, inspectable and the device list stay unchanged.
        if (SetInspectable(value))
        {
          Set(() => Inspectable, ref inspectable, value);

          // The list is cleared only after a successful switch to false, so devices are never
          // dropped when the call fails.
          if (!value)
            ListDevices.Clear();
        }
      }
    }

    private bool SetInspectable(bool value)
    {
      bool result = false;

      NDKProxy proxy = NDKProxy.getInstance("PSUAConsole.dat", true);
      PSCCGUIUtilsLib.ICGUIWifi wifi = proxy.getObject("PSCCGUIUtils.Wifi") as PSCCGUIUtilsLib.ICGUIWifi;
      
      if (wifi != null)
      {
        int hr = COMUtils.CallMethod(() => { wifi.SetNetworkInspectable(Ssid, value); }, false);

        if (COMUtils.SUCCEEDED(hr))
          result = true;
      }
      return result;
    }

    public int Signal
    {
      get { return signal; }
      set { Set(() => Signal, ref signal, value); }
    }

    public int SecurityLevel
    {
      get { return securityLevel; }
      set { Set(() => SecurityLevel, ref securityLevel, value); }
    }

    public bool RegisteredToNotifications
    {
      get { return registeredToNotifications; }
      set { Set(() => RegisteredToNotifications, ref registeredToNotifications, value); }
    }

    public int Index
    {
      get { return index; }
      set
      {
        Set(() => Index, ref index, value);
        // Position is always rewritten from the new index, for example Index 0 gives Position 1
        // and Index 4 gives Position 5.
        Position = value + 1;
      }
    }

    public int Position
    {
      get { return position; }
      set { Set(() => Position, ref position, value); }
    }

    public string LastDateDetected
    {
      get { return lastDateDetected; }
      set { Set(() => LastDateDetected, ref lastDateDetected, value); }
    }

    public string FirstDateDetected
    {
      get { return firstDateDetected; }
      set { Set(() => FirstDateDetected, ref firstDateDetected, value); }
    }
    #endregion

    #region private fields

    /// <summary>
    /// The device collection is created once here, so ListDevices is never null unless null is
    /// assigned through its setter.
    /// </summary>
    FastObservableCollection<DeviceData> listDevices = new FastObservableCollection<DeviceData>();
    private string ssid = "";
    private string bssid = "";
    private string cipherAlgorithm = "";
    private string authAlgorithm = "";
    private bool inspectable = false;
    private int signal = 0;
    private int securityLevel = 0;
    private bool registeredToNotifications = false;
    private int index = 0;
    private int position = 0;
    private String lastDateDetected = "";
    private String firstDateDetected = "";
    #endregion
  }
}
