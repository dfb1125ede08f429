/*
 * Bindable entry with a numeric id, a name and a checked flag; Name starts empty, IsChecked starts
 * false, and every setter assigns through ModelBase's Set with its own property expression.
 */
namespace BridaRex.Models.Common.Firewall
{
    public class IcmpData : ModelBase
    {
        private int         id;
        private string      name = "";
        private bool        isChecked = false;

        public int Id
        {
            get { return id; }
            set
            {
                Set(() => Id, ref id, value);
            }

        }

        public string Name
        {
            get { return name; }
            set
            {
                Set(() => Name, ref name, value);
            }

        }

        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                Set(() => IsChecked, ref isChecked, value);
            }
        }
    }
}
