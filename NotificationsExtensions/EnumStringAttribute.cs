using System;

namespace NotificationsExtensions
{
    /// <summary>
    /// Gives an enum member the text written for it in the toast XML.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    internal sealed class EnumStringAttribute : Attribute
    {
        public string String { get; private set; }

        public EnumStringAttribute(string s)
        {
            String = s;
        }
    }
}
