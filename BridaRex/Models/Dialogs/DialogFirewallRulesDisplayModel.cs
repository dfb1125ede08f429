/*
 * RefreshRules asks the firewall object for its rule list, turns each string map into a RuleDataEx
 * with ReadRule and keeps them all in allRules. ApplyFilter then rebuilds the bound Rules
 * collection from allRules and the filter text, sorted, with one Reset notification. Raising or
 * lowering a rule swaps its Priority with its nearest neighbour, queues both rules in the shared
 * SyncSaveRules and reapplies the filter. This class never calls SyncSaveRules.Save, so the queued
 * rules are written only when another caller starts a save.
 */
namespace BridaRex.Models.Dialogs
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using NdkCoreApiLib;
    using BridaRex.Models.Common.Firewall;
    using BridaRex.Utils;

    /// <summary>
    /// The firewall rules list: read from the firewall, shown highest priority first, filtered
    /// by text, and moved up or down by swapping priorities with the neighbouring rule. Moved
    /// rules are queued in SyncSaveRules for saving.
    /// </summary>
    public class DialogFirewallRulesDisplayModel : ModelBase
    {
        /// <summary>
        /// Every rule read, whatever the filter. Priority moves search this list, so a neighbour
        /// hidden by the filter can still be swapped with.
        /// </summary>
        private List<RuleDataEx> allRules = new List<RuleDataEx>();
        /// <summary>
        /// Never null, because SetFilter maps null to empty; empty text matches every rule.
        /// </summary>
        private string filter = string.Empty;
        private bool enablePriorityChange = true;
        private bool savingRules = false;

        /// <summary>
        /// The same instance is kept for the model's life and only its contents are replaced, so
        /// bindings to it stay valid.
        /// </summary>
        public FastObservableCollection<RuleDataEx> Rules { get; } = new FastObservableCollection<RuleDataEx>();

        public bool EnablePriorityChange
        {
            get { return enablePriorityChange; }
            set { Set(() => EnablePriorityChange, ref enablePriorityChange, value); }
        }

        public bool SavingRules
        {
            get { return savingRules; }
            set { Set(() => SavingRules, ref savingRules, value); }
        }

        public override void InitializeEx()
        {
            RefreshRules();
        }

        public override void FinalizeEx()
        {
            allRules.Clear();
            Rules.Clear();
        }

        public override void Refresh()
        {
            RefreshRules();
        }

        /// <summary>
        /// Reads every rule from the firewall. Each rule is a string map: "GUID" and the
        /// values under the names of the ICCGUIRule setters that RuleData.SaveData calls.
        /// </summary>
        public void RefreshRules()
        {
            // The rules are built in a local list and assigned whole at the end, so when the read
            // fails allRules becomes empty rather than keeping stale rules.
            List<RuleDataEx> rules = new List<RuleDataEx>();
            PSCCGUIUtilsLib.ICCGUIFirewall objFirewall = NDKProxy.getInstance("PSUAConsole.dat").getObject("PSCCGUIUtils.Firewall") as PSCCGUIUtilsLib.ICCGUIFirewall;
            INDKList list = null;
            if (objFirewall != null && COMUtils.SUCCEEDED(COMUtils.CallMethod(() => list = objFirewall.GetRules() as INDKList, false)) && list != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    INDKStringMap map = list.GetAt(i) as INDKStringMap;
                    RuleDataEx rule = new RuleDataEx();
                    // A rule whose map is missing or whose read does not succeed is skipped; the
                    // other rules are still loaded.
                    if (map != null && COMUtils.SUCCEEDED(COMUtils.CallMethod(() => ReadRule(map, rule), false)))
                        rules.Add(rule);
                }
            }
            else
                Logger.GetLogger().TraceMessage("CONFIG_FIREWALL", Logger.LogLevel.Error, "Error getting firewall rules");

            allRules = rules;
            ApplyFilter();
        }

        public void SetFilter(string text)
        {
            filter = text ?? string.Empty;
            ApplyFilter();
        }

        public void incrementPriority(RuleDataEx rule)
        {
            // The neighbour is the rule with the smallest priority above this one. With priorities
            // 3, 5 and 9, raising the rule at 5 picks 9, and after the swap they hold 9 and 5. The
            // top rule finds no neighbour and nothing changes.
            MovePriority(rule, allRules.Where(r => r.Priority > rule.Priority).OrderBy(r => r.Priority).FirstOrDefault());
        }

        public void decrementPriority(RuleDataEx rule)
        {
            // The neighbour is the rule with the largest priority below this one; the comparisons
            // are strict, so a rule sharing the same priority is never picked.
            MovePriority(rule, allRules.Where(r => r.Priority < rule.Priority).OrderByDescending(r => r.Priority).FirstOrDefault());
        }

        private void MovePriority(RuleDataEx rule, RuleDataEx neighbour)
        {
            if (!EnablePriorityChange || rule == null || neighbour == null)
                return;
            uint priority = rule.Priority;
            rule.Priority = neighbour.Priority;
            neighbour.Priority = priority;
            // Both rules changed, so both are queued; duplicates are ignored, so moving a rule
            // several times queues it once until a save takes it.
            SyncSaveRules.getInstance().AddChangedRule(rule);
            SyncSaveRules.getInstance().AddChangedRule(neighbour);
            // Reapplied so the shown order follows the swapped priorities.
            ApplyFilter();
        }

        private void ApplyFilter()
        {
            // A case-insensitive substring match on description or path; a null field counts as
            // empty and matches only the empty filter.
            List<RuleDataEx> shown = allRules.Where(r => filter.Length == 0
                || (r.Descript ?? "").IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0
                || (r.Path ?? "").IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
            // The order comes from RuleDataEx's own comparison, not from this method.
            shown.Sort();
            Rules.SetItems(shown);
        }

        private static void ReadRule(INDKStringMap map, RuleDataEx rule)
        {
            // If a conversion below throws, updating stays true, but that rule is then dropped by
            // RefreshRules.
            rule.updating = true;
            rule.Guid = Convert.ToString(map.GetElement("GUID"));
            rule.Descript = Convert.ToString(map.GetElement("Descript"));
            // Throws on text that isn't a non-negative number, which skips the rule.
            rule.Priority = Convert.ToUInt32(map.GetElement("Priority"));
            rule.Action = Convert.ToInt32(map.GetElement("Action"));
            rule.Direction = Convert.ToInt32(map.GetElement("Direction"));
            rule.PathType = Convert.ToInt32(map.GetElement("PathType"));
            rule.Path = Convert.ToString(map.GetElement("Path"));
            rule.SourceIp = Convert.ToString(map.GetElement("IPSource"));
            rule.DestinyIp = Convert.ToString(map.GetElement("IPDestiny"));
            rule.SourceMac = Convert.ToString(map.GetElement("MACSource"));
            rule.DestinyMac = Convert.ToString(map.GetElement("MACDestiny"));
            rule.SourcePort = Convert.ToString(map.GetElement("PortSource"));
            rule.DestinyPort = Convert.ToString(map.GetElement("PortDestiny"));
            rule.ZoneFlags = Convert.ToInt32(map.GetElement("Zone"));
            rule.ProtocolFlags = Convert.ToInt32(map.GetElement("ProtocolType"));
            rule.IsFabric = Convert.ToBoolean(map.GetElement("IsFabric"));
            rule.PathText = rule.Path;
            rule.ActionText = rule.Action.ToString();
            rule.ZoneText = rule.ZoneFlags.ToString();
            rule.ProtocolText = rule.ProtocolFlags.ToString();
            // "*" stands for a rule covering every source port; otherwise the stored port text is
            // shown.
            rule.PortsSourceText = rule.allSourcePorts ? "*" : rule.SourcePort;
            rule.PortsDestText = rule.allDestinyPorts ? "*" : rule.DestinyPort;
            rule.AddressesText = (rule.SourceIp ?? "") + " > " + (rule.DestinyIp ?? "");
            rule.updating = false;
        }
    }
}
