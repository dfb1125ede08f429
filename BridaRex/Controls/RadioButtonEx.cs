using BridaRex.Converters;
using BridaRex.Utils;
using System;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace BridaRex.Controls
{
    /// <summary>
    /// Per-instance state is only the subscription flag. Everything else lives in dependency
    /// properties, so values set from XAML, styles or bindings all pass through the same change
    /// callbacks and refresh methods.
    /// </summary>
    public class RadioButtonEx : System.Windows.Controls.RadioButton
    {
        /// <summary>
        /// True between a Loaded that subscribed to the whitemark PropertyChanged event and the
        /// next Unloaded. WPF can raise Loaded again each time the element re-enters a tree, and
        /// this flag keeps that from adding the handler twice. A double subscription would run
        /// every whitemark refresh twice for this control.
        /// </summary>
        private bool subscribedToWhiteLabelChanges = false;

        static RadioButtonEx()
        {
            // Makes WPF look up the default style keyed by RadioButtonEx instead of using the base
            // RadioButton style, so the theme resources must hold a style for this type.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RadioButtonEx), new FrameworkPropertyMetadata(typeof(RadioButtonEx)));
        }

        /// <summary>
        /// Subscribing to the global whitemark data waits for Loaded instead of happening here. As
        /// a result, only controls that have actually entered a tree are referenced from the shared
        /// GlobalDataModel.Instance.
        /// </summary>
        public RadioButtonEx()
        {
            // Both handlers are attached for the whole life of the instance. They toggle the
            // whitemark subscription each time the control enters or leaves a tree.
            this.Loaded += RadioButtonEx_Loaded;
            this.Unloaded += RadioButtonEx_Unloaded;
        }

        /// <summary>
        /// Undoes what RadioButtonEx_Loaded did. Without this, the event on the shared
        /// GlobalDataModel.Instance would keep a reference to the control and go on calling
        /// refreshBackground on it after it has left the tree.
        /// </summary>
        private void RadioButtonEx_Unloaded(object sender, RoutedEventArgs e)
        {
            if(sender == this)
                if (subscribedToWhiteLabelChanges)
                {
                    // The flag is cleared together with the removal so the pair stays balanced: a
                    // later Loaded will subscribe exactly once again.
                    subscribedToWhiteLabelChanges = false;
                    GlobalDataModel.Instance.WhiteMarkData.PropertyChanged -= WhiteMarkChanged;
                }
        }

        /// <summary>
        /// Subscribes to whitemark changes once per stay in a tree. It does not refresh the brushes
        /// itself, so the whitemark-derived brushes at this point are whatever the property
        /// callbacks already produced.
        /// </summary>
        private void RadioButtonEx_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender == this)
                if (!subscribedToWhiteLabelChanges)
                {
                    // The flag is set before the handler is added. A repeated Loaded while still
                    // subscribed then falls through without touching the event.
                    subscribedToWhiteLabelChanges = true;
                    GlobalDataModel.Instance.WhiteMarkData.PropertyChanged += WhiteMarkChanged;
                }
        }

        /// <summary>
        /// Only the "WhiteMarkRefreshed" notification matters here, and every other property name
        /// raised by the whitemark data is ignored. Passing refreshAllProperties = true makes the
        /// WhitemarkColors branch of refreshBackground rebuild all five state brushes, even though
        /// the empty property name matches none of its checks. The other branches ignore both
        /// arguments and rebuild from their current settings anyway. Content opacities are not
        /// recomputed on this path.
        /// </summary>
        private void WhiteMarkChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "WhiteMarkRefreshed")
                refreshBackground("", true);
        }

        #region BackgroundType: Background type
        /// <summary>
        /// Chooses the branch of refreshBackground that fills the Internal* brushes. Normal copies
        /// Background. DirectColors copies the DirectColor* brushes. Images loads bitmaps by the
        /// Image*Id numbers. WhitemarkColors and WhitemarkImages read keys from the global
        /// whitemark data.
        /// </summary>
        public enum BackgroundTypes
        {
            Normal, Images, DirectColors, WhitemarkColors, WhitemarkImages
        }

        /// <summary>
        /// Defaults to Normal, the enum's zero value, because the metadata supplies only a
        /// callback. A change runs refreshBackground with this property's name, and in
        /// WhitemarkColors mode that name counts as a change for every state, so all five brushes
        /// are rebuilt. Switching mode does not clear brushes that the new mode leaves unset. For
        /// example, going from Images to WhitemarkImages with only ImageStatusNormalWhiteMark set
        /// keeps the earlier bitmap brushes for the other four states.
        /// </summary>
        [System.ComponentModel.Description("Background type"),
        System.ComponentModel.Category("Image Properties")]
        public BackgroundTypes BackgroundType
        {
            get { return (BackgroundTypes)GetValue(BackgroundTypeProperty); }
            set { SetValue(BackgroundTypeProperty, value); }
        }

        // Using a DependencyProperty as the backing store for BackgroundType.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty BackgroundTypeProperty =
            System.Windows.DependencyProperty.Register("BackgroundType", typeof(BackgroundTypes), typeof(RadioButtonEx), new System.Windows.PropertyMetadata(new System.Windows.PropertyChangedCallback(OnImageResourceChanged)));
        #endregion 

        #region ColorNormalId: Background color whitemark ID for status normal
        /// <summary>
        /// Key into WhiteMarkData.Colors for the normal-state brush in WhitemarkColors mode; the
        /// alpha for that brush comes from ColorNormalOpacityId. A change runs refreshBackground
        /// with this name, which rebuilds only InternalImageStatusNormal in that mode. A key
        /// missing from the dictionary is swallowed there and the old brush stays.
        /// </summary>
        [System.ComponentModel.Description("Background color for status normal"),
        System.ComponentModel.Category("Whitemark Properties")]
        public string ColorNormalId
        {
            get { return (string)GetValue(ColorNormalIdProperty); }
            set { SetValue(ColorNormalIdProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ColorNormalId.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty ColorNormalIdProperty =
            System.Windows.DependencyProperty.Register("ColorNormalId", typeof(string), typeof(RadioButtonEx), new System.Windows.PropertyMetadata("background_1", new System.Windows.PropertyChangedCallback(OnImageResourceChanged)));
        #endregion 


        #region ColorOverId: Background color whitemark ID for status over
        /// <summary>
        /// Color key for the mouse-over brush in WhitemarkColors mode, combined with
        /// ColorOverOpacityId. A change rebuilds only InternalImageMouseOver in that mode.
        /// </summary>
        [System.ComponentModel.Description("Background color for status over"),
        System.ComponentModel.Category("Whitemark Properties")]
        public string ColorOverId
        {
            get { return (string)GetValue(ColorOverIdProperty); }
            set { SetValue(ColorOverIdProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ColorOverId.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty ColorOverIdProperty =
            System.Windows.DependencyProperty.Register("ColorOverId", typeof(string), typeof(RadioButtonEx), new System.Windows.PropertyMetadata("background_1", new System.Windows.PropertyChangedCallback(OnImageResourceChanged)));
        #endregion 

        #region ColorClickId: Background color whitemark ID for status click
        /// <summary>
        /// Color key for the pressed brush in WhitemarkColors mode, combined with
        /// ColorClickOpacityId. A change rebuilds only InternalImageMouseClick in that mode.
        /// </summary>
        [System.ComponentModel.Description("Background color for status click"),
        System.ComponentModel.Category("Whitemark Properties")]
        public string ColorClickId
        {
            get { return (string)GetValue(ColorClickIdProperty); }
            set { SetValue(ColorClickIdProperty, value); }
        }
        
        // Using a DependencyProperty as the backing store for ColorClickId.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty ColorClickIdProperty =
            System.Windows.DependencyProperty.Register("ColorClickId", typeof(string), typeof(RadioButtonEx), new System.Windows.PropertyMetadata("background_1", new System.Windows.PropertyChangedCallback(OnImageResourceChanged)));
        #endregion 

        #region ColorDisabledId: Background color whitemark ID for status disabled
        /// <summary>
        /// Color key for the disabled brush in WhitemarkColors mode, combined with
        /// ColorDisabledOpacityId. Its default key is the same as ColorCheckedId's, so the disabled
        /// and checked states share a color unless one of them is set.
        /// </summary>
        [System.ComponentModel.Description("Background color for status click"),
        System.ComponentModel.Category("Whitemark Properties")]
        public string ColorDisabledId
        {
            get { return (string)GetValue(ColorDisabledIdProperty); }
            set { SetValue(ColorDisabledIdProperty, value); }
        }
        
        // Using a DependencyProperty as the backing store for ColorDisabledId.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty ColorDisabledIdProperty =
            System.Windows.DependencyProperty.Register("ColorDisabledId", typeof(string), typeof(RadioButtonEx), new System.Windows.PropertyMetadata("COLOR_BTN_DISABLED", new System.Windows.PropertyChangedCallback(OnImageResourceChanged)));
        #endregion 

        #region ColorCheckedId: Background color whitemark ID for checked status
        /// <summary>
        /// Color key for the checked brush in WhitemarkColors mode, combined with
        /// ColorCheckedOpacityId. A change rebuilds only InternalImageChecked in that mode.
        /// </summary>
        [System.ComponentModel.Description("Background color for checked status"),
        System.ComponentModel.Category("Whitemark Properties")]
        public string ColorCheckedId
        {
            get { return (string)GetValue(ColorCheckedIdProperty); }
            set { SetValue(ColorCheckedIdProperty, value); }
        }
        
        // Using a DependencyProperty as the backing store for ColorCheckedId.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty ColorCheckedIdProperty =
            System.Windows.DependencyProperty.Register("ColorCheckedId", typeof(string), typeof(RadioButtonEx), new System.Windows.PropertyMetadata("COLOR_BTN_DISABLED", new System.Windows.PropertyChangedCallback(OnImageResourceChanged)));
        #endregion 

        #region ColorNormalOpacityId: Background color opacity whitemark ID for status normal
        /// <summary>
        /// Key into WhiteMarkData.Opacities. The value found there is used as a fraction and
        /// multiplied by 255, both in refreshBackground and in refreshOpacities when OpacityType is
        /// Whitemark. This property's callback does run refreshBackground, but its name matches
        /// none of the WhitemarkColors checks. The normal brush therefore picks up a new alpha on
        /// the next BackgroundType or ColorNormalId change or on a whitemark refresh.
        /// </summary>
        [System.ComponentModel.Description("Background color opacity for status normal"),
        System.ComponentModel.Category("Whitemark Properties")]
        public string ColorNormalOpacityId
        {
            get { return (string)GetValue(ColorNormalOpacityIdProperty); }
            set { SetValue(ColorNormalOpacityIdProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ColorNormalOpacityId.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty ColorNormalOpacityIdProperty =
            System.Windows.DependencyProperty.Register("ColorNormalOpacityId", typeof(string), typeof(RadioButtonEx), new System.Windows.PropertyMetadata("BUTTON_STATUS_NORMAL", new System.Windows.PropertyChangedCallback(OnImageResourceChanged)));
        #endregion 

        #region ColorOverOpacityId: Background color opacity whitemark ID for status over
        /// <summary>
        /// Opacity key for the mouse-over state, read the same way as ColorNormalOpacityId. It
        /// affects InternalImageMouseOver and, in Whitemark opacity mode, OpacityContentMouseOver.
        /// </summary>
        [System.ComponentModel.Description("Background color opacity for status over"),
        System.ComponentModel.Category("Whitemark Properties")]
        public string ColorOverOpacityId
        {
            get { return (string)GetValue(ColorOverOpacityIdProperty); }
            set { SetValue(ColorOverOpacityIdProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ColorOverOpacityId.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty ColorOverOpacityIdProperty =
            System.Windows.DependencyProperty.Register("ColorOverOpacityId", typeof(string), typeof(RadioButtonEx), new System.Windows.PropertyMetadata("BUTTON_STATUS_OVER", new System.Windows.PropertyChangedCallback(OnImageResourceChanged)));
        #endregion 

        #region ColorClickOpacityId: Background color opacity whitemark ID for status click
        /// <summary>
        /// Opacity key for the pressed state. It affects InternalImageMouseClick and, in Whitemark
        /// opacity mode, OpacityContentMouseClick.
        /// </summary>
        [System.ComponentModel.Description("Background color opacity for status click"),
        System.ComponentModel.Category("Whitemark Properties")]
        public string ColorClickOpacityId
        {
            get { return (string)GetValue(ColorClickOpacityIdProperty); }
            set { SetValue(ColorClickOpacityIdProperty, value); }
        }
        
        // Using a DependencyProperty as the backing store for ColorClickOpacityId.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty ColorClickOpacityIdProperty =
            System.Windows.DependencyProperty.Register("ColorClickOpacityId", typeof(string), typeof(RadioButtonEx), new System.Windows.PropertyMetadata("BUTTON_STATUS_CLICK", new System.Windows.PropertyChangedCallback(OnImageResourceChanged)));
        #endregion 

        #region ColorDisabledOpacityId: Background color opacity whitemark ID for status disabled
        /// <summary>
        /// Opacity key for the disabled state. It shares its default key with the click and checked
        /// opacity keys, so all three states start with the same alpha.
        /// </summary>
        [System.ComponentModel.Description("Background color opacity for status click"),
        System.ComponentModel.Category("Whitemark Properties")]
        public string ColorDisabledOpacityId
        {
            get { return (string)GetValue(ColorDisabledOpacityIdProperty); }
            set { SetValue(ColorDisabledOpacityIdProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ColorDisabledOpacityId.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty ColorDisabledOpacityIdProperty =
            System.Windows.DependencyProperty.Register("ColorDisabledOpacityId", typeof(string), typeof(RadioButtonEx), new System.Windows.PropertyMetadata("BUTTON_STATUS_CLICK", new System.Windows.PropertyChangedCallback(OnImageResourceChanged)));
        #endregion 


        #region ColorCheckedOpacityId: Background color opacity whitemark ID for checked status
        /// <summary>
        /// Opacity key for the checked state, used only by refreshBackground. refreshOpacities has
        /// no checked content opacity.
        /// </summary>
        [System.ComponentModel.Description("Background color opacity for checked status"),
        System.ComponentModel.Category("Whitemark Properties")]
        public string ColorCheckedOpacityId
        {
            get { return (string)GetValue(ColorCheckedOpacityIdProperty); }
            set { SetValue(ColorCheckedOpacityIdProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ColorCheckedOpacityId.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty ColorCheckedOpacityIdProperty =
            System.Windows.DependencyProperty.Register("ColorCheckedOpacityId", typeof(string), typeof(RadioButtonEx), new System.Windows.PropertyMetadata("BUTTON_STATUS_CLICK", new System.Windows.PropertyChangedCallback(OnImageResourceChanged)));
        #endregion 

        #region ImageStatusNormalId: Id of frame to show when mouse is normal
        /// <summary>
        /// Resource id passed to ResourceLoader.GetImageFromId in Images mode. The default of -1
        /// means no image and leaves the current normal brush untouched. This is the only image id
        /// with CoerceImageChange attached, and that callback seeds the over and click ids from
        /// this one.
        /// </summary>
        [System.ComponentModel.Description("The image displayed by the button when the status is normal"),
        System.ComponentModel.Category("Image Properties")]
        public int ImageStatusNormalId
        {
            get { return (int)GetValue(ImageStatusNormalIdProperty); }
            set { SetValue(ImageStatusNormalIdProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ImageStatusNormalId.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty ImageStatusNormalIdProperty =
            System.Windows.DependencyProperty.Register("ImageStatusNormalId", typeof(int), typeof(RadioButtonEx), new System.Windows.PropertyMetadata(-1, new System.Windows.PropertyChangedCallback(OnImageResourceChanged), CoerceImageChange));
        #endregion 

        #region ImageMouseOverId: Id of frame to show when mouse is over
        /// <summary>
        /// Image resource id for the mouse-over brush in Images mode, where -1 means unset. Setting
        /// ImageStatusNormalId first copies that id into this one while this one is still -1.
        /// </summary>
        [System.ComponentModel.Description("The image displayed by the button when mouse is over"),
        System.ComponentModel.Category("Image Properties")]
        public int ImageMouseOverId
        {
            get { return (int)GetValue(ImageMouseOverIdProperty); }
            set { SetValue(ImageMouseOverIdProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ImageMouseOverId.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty ImageMouseOverIdProperty =
            System.Windows.DependencyProperty.Register("ImageMouseOverId", typeof(int), typeof(RadioButtonEx), new System.Windows.PropertyMetadata(-1, new System.Windows.PropertyChangedCallback(OnImageResourceChanged)));
        #endregion 

        #region ImageMouseClickId: Id of frame to show when mouse is clicked
        /// <summary>
        /// Image resource id for the pressed brush in Images mode, where -1 means unset. Like
        /// ImageMouseOverId, it is filled from ImageStatusNormalId while it is still -1.
        /// </summary>
        [System.ComponentModel.Description("The image displayed by the button when mouse is clicked"),
        System.ComponentModel.Category("Image Properties")]
        public int ImageMouseClickId
        {
            get { return (int)GetValue(ImageMouseClickIdProperty); }
            set { SetValue(ImageMouseClickIdProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ImageMouseClickId.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty ImageMouseClickIdProperty =
            System.Windows.DependencyProperty.Register("ImageMouseClickId", typeof(int), typeof(RadioButtonEx), new System.Windows.PropertyMetadata(-1, new System.Windows.PropertyChangedCallback(OnImageResourceChanged)));
        #endregion 

        #region ImageMouseDisabled: Id of frame to show when mouse is disabled
        /// <summary>
        /// Image resource id for the disabled brush in Images mode. It is not seeded from the
        /// normal id, so it stays -1 until it is set explicitly.
        /// </summary>
        [System.ComponentModel.Description("The image displayed by the button when mouse is clicked"),
        System.ComponentModel.Category("Image Properties")]
        public int ImageMouseDisabledId
        {
            get { return (int)GetValue(ImageMouseDisabledIdProperty); }
            set { SetValue(ImageMouseDisabledIdProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ImageMouseDisabledId.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty ImageMouseDisabledIdProperty =
            System.Windows.DependencyProperty.Register("ImageMouseDisabledId", typeof(int), typeof(RadioButtonEx), new System.Windows.PropertyMetadata(-1, new System.Windows.PropertyChangedCallback(OnImageResourceChanged)));
        #endregion 

        #region ImageCheckedId: Id of frame to show when checked
        /// <summary>
        /// Image resource id for the checked brush in Images mode. It is not seeded by
        /// CoerceImageChange, so it stays -1 until it is set.
        /// </summary>
        [System.ComponentModel.Description("The image displayed by the radiobutton is checked"),
        System.ComponentModel.Category("Image Properties")]
        public int ImageCheckedId
        {
            get { return (int)GetValue(ImageCheckedIdProperty); }
            set { SetValue(ImageCheckedIdProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ImageCheckedId.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty ImageCheckedIdProperty =
            System.Windows.DependencyProperty.Register("ImageCheckedId", typeof(int), typeof(RadioButtonEx), new System.Windows.PropertyMetadata(-1, new System.Windows.PropertyChangedCallback(OnImageResourceChanged)));
        #endregion 

        #region UseOpacityInContent: Use opacity in content
        /// <summary>
        /// When false, refreshOpacities sets all four OpacityContent* values to 1. When true, it
        /// derives them from the same per-state opacities used for the background alpha.
        /// </summary>
        [System.ComponentModel.Description("Set enabled the opacity to content"),
        System.ComponentModel.Category("Content Opacities")]
        public bool UseOpacityInContent
        {
            get { return (bool)GetValue(UseOpacityInContentProperty); }
            set { SetValue(UseOpacityInContentProperty, value); }
        }

        // Using a DependencyProperty as the backing store for UseOpacityInContent.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty UseOpacityInContentProperty =
            System.Windows.DependencyProperty.Register("UseOpacityInContent", typeof(bool), typeof(RadioButtonEx), new System.Windows.PropertyMetadata(false, OnRefreshOpacities));
        #endregion 

        #region OpacityContentStatusNormal
        /// <summary>
        /// An output of refreshOpacities rather than an input: each run overwrites it. It also
        /// carries OnRefreshOpacities, so the assignment inside refreshOpacities re-enters that
        /// method once. The nested run assigns the same values, WPF raises no change for an equal
        /// value, and the recursion stops. The value is 0.0 until the first refresh.
        /// </summary>
        [System.ComponentModel.Description("The opacity displayed to the content when mouse is normal"),
        System.ComponentModel.Category("Content Opacities")]
        public double OpacityContentStatusNormal
        {
            get { return (double)GetValue(OpacityContentStatusNormalProperty); }
            set { SetValue(OpacityContentStatusNormalProperty, value); }
        }

        // Using a DependencyProperty as the backing store for OpacityContentStatusNormal.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty OpacityContentStatusNormalProperty =
            System.Windows.DependencyProperty.Register("OpacityContentStatusNormal", typeof(double), typeof(RadioButtonEx), new System.Windows.PropertyMetadata(0.0, OnRefreshOpacities));
        #endregion 

        #region OpacityContentMouseOver
        /// <summary>
        /// Mouse-over content opacity written by refreshOpacities. It follows the same rules as
        /// OpacityContentStatusNormal.
        /// </summary>
        [System.ComponentModel.Description("The opacity displayed to the content when mouse is over"),
        System.ComponentModel.Category("Content Opacities")]
        public double OpacityContentMouseOver
        {
            get { return (double)GetValue(OpacityContentMouseOverProperty); }
            set { SetValue(OpacityContentMouseOverProperty, value); }
        }

        // Using a DependencyProperty as the backing store for OpacityContentMouseOver.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty OpacityContentMouseOverProperty =
            System.Windows.DependencyProperty.Register("OpacityContentMouseOver", typeof(double), typeof(RadioButtonEx), new System.Windows.PropertyMetadata(0.0, OnRefreshOpacities));
        #endregion 

        #region OpacityContentMouseClick
        /// <summary>
        /// Pressed-state content opacity written by refreshOpacities. It follows the same rules as
        /// OpacityContentStatusNormal.
        /// </summary>
        [System.ComponentModel.Description("The opacity displayed to the content when mouse is clicked"),
        System.ComponentModel.Category("Content Opacities")]
        public double OpacityContentMouseClick
        {
            get { return (double)GetValue(OpacityContentMouseClickProperty); }
            set { SetValue(OpacityContentMouseClickProperty, value); }
        }

        // Using a DependencyProperty as the backing store for OpacityContentMouseClick.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty OpacityContentMouseClickProperty =
            System.Windows.DependencyProperty.Register("OpacityContentMouseClick", typeof(double), typeof(RadioButtonEx), new System.Windows.PropertyMetadata(0.0, OnRefreshOpacities));
        #endregion 

        #region OpacityContentMouseDisabled
        /// <summary>
        /// Disabled-state content opacity written by refreshOpacities. It follows the same rules as
        /// OpacityContentStatusNormal.
        /// </summary>
        [System.ComponentModel.Description("The opacity displayed to the content when is disabled"),
        System.ComponentModel.Category("Content Opacities")]
        public double OpacityContentMouseDisabled
        {
            get { return (double)GetValue(OpacityContentMouseDisabledProperty); }
            set { SetValue(OpacityContentMouseDisabledProperty, value); }
        }

        // Using a DependencyProperty as the backing store for OpacityContentMouseDisabled.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty OpacityContentMouseDisabledProperty =
            System.Windows.DependencyProperty.Register("OpacityContentMouseDisabled", typeof(double), typeof(RadioButtonEx), new System.Windows.PropertyMetadata(0.0, OnRefreshOpacities));
        #endregion 
        
        #region OpacityType
        /// <summary>
        /// Direct reads the four DirectOpacity* doubles. Whitemark looks the four opacity keys up
        /// in WhiteMarkData.Opacities.
        /// </summary>
        public enum OpacityTypes
        {
            Direct, Whitemark
        }
        

        /// <summary>
        /// Defaults to Direct, the enum's zero value. A change reruns refreshOpacities, but it has
        /// no effect on the background brushes.
        /// </summary>
        [System.ComponentModel.Description("Opacity type"),
        System.ComponentModel.Category("Image Properties")]
        public OpacityTypes OpacityType
        {
            get { return (OpacityTypes)GetValue(OpacityTypeProperty); }
            set { SetValue(OpacityTypeProperty, value); }
        }

        // Using a DependencyProperty as the backing store for OpacityType.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty OpacityTypeProperty =
            System.Windows.DependencyProperty.Register("OpacityType", typeof(OpacityTypes), typeof(RadioButtonEx), new PropertyMetadata(OnRefreshOpacities));
        #endregion

        #region DirectOpacityStatusNormal
        /// <summary>
        /// Fraction read by refreshOpacities when OpacityType is Direct. It is scaled by 255 and
        /// rounded by Convert.ToByte, which sends halves to the even neighbour, so 0.5 gives 127.5
        /// and becomes 128. A value that leaves the byte range after rounding, such as 1.2 (306),
        /// throws an OverflowException, which refreshOpacities catches and logs. These doubles
        /// affect only content opacities; the DirectColors branch copies its brushes with their own
        /// alpha.
        /// </summary>
        [System.ComponentModel.Description("The opacity displayed by the button when mouse is normal"),
        System.ComponentModel.Category("Direct colors")]
        public double DirectOpacityStatusNormal
        {
            get { return (double)GetValue(DirectOpacityStatusNormalProperty); }
            set { SetValue(DirectOpacityStatusNormalProperty, value); }
        }

        // Using a DependencyProperty as the backing store for DirectOpacityStatusNormal.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty DirectOpacityStatusNormalProperty =
            System.Windows.DependencyProperty.Register("DirectOpacityStatusNormal", typeof(double), typeof(RadioButtonEx), new System.Windows.PropertyMetadata((double)0, OnRefreshOpacities));
        #endregion

        #region DirectOpacityMouseOver
        /// <summary>
        /// Mouse-over fraction for Direct opacity mode, scaled and range-limited like
        /// DirectOpacityStatusNormal.
        /// </summary>
        [System.ComponentModel.Description("The opacity displayed by the button when mouse is over"),
        System.ComponentModel.Category("Direct colors")]
        public double DirectOpacityMouseOver
        {
            get { return (double)GetValue(DirectOpacityMouseOverProperty); }
            set { SetValue(DirectOpacityMouseOverProperty, value); }
        }

        // Using a DependencyProperty as the backing store for DirectOpacityMouseOver.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty DirectOpacityMouseOverProperty =
            System.Windows.DependencyProperty.Register("DirectOpacityMouseOver", typeof(double), typeof(RadioButtonEx), new System.Windows.PropertyMetadata((double)0, OnRefreshOpacities));
        #endregion

        #region DirectOpacityMouseClick
        /// <summary>
        /// Pressed-state fraction for Direct opacity mode, scaled and range-limited like
        /// DirectOpacityStatusNormal.
        /// </summary>
        [System.ComponentModel.Description("The opacity displayed by the button when mouse is clicked"),
        System.ComponentModel.Category("Direct colors")]
        public double DirectOpacityMouseClick
        {
            get { return (double)GetValue(DirectOpacityMouseClickProperty); }
            set { SetValue(DirectOpacityMouseClickProperty, value); }
        }

        // Using a DependencyProperty as the backing store for DirectOpacityMouseClick.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty DirectOpacityMouseClickProperty =
            System.Windows.DependencyProperty.Register("DirectOpacityMouseClick", typeof(double), typeof(RadioButtonEx), new System.Windows.PropertyMetadata((double)0, OnRefreshOpacities));
        #endregion

        #region DirectOpacityMouseDisabled
        /// <summary>
        /// Disabled-state fraction for Direct opacity mode, scaled and range-limited like
        /// DirectOpacityStatusNormal.
        /// </summary>
        [System.ComponentModel.Description("The opacity displayed by the button when is disabled"),
        System.ComponentModel.Category("Direct colors")]
        public double DirectOpacityMouseDisabled
        {
            get { return (double)GetValue(DirectOpacityMouseDisabledProperty); }
            set { SetValue(DirectOpacityMouseDisabledProperty, value); }
        }

        // Using a DependencyProperty as the backing store for DirectOpacityMouseDisabled.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty DirectOpacityMouseDisabledProperty =
            System.Windows.DependencyProperty.Register("DirectOpacityMouseDisabled", typeof(double), typeof(RadioButtonEx), new System.Windows.PropertyMetadata((double)0, OnRefreshOpacities));
        #endregion

        /// <summary>
        /// Runs whenever ImageStatusNormalId is set. It copies the incoming id into the over and
        /// click ids that are still -1, then returns the value unchanged. For example, setting the
        /// normal id to 7 on a fresh control makes over and click 7 as well, and their own
        /// callbacks run refreshBackground. Setting the normal id to 9 afterwards leaves them at 7,
        /// because they are no longer -1. The disabled and checked ids are never seeded.
        /// </summary>
        private static object CoerceImageChange(DependencyObject sender, object value)
        {
            RadioButtonEx b = sender as RadioButtonEx;
            if (b != null)
            {
                if (b.ImageMouseOverId == -1)
                {
                    b.ImageMouseOverId = (int)value;
                }
                if (b.ImageMouseClickId == -1)
                {
                    b.ImageMouseClickId = (int)value;
                }
            }
            return value;
        }
        #region MarginText: Margin of the text
        /// <summary>
        /// Registered without metadata, so it defaults to a zero Thickness and a change runs no
        /// refresh. It is a plain value for whatever reads it.
        /// </summary>
        [System.ComponentModel.Description("Margin of the text"),
        System.ComponentModel.Category("Image Properties")]
        public Thickness MarginText
        {
            get { return (Thickness)GetValue(MarginTextProperty); }
            set { SetValue(MarginTextProperty, value); }
        }

        // Using a DependencyProperty as the backing store for MarginText.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty MarginTextProperty =
            System.Windows.DependencyProperty.Register("MarginText", typeof(Thickness), typeof(RadioButtonEx));
        #endregion 

        #region MarginImage: Margin of the Image
        /// <summary>
        /// Same as MarginText: a zero Thickness by default, with no callback and no effect on the
        /// refresh methods.
        /// </summary>
        [System.ComponentModel.Description("Margin of the Image"),
        System.ComponentModel.Category("Image Properties")]
        public Thickness MarginImage
        {
            get { return (Thickness)GetValue(MarginImageProperty); }
            set { SetValue(MarginImageProperty, value); }
        }
        
        // Using a DependencyProperty as the backing store for MarginImage.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty MarginImageProperty =
            System.Windows.DependencyProperty.Register("MarginImage", typeof(Thickness), typeof(RadioButtonEx));
        #endregion 

        #region ImageStatusNormalWhiteMarkProperty: Image to show when mouse is normal
        /// <summary>
        /// Key passed to WhiteMarkImageConverter in WhitemarkImages mode. The empty default means
        /// no image for this state, and the current brush is kept.
        /// </summary>
        [System.ComponentModel.Description("The image displayed by the button when the status is normal"),
        System.ComponentModel.Category("Whitemark Properties")]
        public string ImageStatusNormalWhiteMark
        {
            get { return (string)GetValue(ImageStatusNormalWhiteMarkProperty); }
            set { SetValue(ImageStatusNormalWhiteMarkProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ImageStatusNormalWhiteMark.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty ImageStatusNormalWhiteMarkProperty =
            System.Windows.DependencyProperty.Register("ImageStatusNormalWhiteMark", typeof(string), typeof(RadioButtonEx), new System.Windows.PropertyMetadata("", new System.Windows.PropertyChangedCallback(OnImageResourceChanged)));
        #endregion 

        #region ImageMouseOverWhiteMarkProperty: Image to show when mouse is over
        /// <summary>
        /// Whitemark image key for the mouse-over brush in WhitemarkImages mode. An empty key skips
        /// the state.
        /// </summary>
        [System.ComponentModel.Description("The image displayed by the button when the status over"),
        System.ComponentModel.Category("Whitemark Properties")]
        public string ImageMouseOverWhiteMark
        {
            get { return (string)GetValue(ImageMouseOverWhiteMarkProperty); }
            set { SetValue(ImageMouseOverWhiteMarkProperty, value); }
        }
        
        // Using a DependencyProperty as the backing store for ImageMouseOverWhiteMark.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty ImageMouseOverWhiteMarkProperty =
            System.Windows.DependencyProperty.Register("ImageMouseOverWhiteMark", typeof(string), typeof(RadioButtonEx), new System.Windows.PropertyMetadata("", new System.Windows.PropertyChangedCallback(OnImageResourceChanged)));
        #endregion 

        #region ImageMouseDisabledWhiteMark: Image to show when mouse is disabled
        /// <summary>
        /// Whitemark image key for the disabled brush in WhitemarkImages mode. An empty key skips
        /// the state.
        /// </summary>
        [System.ComponentModel.Description("The image displayed by the button when the status click"),
        System.ComponentModel.Category("Whitemark Properties")]
        public string ImageMouseDisabledWhiteMark
        {
            get { return (string)GetValue(ImageMouseDisabledWhiteMarkProperty); }
            set { SetValue(ImageMouseDisabledWhiteMarkProperty, value); }
        }
        
        // Using a DependencyProperty as the backing store for ImageMouseDisabledWhiteMark.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty ImageMouseDisabledWhiteMarkProperty =
            System.Windows.DependencyProperty.Register("ImageMouseDisabledWhiteMark", typeof(string), typeof(RadioButtonEx), new System.Windows.PropertyMetadata("", new System.Windows.PropertyChangedCallback(OnImageResourceChanged)));
        #endregion 
        #region ImageMouseClickWhiteMark: Image to show when mouse is clicked
        /// <summary>
        /// Whitemark image key for the pressed brush in WhitemarkImages mode. An empty key skips
        /// the state.
        /// </summary>
        [System.ComponentModel.Description("The image displayed by the button when the status click"),
        System.ComponentModel.Category("Whitemark Properties")]
        public string ImageMouseClickWhiteMark
        {
            get { return (string)GetValue(ImageMouseClickWhiteMarkProperty); }
            set { SetValue(ImageMouseClickWhiteMarkProperty, value); }
        }
        
        // Using a DependencyProperty as the backing store for ImageMouseClickWhiteMark.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty ImageMouseClickWhiteMarkProperty =
            System.Windows.DependencyProperty.Register("ImageMouseClickWhiteMark", typeof(string), typeof(RadioButtonEx), new System.Windows.PropertyMetadata("", new System.Windows.PropertyChangedCallback(OnImageResourceChanged)));
        #endregion 

        #region ImageCheckedWhiteMark: Image to show when checked
        /// <summary>
        /// Whitemark image key for the checked brush in WhitemarkImages mode. An empty key skips
        /// the state.
        /// </summary>
        [System.ComponentModel.Description("The image displayed by the button when the status click"),
        System.ComponentModel.Category("Whitemark Properties")]
        public string ImageCheckedWhiteMark
        {
            get { return (string)GetValue(ImageCheckedWhiteMarkProperty); }
            set { SetValue(ImageCheckedWhiteMarkProperty, value); }
        }
        
        // Using a DependencyProperty as the backing store for ImageCheckedWhiteMark.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty ImageCheckedWhiteMarkProperty =
            System.Windows.DependencyProperty.Register("ImageCheckedWhiteMark", typeof(string), typeof(RadioButtonEx), new System.Windows.PropertyMetadata("", new System.Windows.PropertyChangedCallback(OnImageResourceChanged)));
        #endregion 

        #region InternalImageStatusNormal
        /// <summary>
        /// Computed normal-state brush. In this class only refreshBackground writes it, and
        /// Browsable(false) hides it from the designer. It has no callback, so writing it starts no
        /// further refresh. Its default is null.
        /// </summary>
        [System.ComponentModel.Description("The image displayed by the button when the status is normal"),
        System.ComponentModel.Browsable(false)]
        public System.Windows.Media.Brush InternalImageStatusNormal
        {
            get { return (System.Windows.Media.Brush)GetValue(InternalImageStatusNormalProperty); }
            set { SetValue(InternalImageStatusNormalProperty, value); }
        }

        // Using a DependencyProperty as the backing store for InternalImageStatusNormal.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty InternalImageStatusNormalProperty =
            System.Windows.DependencyProperty.Register("InternalImageStatusNormal", typeof(System.Windows.Media.Brush), typeof(RadioButtonEx), new System.Windows.PropertyMetadata(null));
        #endregion 

        #region InternalImageMouseOver
        /// <summary>
        /// Computed mouse-over brush, written by refreshBackground. With no metadata it defaults to
        /// null.
        /// </summary>
        [System.ComponentModel.Description("The internal image displayed by the button when mouse is over"),
        System.ComponentModel.Browsable(false)]
        public System.Windows.Media.Brush InternalImageMouseOver
        {
            get { return (System.Windows.Media.Brush)GetValue(InternalImageMouseOverProperty); }
            set { SetValue(InternalImageMouseOverProperty, value); }
        }

        // Using a DependencyProperty as the backing store for InternalImageMouseOver.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty InternalImageMouseOverProperty =
            System.Windows.DependencyProperty.Register("InternalImageMouseOver", typeof(System.Windows.Media.Brush), typeof(RadioButtonEx));
        #endregion

        #region InternalImageMouseClick:
        /// <summary>
        /// Computed pressed brush, written by refreshBackground. It defaults to null.
        /// </summary>
        [System.ComponentModel.Description("The internal image displayed by the button when mouse is clicked"),
        System.ComponentModel.Browsable(false)]
        public System.Windows.Media.Brush InternalImageMouseClick
        {
            get { return (System.Windows.Media.Brush)GetValue(InternalImageMouseClickProperty); }
            set { SetValue(InternalImageMouseClickProperty, value); }
        }

        // Using a DependencyProperty as the backing store for InternalImageMouseClick.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty InternalImageMouseClickProperty =
            System.Windows.DependencyProperty.Register("InternalImageMouseClick", typeof(System.Windows.Media.Brush), typeof(RadioButtonEx));
        #endregion

        #region InternalImageMouseDisabled
        /// <summary>
        /// Computed disabled brush, written by refreshBackground. It defaults to null.
        /// </summary>
        [System.ComponentModel.Description("The internal image displayed by the button when mouse is disabled"),
        System.ComponentModel.Browsable(false)]
        public System.Windows.Media.Brush InternalImageMouseDisabled
        {
            get { return (System.Windows.Media.Brush)GetValue(InternalImageMouseDisabledProperty); }
            set { SetValue(InternalImageMouseDisabledProperty, value); }
        }

        // Using a DependencyProperty as the backing store for InternalImageMouseDisabled.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty InternalImageMouseDisabledProperty =
            System.Windows.DependencyProperty.Register("InternalImageMouseDisabled", typeof(System.Windows.Media.Brush), typeof(RadioButtonEx));
        #endregion

        #region InternalImageChecked
        /// <summary>
        /// Computed checked brush, written by refreshBackground. It defaults to null.
        /// </summary>
        [System.ComponentModel.Description("The internal image displayed by the radiobutton is checked"),
        System.ComponentModel.Browsable(false)]
        public System.Windows.Media.Brush InternalImageChecked
        {
            get { return (System.Windows.Media.Brush)GetValue(InternalImageCheckedProperty); }
            set { SetValue(InternalImageCheckedProperty, value); }
        }

        // Using a DependencyProperty as the backing store for InternalImageChecked.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty InternalImageCheckedProperty =
            System.Windows.DependencyProperty.Register("InternalImageChecked", typeof(System.Windows.Media.Brush), typeof(RadioButtonEx));
        #endregion

        #region DirectColorStatusNormal
        /// <summary>
        /// Copied unchanged into InternalImageStatusNormal in DirectColors mode. The null default
        /// is copied too, which leaves that state with a null brush.
        /// </summary>
        [System.ComponentModel.Description("The direct color status normal"),
        System.ComponentModel.Category("Direct colors")]
        public System.Windows.Media.Brush DirectColorStatusNormal
        {
            get { return (System.Windows.Media.Brush)GetValue(DirectColorStatusNormalProperty); }
            set { SetValue(DirectColorStatusNormalProperty, value); }
        }

        // Using a DependencyProperty as the backing store for DirectColorStatusNormal.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty DirectColorStatusNormalProperty =
            System.Windows.DependencyProperty.Register("DirectColorStatusNormal", typeof(System.Windows.Media.Brush), typeof(RadioButtonEx), new System.Windows.PropertyMetadata(null, new System.Windows.PropertyChangedCallback(OnImageResourceChanged)));
        #endregion 

        #region DirectColorMouseOver
        /// <summary>
        /// Copied as-is into InternalImageMouseOver in DirectColors mode, null included.
        /// </summary>
        [System.ComponentModel.Description("The direct color status over"),
        System.ComponentModel.Category("Direct colors")]
        public System.Windows.Media.Brush DirectColorMouseOver
        {
            get { return (System.Windows.Media.Brush)GetValue(DirectColorMouseOverProperty); }
            set { SetValue(DirectColorMouseOverProperty, value); }
        }

        // Using a DependencyProperty as the backing store for DirectColorMouseOver.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty DirectColorMouseOverProperty =
            System.Windows.DependencyProperty.Register("DirectColorMouseOver", typeof(System.Windows.Media.Brush), typeof(RadioButtonEx), new System.Windows.PropertyMetadata(null, new System.Windows.PropertyChangedCallback(OnImageResourceChanged)));
        #endregion 

        #region DirectColorMouseClick
        /// <summary>
        /// Copied as-is into InternalImageMouseClick in DirectColors mode, null included.
        /// </summary>
        [System.ComponentModel.Description("The direct color status over"),
        System.ComponentModel.Category("Direct colors")]
        public System.Windows.Media.Brush DirectColorMouseClick
        {
            get { return (System.Windows.Media.Brush)GetValue(DirectColorMouseClickProperty); }
            set { SetValue(DirectColorMouseClickProperty, value); }
        }

        // Using a DependencyProperty as the backing store for DirectColorMouseClick.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty DirectColorMouseClickProperty =
            System.Windows.DependencyProperty.Register("DirectColorMouseClick", typeof(System.Windows.Media.Brush), typeof(RadioButtonEx), new System.Windows.PropertyMetadata(null, new System.Windows.PropertyChangedCallback(OnImageResourceChanged)));
        #endregion 

        #region DirectColorMouseDisabled
        /// <summary>
        /// Copied as-is into InternalImageMouseDisabled in DirectColors mode, null included.
        /// </summary>
        [System.ComponentModel.Description("The direct color status over"),
        System.ComponentModel.Category("Direct colors")]
        public System.Windows.Media.Brush DirectColorMouseDisabled
        {
            get { return (System.Windows.Media.Brush)GetValue(DirectColorMouseDisabledProperty); }
            set { SetValue(DirectColorMouseDisabledProperty, value); }
        }

        // Using a DependencyProperty as the backing store for DirectColorMouseDisabled.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty DirectColorMouseDisabledProperty =
            System.Windows.DependencyProperty.Register("DirectColorMouseDisabled", typeof(System.Windows.Media.Brush), typeof(RadioButtonEx), new System.Windows.PropertyMetadata(null, new System.Windows.PropertyChangedCallback(OnImageResourceChanged)));
        #endregion 
        #region DirectColorChecked
        /// <summary>
        /// Copied as-is into InternalImageChecked in DirectColors mode, null included.
        /// </summary>
        [System.ComponentModel.Description("The direct color checked status"),
        System.ComponentModel.Category("Direct colors")]
        public System.Windows.Media.Brush DirectColorChecked
        {
            get { return (System.Windows.Media.Brush)GetValue(DirectColorCheckedProperty); }
            set { SetValue(DirectColorCheckedProperty, value); }
        }

        // Using a DependencyProperty as the backing store for DirectColorChecked.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty DirectColorCheckedProperty =
            System.Windows.DependencyProperty.Register("DirectColorChecked", typeof(System.Windows.Media.Brush), typeof(RadioButtonEx), new System.Windows.PropertyMetadata(null, new System.Windows.PropertyChangedCallback(OnImageResourceChanged)));
        #endregion 

        #region CornerRadius: Corner radius of the button
        /// <summary>
        /// Integer radius with a default of 14. Its callback runs refreshBackground, which rebuilds
        /// brushes in the Normal, DirectColors, Images and WhitemarkImages modes. In
        /// WhitemarkColors mode it changes nothing, because the name matches none of that branch's
        /// checks.
        /// </summary>
        [System.ComponentModel.Description("The image displayed by the button when mouse is over"),
        System.ComponentModel.Category("Appearance")]
        public int CornerRadius
        {
            get { return (int)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        // Using a DependencyProperty as the backing store for CornerRadius.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty CornerRadiusProperty =
            System.Windows.DependencyProperty.Register("CornerRadius", typeof(int), typeof(RadioButtonEx), new System.Windows.PropertyMetadata(14, new System.Windows.PropertyChangedCallback(OnImageResourceChanged)));
        #endregion 

        #region Stretch: Image stretch
        /// <summary>
        /// No metadata, so it starts at Stretch.None, the enum's zero value. A change runs no
        /// refresh, and refreshBackground does not copy it onto the ImageBrush objects it creates.
        /// </summary>
        [System.ComponentModel.Description("The image stretch type"),
        System.ComponentModel.Category("Image Properties")]
        public Stretch Stretch
        {
            get { return (Stretch)GetValue(StretchProperty); }
            set { SetValue(StretchProperty, value); }
        }

        // Using a DependencyProperty as the backing store for Stretch.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty StretchProperty =
            System.Windows.DependencyProperty.Register("Stretch", typeof(Stretch), typeof(RadioButtonEx));
        #endregion 

        /// <summary>
        /// Shared static callback for the opacity-related properties. The as-cast yields null for
        /// any other DependencyObject, and then nothing happens. The property name is passed on,
        /// but refreshOpacities recomputes all four values whichever property changed.
        /// </summary>
        private static void OnRefreshOpacities(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            RadioButtonEx but = d as RadioButtonEx;
            if (but != null)
                but.refreshOpacities(e.Property.Name, false);
        }

        /// <summary>
        /// Passes the changed property's registered name so that refreshBackground, in
        /// WhitemarkColors mode, can rebuild only the state tied to that name. refreshAllProperties
        /// is false here, unlike on the whitemark refresh path.
        /// </summary>
        private static void OnImageResourceChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            RadioButtonEx but = d as RadioButtonEx;
            if (but != null)
                but.refreshBackground(e.Property.Name, false);
        }

        /// <summary>
        /// Computes four per-state opacities as bytes, then turns them back into the
        /// OpacityContent* doubles. The inputs are the whitemark opacity table or the
        /// DirectOpacity* values. Both parameters are unused in the body, so every call recomputes
        /// everything.
        /// </summary>
        private void refreshOpacities(string propertyName, bool refreshAllProperties)
        {
            // All four start at 0, and the content step below turns 0 into full opacity. A failed
            // lookup or conversion therefore leaves that state and every later state fully opaque.
            byte opacityStatusNormal = 0;
            byte opacityStatusOver = 0;
            byte opacityStatusClicked = 0;
            byte opacityStatusDisabled = 0;

            if (OpacityType == OpacityTypes.Whitemark)
            {

                // Values are converted in the order normal, over, clicked, disabled. If one lookup
                // or conversion throws, the bytes before it keep their values and the rest stay 0.
                try
                {
                    opacityStatusNormal = Convert.ToByte(GlobalDataModel.Instance.WhiteMarkData.Opacities[ColorNormalOpacityId] * 255);
                    opacityStatusOver = Convert.ToByte(GlobalDataModel.Instance.WhiteMarkData.Opacities[ColorOverOpacityId] * 255);
                    opacityStatusClicked = Convert.ToByte(GlobalDataModel.Instance.WhiteMarkData.Opacities[ColorClickOpacityId] * 255);
                    opacityStatusDisabled = Convert.ToByte(GlobalDataModel.Instance.WhiteMarkData.Opacities[ColorDisabledOpacityId] * 255);
                }
                catch (Exception ex)
                {
                    // The failure is logged at critical level under the "CONFIG_AV" tag, with the
                    // normal-state opacity key added as context, and the method continues with the
                    // partial results.
                    Logger.GetLogger().TraceMessage("CONFIG_AV", Logger.LogLevel.Critical, ex.ToString());
                    Logger.GetLogger().TraceMessage("CONFIG_AV", Logger.LogLevel.Critical, "Error parsing value: " + ColorNormalOpacityId);
                }
            }
            else
            {
                try
                {
                    // Same scaling as the whitemark branch, but from the four DirectOpacity*
                    // doubles. An out-of-range value throws OverflowException in Convert.ToByte
                    // and ends the conversions at that point.
                    opacityStatusNormal = Convert.ToByte(DirectOpacityStatusNormal * 255);
                    opacityStatusOver = Convert.ToByte(DirectOpacityMouseOver * 255);
                    opacityStatusClicked = Convert.ToByte(DirectOpacityMouseClick * 255);
                    opacityStatusDisabled = Convert.ToByte(DirectOpacityMouseDisabled * 255);
                }
                catch (Exception ex)
                {
                    Logger.GetLogger().TraceMessage("CONFIG_AV", Logger.LogLevel.Critical, ex.ToString());
                }
            }

            // A byte of 0 is treated as unset and becomes 1 instead of fully transparent. Any
            // other byte is divided back by 255, so a configured 0.5 goes to 128 and then 128/255
            // ≈ 0.502. The result is quantized to steps of 1/255.
            if (UseOpacityInContent)
            {
                OpacityContentStatusNormal = (opacityStatusNormal > 0) ? (double)opacityStatusNormal / 255 : 1;
                OpacityContentMouseOver = (opacityStatusOver > 0) ? (double)opacityStatusOver / 255 : 1;
                OpacityContentMouseClick = (opacityStatusClicked > 0) ? (double)opacityStatusClicked / 255 : 1;
                OpacityContentMouseDisabled = (opacityStatusDisabled > 0) ? (double)opacityStatusDisabled / 255 : 1;
            }
            else
            {
                // Content opacity is turned off: every state is fully opaque whatever the opacity
                // settings say.
                OpacityContentStatusNormal = 1;
                OpacityContentMouseOver = 1;
                OpacityContentMouseClick = 1;
                OpacityContentMouseDisabled = 1;
            }
        }

        /// <summary>
        /// Rebuilds the Internal* brushes for the mode selected by BackgroundType. Only the
        /// WhitemarkColors branch looks at propertyName and refreshAllProperties. The DirectColors,
        /// Images and WhitemarkImages branches, and the Normal copy, always redo all their states.
        /// A state a branch cannot fill keeps its previous brush.
        /// </summary>
        private void refreshBackground(string propertyName, bool refreshAllProperties)
        {
            // Copies the current Background into all five states. Background carries no callback
            // in this class, so a later Background change reaches these brushes only on the next
            // refresh started by another property or by a whitemark refresh.
            if (BackgroundType == BackgroundTypes.Normal)
            {
                InternalImageStatusNormal = this.Background;
                InternalImageMouseOver = this.Background;
                InternalImageMouseClick = this.Background;
                InternalImageMouseDisabled = this.Background;
                InternalImageChecked = this.Background;
            }
            // Starts a separate if/else chain. Normal was handled above and matches none of the
            // branches below.
            if (BackgroundType == BackgroundTypes.WhitemarkColors)
            {
                // Each state is rebuilt only when the mode itself changed, that state's own color
                // key changed, or a full refresh was requested. For example, setting ColorOverId
                // rebuilds InternalImageMouseOver alone.
                if ((propertyName == BackgroundTypeProperty.Name || propertyName == ColorNormalIdProperty.Name) || refreshAllProperties)
                {
                    // The empty catch covers a missing color or opacity key, a null brush, and an
                    // opacity that overflows a byte after scaling. In each case the previous brush
                    // for this state stays and nothing is logged.
                    try
                    {
                        Brush b = GlobalDataModel.Instance.WhiteMarkData.Colors[ColorNormalId];
                        // The stored opacity fraction becomes the alpha byte. For example, 0.25 ×
                        // 255 = 63.75, which rounds to 64.
                        byte alpha = Convert.ToByte(GlobalDataModel.Instance.WhiteMarkData.Opacities[ColorNormalOpacityId] * 255);
                        // SetAlphaToBrush returns a new solid brush, so the shared brush in
                        // WhiteMarkData.Colors is not changed by this control.
                        InternalImageStatusNormal = SetAlphaToBrush(alpha, b);
                    }
                    catch (Exception ex)
                    {
                    }
                }

                // Mouse-over state: same lookup as above, using ColorOverId and
                // ColorOverOpacityId.
                if ((propertyName == BackgroundTypeProperty.Name || propertyName == ColorOverIdProperty.Name) || refreshAllProperties)
                {
                    try
                    {
                        Brush b = GlobalDataModel.Instance.WhiteMarkData.Colors[ColorOverId];
                        byte alpha = Convert.ToByte(GlobalDataModel.Instance.WhiteMarkData.Opacities[ColorOverOpacityId] * 255);
                        InternalImageMouseOver = SetAlphaToBrush(alpha, b);
                    }
                    catch (Exception ex)
                    {
                    }
                }
                // Pressed state: uses ColorClickId and ColorClickOpacityId.
                if ((propertyName == BackgroundTypeProperty.Name || propertyName == ColorClickIdProperty.Name) || refreshAllProperties)
                {
                    try
                    {
                        Brush b = GlobalDataModel.Instance.WhiteMarkData.Colors[ColorClickId];
                        byte alpha = Convert.ToByte(GlobalDataModel.Instance.WhiteMarkData.Opacities[ColorClickOpacityId] * 255);
                        InternalImageMouseClick = SetAlphaToBrush(alpha, b);
                    }
                    catch (Exception ex)
                    {
                    }
                }
                // Disabled state: uses ColorDisabledId and ColorDisabledOpacityId.
                if ((propertyName == BackgroundTypeProperty.Name || propertyName == ColorDisabledIdProperty.Name) || refreshAllProperties)
                {
                    try
                    {
                        Brush b = GlobalDataModel.Instance.WhiteMarkData.Colors[ColorDisabledId];
                        byte alpha = Convert.ToByte(GlobalDataModel.Instance.WhiteMarkData.Opacities[ColorDisabledOpacityId] * 255);
                        InternalImageMouseDisabled = SetAlphaToBrush(alpha, b);
                    }
                    catch (Exception ex)
                    {
                    }
                }
                // Checked state: uses ColorCheckedId and ColorCheckedOpacityId.
                if ((propertyName == BackgroundTypeProperty.Name || propertyName == ColorCheckedIdProperty.Name) || refreshAllProperties)
                {
                    try
                    {
                        Brush b = GlobalDataModel.Instance.WhiteMarkData.Colors[ColorCheckedId];
                        byte alpha = Convert.ToByte(GlobalDataModel.Instance.WhiteMarkData.Opacities[ColorCheckedOpacityId] * 255);
                        InternalImageChecked = SetAlphaToBrush(alpha, b);
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
            else if (BackgroundType == BackgroundTypes.DirectColors)
            {
                // Any change routed here copies all five direct brushes at once, nulls included,
                // whichever property triggered the refresh. The brushes are assigned as they are,
                // without any alpha adjustment.
                try
                {
                    InternalImageMouseDisabled = DirectColorMouseDisabled;
                    InternalImageMouseClick = DirectColorMouseClick;
                    InternalImageMouseOver = DirectColorMouseOver;
                    InternalImageStatusNormal = DirectColorStatusNormal;
                    InternalImageChecked = DirectColorChecked;
                }
                catch (Exception ex)
                {
                }
            }
            else if (BackgroundType == BackgroundTypes.Images)
            {
                // -1 is the unset marker from the property defaults. For an unset id, the state
                // keeps its existing brush.
                if (!(ImageStatusNormalId == -1))
                {
                    // Each state gets a fresh ImageBrush, so no two states share a brush instance.
                    ImageBrush imgBrushNormal = new ImageBrush();
                    ResourceLoader.ImageType imgTypeNormal;
                    // GetImageFromId also reports the kind of image. Vectorial results are skipped
                    // and the state brush is left unchanged. Any other result is cast with as, so
                    // a result that is not a BitmapFrame produces a brush with a null ImageSource.
                    var imgNormal = ResourceLoader.GetDefaultResourceInstance().GetImageFromId(ImageStatusNormalId, out imgTypeNormal);
                    if (imgTypeNormal != ResourceLoader.ImageType.Vectorial)
                    {
                        imgBrushNormal.ImageSource = imgNormal as BitmapFrame;
                        InternalImageStatusNormal = imgBrushNormal;
                    }
                }
                // Mouse-over image: same load-and-wrap steps as the normal state. This id may have
                // been seeded from ImageStatusNormalId by CoerceImageChange.
                if (!(ImageMouseOverId == -1))
                {
                    ImageBrush imgBrushOver = new ImageBrush();
                    ResourceLoader.ImageType imgTypeOver;
                    var imgOver = ResourceLoader.GetDefaultResourceInstance().GetImageFromId(ImageMouseOverId, out imgTypeOver);
                    if (imgTypeOver != ResourceLoader.ImageType.Vectorial)
                    {
                        imgBrushOver.ImageSource = imgOver as BitmapFrame;
                        InternalImageMouseOver = imgBrushOver;
                    }
                }
                // Pressed image: same steps as above, and it may also have been seeded from the
                // normal id.
                if (!(ImageMouseClickId == -1))
                {
                    ImageBrush imgBrushClick = new ImageBrush();
                    ResourceLoader.ImageType imgTypeClick;
                    var imgClick = ResourceLoader.GetDefaultResourceInstance().GetImageFromId(ImageMouseClickId, out imgTypeClick);
                    if (imgTypeClick != ResourceLoader.ImageType.Vectorial)
                    {
                        imgBrushClick.ImageSource = imgClick as BitmapFrame;
                        InternalImageMouseClick = imgBrushClick;
                    }
                }
                // Disabled image: same steps as above. It is loaded only when this id was set
                // explicitly.
                if (!(ImageMouseDisabledId == -1))
                {
                    ImageBrush imgBrushDis = new ImageBrush();
                    ResourceLoader.ImageType imgTypeDis;
                    var imgDis = ResourceLoader.GetDefaultResourceInstance().GetImageFromId(ImageMouseDisabledId, out imgTypeDis);
                    if (imgTypeDis != ResourceLoader.ImageType.Vectorial)
                    {
                        imgBrushDis.ImageSource = imgDis as BitmapFrame;
                        InternalImageMouseDisabled = imgBrushDis;
                    }
                }
                // Checked image: same steps as above. It is loaded only when this id was set
                // explicitly.
                if (!(ImageCheckedId == -1))
                {
                    ImageBrush imgBrushChk = new ImageBrush();
                    ResourceLoader.ImageType imgTypeChecked;
                    var imgChk = ResourceLoader.GetDefaultResourceInstance().GetImageFromId(ImageCheckedId, out imgTypeChecked);
                    if (imgTypeChecked != ResourceLoader.ImageType.Vectorial)
                    {
                        imgBrushChk.ImageSource = imgChk as BitmapFrame;
                        InternalImageChecked = imgBrushChk;
                    }
                }
            }
            else if (BackgroundType == BackgroundTypes.WhitemarkImages)
            {
                // One converter instance serves all five lookups. Each whitemark key is passed as
                // the third argument of Convert, and the other three arguments are null.
                WhiteMarkImageConverter converter = new WhiteMarkImageConverter();
                // An empty key skips the state and keeps its current brush. The converter's result
                // is cast with as, so anything other than a BitmapFrame gives a brush with no
                // image.
                if (ImageStatusNormalWhiteMark.Length > 0)
                {
                    ImageBrush imgBrushNormal = new ImageBrush();
                    imgBrushNormal.ImageSource = converter.Convert(null, null, ImageStatusNormalWhiteMark, null) as BitmapFrame;
                    InternalImageStatusNormal = imgBrushNormal;
                }
                if (ImageMouseOverWhiteMark.Length > 0)
                {
                    ImageBrush imgBrushOver = new ImageBrush();
                    imgBrushOver.ImageSource = converter.Convert(null, null, ImageMouseOverWhiteMark, null) as BitmapFrame;
                    InternalImageMouseOver = imgBrushOver;
                }
                if (ImageMouseClickWhiteMark.Length > 0)
                {
                    ImageBrush imgBrushClick = new ImageBrush();
                    imgBrushClick.ImageSource = converter.Convert(null, null, ImageMouseClickWhiteMark, null) as BitmapFrame;
                    InternalImageMouseClick = imgBrushClick;
                }
                // Disabled state: same conversion as the others, written to
                // InternalImageMouseDisabled.
                if (ImageMouseDisabledWhiteMark.Length > 0)
                {
                    ImageBrush imgBrushClick = new ImageBrush();
                    imgBrushClick.ImageSource = converter.Convert(null, null, ImageMouseDisabledWhiteMark, null) as BitmapFrame;
                    InternalImageMouseDisabled = imgBrushClick;
                }
                // Checked state: same conversion, written to InternalImageChecked.
                if (ImageCheckedWhiteMark.Length > 0)
                {
                    ImageBrush imgBrushClick = new ImageBrush();
                    imgBrushClick.ImageSource = converter.Convert(null, null, ImageCheckedWhiteMark, null) as BitmapFrame;
                    InternalImageChecked = imgBrushClick;
                }
            }
        }
        
        /// <summary>
        /// Builds a new SolidColorBrush from the input brush's red, green and blue with the given
        /// alpha, which replaces the original alpha instead of scaling it. For example, a #FF3366CC
        /// brush with alpha 128 becomes #803366CC. The color is read through
        /// SolidColorBrush.ColorProperty with GetValue, and the input brush is not modified. A null
        /// brush throws NullReferenceException, which the callers in refreshBackground catch.
        /// </summary>
        public static Brush SetAlphaToBrush(byte alpha, Brush brush)
        {
            var a = ((Color)brush.GetValue(SolidColorBrush.ColorProperty)).A;
            var g = ((Color)brush.GetValue(SolidColorBrush.ColorProperty)).G;
            var r = ((Color)brush.GetValue(SolidColorBrush.ColorProperty)).R;
            var b = ((Color)brush.GetValue(SolidColorBrush.ColorProperty)).B;
            return new SolidColorBrush(Color.FromArgb(alpha, r, g, b));
        }
    }
}
