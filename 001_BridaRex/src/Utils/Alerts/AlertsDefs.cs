namespace BridaRex.Utils.Alerts
{
    /// <summary>
    /// Key names and codes exchanged in alert and notification data. All members are const, so
    /// their values are copied into every assembly that uses them at compile time; changing a value
    /// requires rebuilding those assemblies too.
    /// </summary>
    public class AlertsDefs
    {
        // Keys used for alert types values
        public const string KEY_TYPE_ID = "FormType";                //identificador numérico único del tipo de alerta a enviar
        public const string KEY_TYPE_COMMON_ALERT_TYPE = "EventID";            //Tipo de Evento que dispara la alerta
        public const string KEY_TYPE_COMMON_IS_ASK = "ResponseNeeded";            //Si se requiere o no contestar a la alerta)
        public const string KEY_TYPE_COMMON_PATH = "Path";            // Path del objeto que ha generado la alerta
        public const string KEY_TYPE_COMMON_RISKLEVEL = "RiskLevel";            // nivel de riesgo del objeto que ha generado la alerta
        public const string KEY_TYPE_COMMON_RESULT = "Result";            // resultado de la alerta y qué tipo de acción se solicita
        public const string KEY_TYPE_GROUP_ID = "GroupID";
        public const string KEY_TYPE_ASK_TYPE = "AskType";                // Si le pregunta / informa al usuario o al administrador
        public const string KEY_TYPE_HELP_TOPIC_ID = "HelpTopicId";             // Identificador del topic de ayuda a mostrar cuando el usuario pulsa la ayuda contextual (?)
        public const string KEY_TYPE_DETAILS_ENABLED = "DetailsEnabled";            // Envia Información relativa si el botón de detalles estará v. visible por defecto o no.
        public const string KEY_TYPE_TARGET_PATH = "TargetPath";
        public const string KEY_TYPE_IS_PROACTIVE_ALERT = "IsProactiveAlert";            // Si el objeto que lanza la alerta es proactivo (IDS, DC, etc)
        public const string KEY_TYPE_FILTER_BY_FIELD = "FilterByField";
        public const string KEY_TYPE_FILTER_FIELD = "FilterField";
        public const string KEY_TYPE_ALERT_EXPIRATION_DATE = "AlertExpirationDate";  // Fecha de expiración de la alerta
        public const string KEY_TYPE_ALERT_LIST = "AlertList";
        public const string KEY_TYPE_TITLE = "TitleText";                // Texto correspondiente al título de la alerta
        public const string KEY_TYPE_TITLE_PLURAL = "TitleTextPlural";          // Texto correspondiente al título de la alerta en formato plural
        public const string KEY_TYPE_MAIN_TEXT = "MainText";             // Texto principal de la alerta
        public const string KEY_TYPE_SECONDARY_TEXT = "SecondaryText";          // Texto secundario de la alerta
        public const string KEY_TYPE_BUTTON_TEXT = "ButtonText";             // Texto del botón de la alerta
        public const string KEY_TYPE_DETAIL_TEXT = "DetailsText";             // Texto de detalles de la alerta
        public const string KEY_TYPE_DETAIL_TEXT2 = "DetailsText2";             // Texto de detalles alternativo de la alerta
        public const string KEY_TYPE_ELEMENTTYPE_TEXT = "ElementTypeText";            // Texto para el tipo de elemento detectado.
        public const string KEY_TYPE_ELEMENTTYPE_TEXT2 = "ElementTypeAlternativeText"; // Texto alternativo para el tipo de elemento detectado.

        public const string KEY_TYPE_ASK_APPNAME = "AppName";                // Aplicación que realiza la comunicación.
        public const string KEY_TYPE_ASK_REMOTEIP = "IPDst";                 // IP remota a la que solicita comunicar la aplicación que lanza la pregunta al usuario
        public const string KEY_TYPE_ASK_SOURCEIP = "IPSrc";                 // IP local desde la que solicita comunicar la aplicación que lanza la pregunta al usuario
        public const string KEY_TYPE_ASK_REMOTEPORT = "PortDst";               // Puerto del cliente remoto que solicita comunicar la aplicación que lanza la pregunta al usuario.
        public const string KEY_TYPE_ASK_SOURCEPORT = "PortSrc";               // Puerto del cliente local que solicita comunicar la aplicación que lanza la pregunta al usuario.
        public const string KEY_TYPE_ASK_SIGNEDBY = "SignedBy";                // Información sobre el autor del programa.
        public const string KEY_TYPE_ASK_PORTTEXT = "PortText";                // Puerto del cliente remoto que solicita comunicar la aplicación que lanza la pregunta al usuario.
        public const string KEY_TYPE_ASK_DIRECTION = "Direction";                // Dirección de la petición del cliente remoto que solicita comunicar la aplicación que lanza la pregunta al usuario.
        public const string KEY_TYPE_ASK_RISKTEXT = "Risk";

        public const string KEY_TYPE_COMMON_ALERT_RESPONSE = "Response";                // Acción seleccionada por el usuario

        public const string KEY_TYPE_INFORMATION_MALWARETYPE = "MWType";                // Tipo de amenaza
        public const string KEY_TYPE_INFORMATION_MALWARENAME = "MalwareName";                // Nombre de Malware

        public const string KEY_BYTES_RECOVERED = "BytesSize"; // Bytes Recuperados
        public const string KEY_TASK_NAME = "TaskName"; // Nombre de la tarea ejecutada
        public const string KEY_TOTAL_SIZE = "TotalSize";
        /// <summary>
        /// The size and its unit travel under two separate keys, this one and
        /// KEY_TOTAL_FREE_SIZE_UNIT.
        /// </summary>
        public const string KEY_TOTAL_FREE_SIZE = "TotalFilesSize";
        public const string KEY_TOTAL_FREE_SIZE_UNIT = "TotalFilesSizeUnit";
        public const string KEY_TYPE_TEXT1 = "Text1";                    // Texto1 de las variables de la pantalla
        public const string KEY_TYPE_TEXT2 = "Text2";                    // Texto2 de las variables de la pantalla
        public const string KEY_TYPE_TEXT3 = "Text3";                    // Texto3 de las variables de la pantalla
        public const string KEY_TYPE_TEXT4 = "Text4";                    // Texto4 de las variables de la pantalla
        public const string KEY_TYPE_TEXT5 = "Text5";                    // Texto5 de las variables de la pantalla
        public const string KEY_TYPE_TEXT6 = "Text6";                    // Texto6 de las variables de la pantalla
        public const string KEY_TYPE_OPTION_TEXT1 = "Option1";          // Valor si el usuario ha elegido la primera opción (checkbox o radiobuttons). - 1 o true elegida; 0 o false no elegida.
        public const string KEY_TYPE_OPTION_TEXT2 = "Option2";          // Valor si el usuario ha elegido la segunda opción (checkbox) - 1 o true elegida; 0 o false no elegida.

        // tipos de icono de la alerta
        public const string KEY_TYPE_IMAGE_ID = "ImageID";
        public const string KEY_TYPE_IMAGE_PATH = "ImagePath";
        public const string KEY_TYPE_MAIN_ICON_ID = "MainIconID";                 // Identificador numérico del icono a utilizar como principal en la alerta 


        // Keys for noificationdata_key_oid_tech
        public const string KEY_TYPE_NOTIF_OID_TECH = "NOTIFY_OID_TECH";   // Tipo de Notificación a Enviar
        public const string KEY_TYPE_URL_CATEGORY_LIST = "NOTIFY_URL_CATEGORY_LIST";  // Lista de los resultados del análisis (2.IDPS)
        public const string KEY_TYPE_PRODUCT_UPDATE_RESULT = "ProductUpdateResult";   // Resultado de la actualización del producto (5.ADMINISTRACION)

        /// <summary>
        /// Lowercase "path" is a different key from "Path" in KEY_TYPE_COMMON_PATH. The 8 in the
        /// trailing comment is the IdType.DeviceControl value.
        /// </summary>
        public const string KEY_TYPE_DEVICE_CONTROL_NAME = "path";  // Nombre del Dispositivo (8.Device Control)
        /// <summary>
        /// The 9 in the trailing comment is the IdType.IDS value.
        /// </summary>
        public const string KEY_TYPE_IDS_INTRUSION_TYPE = "AttackType";   // Tipo de Intrusión (9.IDS)

        public const string KEY_TYPE_RESTORATION_PATH = "RestorationPath";

        /// <summary>
        /// The 20 in the trailing comment is the IdType.AppControlAsk value.
        /// </summary>
        public const string KEY_TYPE_ELEMENTS_COUNTER = "ElementsCounter";         // Contador de elementos (20.AskToUser APP_CONTROL)

        //En bloqueo de página (SPAM / PHISHING / FRAUDE / VIRUS) se mostrará la la URL bloqueada en la alerta
        public const string KEY_TYPE_FULLURL = "FullURL";  // URL que está siendo accedida en la web

        /// <summary>
        /// Lowercase "action" is a distinct key from "ButtonAction" on the next line, so the two
        /// cannot stand in for each other.
        /// </summary>
        public const string KEY_TYPE_ACTION_NAME = "action";           // Nombre de la acción que se ha ejecutado en dettecciones proactivas para paramétrico (transacciones seguras)
        public const string KEY_TYPE_BUTTON_ACTION = "ButtonAction";      // Nombre de acción que se visualizará en el botón (solo valores comprendidos en la tabla de ActionTypeEnum - como por ejemplo Dlg_OPEN_CONSOLE

        // Alert Notification data keys 
        // Interception
        public const string NOTIFICATIONDATA_KEY_INTERCEPTION_ANALYSIS_SOURCE_ID = "InterceptionSourceID";
        public const string NOTIFICATIONDATA_KEY_INTERCEPTION_SAMPLE_TYPE = "InterceptionSampleType";
        public const string NOTIFICATIONDATA_KEY_INTERCEPTION_TECHNOLOGY_ID = "InterceptionTechID";
        public const string NOTIFICATIONDATA_KEY_INTERCEPTION_RECOMMENDED_ACTION = "InterceptionRecommAction";
        /// <summary>
        /// Pairs with the size key on the next line, so the buffer and its size should be set
        /// together.
        /// </summary>
        public const string NOTIFICATIONDATA_KEY_INTERCEPTION_SAMPLE_LOCATOR_BUFFER = "InterceptionSampleLocatorBuffer";
        public const string NOTIFICATIONDATA_KEY_INTERCEPTION_SAMPLE_LOCATOR_SIZE = "InterceptionSampleLocatorBufferSize";
        public const string NOTIFICATIONDATA_KEY_INTERCEPTION_VOLUME_MOUNT_OPERATION = "InterceptionVolumeMountOperation";
        public const string NOTIFICATIONDATA_KEY_INTERCEPTION_RULE_GUID = "InterceptionRuleGUID";
        public const string NOTIFICATIONDATA_KEY_INTERCEPTION_RULE_SHOW_ID = "InterceptionRuleShowID";
        public const string KEY_TYPE_SSID = "WlanSSID";
        public const string KEY_TYPE_SECURITY_LEVEL = "SecurityLevel";
        public const string KEY_TYPE_LIST_PROGRAMS = "NewProgsStartUp";  // Lista de programas de inicio lanzados
        //Toast related stuff
        public const  string NOTIF_DATA_TOAST_VIEWINGTIME = "ToastViewingTime";
        public const  string NOTIF_DATA_TOAST_SIZE_HIGH = "ToastSizeHigh";
        public const  string NOTIF_DATA_TOAST_SIZE_WIDTH = "ToastSizeWidth";
        public const  string NOTIF_DATA_TOAST_POSITION = "ToastPosition";
        public const  string NOTIF_DATA_TOAST_PATH_CONTENT = "ToastPathContent";
        public const string  NOTIF_DATA_TOAST_CAMPAIGN_ID = "CampaignID";
        public const string  NOTIF_DATA_TOAST_RESOURCE = "ResourceDescr";
        public const string NOTIF_DATA_TOAST_URL_RESOURCE = "UrlResource";
        public const string NOTIF_DATA_TOAST_WIZARD_ID = "WizardID";
        public const string NOTIF_DATA_TOAST_ALLOW_TRANSPARENCY = "AllowTransparency";

        //generic data
        public const string KEY_ORIGIN="Origin";
        public const string KEY_EXECUTED_BY = "ExecutedBy";
        public const string KEY_PUBLISHER = "Publisher";

        /// <summary>
        /// Every member has an explicit value, so reordering or inserting members keeps the
        /// existing codes. Values 0 to 31 run without gaps, and Proactive stands apart at 100.
        /// default(IdType) is 0, GenericMalware, so an unset field reads as a malware alert.
        /// </summary>
        public enum IdType
        {
            // Alerta incoming malware que muestra la console y puede derivar a la pantall adel wizard.           
            GenericMalware = 0,

            // Alerta grayware.           
            Grayware = 1,

            // Pregunta de firewall.           
            Firewall = 2,

            /// <summary>
            /// NeedReboot (3), SynchronizationNeedReboot (12) and FormNeedReboot2 (25) are separate
            /// codes; choose by value, not by similar names.
            /// </summary>
            NeedReboot = 3,

            // Sincronización             
            Synchronization = 4,

            // Alerta de errores de administración remota.           
            Administration = 5,

            // Aviso de que sigas los pasos que indique la administracion            
            FollowSteps = 6,

            // Restauración de cuarentena, item restaurado correctamente (siguiente alerta en el flujo).             
            RestoredElements = 7,

            // Device control           
            DeviceControl = 8,

            // IDS, alertas de ataques por red           
            IDS = 9,

            // Alerta de error genérico (tiene funcionalidad especial de Update y Cancelar)           
            GenericError = 10,

            // Alerta de acción peligrosa (tiene funcionalidad especial de Restore y Cancel)           
            DangerousOperation = 11,

            // Alerta que si es autoreinicio se completa después de Synchronization, si no es autoreinicio es una desde el estado el riesgo.           
            SynchronizationNeedReboot = 12,

            // Alerta de actualización hecha           
            AutoUpdateDone = 13,

            // Configuracion de proxy           
            ProxyConfiguration = 14,

            // Alerta de pendiente de activar           
            ShowActivation = 15,

            // Alerta de pregunta al usuario           
            AskToUser = 16,

            // Alerta de firewall de pregunta de acceso a carpeta protegida       
            AskFolderAccess = 17,

            PageBlocked = 18,

            ProgrammedTuneup = 19,

            // Alerta de firewall de pregunta accion de elemento de app control           
            AppControlAsk = 20,

            // Alerta de firewall de aviso elemento no permitido app control           
            AppControlDenied = 21,

            // Alerta de fichero bloqueado                      
            UntrustedFile = 22,

            // Exploit alert.           
            Exploit = 23,

            // Blacklist alert.           
            BlackList = 24,

            FormNeedReboot2 = 25,
            // Medium Desktop Notification. Notification requiring user action, is from a top site           
            MalwareToast = 26,

            ScanUSB = 27,

            StartupProgram = 28,

            WifiAutoAudit = 29,

            // Proxima version Final Versión           
            Universal = 30,

            // Alerta de limpieza           
            CleanupRecommendation = 31,

            /// <summary>
            /// 100 lies outside the 0 to 31 block, so a range check that ends at
            /// CleanupRecommendation excludes it.
            /// </summary>
            Proactive = 100
        }

        /// <summary>
        /// No member has the value 0, so default(ToastPosition) or an unset field is not a named
        /// position; Enum.IsDefined tells the two apart.
        /// </summary>
        public enum ToastPosition
        {
            POSITION_TOAST_TASK_BAR = 1,
            POSITION_TOAST_DESKTOP_CENTER = 2
        }

        /// <summary>
        /// NOTHING_UPDATE is 0 and therefore the value of an unset field.
        /// </summary>
        public enum UpdateAlertResult
        {
            NOTHING_UPDATE = 0,
            CONFIG_UPDATE = 1,
            FIRMS_UPDATE = 2,
        }
    }

    /// <summary>
    /// Internal, so visible only within this assembly.
    /// </summary>
    internal class UniversalNotificationsDefs
    {
        /// <summary>
        /// DENY is 0, so an unset or zero-initialized result reads as a denial rather than a
        /// timeout.
        /// </summary>
        public enum NotificationsRequestResult
        {
            NOTIFICATION_RESULT_DENY = 0,
            NOTIFICATION_RESULT_ALLOW = 1,
            NOTIFICATION_RESULT_TIMEOUT = 2
        }
    }
}
