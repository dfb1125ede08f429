using GalaSoft.MvvmLight;

namespace BridaRex.Models.Notifications
{
    /// <summary>
    /// One product notification as the home panel lists it: icon, title, text and its action.
    /// </summary>
    public class NotifGenericAdiagModel : ObservableObject
    {
        public string IconId { get; set; }
        public string TitleText { get; set; }
        public string DescriptionText { get; set; }
        public string PrimaryActionText { get; set; }
        public bool CloseActionVisible { get; set; }
        public bool SecondaryActionVisible { get; set; }
        public int ActionId { get; set; }
        public int EventId { get; set; }
    }
}
