/*
 * Holds the white-label identifiers: color and string IDs that match the configuration schema,
 * alert color IDs, and icon file names. Lookups use the string values, not the constant names.
 */
using System.Collections.Generic;

namespace BridaRex.Utils
{
    /// <summary>
    /// List all Strings & Colors editable in White Label
    /// </summary>
    class WhiteLabelDefs
    {
        /// <summary>
        /// White Label Color to link color objects using IDS defined in Configuration schema
        /// </summary>
        public const string COLOR_ID_MAIN_COLOR = "COLOR_LEVEL1";
        /// <summary>
        /// Color IDs share the "COLOR_" prefix in their values. Where a constant name differs from
        /// its value, the value is the one that counts.
        /// </summary>
        public const string COLOR_ID_SECONDARY_COLOR = "COLOR_LEVEL2";
        public const string COLOR_ID_POSITIVE = "COLOR_POSITIVE";
        public const string COLOR_ID_CRITICAL = "COLOR_CRITICAL";
        public const string COLOR_ID_NEUTRAL = "COLOR_NEUTRAL";
        public const string COLOR_ID_BTN_DISABLED_COLOR = "COLOR_BTN_DISABLED";
        
        /// <summary>
        /// Colors for the home screen's text, buttons and button text.
        /// </summary>
        public const string COLOR_ID_HOME_TEXT_COLOR = "COLOR_HOME_TEXT_COLOR";
        public const string COLOR_ID_HOME_BUTTON_COLOR = "COLOR_HOME_BUTTON_COLOR";
        public const string COLOR_ID_HOME_BUTTON_TEXT_COLOR = "COLOR_HOME_BUTTON_TEXT_COLOR";

        /// <summary>
        /// The three navigation entries cover the normal state, the hover state and the font color.
        /// </summary>
        public const string COLOR_ID_WIDGET_NAVIGATION_COLOR_NORMAL = "COLOR_WIDGET_NAVIGATION_COLOR_NORMA";
        public const string COLOR_ID_WIDGET_NAVIGATION_COLOR_OVER = "COLOR_WIDGET_NAVIGATION_COLOR_OVER";
        public const string COLOR_ID_WIDGET_NAVIGATION_FONT_COLOR = "COLOR_WIDGET_NAVIGATION_FONT_COLOR";

        public const string COLOR_ID_DASHBOARDS_HEADER_COLOR = "COLOR_DASHBOARDS_HEADER_COLOR";
        /// <summary>
        /// The value keeps the DASHBOARDS part of the ID even though the constant name drops it.
        /// </summary>
        public const string COLOR_ID_HEADER_TEXT_COLOR = "COLOR_DASHBOARDS_HEADER_TEXT_COLOR";



        /// <summary>
        /// The home-menu and inner-menu groups use the same five parts: text, background, over,
        /// border and separator.
        /// </summary>
        public const string COLOR_ID_HOME_MENUS_TEXT_COLOR = "COLOR_HOME_MENUS_TEXT_COLOR";
        public const string COLOR_ID_HOME_MENUS_COLOR_BACKGROUND = "COLOR_HOME_MENUS_COLOR";
        public const string COLOR_ID_HOME_MENUS_COLOR_OVER = "COLOR_HOME_MENUS_COLOR_OVER";
        public const string COLOR_ID_HOME_MENUS_COLOR_BORDER = "COLOR_HOME_MENUS_COLOR_BORDER";
        public const string COLOR_ID_HOME_MENUS_COLOR_SEPARATOR = "COLOR_HOME_MENUS_COLOR_SEPARATOR";


        public const string COLOR_ID_INNER_MENUS_TEXT_COLOR = "COLOR_INNER_MENUS_TEXT_COLOR";
        public const string COLOR_ID_INNER_MENUS_COLOR_BACKGROUND = "COLOR_INNER_MENUS_COLOR";
        public const string COLOR_ID_INNER_MENUS_COLOR_OVER = "COLOR_INNER_MENUS_COLOR_OVER";
        public const string COLOR_ID_INNER_MENUS_COLOR_BORDER = "COLOR_INNER_MENUS_COLOR_BORDER";
        public const string COLOR_ID_INNER_MENUS_COLOR_SEPARATOR = "COLOR_INNER_MENUS_COLOR_SEPARATOR";

        /// <summary>
        /// Text colors for the on and off states.
        /// </summary>
        public const string COLOR_ID_COLOR_ON_TEXT_COLOR = "COLOR_ON_TEXT_COLOR";
        public const string COLOR_ID_COLOR_OFF_TEXT_COLOR = "COLOR_OFF_TEXT_COLOR";


  

        /// <summary>
        /// White Label Strings to link string objects using IDS defined in Configuration schema
        /// </summary>
        public const string STRING_IDS_PRODUCT_SHORTNAME = "STRING_IDS_PRODUCT_SHORTNAME";
        /// <summary>
        /// In the STRING_IDS group, each constant's value is the same text as its name.
        /// </summary>
        public const string STRING_IDS_PRODUCT_MIDDLENAME = "STRING_IDS_PRODUCT_MIDDLENAME";
        public const string STRING_IDS_PRODUCT_LONGNAME = "STRING_IDS_PRODUCT_LONGNAME";
        public const string STRING_IDS_COMPANY_SHORTNAME = "STRING_IDS_COMPANY_SHORTNAME";
        public const string STRING_IDS_COMPANY_LONGNAME = "STRING_IDS_COMPANY_LONGNAME";

        /// <summary>
        /// ID of a configurable SMTP sender domain string.
        /// </summary>
        public const string STRING_IDS_DOMAIN_SMTP_SENDER = "STRING_IDS_DOMAIN_SMTP_SENDER";
        
        public const string STRING_IDS_FIREWALL_LONGNAME = "STRING_IDS_FIREWALL_LONGNAME";
        public const string STRING_IDS_SUITE_LONGNAME = "STRING_IDS_SUITE_LONGNAME";
        public const string STRING_IDS_PRODUCT_FREE_NAME = "STRING_IDS_PRODUCT_FREE_NAME";
        public const string STRING_IDS_PRODUCT_NAME_TITLE_HOME = "STRING_IDS_PRODUCT_NAME_TITLE_HOME";
        
        
       /// <summary>
        /// White Label colors to apply in Alerts
        /// </summary>
        public const string ALERT_BODY_BACK_COLOR = "IDS_ALERT_BODY_BACK_COLOR";
        /// <summary>
        /// Alert color IDs have the "IDS_" prefix, unlike the COLOR_ID group. They cover the body,
        /// title, warning title, footer and button text.
        /// </summary>
        public const string ALERT_BODY_TEXT_COLOR = "IDS_ALERT_BODY_TEXT_COLOR";
        public const string ALERT_TITLE_BACK_COLOR = "IDS_ALERT_TITLE_BACK_COLOR";
        public const string ALERT_TITLE_TEXT_COLOR = "IDS_ALERT_TITLE_TEXT_COLOR";
        public const string ALERT_TITLE_DETAIL_TEXT_COLOR = "IDS_ALERT_TITLE_DETAIL_TEXT_COLOR";
        public const string ALERT_FOOT_BACK_COLOR = "IDS_ALERT_FOOT_BACK_COLOR";
        public const string ALERT_FOOT_TEXT_COLOR = "IDS_ALERT_FOOT_TEXT_COLOR";
        /// <summary>
        /// Warning titles have their own background, text and detail colors, apart from the normal
        /// title.
        /// </summary>
        public const string ALERT_TITLE_WARNING_BACK_COLOR = "IDS_ALERT_TITLE_WARNING_BACK_COLOR";
        public const string ALERT_TITLE_WARNING_TEXT_COLOR = "IDS_ALERT_TITLE_WARNING_TEXT_COLOR";
        public const string ALERT_TITLE_WARNING_DETAIL_TEXT_COLOR = "IDS_ALERT_TITLE_WARNING_DETAIL_TEXT_COLOR";
        public const string ALERT_BUTTON_TEXT_COLOR = "IDS_ALERT_BUTTON_TEXT_COLOR";

        /// <summary>
        /// White Label ICONS to apply in Alerts
        /// </summary>

        /// <summary>
        /// Posible values:
        /// WhiteLabelValues.STRING_IDS_MAIN_ICON
        /// WhiteLabelValues.STRING_IDS_MAIN_ICON_ERROR
        /// WhiteLabelValues.STRING_IDS_MAIN_ICON_WARNING
        /// WhiteLabelValues.STRING_IDS_MAIN_ICON_DISABLED
        /// </summary>
        public const string STRING_IDS_MAIN_ICON = "MainIcon.ico";
        /// <summary>
        /// Unlike the IDs above, these values are icon file names with an .ico extension, one for
        /// each state: normal, error, warning and disabled.
        /// </summary>
        public const string STRING_IDS_MAIN_ICON_ERROR = "MainIconError.ico";
        public const string STRING_IDS_MAIN_ICON_WARNING = "MainIconWarning.ico";
        public const string STRING_IDS_MAIN_ICON_DISABLED = "MainIconDisabled.ico";
        /// <summary>
        /// A bitmap file name, not an icon.
        /// </summary>
        public const string STRING_IDS_MAIN_ICON_BMP = "PSUAContextual.bmp";

    }
}
