using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using BridaRex.Models.Common.Firewall;
using static BridaRex.Utils.MessengerTokens;

namespace BridaRex.Views.Dialogs
{
    /// <summary>
    /// Edits one firewall rule, taken from the FirewallEditRulesInitMessage sent after it is
    /// created. The edits are made on a copy; Save (only when CanSave) applies them to the rule,
    /// queues it in SyncSaveRules and answers the Receptor with Saved. Closing answers Closed.
    /// </summary>
    public partial class FirewallEditRulesView : Window
    {
        private FirewallEditRulesInitMessage init = null;
        private bool saved = false;

        public FirewallEditRulesView()
        {
            InitializeComponent();
            Messenger.Default.Register<FirewallEditRulesInitMessage>(this, msg =>
            {
                init = msg;
                DataContext = msg.Data != null ? msg.Data.Clone() : null;
                btnSave.IsEnabled = msg.CanSave;
            });
            Closed += (s, e) =>
            {
                Messenger.Default.Unregister(this);
                if (!saved && init != null)
                    Messenger.Default.Send(new FirewallEditRulesResponseMessage() { Receptor = init.Receptor, Response = FirewallEditRulesResponseMessage.ResponseTypes.Closed, Data = init.Data });
            };
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            RuleData edited = DataContext as RuleData;
            if (init == null || init.Data == null || edited == null)
                return;
            foreach (var property in typeof(RuleData).GetProperties().Where(p => p.CanWrite && p.GetIndexParameters().Length == 0))
                property.SetValue(init.Data, property.GetValue(edited));
            SyncSaveRules.getInstance().AddChangedRule(init.Data);
            saved = true;
            Messenger.Default.Send(new FirewallEditRulesResponseMessage() { Receptor = init.Receptor, Response = FirewallEditRulesResponseMessage.ResponseTypes.Saved, Data = init.Data });
            Close();
        }
    }
}
