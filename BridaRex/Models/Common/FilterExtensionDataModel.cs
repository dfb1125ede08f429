/*
 * Bindable pair of a file extension and its description, both starting as empty strings; each
 * setter assigns through ModelBase's Set, passing the property's own expression.
 */
namespace BridaRex.Models.Common
{
    public class FilterExtensionDataModel : ModelBase
    {
        public string extension = "";
        public string Extension
        {
            get { return this.extension; }
            set
            {
                Set(() => Extension, ref extension, value);
            }
        }

        public string description = "";
        public string Description
        {
            get { return this.description; }
            set
            {
                Set(() => Description, ref description, value);
            }
        }
    }
}
