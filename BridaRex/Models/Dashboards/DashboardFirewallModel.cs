/*
 * Keeps the firewall dashboard's bindable state in step with the firewall component that the NDK
 * proxy returns: on/off status, the current network zone, the blocked-process and intrusion
 * counters, the recently blocked processes and whether the module can be toggled. InitializeEx
 * subscribes to service-health changes and console notifications, then calls Refresh, which lazily
 * registers listeners and pulls the current values. Later notifications feed back into
 * RefreshStatus, RefreshEnabled or NotificationFirewallCounters, and FinalizeEx unregisters what
 * InitializeEx and Refresh registered. User changes flow the other way: the Status and ZoneValue
 * setters push the new value to the firewall through SetStatus and SetZone.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;

using NdkCoreApiLib;

using BridaRex.Utils;
using BridaRex.Models.Listeners;
using PSCCGUIUtilsLib;

namespace BridaRex.Models.Dashboards
{
  public class DashboardFirewallModel : ModelBase
  {
    /// <summary>
    /// One row of the recently-blocked list; both values are copied as strings from the firewall's
    /// map and defaults are empty strings rather than null.
    /// </summary>
    public class BlockProcessInfo : ModelBase
    {
      private string name = "";
      private string date = "";

      public string Name
      {
        get { return name; }
        set { Set(() => Name, ref name, value); }
      }

      public string Date
      {
        get { return date; }
        set { Set(() => Date, ref date, value); }
      }
    } // BlockProcessInfo

    //-------------------------------------------------------------------------------

    public class ZoneItemData : ModelBase
    {
      /// <summary>
      /// Image id and translated title for one zone choice, filled in by Refresh on each call.
      /// </summary>
      private int imageId;
      public int ImageId
      {
        get { return imageId; }
        set { Set(() => ImageId, ref imageId, value); }
      }

      private string title;
      public string Title
      {
        get { return title; }
        set { Set(() => Title, ref title, value); }
      }
    } // ZoneItemData

    //-------------------------------------------------------------------------------

    public enum ZONE_STATUS { HOME, WORK, PUBLIC };

    /// <summary>
    /// The counter, activation and changing listeners are created lazily on first use and kept so
    /// the same instances can later be removed or reused; the adiag listener is created eagerly
    /// because InitializeEx registers it straight away.
    /// </summary>
    BridaRex.Models.Listeners.GenericListener firewallCounterListener = null;
    BridaRex.Models.Listeners.GenericListener firewallActivationListener = null;
    BridaRex.Models.Listeners.GenericListener changingListener = null;
    BridaRex.Models.Listeners.GenericListener adiagListener = new GenericListener();

    /// <summary>
    /// True between a successful RefreshFirewallCounters request and the matching counters
    /// notification, so repeated Refresh calls do not stack requests; a platform-service-online
    /// event also clears it.
    /// </summary>
    bool waitingForFWCounters = false;

    public override void InitializeEx()
    {
      base.InitializeEx();
      NDKProxy proxy = NDKProxy.getInstance();
      // Must be paired with the unsubscription in FinalizeEx, or the global health object keeps
      // this model alive and keeps calling Refresh.
      GlobalDataModel.Instance.ServiceHealthData.PropertyChanged += this.ServiceHealthData_PropertyChanged;

      adiagListener.NotifCallback += this.AdiagListener_NotifCallback;
      ICGUIProdAdiag prodAdiag = (proxy.getObject("PSCCGUIUtils.ConsoleNotifications") as ICGUIProdAdiag);
      if (prodAdiag != null)
        COMUtils.CallMethod(() =>
        {
          prodAdiag.AddListener(adiagListener);
        });

      Refresh();
    }

    private void ServiceHealthData_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Only the transition to online triggers work; going offline leaves the displayed values as
      // they are.
      if (e.PropertyName == "PlatformServiceOnline")
      {
        if (GlobalDataModel.Instance.ServiceHealthData.PlatformServiceOnline)
        {
          // Cleared before refreshing because a counters request sent before the service dropped
          // may never be answered, which would otherwise block new requests forever.
          waitingForFWCounters = false;
          this.Refresh();
        }
      }
    }

    private void AdiagListener_NotifCallback(INDKEvent data)
    {
      // Any console notification only re-reads the on/off status; counters and zone are not
      // refreshed here.
      this.RefreshStatus();
    }

    public override void FinalizeEx()
    {
      GlobalDataModel.Instance.ServiceHealthData.PropertyChanged -= this.ServiceHealthData_PropertyChanged;
      NDKProxy proxy = NDKProxy.getInstance();
      ICGUIProdAdiag prodAdiag = (proxy.getObject("PSCCGUIUtils.ConsoleNotifications") as ICGUIProdAdiag);
      if (prodAdiag != null)
        COMUtils.CallMethod(() =>
        {
          prodAdiag.RemoveListener(adiagListener);
        });
      // Only the counters listener is removed here, and only if Refresh ever created it.
      ICCGUIFirewall fw = (proxy.getObject("PSCCGUIUtils.Firewall") as ICCGUIFirewall);
      if ((fw != null) && (firewallCounterListener != null))
      {
        COMUtils.CallMethod(() =>
        {
          fw.RemoveFirewallCountersRefreshListener(firewallCounterListener);
        });
      }
    }

    private bool enabled = false;
    public bool Enabled
    {
      get { return enabled; }
      set { Set(() => Enabled, ref enabled, value); }
    }

    private bool status = false;
    public bool Status
    {
      get { return status; }
      // Every assignment through this property is forwarded to the firewall, so internal code
      // updates the status field directly and raises the event itself to avoid re-sending enable
      // or disable.
      set { Set(() => Status, ref status, value); SetStatus(value); }
    }

    bool homeIsChecked = false;
    public bool HomeIsChecked
    {
      get { return homeIsChecked; }
      set { Set(() => HomeIsChecked, ref homeIsChecked, value); }
    }

    bool workIsChecked = false;
    public bool WorkIsChecked
    {
      get { return workIsChecked; }
      set { Set(() => WorkIsChecked, ref workIsChecked, value); }
    }

    bool publicIsChecked = false;
    public bool PublicIsChecked
    {
      get { return publicIsChecked; }
      set { Set(() => PublicIsChecked, ref publicIsChecked, value); }
    }

    private ZoneItemData homeData = new ZoneItemData();
    public ZoneItemData HomeData
    {
      get { return homeData; }
      set { Set(() => HomeData, ref homeData, value); }
    } // HomeData

    //------------------------------------------------------------------------

    private ZoneItemData workData = new ZoneItemData();
    public ZoneItemData WorkData
    {
      get { return workData; }
      set { Set(() => WorkData, ref workData, value); }
    } // WorkData

    //------------------------------------------------------------------------

    private ZoneItemData publicData = new ZoneItemData();
    public ZoneItemData PublicData
    {
      get { return publicData; }
      set { Set(() => PublicData, ref publicData, value); }
    } // PublicData

    //------------------------------------------------------------------------

    private int zoneValue = 0;
    public int ZoneValue
    {
      get { return zoneValue; }
      // The int is cast to ZONE_STATUS by enum position (0 HOME, 1 WORK, 2 PUBLIC) and the field
      // is updated only when the firewall accepts the zone; on failure the bound value stays
      // unchanged.
      set { if (this.SetZone((ZONE_STATUS) value)) Set(() => ZoneValue, ref zoneValue, value); }
    } // ZoneValue

    //------------------------------------------------------------------------

    private ulong processBlocked = 0;
    public ulong ProcessBlocked
    {
      get { return processBlocked; }
      set { Set(() => ProcessBlocked, ref processBlocked, value); }
    }

    //------------------------------------------------------------------------

    private ulong intrusions = 0;
    public ulong Intrusions
    {
      get { return intrusions; }
      set { Set(() => Intrusions, ref intrusions, value); }
    }

    //------------------------------------------------------------------------

    private ObservableCollection<BlockProcessInfo> listBlockProcess = new ObservableCollection<BlockProcessInfo>();
    public ObservableCollection<BlockProcessInfo> ListBlockProcess
    {
      get { return listBlockProcess; }
      set { Set(() => ListBlockProcess, ref listBlockProcess, value); }
    } // ListBlockProcess

    //------------------------------------------------------------------------

    private void SetStatus(bool value)
    {
      NDKProxy proxy = NDKProxy.getInstance();
      // If the firewall object is unavailable nothing is sent, and the Status property keeps the
      // value the user set.
      ICCGUIFirewall fw = (proxy.getObject("PSCCGUIUtils.Firewall") as ICCGUIFirewall);
      if (fw != null)
      {
        if (firewallActivationListener == null)
        {
          firewallActivationListener = new GenericListener();
          firewallActivationListener.NotifCallback += this.ActivationListener;
        }
        if (value)
          COMUtils.CallMethod(() =>
          {
            // The result arrives asynchronously through ActivationListener rather than from this
            // call.
            fw.EnableFW(firewallActivationListener);
          }, false);
        else
          COMUtils.CallMethod(() =>
          {
            fw.DisableFW(firewallActivationListener);
          }, false);
      }
    }
   
    //------------------------------------------------------------------------

    private void ActivationListener(NdkCoreApiLib.INDKEvent data) 
    {
      // Defaults to true so that a failed read of the event data leaves the status as it is.
      bool res = true;
      COMUtils.CallMethod(() =>
      {
        res = Convert.ToBoolean(data.GetEventData());
      }, false);
      if (!res)
      {
        // A false result means the requested change did not happen, so the flag is flipped back
        // through the field, bypassing the setter that would otherwise issue the opposite command.
        // Example: user sets Status true, EnableFW reports false, status returns to false and the
        // UI is notified.
        status = !status;
        this.RaisePropertyChanged("Status");
      }
    }

    //------------------------------------------------------------------------

    private bool SetZone(ZONE_STATUS value)
    {
      bool res = false;
      NDKProxy proxy = NDKProxy.getInstance();
      ICCGUIFirewall fw = (proxy.getObject("PSCCGUIUtils.Firewall") as ICCGUIFirewall);
      if (fw != null)
      {
        int hr = COMUtils.CallMethod(() =>
        {
          // The zone is sent as its enum name, e.g. WORK for value 1; an out-of-range int becomes
          // its number as text.
          object obj = value.ToString();
          fw.SetCurrentZone(ref obj);
        }, false);
        if (COMUtils.SUCCEEDED(hr))
          res = true;
      }
      return res;
    }

    //------------------------------------------------------------------------

    public override void Refresh()
    {
      NDKProxy proxy = NDKProxy.getInstance();
      ICCGUIFirewall fw = (proxy.getObject("PSCCGUIUtils.Firewall") as ICCGUIFirewall);

      if (fw != null)
      {
        if (firewallCounterListener == null)
        {
          firewallCounterListener = new GenericListener();
          firewallCounterListener.NotifCallback += this.NotificationFirewallCounters;

          COMUtils.CallMethod(() =>
          {
            fw.AddFirewallCountersRefreshListener(firewallCounterListener);
          });
        }

        // Status is read first, before zone and counters, so it is updated even if later calls
        // fail.
        this.RefreshStatus();

        string zone = "";
        int hr = COMUtils.CallMethod(() =>
        {
            zone = fw.GetCurrentZone() as string;
        }, false);
        if (COMUtils.SUCCEEDED(hr))
        {
          // The zone name is compared with the enum names; any other answer, including null, falls
          // into the public branch.
          if (zone == ZONE_STATUS.HOME.ToString())
          {
            // The field is set directly, not through ZoneValue, so reading the zone does not send
            // it back via SetZone; the event is raised once below. Each branch clears the other
            // two flags before setting its own.
            zoneValue = 0;
            this.WorkIsChecked = false;
            this.PublicIsChecked = false;
            this.HomeIsChecked = true;
          }
          else if (zone == ZONE_STATUS.WORK.ToString())
          {
            zoneValue = 1;
            this.HomeIsChecked = false;
            this.PublicIsChecked = false;
            this.WorkIsChecked = true;
          }
          else
          {
            zoneValue = 2;
            this.HomeIsChecked = false;
            this.WorkIsChecked = false;
            this.PublicIsChecked = true;
          }
          this.RaisePropertyChanged("ZoneValue");
        }

        INDKStringMap countersData = null;
        hr = COMUtils.CallMethod(() =>
        {
          countersData = fw.GetFirewallCounters() as INDKStringMap;
        }, false);
        if (COMUtils.SUCCEEDED(hr))
        {
          // Counters are the values the firewall already holds; each is read in a separate call so
          // one failing key does not stop the other from updating.
          hr = COMUtils.CallMethod(() =>
          {
            this.ProcessBlocked = Convert.ToUInt64(countersData.GetElement("blocked_proccess"));
          }, false);
          hr = COMUtils.CallMethod(() =>
          {
            this.Intrusions = Convert.ToUInt64(countersData.GetElement("blocked_intrusions"));
          }, false);
        }

        if (!waitingForFWCounters)
        {
          // Asks the firewall to recompute counters; the answer comes later through
          // NotificationFirewallCounters, which also clears the waiting flag.
          hr = COMUtils.CallMethod(() =>
          {
            fw.RefreshFirewallCounters();
          }, false);

          if (COMUtils.SUCCEEDED(hr))
            waitingForFWCounters = true;
        }
        else
        {
          Logger.GetLogger().TraceMessage("DASHBOARD_FIREWALL", Logger.LogLevel.LOG_LEVEL_DEBUG, "Already waiting for fw counters.");
        }

      }

      // Zone images and titles are reassigned even when the firewall object is missing, so the
      // three choices always show labels.
      HomeData.ImageId = 3075;
      HomeData.Title = Translator.UATranslate("Hogar");
      WorkData.ImageId = 3081;
      WorkData.Title = Translator.UATranslate("Trabajo");
      PublicData.ImageId = 3078;
      PublicData.Title = Translator.UATranslate("Lugar público");
      // Runs on every Refresh, whether or not the firewall object was found.
      RefreshEnabled();
    }

    public void RefreshEnabled()
    {
      // Enabled ends up true only when the firewall is not in the middle of a status change and
      // the product reports the module as enabled; both start false so any failed query leaves the
      // toggle disabled.
      bool enabledInProduct = false;
      bool isFW_Enabled = false;

      NDKProxy proxy = NDKProxy.getInstance();
      ICCGUIFirewall fw = (proxy.getObject("PSCCGUIUtils.Firewall") as ICCGUIFirewall);
      if (fw != null)
      {
        // Starts as S_OK so calls after the first still query the changing state without
        // registering again.
        int hr = COMUtils.S_OK;
        if (changingListener == null)
        {
          changingListener = new GenericListener();
          changingListener.NotifCallback += this.ChangingListener_NotifCallback;

          hr = COMUtils.CallMethod(() =>
          {
            fw.AddChangeProtectionStatus(changingListener);
          });
        }

        if (COMUtils.SUCCEEDED(hr))
        {
          COMUtils.CallMethod(() =>
          {
            // The module is treated as enabled when it is not currently changing status, so the
            // toggle is disabled during a change.
            isFW_Enabled = !Convert.ToBoolean(fw.IsProtFwChangingStatus());
          });
        }

      }

      ICCGUIProductInfo productInfo = (proxy.getObject("PSCCGUIUtils.ProductInfo") as ICCGUIProductInfo);
      if (productInfo != null)
        COMUtils.CallMethod(() =>
        {
          enabledInProduct = Convert.ToBoolean(productInfo.GetModuleStatus("MODFW_ENABLED"));
        });

      // The field is set directly and the event raised explicitly, which raises it even when the
      // value did not change.
      this.enabled = isFW_Enabled && enabledInProduct;
      this.RaisePropertyChanged("Enabled");
    }

    private void ChangingListener_NotifCallback(INDKEvent data)
    {
      // Each protection-status change re-evaluates Enabled, which re-enables the toggle once the
      // change finishes.
      this.RefreshEnabled();
    }

    private void RefreshStatus()
    {
      NDKProxy proxy = NDKProxy.getInstance();
      ICCGUIFirewall fw = (proxy.getObject("PSCCGUIUtils.Firewall") as ICCGUIFirewall);
      if (fw != null)
      {
        // Starts at a non-zero value so that nothing but a successful read of 0 can mark the
        // firewall as on.
        int protStatus = 2;
        int hr = COMUtils.CallMethod(() =>
        {
          protStatus = Convert.ToInt32(fw.GetStatus());
        }, false);
        if (COMUtils.SUCCEEDED(hr))
        {
          // Written to the field, not the Status property, so reading the state does not call
          // EnableFW or DisableFW.
          this.status = protStatus == 0;
          this.RaisePropertyChanged("Status");
        }
      }
    }

    public void NotificationFirewallCounters(INDKEvent ndkEvent)
    {
      // Cleared first so a later Refresh can request counters again even if reading the list below
      // fails.
      waitingForFWCounters = false;
      NDKProxy proxy = NDKProxy.getInstance();
      ICCGUIFirewall fw = (proxy.getObject("PSCCGUIUtils.Firewall") as ICCGUIFirewall);
      if (fw != null)
      {
        INDKList listLastBlockedProcs = null;
        int hr = COMUtils.CallMethod(() =>
        {
          listLastBlockedProcs = fw.GetFirewallLastBlockedProcs() as INDKList;
        }, false);
        if (COMUtils.SUCCEEDED(hr))
        {
          int sizeList = 0;
          COMUtils.CallMethod(() =>
          {
            // If the size cannot be read it stays 0, and the list is still cleared below, leaving
            // it empty.
            sizeList = Convert.ToInt32(listLastBlockedProcs.GetSize());
          });
          listBlockProcess.Clear();
          for (int i = 0; i < sizeList; ++i)
          {
            INDKStringMap blockProcessInfo = null;
            hr = COMUtils.CallMethod(() =>
            {
              blockProcessInfo = listLastBlockedProcs.GetAt(i) as INDKStringMap;
            }, false);
            if (COMUtils.SUCCEEDED(hr))
            {
              string name = "";
              COMUtils.CallMethod(() =>
              {
                name = blockProcessInfo.GetElement("blk_proc_name") as string;
              });
              string date = "";
              COMUtils.CallMethod(() =>
              {
                date = blockProcessInfo.GetElement("blk_proc_date") as string;
              });

              // Entries without a name are skipped but still use up one of the five positions
              // checked, so the list can end with fewer than five rows.
              if (!string.IsNullOrEmpty(name))
              {
                BlockProcessInfo listItem = new BlockProcessInfo();

                listItem.Name = name;
                listItem.Date = date;
                listBlockProcess.Add(listItem);
              }
            }

            // The limit counts indices examined, not rows added: after index 4 the loop stops.
            if (i >= 4) // Muestra últimos cinco y no mas
              break;
          }
          // Raised in addition to the collection's own change events, which fire on Clear and each
          // Add.
          this.RaisePropertyChanged("ListBlockProcess");
        }
      }
    }

  }
}
