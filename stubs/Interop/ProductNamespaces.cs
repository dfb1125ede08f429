// Stand-in for namespaces of the host suite's other libraries that the program's files import but
// take no type from (PSUAConsole.*, PSCC.*, ManagedLib.Common, ALNEROWsLib). Each holds only an
// internal marker so that the namespace exists.
namespace PSUAConsole { internal static class NamespaceMarker { } }
namespace PSUAConsole.Common { internal static class NamespaceMarker { } }
namespace PSUAConsole.Common.Enums { internal static class NamespaceMarker { } }
namespace PSUAConsole.Common.Environment { internal static class NamespaceMarker { } }
namespace PSUAConsole.Model { internal static class NamespaceMarker { } }
namespace PSUAConsole.Model.Constants { internal static class NamespaceMarker { } }
namespace PSUAConsole.Security { internal static class NamespaceMarker { } }
namespace PSUAConsole.Threading { internal static class NamespaceMarker { } }
namespace PSUAConsole.UALogUploader.VPN { internal static class NamespaceMarker { } }
namespace PSUAConsole.Windows.Plugins.PSNotificationsProvider { internal static class NamespaceMarker { } }
namespace PSCC.Helpers { internal static class NamespaceMarker { } }
namespace PSCC.WebClient { internal static class NamespaceMarker { } }
namespace ManagedLib.Common { internal static class NamespaceMarker { } }
namespace ALNEROWsLib { internal static class NamespaceMarker { } }
