using BridaRex.Utils;
using System.Runtime.InteropServices;

namespace ConsoleCommon.Utils.COM {
    /// <summary>
    /// Has no members; it only gives a constructible type.
    /// </summary>
    public class Interfaces {

        public Interfaces() {
        }
    }

    /// <summary>
    /// Define ProgIds for COM classes to be registered in .NET
    /// </summary>
    [ComVisible(false)]
    public class ProgIds {

        //This should match the Project Assembly and Default Namespace of the CSharp Projec
        //otherwise you won't be able to reference it in JavaScript
        public const string PROGID_TOAST_MANAGER = "CallaVel.ToastManager";
        
    }

}
