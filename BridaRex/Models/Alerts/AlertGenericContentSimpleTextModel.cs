using System.Windows;

namespace BridaRex.Models.Alerts
{
    /// <summary>
    /// Alert layout with one or two blocks of text under the header.
    /// </summary>
    public class AlertGenericContentSimpleTextModel : AlertsGenericModel
    {
        /// <summary>
        /// Each setter goes through Set with the property expression, so the bound view is told of
        /// changes by name.
        /// </summary>
        public TextAlignment ContentTextAlignment { get { return contentTextAlignment; } set { Set(() => ContentTextAlignment, ref contentTextAlignment, value); } }
        public bool LinkVisible { get { return linkVisible; } set { Set(() => LinkVisible, ref linkVisible, value); } }
        public int FirstTextContentFontSize { get { return firstTextContentFontSize; } set { Set(() => FirstTextContentFontSize, ref firstTextContentFontSize, value); } }
        public int SecondTextContentFontSize { get { return secondTextContentFontSize; } set { Set(() => SecondTextContentFontSize, ref secondTextContentFontSize, value); } }
        public string FirstTextContent { get { return firstTextContent; } set { Set(() => FirstTextContent, ref firstTextContent, value); } }
        public string FirstTextContentTooltip { get { return firstTextContentTooltip; } set { Set(() => FirstTextContentTooltip, ref firstTextContentTooltip, value); } }

        /// <summary>
        /// Defaults are centred text, no link and empty strings. The texts may still become null
        /// later, when an alert lacks them.
        /// </summary>
        private TextAlignment contentTextAlignment = TextAlignment.Center;
        private bool linkVisible = false;
        private int firstTextContentFontSize = 0;
        private int secondTextContentFontSize = 0;
        private string firstTextContent = "";
        private string firstTextContentTooltip = "";
    }
}
