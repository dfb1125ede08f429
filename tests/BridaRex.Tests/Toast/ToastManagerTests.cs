/*
 * Drives HostedToastManager against the NDK alert pool and the Windows toast history for
 * ToastHost.AppId, and drives ToastActivation with toast arguments. The history is cleared for
 * every test. Show starts the manager once, replays the pool's notification and returns the
 * current history. The activation tests capture the log through ToastHost.Log and match the
 * command line the console would be started with.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using CallaVel.COM.Classes;
using Windows.UI.Notifications;
using Xunit;
using static BridaRex.Tests.Toast.ToastHost;

namespace BridaRex.Tests.Toast
{
    // ToastManager and ToastActivation as the COM host drives them. NDKProxy is one per process,
    // so these share the screens' collection.
    [Collection("Screens")]
    public class ToastManagerTests : IDisposable
    {
        /// <summary>
        /// Field initialisers run before the constructor body, so the context exists when the
        /// manager is built.
        /// </summary>
        private readonly NdkHost.ApplicationContext ctx = ToastHost.Start();
        private readonly HostedToastManager toasts;
        private bool started;

        public ToastManagerTests()
        {
            // Clearing the history first leaves each test with only its own toasts.
            ToastNotificationManager.History.Clear(AppId);
            toasts = new HostedToastManager(ctx);
        }

        public void Dispose()
        {
            // The user-case removal also deletes the activator's CLSID key that Start writes to the registry.
            toasts.RemoveActionCenterNotifications(false);
            toasts.Stop();
        }

        /// <summary>Starts the manager on the alerts already pooled (the pool notifies only later ones) and notifies it.</summary>
        private ToastNotification[] Show()
        {
            // Start runs only once per test; later calls only notify, as the pool does for alerts
            // added afterwards.
            if (!started)
                toasts.Start();
            started = true;
            Notify(toasts, ctx);
            return ToastNotificationManager.History.GetHistory(AppId).ToArray();
        }

        [Fact]
        public void AnAlertGroupBecomesOneToastWithItsTextPathButtonsExpiryAndGroup()
        {
            ctx.AlertPool.Add(true, "{G1}", Alert("FormType", 16, "ActionCenterText", "Program blocked", "Path", @"C:\tools\setup.exe",
                                                  "NotifButtonsCount", 2, "NotifButton1", "Allow", "NotifButtonAction1", "allow",
                                                  "NotifButton2", "Block", "NotifButtonAction2", "block", "NotifAction", "FullReports",
                                                  "ActionCenterGroup", "AppControl", "ActionCenterExpTime", 24, "Grouped", true));

            ToastNotification toast = Show().Single();

            XElement xml = XElement.Parse(toast.Content.GetXml());
            // The launch JSON holds Id AskToUser and NotifAction as Action, and each button below
            // holds its NotifButtonActionN in the same form.
            Assert.Equal("{\"Id\":\"AskToUser\",\"Action\":\"FullReports\"}", (string)xml.Attribute("launch"));
            // The first text is the alert count followed by ActionCenterText, and the second is
            // the path.
            Assert.Equal(new[] { "1 Program blocked", @"C:\tools\setup.exe" }, xml.Descendants("text").Select(t => t.Value));
            Assert.Equal(new[] { "Allow={\"Id\":\"AskToUser\",\"Action\":\"allow\"}", "Block={\"Id\":\"AskToUser\",\"Action\":\"block\"}" },
                         xml.Descendants("action").Select(a => a.Attribute("content").Value + "=" + a.Attribute("arguments").Value));
            Assert.Equal("AppControl", toast.Group);
            // ActionCenterExpTime 24 puts the expiry about 24 hours ahead; the lower bound allows
            // for the time the test takes.
            Assert.InRange((toast.ExpirationTime.Value - DateTimeOffset.Now).TotalHours, 23.9, 24);
            Assert.False(toast.SuppressPopup);
            // Shown once: the group leaves the pool.
            Assert.Equal(Tuple.Create("{G1}", uint.MaxValue), ctx.AlertPool.Discarded.Single());
            // A second Show adds no toast beyond the first.
            Assert.Empty(Show().Skip(1));
        }

        [Fact]
        public void AGroupOfSeveralShowsTheCountAndNoPathAndAnUngroupedOneOnlyItsText()
        {
            var threat = new object[] { "FormType", 0, "ActionCenterText2", "threats neutralised", "Path", @"C:\a.exe", "Grouped", true };
            // Three alerts share one group, so the text becomes the count 3 plus
            // ActionCenterText2, with no path line; the ungrouped alert shows only its
            // ActionCenterText.
            ctx.AlertPool.Add(false, "{G2}", Alert(threat), Alert(threat), Alert(threat));
            ctx.AlertPool.Add(false, "{G3}", Alert("FormType", 0, "ActionCenterText", "Update done", "Path", @"C:\b.exe", "Grouped", false));

            var texts = Show().Select(t => XElement.Parse(t.Content.GetXml()).Descendants("text").Select(x => x.Value).ToArray()).ToArray();

            Assert.Equal(new[] { "3 threats neutralised" }, texts[0]);
            Assert.Equal(new[] { "Update done" }, texts[1]);
        }

        [Fact]
        public void ToastsInsideTheQuietWindowGoOutWithoutPopupUnlessTheAlertAlwaysShows()
        {
            ctx.AlertPool.Add(false, "{G4}", Alert("FormType", 0, "ActionCenterText", "first"));
            ctx.AlertPool.Add(false, "{G5}", Alert("FormType", 0, "ActionCenterText", "second"));
            ctx.AlertPool.Add(false, "{G6}", Alert("FormType", 0, "ActionCenterText", "third", "W10NotifAlwaysShow", true));

            // The first toast pops up and the second falls inside the quiet window and is
            // suppressed, while the third pops up because it has W10NotifAlwaysShow.
            Assert.Equal(new[] { false, true, false }, Show().Select(t => t.SuppressPopup));
        }

        /// <summary>
        /// Each action name maps to a console command line that ends in a space; for example,
        /// DashboardVPN gives "/Home:Show:VPN ".
        /// </summary>
        [Theory]
        [InlineData("FullReports", "/App:Reports /Report:All ")]
        [InlineData("LoginVPN", "/Home:Show:VPN /VPN:Login ")]
        [InlineData("DashboardVPN", "/Home:Show:VPN ")]
        public void AClickStartsTheConsoleWithTheArgumentsOfItsAction(string action, string commandLine)
        {
            using (var log = new Log())
            {
                new ToastActivation().Activate(AppId, "{\"Id\":\"GenericMalware\",\"Action\":\"" + action + "\"}", null, 0);

                // The console is not installed here, so its start fails and is logged.
                Assert.Contains("ALNEROConsole.exe', CommandLine='" + commandLine + "'", log.Text);
            }
        }

        [Fact]
        public void AButtonClickStartsTheConsoleAsAClickOnTheToastForItsAction()
        {
            ctx.AlertPool.Add(true, "{G8}", Alert("FormType", 16, "ActionCenterText", "VPN off", "NotifButtonsCount", 2,
                                                  "NotifButton1", "Open VPN", "NotifButtonAction1", "DashboardVPN",
                                                  "NotifButton2", "Reports", "NotifButtonAction2", "FullReports"));
            // Collects the arguments of both buttons on the single toast.
            var arguments = Show().Select(t => XElement.Parse(t.Content.GetXml())).Single()
                                  .Descendants("action").Select(a => a.Attribute("arguments").Value).ToArray();

            using (var log = new Log())
            {
                foreach (string args in arguments)
                    new ToastActivation().Activate(AppId, args, null, 0);

                // Each button click yields the same command line as a click on the toast with that
                // action.
                Assert.Contains("CommandLine='/Home:Show:VPN '", log.Text);
                Assert.Contains("CommandLine='/App:Reports /Report:All '", log.Text);
            }
        }

        [Fact]
        public void AnArgumentThatIsNoLaunchJsonOrAnUnknownActionStartsNothing()
        {
            using (var log = new Log())
            {
                // Plain "allow" is not JSON and is logged as a deserialisation error; the unknown
                // action "Other" starts nothing.
                new ToastActivation().Activate(AppId, "allow", null, 0);
                new ToastActivation().Activate(AppId, "{\"Id\":\"GenericMalware\",\"Action\":\"Other\"}", null, 0);

                Assert.Contains("Error deserialize json object response", log.Text);
                Assert.DoesNotContain("CommandLine=", log.Text);
            }
        }

        [Fact]
        public void RemovingNotificationsClearsTheActionCenterOnlyForTheUserCase()
        {
            ctx.AlertPool.Add(false, "{G7}", Alert("FormType", 0, "ActionCenterText", "shown"));
            Show();

            // With true the toast stays in the history, and with false the history is emptied.
            toasts.RemoveActionCenterNotifications(true);
            Assert.Single(ToastNotificationManager.History.GetHistory(AppId));

            toasts.RemoveActionCenterNotifications(false);
            Assert.Empty(ToastNotificationManager.History.GetHistory(AppId));
        }
    }
}
