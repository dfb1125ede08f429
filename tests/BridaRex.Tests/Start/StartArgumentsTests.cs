/*
 * Checks StartArguments against console command lines. An exactly spelled /App: switch selects the
 * mode and its own mutex name, and any other start falls back to the home console mutex.
 * /Home:Show: switches map to messenger tokens only when spelled exactly, and value switches yield
 * the text after their prefix.
 */
using BridaRex.Utils;
using Xunit;

namespace BridaRex.Tests.Start
{
    // The console's command line as App's start reads it (StartArguments over ProcessUtils.ProcessCommandArgs).
    public class StartArgumentsTests
    {
        private const string HomeConsoleMutex = "Local\\{9DD777AF-DC70-4EA3-8E70-CD30BF1592DA}";

        [Fact]
        public void AnAppModeRunsOnItsOwnMutex()
        {
            string[] args = { "/WifiAudit:UseCache", "/App:Audit" };

            Assert.Equal("/App:Audit", StartArguments.GetMode(args));
            Assert.Equal("Local\\{3EC366BB-2E3C-4200-91DA-40A24E507291}", StartArguments.GetMutexName(args));
        }

        [Fact]
        public void AnyOtherStartIsTheHomeConsole()
        {
            // Mode matching is case-sensitive, so lowercase /app:audit selects no mode.
            string[] args = { "/app:audit" };

            Assert.Null(StartArguments.GetMode(args));
            Assert.Equal(HomeConsoleMutex, StartArguments.GetMutexName(args));
        }

        [Fact]
        public void ShowSwitchesMapToTheirTokenOnlyWhenSpelledExactly()
        {
            Assert.False(StartArguments.HomeTokens.ContainsKey("/home:show:wifi"));
            // The toast manager's VPN switch, which ProcessCommandArgs does not list.
            Assert.Equal(MessengerTokens.Tokens.DASHBOARD_VPN, StartArguments.HomeTokens["/Home:Show:VPN"]);
        }

        [Fact]
        public void ValueSwitchesGiveTheTextAfterThemOrNull()
        {
            string[] args = { "/App:Audit", "/WifiAudit:SSID:Home Net" };

            // The value keeps its inner space; an absent prefix gives null.
            Assert.Equal("Home Net", StartArguments.GetValue(args, "/WifiAudit:SSID:"));
            Assert.Null(StartArguments.GetValue(args, "/action:"));
        }
    }
}
