using System;

namespace ConsoleCommon.Utils {
    /// <summary>
    /// Applied to a COM enabled class (in .NET C#) to guarantee that the registration
    /// will not create a registration manifest for this class when building. This
    /// avoids having Net Hosts not correctly support the class, preferring to use the
    /// registry instead.
    /// </summary>
    [AttributeUsageAttribute(
        AttributeTargets.Assembly |
        AttributeTargets.Class |
        AttributeTargets.Struct |
        AttributeTargets.Enum |
        AttributeTargets.Method|
        AttributeTargets.Property |
        AttributeTargets.Field |
        AttributeTargets.Interface |
        AttributeTargets.Delegate, Inherited = false)]
    public class DontPublishCOMManifestAttribute : Attribute {

        /// <summary>
        /// Holds no data; only the attribute's presence on a target matters.
        /// </summary>
        public DontPublishCOMManifestAttribute() {}
    }
}
