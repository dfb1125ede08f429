// Stands in for WinRT Windows.Data.Xml.Dom (the OS's XML DOM): the document a toast is built from,
// parsed with System.Xml.
namespace Windows.Data.Xml.Dom
{
    public sealed class XmlDocument
    {
        private readonly System.Xml.XmlDocument doc = new System.Xml.XmlDocument();

        /// <summary>Throws on text that is not well-formed XML, as the OS does.</summary>
        public void LoadXml(string xml)
        {
            doc.LoadXml(xml);
        }

        public string GetXml()
        {
            return doc.OuterXml;
        }
    }
}
