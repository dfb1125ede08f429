using System.Collections.Generic;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using NdkCoreApiLib;
using BridaRex.Utils;

namespace BridaRex.Models.Common.Firewall
{
    /// <summary>
    /// The one firewall rules save shared by every screen: changed rules are queued with
    /// AddChangedRule, Save writes them in the background with RuleData.SaveData, and each
    /// listener is then notified with the result (true when every rule was saved).
    /// </summary>
    public class SyncSaveRules : ObservableObject
    {
        private static readonly SyncSaveRules instance = new SyncSaveRules();

        public static SyncSaveRules getInstance()
        {
            return instance;
        }

        public List<INDKListener> listeners = new List<INDKListener>();

        private readonly List<RuleData> changedRules = new List<RuleData>();
        private bool saving = false;

        public bool Saving
        {
            get { return saving; }
            private set { Set(() => Saving, ref saving, value); }
        }

        public void AddChangedRule(RuleData rule)
        {
            lock (changedRules)
            {
                if (rule != null && !changedRules.Contains(rule))
                    changedRules.Add(rule);
            }
        }

        /// <summary>
        /// Returns false when no save was started: one is running already (the queued rules wait
        /// for the next call) or nothing changed.
        /// </summary>
        public bool Save()
        {
            List<RuleData> rules;
            lock (changedRules)
            {
                if (saving || changedRules.Count == 0)
                    return false;
                rules = new List<RuleData>(changedRules);
                changedRules.Clear();
                Saving = true;
            }

            Task.Run(() =>
            {
                bool ok = true;
                foreach (RuleData rule in rules)
                    ok = rule.SaveData() && ok;
                Saving = false;
                NotifyListeners(ok);
            });
            return true;
        }

        private void NotifyListeners(bool result)
        {
            INDKEvent evt = NDKProxy.getInstance("PSUAConsole.dat").getObject("Ndk.Event") as INDKEvent;
            if (evt == null || COMUtils.FAILED(COMUtils.CallMethod(() => evt.SetEventData(result), false)))
                return;
            foreach (INDKListener listener in listeners.ToArray())
                COMUtils.CallMethod(() => listener.Notify(evt), false);
        }
    }
}
