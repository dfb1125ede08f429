/*
 * A WPF button that keeps four per-state background brushes (normal, mouse over, click, disabled)
 * in its Internal* dependency properties and recomputes them whenever a property registered with
 * OnImageResourceChanged changes. The work is done in refreshBackground. It first turns four
 * opacities into bytes, taken either by key from the global white-mark data or from the
 * DirectOpacity* doubles. It then fills the brushes from the plain Background, white-mark colours,
 * direct brushes, images loaded by integer id (vector images go to the InternalImageSvg*
 * properties) or white-mark image keys, as BackgroundType selects. While loaded, the control
 * listens to the global white-mark data and runs a full refresh when it reports
 * WhiteMarkRefreshed; a recorded refresh version lets Loaded catch up on refreshes missed while
 * unloaded. GlobalDataModel.Instance and its WhiteMarkData are state shared by every instance, and
 * the white-mark modes read them without null checks.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BridaRex.Utils;
using System.Windows.Media.Imaging;
using System.IO;
using Svg2Xaml;
using BridaRex.Converters;
using System.ComponentModel.Design;
using BridaRex.Models;

namespace BridaRex.Controls {
        /// <summary>
        /// Complex control, it is a button with several states for preview (normal, mouse over, click, mouse disabled)
        /// Allow directly create the button indicating the image, or colors. Also supports image from the 
        ///     white label with the image converters.
        /// </summary>
    public class ImageButton : Button {
        /// <summary>
        /// Each value maps to one branch of refreshBackground that writes the Internal* brushes;
        /// changing BackgroundType at run time reruns that method through the change callback of
        /// BackgroundTypeProperty.
        /// </summary>
        public enum BackgroundTypes {
            /// <summary>
            /// Copies the control's current Background into all four state brushes, so every state
            /// looks alike and the computed opacities only reach the content opacity properties.
            /// </summary>
            Normal,//Use the background property
			/// <summary>
			/// Resolved per state from the integer Image*Id properties through ResourceLoader; an
			/// id of -1 skips that state, which keeps whatever brush an earlier pass left.
			/// </summary>
			Images,//Use a color background indicating the images through imageId parameters
			/// <summary>
			/// All four brushes are rebuilt from the DirectColor* brushes and the computed alpha on
			/// every call, whatever property changed.
			/// </summary>
			DirectColors,//Use the color directly
            /// <summary>
            /// Brushes come from WhiteMarkData.Colors by the Color*Id keys and are rebuilt only for
            /// the states whose inputs changed, unless a full refresh is requested.
            /// </summary>
            WhitemarkColors,//Use the color indicating the colorId parameters
			/// <summary>
			/// Keys come from the *WhiteMark string properties and are turned into bitmaps by
			/// WhiteMarkImageConverter; an empty key leaves that state untouched.
			/// </summary>
			WhitemarkImages, //Indicate the image directly
		}
        /// <summary>
        /// Chooses where refreshBackground reads the four opacities: Direct uses the DirectOpacity*
        /// doubles, Whitemark looks up the Color*OpacityId keys in WhiteMarkData.Opacities. Either
        /// way a fraction is scaled by 255 into a byte.
        /// </summary>
        public enum OpacityTypes {
            Direct,
            Whitemark
        }
        
        /// <summary>
        /// A change reruns refreshBackground with this property's name, which the WhitemarkColors
        /// branch accepts for all four states, so switching into that mode always performs every
        /// colour lookup.
        /// </summary>
        public static readonly DependencyProperty BackgroundTypeProperty = DependencyProperty.Register("BackgroundType", typeof(BackgroundTypes), typeof(ImageButton),
            new PropertyMetadata(new PropertyChangedCallback(OnImageResourceChanged)));
        /// <summary>
        /// refreshBackground reads this value first, before any brush is built, to decide where the
        /// four opacity bytes come from.
        /// </summary>
        public static readonly DependencyProperty OpacityTypeProperty = DependencyProperty.Register("OpacityType", typeof(OpacityTypes), typeof(ImageButton),
            new PropertyMetadata(new PropertyChangedCallback(OnImageResourceChanged)));            

        /// <summary>
        /// No change callback and never read by refreshBackground, so setting it reruns nothing in
        /// this class; the default is the grey RGB(204, 204, 204).
        /// </summary>
        public static readonly DependencyProperty BorderDisableColorProperty = DependencyProperty.Register("BorderDisableColor", typeof(SolidColorBrush), typeof(ImageButton),
            new PropertyMetadata(new SolidColorBrush(Color.FromRgb(204, 204, 204))));
        /// <summary>
        /// Default is a zero Thickness on all sides; like BorderDisableColor it has no callback and
        /// refreshBackground ignores it.
        /// </summary>
        public static readonly DependencyProperty BorderThickessDisableProperty = DependencyProperty.Register("BorderThickessDisable", typeof(Thickness), typeof(ImageButton),
            new PropertyMetadata(new Thickness()));
        

        /// <summary>
        /// Key into WhiteMarkData.Colors for the normal state, used only under WhitemarkColors.
        /// Normal, over and click all default to COLOR_ACCENT, so unless set they start from the
        /// same colour and differ only by alpha.
        /// </summary>
        public static readonly DependencyProperty ColorNormalIdProperty = DependencyProperty.Register("ColorNormalId", typeof(string), typeof(ImageButton),
            new PropertyMetadata("COLOR_ACCENT", new PropertyChangedCallback(OnImageResourceChanged)));
        public static readonly DependencyProperty ColorOverIdProperty = DependencyProperty.Register("ColorOverId", typeof(string), typeof(ImageButton),
            new PropertyMetadata("COLOR_ACCENT", new PropertyChangedCallback(OnImageResourceChanged)));
        public static readonly DependencyProperty ColorClickIdProperty = DependencyProperty.Register("ColorClickId", typeof(string), typeof(ImageButton), 
            new PropertyMetadata("COLOR_ACCENT", new PropertyChangedCallback(OnImageResourceChanged)));
        /// <summary>
        /// Disabled state key, defaulting to COLOR_BTN_DISABLED; only read under WhitemarkColors
        /// when its own name, BackgroundType or DirectOpacityMouseDisabled changes, or on a full
        /// refresh.
        /// </summary>
        public static readonly DependencyProperty ColorDisabledIdProperty = DependencyProperty.Register("ColorDisabledId", typeof(string), typeof(ImageButton),
            new PropertyMetadata("COLOR_BTN_DISABLED", new PropertyChangedCallback(OnImageResourceChanged)));
        /// <summary>
        /// Key into WhiteMarkData.Opacities, read only when OpacityType is Whitemark. The stored
        /// fraction is multiplied by 255: 0.5 gives 127.5, which Convert.ToByte rounds to the even
        /// 128.
        /// </summary>
        public static readonly DependencyProperty ColorNormalOpacityIdProperty = DependencyProperty.Register("ColorNormalOpacityId", typeof(string), typeof(ImageButton),
             new PropertyMetadata("BUTTON_STATUS_NORMAL", new PropertyChangedCallback(OnImageResourceChanged)));
        public static readonly DependencyProperty ColorOverOpacityIdProperty = DependencyProperty.Register("ColorOverOpacityId", typeof(string), typeof(ImageButton),
             new PropertyMetadata("BUTTON_STATUS_OVER", new PropertyChangedCallback(OnImageResourceChanged)));
        public static readonly DependencyProperty ColorClickOpacityIdProperty = DependencyProperty.Register("ColorClickOpacityId", typeof(string), typeof(ImageButton),
            new PropertyMetadata("BUTTON_STATUS_CLICK", new PropertyChangedCallback(OnImageResourceChanged)));
        /// <summary>
        /// Defaults to the same key as the click state, BUTTON_STATUS_CLICK, so unless it is set
        /// the disabled and click states share one opacity.
        /// </summary>
        public static readonly DependencyProperty ColorDisabledOpacityIdProperty = DependencyProperty.Register("ColorDisabledOpacityId", typeof(string), typeof(ImageButton),
            new PropertyMetadata("BUTTON_STATUS_CLICK", new PropertyChangedCallback(OnImageResourceChanged)));
        
        /// <summary>
        /// Only this image id has a coerce callback. CoerceImageChange uses it to seed the over and
        /// click ids, and -1 means that state has no image in the Images branch.
        /// </summary>
        public static readonly DependencyProperty ImageStatusNormalIdProperty = DependencyProperty.Register("ImageStatusNormalId", typeof(int), typeof(ImageButton),
            new PropertyMetadata(-1, new PropertyChangedCallback(OnImageResourceChanged), new CoerceValueCallback(CoerceImageChange))
         );
        /// <summary>
        /// Stays -1 until set directly or seeded from ImageStatusNormalId by coercion while it is
        /// still -1.
        /// </summary>
        public static readonly DependencyProperty ImageMouseOverIdProperty = DependencyProperty.Register("ImageMouseOverId", typeof(int), typeof(ImageButton),
            new PropertyMetadata(-1, new PropertyChangedCallback(OnImageResourceChanged)));
        public static readonly DependencyProperty ImageMouseClickIdProperty = DependencyProperty.Register("ImageMouseClickId", typeof(int), typeof(ImageButton),
             new PropertyMetadata(-1, new PropertyChangedCallback(OnImageResourceChanged)));
        /// <summary>
        /// Coercion never seeds this id, so the disabled image stays absent (-1) unless it is set
        /// explicitly.
        /// </summary>
        public static readonly DependencyProperty ImageMouseDisabledIdProperty = DependencyProperty.Register("ImageMouseDisabledId", typeof(int), typeof(ImageButton),
             new PropertyMetadata(-1, new PropertyChangedCallback(OnImageResourceChanged)));

        /// <summary>
        /// Registered without metadata: the default is a zero Thickness, there is no callback, and
        /// refreshBackground never reads it.
        /// </summary>
        public static readonly DependencyProperty MarginTextProperty = DependencyProperty.Register("MarginText", typeof(Thickness), typeof(ImageButton));
        /// <summary>
        /// Same as MarginText: a plain value with no refresh behaviour attached.
        /// </summary>
        public static readonly DependencyProperty MarginImageProperty = DependencyProperty.Register("MarginImage", typeof(Thickness), typeof(ImageButton));

        /// <summary>
        /// White-mark image key for the normal state under WhitemarkImages; the empty-string
        /// default makes that branch skip the state.
        /// </summary>
        public static readonly DependencyProperty ImageStatusNormalWhiteMarkProperty = DependencyProperty.Register("ImageStatusNormalWhiteMark", typeof(string), typeof(ImageButton),
            new PropertyMetadata("", new PropertyChangedCallback(OnImageResourceChanged)));
        public static readonly DependencyProperty ImageMouseOverWhiteMarkProperty = DependencyProperty.Register("ImageMouseOverWhiteMark", typeof(string), typeof(ImageButton),
            new PropertyMetadata("", new PropertyChangedCallback(OnImageResourceChanged)));
        public static readonly DependencyProperty ImageMouseDisabledWhiteMarkProperty = DependencyProperty.Register("ImageMouseDisabledWhiteMark", typeof(string), typeof(ImageButton),
            new PropertyMetadata("", new PropertyChangedCallback(OnImageResourceChanged)));
        public static readonly DependencyProperty ImageMouseClickWhiteMarkProperty = DependencyProperty.Register("ImageMouseClickWhiteMark", typeof(string), typeof(ImageButton),
            new PropertyMetadata("", new PropertyChangedCallback(OnImageResourceChanged)));
        

        /// <summary>
        /// Output slot for the normal state, written only by refreshBackground. It has no change
        /// callback, so writing it from there does not re-enter refreshBackground.
        /// </summary>
        public static readonly DependencyProperty InternalImageStatusNormalProperty = DependencyProperty.Register("InternalImageStatusNormal", typeof(Brush), typeof(ImageButton),
            new PropertyMetadata(null));
        /// <summary>
        /// Receives the DrawingImage built from a vector resource in the Images branch. The same
        /// step sets InternalImageStatusNormal to fully transparent, so a drawing and a visible
        /// brush are not both produced for one state.
        /// </summary>
        public static readonly DependencyProperty InternalImageSvgStatusNormalProperty = DependencyProperty.Register("InternalImageSvgStatusNormal", typeof(Object), typeof(ImageButton),
           new PropertyMetadata(null));

        /// <summary>
        /// Registered without metadata, so it starts as null until refreshBackground writes it.
        /// </summary>
        public static readonly DependencyProperty InternalImageMouseOverProperty = DependencyProperty.Register("InternalImageMouseOver", typeof(Brush), typeof(ImageButton));
        public static readonly DependencyProperty InternalImageSvgMouseOverProperty = DependencyProperty.Register("InternalImageSvgMouseOver", typeof(Object), typeof(ImageButton),
           new PropertyMetadata(null));

        /// <summary>
        /// Click output brush with null default; written by each branch of refreshBackground except
        /// when the click id or click white-mark key is unset.
        /// </summary>
        public static readonly DependencyProperty InternalImageMouseClickProperty = DependencyProperty.Register("InternalImageMouseClick", typeof(Brush), typeof(ImageButton));
        public static readonly DependencyProperty InternalImageSvgMouseClickProperty = DependencyProperty.Register("InternalImageSvgMouseClick", typeof(Object), typeof(ImageButton));
        public static readonly DependencyProperty InternalImageMouseDisabledProperty = DependencyProperty.Register("InternalImageMouseDisabled", typeof(Brush), typeof(ImageButton));
        /// <summary>
        /// Disabled SVG output; written only when ImageMouseDisabledId is set and its resource is
        /// vectorial.
        /// </summary>
        public static readonly DependencyProperty InternalImageSvgMouseDisabledProperty = DependencyProperty.Register("InternalImageSvgMouseDisabled", typeof(Object), typeof(ImageButton));

        /// <summary>
        /// The default, transparent black with all four channels 0, is the exact value
        /// refreshBackground treats as "do not recolour", so SVGs load unmodified. It has no change
        /// callback, so a new value only affects drawings on the next refreshBackground run.
        /// </summary>
        public static readonly DependencyProperty ApplyColorToSvgProperty = DependencyProperty.Register("ApplyColorToSvg", typeof(Brush), typeof(ImageButton),
           new PropertyMetadata(new SolidColorBrush(Color.FromArgb(0, 0, 0, 0))));

        /// <summary>
        /// Used only under DirectColors. The null default is passed to ImageUtils.SetAlphaToBrush
        /// unchanged together with the computed alpha byte.
        /// </summary>
        public static readonly DependencyProperty DirectColorStatusNormalProperty = DependencyProperty.Register("DirectColorStatusNormal", typeof(Brush), typeof(ImageButton),
            new PropertyMetadata(null, new PropertyChangedCallback(OnImageResourceChanged)));
        public static readonly DependencyProperty DirectColorMouseOverProperty = DependencyProperty.Register("DirectColorMouseOver", typeof(Brush), typeof(ImageButton),
            new PropertyMetadata(null, new PropertyChangedCallback(OnImageResourceChanged)));
        public static readonly DependencyProperty DirectColorMouseClickProperty = DependencyProperty.Register("DirectColorMouseClick", typeof(Brush), typeof(ImageButton),
            new PropertyMetadata(null, new PropertyChangedCallback(OnImageResourceChanged)));
        public static readonly DependencyProperty DirectColorMouseDisabledProperty = DependencyProperty.Register("DirectColorMouseDisabled", typeof(Brush), typeof(ImageButton),
            new PropertyMetadata(null, new PropertyChangedCallback(OnImageResourceChanged)));

        /// <summary>
        /// Read only when OpacityType is Direct. The 0.0 default yields byte 0, which raster images
        /// and content opacity treat as full opacity 1.
        /// </summary>
        public static readonly DependencyProperty DirectOpacityStatusNormalProperty = DependencyProperty.Register("DirectOpacityStatusNormal", typeof(double), typeof(ImageButton),
            new PropertyMetadata(0.0, new PropertyChangedCallback(OnImageResourceChanged)));
        public static readonly DependencyProperty DirectOpacityMouseOverProperty = DependencyProperty.Register("DirectOpacityMouseOver", typeof(double), typeof(ImageButton),
            new PropertyMetadata(0.0, new PropertyChangedCallback(OnImageResourceChanged)));
        public static readonly DependencyProperty DirectOpacityMouseClickProperty = DependencyProperty.Register("DirectOpacityMouseClick", typeof(double), typeof(ImageButton),
            new PropertyMetadata(0.0, new PropertyChangedCallback(OnImageResourceChanged)));
        public static readonly DependencyProperty DirectOpacityMouseDisabledProperty = DependencyProperty.Register("DirectOpacityMouseDisabled", typeof(double), typeof(ImageButton),
            new PropertyMetadata(0.0, new PropertyChangedCallback(OnImageResourceChanged)));

        /// <summary>
        /// Has the refresh callback even though refreshBackground does not read it, so each change
        /// reruns the computation for the current BackgroundType.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(int), typeof(ImageButton),
            new PropertyMetadata(0, new PropertyChangedCallback(OnImageResourceChanged)));

        /// <summary>
        /// When true, refreshBackground copies the four state opacities into the OpacityContent*
        /// properties; when false it forces them all to 1.0.
        /// </summary>
        public static readonly DependencyProperty UseOpacityInContentProperty = DependencyProperty.Register("UseOpacityInContent", typeof(bool), typeof(ImageButton),
            new PropertyMetadata(false, new PropertyChangedCallback(OnImageResourceChanged)));

        /// <summary>
        /// The 0.0 default is replaced on the first refreshBackground run. This property carries
        /// the refresh callback, so a changed value re-enters refreshBackground, as described at
        /// the content opacity step.
        /// </summary>
        public static readonly DependencyProperty OpacityContentStatusNormalProperty = DependencyProperty.Register("OpacityContentStatusNormal", typeof(double), typeof(ImageButton),
           new PropertyMetadata(0.0, new PropertyChangedCallback(OnImageResourceChanged)));
        public static readonly DependencyProperty OpacityContentMouseOverProperty = DependencyProperty.Register("OpacityContentMouseOver", typeof(double), typeof(ImageButton),
            new PropertyMetadata(0.0, new PropertyChangedCallback(OnImageResourceChanged)));
        public static readonly DependencyProperty OpacityContentMouseClickProperty = DependencyProperty.Register("OpacityContentMouseClick", typeof(double), typeof(ImageButton),
            new PropertyMetadata(0.0, new PropertyChangedCallback(OnImageResourceChanged)));
        public static readonly DependencyProperty OpacityContentMouseDisabledProperty = DependencyProperty.Register("OpacityContentMouseDisabled", typeof(double), typeof(ImageButton),
            new PropertyMetadata(0.0, new PropertyChangedCallback(OnImageResourceChanged)));       

        static ImageButton() {
            // Makes WPF look up a style keyed by the ImageButton type instead of using Button's
            // default style; without it the control is drawn with the plain Button template and
            // ignores the Internal* properties.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageButton), new FrameworkPropertyMetadata(typeof(ImageButton)));
        }

        /// <summary>
        /// Constructor
        /// </summary>
		public ImageButton() {
            // Subscribing in Loaded and unsubscribing in Unloaded means the global white-mark
            // source holds a delegate to this control only while it is in the visual tree.
            Loaded += ImageButton_Loaded;
            Unloaded += ImageButton_Unloaded;
        }

        //Flag when the control is subscribed to the white mark changed event. Avoiding subscribe more that one time
        private bool subscribeToWhiteLabelChange = false;
        //White mark source currently subscribed. Used only for disconnect when unloaded
        private INotifyPropertyChanged subscribedWhiteMarkSource = null;
        //Last applied white mark refresh version. Starts at -1 so the first Loaded pass always refreshes
        private int lastWhiteMarkVersion = -1;

        //Subscribe to changes in the white mark data, only subscribe is done when the control is loaded
        private void ImageButton_Loaded(object sender, RoutedEventArgs e) {
            // Only reacts to this control's own Loaded, never one forwarded from another sender.
            if (sender == this) {
                // If the global model or its data is missing, or the data does not implement
                // INotifyPropertyChanged, nothing is subscribed. SyncWhiteMarkState still runs
                // below and returns early when the data is missing.
                var newSource = (GlobalDataModel.Instance?.WhiteMarkData) as INotifyPropertyChanged;
                // Comparing against the stored source makes repeated Loaded events harmless: the
                // same source is never subscribed twice, and a replaced WhiteMarkData instance
                // gets the handler moved over to it.
                if (newSource != null && newSource != subscribedWhiteMarkSource) {
                    // Detach from the previous instance first so it stops calling this control
                    // after the switch.
                    if (subscribedWhiteMarkSource != null)
                        subscribedWhiteMarkSource.PropertyChanged -= WhiteMarkChanged;
                    newSource.PropertyChanged += WhiteMarkChanged;
                    subscribedWhiteMarkSource = newSource;
                    // Unloaded checks this flag to know a handler is attached.
                    subscribeToWhiteLabelChange = true;
                }
            }
            //Apply any white mark refresh that happened while the control was not loaded
            SyncWhiteMarkState();
        }

        //Unsubscribe to white mark data
        private void ImageButton_Unloaded(object sender, RoutedEventArgs e) {
            // Does nothing when Loaded never subscribed, for example when WhiteMarkData was
            // unavailable at load time.
            if (sender == this && subscribeToWhiteLabelChange) {
                subscribeToWhiteLabelChange = false;
                if (subscribedWhiteMarkSource != null) {
                    // The delegate in the source's event list references this control; removing it
                    // drops that reference once the control leaves the tree.
                    subscribedWhiteMarkSource.PropertyChanged -= WhiteMarkChanged;
                    // Cleared so the next Loaded sees any WhiteMarkData as a new source and
                    // subscribes again.
                    subscribedWhiteMarkSource = null;
                }
            }     
        }

        //Event when white mark has changed
        private void WhiteMarkChanged(object sender, PropertyChangedEventArgs e) {
            // Every other property notification from the white-mark data is ignored; only
            // WhiteMarkRefreshed triggers a refresh.
            if (e.PropertyName == nameof(WhiteMarkModel.WhiteMarkRefreshed)) {
                // An empty name with refreshAllProperties true makes every state rebuild,
                // including all four colour lookups in the WhitemarkColors branch, which otherwise
                // filter by property name.
                refreshBackground("", true);
                // Records the version matching this refresh so the next Loaded pass does not
                // repeat it.
                lastWhiteMarkVersion = GlobalDataModel.Instance.WhiteMarkData.WhiteMarkRefreshVersion;
            }    
        }

		/// <summary>
		/// Catch-up step run on every Loaded. For example, if the control unloads at version 3 and
		/// the data refreshes twice, to 5, the next Loaded sees 3 ≠ 5, does one full refresh and
		/// records 5; a later Loaded with no new refresh does nothing.
		/// </summary>
		private void SyncWhiteMarkState() {
			// Without global white-mark data there is no version to compare, so no refresh is
			// attempted.
			if (GlobalDataModel.Instance == null || GlobalDataModel.Instance.WhiteMarkData == null) return;
			var currentVersion = GlobalDataModel.Instance.WhiteMarkData.WhiteMarkRefreshVersion;
			if (lastWhiteMarkVersion != currentVersion) {
				refreshBackground("", true);
				lastWhiteMarkVersion = currentVersion;
			}
		}

		#region Dependency properties



        /// <summary>
        /// Retrieve the background type
        /// </summary>
        [Description("Background type")]
        [Category("Image Properties")]
        public BackgroundTypes BackgroundType {
            get {
                return (BackgroundTypes)GetValue(BackgroundTypeProperty);
            }
            // Keep the wrappers as plain GetValue/SetValue: XAML and bindings set the dependency
            // property directly, so extra logic placed in a setter would not run for them.
            set {
                SetValue(BackgroundTypeProperty, value);
            }
        }
        /// <summary>
        /// Retrieve the opacity type
        /// </summary>
        [Description("Opacity type")]
        [Category("Image Properties")]
        public OpacityTypes OpacityType {
            get {
                return (OpacityTypes)GetValue(OpacityTypeProperty);
            }
            set {
                SetValue(OpacityTypeProperty, value);
            }
        }

        [Description("Border disable color")]
        [Category("General")]
        public SolidColorBrush BorderDisableColor {
            get {
                return (SolidColorBrush)GetValue(BorderDisableColorProperty);
            }
            set {
                SetValue(BorderDisableColorProperty, value);
            }
        }
        [Description("Border thickness for disable color")]
        [Category("General")]
        public Thickness BorderThickessDisable {
            get {
                return (Thickness)GetValue(BorderThickessDisableProperty);
            }
            set {
                SetValue(BorderThickessDisableProperty, value);
            }
        }

        [Description("Background color for status normal")]
        [Category("Whitemark Properties")]
        public string ColorNormalId {
            get {
                return (string)GetValue(ColorNormalIdProperty);
            }
            set {
                SetValue(ColorNormalIdProperty, value);
            }
        }
        [Description("Background color for status over")]
        [Category("Whitemark Properties")]
        public string ColorOverId {
            get {
                return (string)GetValue(ColorOverIdProperty);
            }
            set {
                SetValue(ColorOverIdProperty, value);
            }
        }
        [Description("Background color for status click")]
        [Category("Whitemark Properties")]
        public string ColorClickId {
            get {
                return (string)GetValue(ColorClickIdProperty);
            }
            set {
                SetValue(ColorClickIdProperty, value);
            }
        }
        [Description("Background color for status click")]
        [Category("Whitemark Properties")]
        public string ColorDisabledId {
            get {
                return (string)GetValue(ColorDisabledIdProperty);
            }
            set {
                SetValue(ColorDisabledIdProperty, value);
            }
        }
        [Description("Background color opacity for status normal")]
        [Category("Whitemark Properties")]
        public string ColorNormalOpacityId {
            get {
                return (string)GetValue(ColorNormalOpacityIdProperty);
            }
            set {
                SetValue(ColorNormalOpacityIdProperty, value);
            }
        }
        [Description("Background color opacity for status over")]
        [Category("Whitemark Properties")]
        public string ColorOverOpacityId {
            get {
                return (string)GetValue(ColorOverOpacityIdProperty);
            }
            set {
                SetValue(ColorOverOpacityIdProperty, value);
            }
        }
        [Description("Background color opacity for status click")]
        [Category("Whitemark Properties")]
        public string ColorClickOpacityId {
            get {
                return (string)GetValue(ColorClickOpacityIdProperty);
            }
            set {
                SetValue(ColorClickOpacityIdProperty, value);
            }
        }
        [Description("Background color opacity for status click")]
        [Category("Whitemark Properties")]
        public string ColorDisabledOpacityId {
            get {
                return (string)GetValue(ColorDisabledOpacityIdProperty);
            }
            set {
                SetValue(ColorDisabledOpacityIdProperty, value);
            }
        }

        /// <summary>
        /// Retrieve the unique identifier of the resource representing the image that the 
        /// button displays when the status is normal.
        /// </summary>
        [Description("The image displayed by the button when the status is normal")]
        [Category("Image Properties")]
        public int ImageStatusNormalId {
            get {
                return (int)GetValue(ImageStatusNormalIdProperty);
            }
            set {
                // Before the value is stored, CoerceImageChange runs and may seed the over and
                // click ids.
                SetValue(ImageStatusNormalIdProperty, value);
            }
        }


        /// <summary>
        /// Retrieve the unique identifier of the resource representing the image that the 
        /// button displays when mouse is over.
        /// </summary>
        [Description("The image displayed by the button when mouse is over")]
        [Category("Image Properties")]
        public int ImageMouseOverId {
            get {
                return (int)GetValue(ImageMouseOverIdProperty);
            }
            set {
                SetValue(ImageMouseOverIdProperty, value);
            }
        }

        /// <summary>
        /// Retrieve the unique identifier of the resource representing the image that the 
        /// button displays when mouse is clicked.
        /// </summary>
        [Description("The image displayed by the button when mouse is clicked")]
        [Category("Image Properties")]
        public int ImageMouseClickId {
            get {
                return (int)GetValue(ImageMouseClickIdProperty);
            }
            set {
                SetValue(ImageMouseClickIdProperty, value);
            }
        }


        /// <summary>
        /// Retrieve the unique identifier of the resource representing the image that the 
        /// button displays when disabled.
        /// </summary>
        [Description("The image displayed by the button when mouse is clicked")]
        [Category("Image Properties")]
        public int ImageMouseDisabledId {
            get {
                return (int)GetValue(ImageMouseDisabledIdProperty);
            }
            set {
                SetValue(ImageMouseDisabledIdProperty, value);
            }
        }
        /// <summary>
        /// Seeds the over and click ids from a new normal id while they are still -1. For example,
        /// setting ImageStatusNormalId to 5 with all ids at -1 makes over and click 5 and leaves
        /// disabled at -1. Setting it again to 7 changes neither, because they are no longer -1.
        /// </summary>
        private static Object CoerceImageChange(DependencyObject sender, Object value) {
            ImageButton imageButton = sender as ImageButton;
            if (imageButton != null) {
                //If not declared the rest of the images, put the default image
                if (imageButton.ImageMouseOverId == -1) {
                    // Runs during coercion, before the new normal id is stored, so the refresh
                    // triggered by this assignment still sees the previous ImageStatusNormalId;
                    // the normal id's own callback runs after it is stored.
                    imageButton.ImageMouseOverId = (int)value;
                }
                if (imageButton.ImageMouseClickId == -1) {
                    imageButton.ImageMouseClickId = (int)value;
                }
            }
            // Returns the value unchanged; the callback exists only for the seeding side effect.
            return value;
        }

        /// <summary>
        /// Retrieve the margin of the text
        /// </summary>
        [Description("Margin of the text")]
        [Category("Image Properties")]
        public Thickness MarginText {
            get {
                return (Thickness)GetValue(MarginTextProperty);
            }
            set {
                SetValue(MarginTextProperty, value);
            }
        }

        /// <summary>
        /// Retrieve the margin of the image
        /// </summary>
        [Description("Margin of the Image")]
        [Category("Image Properties")]
        public Thickness MarginImage {
            get {
                return (Thickness)GetValue(MarginImageProperty);
            }
            set {
                SetValue(MarginImageProperty, value);
            }
        }
        #endregion

        #region White label Properties
        [Description("The image displayed by the button when the status is normal")]
        [Category("Whitemark Properties")]
        public string ImageStatusNormalWhiteMark {
            get {
                return (string)GetValue(ImageStatusNormalWhiteMarkProperty);
            }
            set {
                SetValue(ImageStatusNormalWhiteMarkProperty, value);
            }
        }
        [Description("The image displayed by the button when the status over")]
        [Category("Whitemark Properties")]
        public string ImageMouseOverWhiteMark {
            get {
                return (string)GetValue(ImageMouseOverWhiteMarkProperty);
            }
            set {
                SetValue(ImageMouseOverWhiteMarkProperty, value);
            }
        }
        [Description("The image displayed by the button when the status click")]
        [Category("Whitemark Properties")]
        public string ImageMouseDisabledWhiteMark {
            get {
                return (string)GetValue(ImageMouseDisabledWhiteMarkProperty);
            }
            set {
                SetValue(ImageMouseDisabledWhiteMarkProperty, value);
            }
        }
        [Description("The image displayed by the button when the status click")]
        [Category("Whitemark Properties")]
        public string ImageMouseClickWhiteMark {
            get {
                return (string)GetValue(ImageMouseClickWhiteMarkProperty);
            }
            set {
                SetValue(ImageMouseClickWhiteMarkProperty, value);
            }
        }
        #endregion

        #region Internal image properties
        /// <summary>
        /// Retrieve the current image of the button depending ON the current status
        /// </summary>
        [Description("The image displayed by the button when the status is normal")]
        [Browsable(false)]
        public Brush InternalImageStatusNormal {
            get {
                return (Brush)GetValue(InternalImageStatusNormalProperty);
            }
            set {
                SetValue(InternalImageStatusNormalProperty, value);
            }
        }        
        /// <summary>
        /// Retrieve the current image of the button depending ON the current status
        /// </summary>
        [Description("The image displayed by the button when the status is normal")]
        [Browsable(false)]        
        public Object InternalImageSvgStatusNormal {
            get {
                return GetValue(InternalImageSvgStatusNormalProperty);
            }
            set {
                SetValue(InternalImageSvgStatusNormalProperty, value);
            }
        }
        /// <summary>
        /// Retrieve the current image of the button depending ON the current status
        /// </summary>
        [Description("The internal image displayed by the button when mouse is over")]
        [Browsable(false)]
        public Brush InternalImageMouseOver {
            get {
                return (Brush)GetValue(InternalImageMouseOverProperty);
            }
            set {
                SetValue(InternalImageMouseOverProperty, value);
            }
        }
        /// <summary>
        /// Retrieve the current image of the button depending ON the current status
        /// </summary>
        [Description("The internal image displayed by the button when mouse is over")]
        [Browsable(false)]
        public Object InternalImageSvgMouseOver {
            get {
                return GetValue(InternalImageSvgMouseOverProperty);
            }
            set {
                SetValue(InternalImageSvgMouseOverProperty, value);
            }
        }
        /// <summary>
        /// Retrieve the current image of the button depending ON the current status
        /// </summary>
        [Description("The internal image displayed by the button when mouse is clicked")]
        [Browsable(false)]
        public Brush InternalImageMouseClick {
            get {
                return (Brush)GetValue(InternalImageMouseClickProperty);
            }
            set {
                SetValue(InternalImageMouseClickProperty, value);
            }
        }
        /// <summary>
        /// Retrieve the current image of the button depending ON the current status
        /// </summary>
        [Description("The internal image displayed by the button when mouse is clicked")]
        [Browsable(false)]
        public Object InternalImageSvgMouseClick {
            get {
                return GetValue(InternalImageSvgMouseClickProperty);
            }
            set {
                SetValue(InternalImageSvgMouseClickProperty, value);
            }
        }

        /// <summary>
        /// Retrieve the current image of the button depending ON the current status
        /// </summary>
        [Description("The internal image displayed by the button when mouse is disabled")]
        [Browsable(false)]
        public Brush InternalImageMouseDisabled {
            get {
                return (Brush)GetValue(InternalImageMouseDisabledProperty);
            }
            set {
                SetValue(InternalImageMouseDisabledProperty, value);
            }
        }

        /// <summary>
        /// Retrieve the current image of the button depending ON the current status
        /// </summary>
        [Description("The internal image displayed by the button when mouse is disabled")]
        [Browsable(false)]
        public Object InternalImageSvgMouseDisabled {
            get {
                return GetValue(InternalImageSvgMouseDisabledProperty);
            }
            set {
                SetValue(InternalImageSvgMouseDisabledProperty, value);
            }
        }
        /// <summary>
        /// Retrieve the color applied to the vectorial images
        /// </summary>
        [Description("The internal image displayed by the button when mouse is disabled")]
        [Browsable(false)]
        public Brush ApplyColorToSvg {
            get {
                return GetValue(ApplyColorToSvgProperty) as Brush;
            }
            set {
                SetValue(ApplyColorToSvgProperty, value);
            }
        }
        #endregion

        #region Direct colors

        /// <summary>
        /// Retrieve the current image of the button depending on the normal state
        /// </summary>
        [Description("The direct color status normal")]
        [Category("Direct colors")]
        public Brush DirectColorStatusNormal
        {
            get
            {
                return (Brush)GetValue(DirectColorStatusNormalProperty);
            }
            set
            {
                SetValue(DirectColorStatusNormalProperty, value);
            }
        }

        /// <summary>
        /// Retrieve the current image of the button depending on the over state
        /// </summary>
        [Description("The direct color status over")]
        [Category("Direct colors")]
        public Brush DirectColorMouseOver
        {
            get
            {
                return (Brush)GetValue(DirectColorMouseOverProperty);
            }
            set
            {
                SetValue(DirectColorMouseOverProperty, value);
            }
        }
        /// <summary>
        /// Retrieve the current image of the button depending on the click state
        /// </summary>
        [Description("The direct color status over")]
        [Category("Direct colors")]
        public Brush DirectColorMouseClick
        {
            get
            {
                return (Brush)GetValue(DirectColorMouseClickProperty);
            }
            set
            {
                SetValue(DirectColorMouseClickProperty, value);
            }
        }
        /// <summary>
        /// Retrieve the current image of the button depending on the disabled state
        /// </summary>
        [Description("The direct color status over")]
        [Category("Direct colors")]
        public Brush DirectColorMouseDisabled
        {
            get
            {
                return (Brush)GetValue(DirectColorMouseDisabledProperty);
            }
            set
            {
                SetValue(DirectColorMouseDisabledProperty, value);
            }
        }

        /// <summary>
        /// Retrieve the current opacity of the button depending in the normal state
        /// </summary>
        [Description("The opacity displayed by the button when mouse is normal")]
        [Category("Direct colors")]
        public double DirectOpacityStatusNormal
        {
            get
            {
                return (double)GetValue(DirectOpacityStatusNormalProperty);
            }
            set
            {
                SetValue(DirectOpacityStatusNormalProperty, value);
            }
        }

        /// <summary>
        /// Retrieve the current opacity of the button depending in the over state
        /// </summary>
        [Description("The opacity displayed by the button when mouse is over")]
        [Category("Direct colors")]
        public double DirectOpacityMouseOver
        {
            get
            {
                return (double)GetValue(DirectOpacityMouseOverProperty);
            }
            set
            {
                SetValue(DirectOpacityMouseOverProperty, value);
            }
        }

        /// <summary>
        /// Retrieve the current opacity of the button depending in the click state
        /// </summary>
        [Description("The opacity displayed by the button when mouse is clicked")]
        [Category("Direct colors")]
        public double DirectOpacityMouseClick
        {
            get
            {
                return (double)GetValue(DirectOpacityMouseClickProperty);
            }
            set
            {
                SetValue(DirectOpacityMouseClickProperty, value);
            }
        }

        /// <summary>
        /// Retrieve the current opacity of the button depending in the disabled state
        /// </summary>
        [Description("The opacity displayed by the button when is disabled")]
        [Category("Direct colors")]
        public double DirectOpacityMouseDisabled
        {
            get
            {
                return (double)GetValue(DirectOpacityMouseDisabledProperty);
            }
            set
            {
                SetValue(DirectOpacityMouseDisabledProperty, value);
            }
        }
        #endregion

        #region Appearance

        [Description("The image displayed by the button when mouse is over")]
        [Category("Appearance")]
        public int CornerRadius
        {
            get
            {
                return (int)GetValue(CornerRadiusProperty);
            }
            set
            {
                SetValue(CornerRadiusProperty, value);
            }
        }
        #endregion

        #region Content properties
		/// <summary>
		/// Retrieve if force the opacity to the content
		/// </summary>
		[Description("Set enabled the opacity to content")]
		[Category("Content Opacities")]
		public bool UseOpacityInContent
		{
			get
			{
				return (bool)GetValue(UseOpacityInContentProperty);
			}
			set
			{
				SetValue(UseOpacityInContentProperty, value);
			}
		}

		/// <summary>
		/// Retrieve the opacity to the content in the normal state
		/// </summary>
		[Description("The opacity displayed to the content when mouse is normal")]
        [Category("Content Opacities")]
        public double OpacityContentStatusNormal
        {
            get
            {
                return (double)GetValue(OpacityContentStatusNormalProperty);
            }
            set
            {
                SetValue(OpacityContentStatusNormalProperty, value);
            }
        }

        /// <summary>
        /// Retrieve the opacity to the content in the over state
        /// </summary>
        [Description("The opacity displayed to the content when mouse is over")]
        [Category("Content Opacities")]
        public double OpacityContentMouseOver
        {
            get
            {
                return (double)GetValue(OpacityContentMouseOverProperty);
            }
            set
            {
                SetValue(OpacityContentMouseOverProperty, value);
            }
        }

        /// <summary>
        /// Retrieve the opacity to the content in the click state
        /// </summary>
        [Description("The opacity displayed to the content when mouse is clicked")]
        [Category("Content Opacities")]
        public double OpacityContentMouseClick
        {
            get
            {
                return (double)GetValue(OpacityContentMouseClickProperty);
            }
            set
            {
                SetValue(OpacityContentMouseClickProperty, value);
            }
        }

        /// <summary>
        /// Retrieve the opacity to the content in the disabled state
        /// </summary>
        [Description("The opacity displayed to the content when is disabled")]
        [Category("Content Opacities")]
        public double OpacityContentMouseDisabled
        {
            get
            {
                return (double)GetValue(OpacityContentMouseDisabledProperty);
            }
            set
            {
                SetValue(OpacityContentMouseDisabledProperty, value);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Shared change callback for most properties. It passes the changed property's name with
        /// refreshAllProperties false, so the WhitemarkColors branch can skip states the change
        /// does not affect.
        /// </summary>
        private static void OnImageResourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ImageButton imageButton = d as ImageButton;
            if (imageButton != null) imageButton.refreshBackground(e.Property.Name, false);
        }
        /// <summary>
        /// Refresh all properties of imagebutton control using the properties indicating in the parameter (this 
        /// way it in optimized due to only update the properties intercated with the changes). If a change is in 
        /// one property that is not defined in the list, not do nothing.
        /// </summary>
        /// <param name="propertyName"></param>
        private void refreshBackground(String propertyName, Boolean refreshAllProperties) {
            // The bytes start at 0, so when a conversion below throws, the state it failed on and
            // every later state in that try block stay 0, while earlier states keep their computed
            // values.
            Byte opacityNormal = 0;
            Byte opacityOver = 0;
            Byte opacityClick = 0;
            Byte opacityDisabled = 0;
            //Calculate opacities
            if (OpacityType == OpacityTypes.Whitemark) {
                //Retrieve the opacity using the key in whitemark data
                try {
                    // A failing lookup, or a fraction outside 0 to 1 (1.2 × 255 = 306 overflows a
                    // byte in Convert.ToByte), throws and ends up in the catch below.
                    opacityNormal = Convert.ToByte(GlobalDataModel.Instance.WhiteMarkData.Opacities[ColorNormalOpacityId] * 255);
                    opacityOver = Convert.ToByte(GlobalDataModel.Instance.WhiteMarkData.Opacities[ColorOverOpacityId] * 255);
                    opacityClick = Convert.ToByte(GlobalDataModel.Instance.WhiteMarkData.Opacities[ColorClickOpacityId] * 255);
                    opacityDisabled = Convert.ToByte(GlobalDataModel.Instance.WhiteMarkData.Opacities[ColorDisabledOpacityId] * 255);
                } catch (Exception exception) {
                    // Both messages are logged at Critical level, and execution continues: brushes
                    // are still built with whatever bytes were computed.
                    Logger.GetLogger().TraceMessage("CONFIG_AV", Logger.LogLevel.Critical, exception.ToString());
                    Logger.GetLogger().TraceMessage("CONFIG_AV", Logger.LogLevel.Critical, "Error parsing value for key: " +
                        ColorNormalOpacityId);
                }
            } else {
                //Retrieve the opacity using the value directly
                try {
                    // Same scaling applied to the direct doubles, e.g. 0.25 × 255 = 63.75, which
                    // rounds to 64; the 0.0 defaults give 0.
                    opacityNormal = Convert.ToByte(DirectOpacityStatusNormal * 255);
                    opacityOver = Convert.ToByte(DirectOpacityMouseOver * 255);
                    opacityClick = Convert.ToByte(DirectOpacityMouseClick * 255);
                    opacityDisabled = Convert.ToByte(DirectOpacityMouseDisabled * 255);
                } catch (Exception exception) {
                    Logger.GetLogger().TraceMessage("CONFIG_AV", Logger.LogLevel.Critical, exception.ToString());
                }
            }
			//Calculate the opacities of the content
			if (UseOpacityInContent)
			{
				// A byte of 128 gives about 0.502, while 0 gives 1, so a zero opacity means full
				// content opacity here. These properties carry the refresh callback, so a changed
				// value re-enters refreshBackground once with that name; the nested pass assigns
				// the same values, so no further change is raised.
				OpacityContentStatusNormal = (opacityNormal > 0) ? opacityNormal / 255.0 : 1;
				OpacityContentMouseOver = (opacityOver > 0) ? opacityOver / 255.0 : 1;
				OpacityContentMouseClick = (opacityClick > 0) ? opacityClick / 255.0 : 1;
				OpacityContentMouseDisabled = (opacityDisabled > 0) ? opacityDisabled / 255.0 : 1;
			}
			else
			{
				// Forced to 1.0 on every run, which also overwrites any value set on these
				// properties from outside.
				OpacityContentStatusNormal = 1.0;
				OpacityContentMouseOver = 1.0;
				OpacityContentMouseClick = 1.0;
				OpacityContentMouseDisabled = 1.0;
			}
			//Internal colors
			if (BackgroundType == BackgroundTypes.Normal) {
                // Copies the Background value current at the time of this refresh.
                InternalImageStatusNormal = this.Background;
                InternalImageMouseOver = this.Background;
                InternalImageMouseClick = this.Background;
                InternalImageMouseDisabled = this.Background;
            } else if (BackgroundType == BackgroundTypes.WhitemarkColors) {
                //Calculate the color            
                if ((propertyName == BackgroundTypeProperty.Name || propertyName == ColorNormalIdProperty.Name ||
                    propertyName == DirectOpacityStatusNormalProperty.Name) || refreshAllProperties) {
                    // The current key is looked up in WhiteMarkData.Colors, and the brush found is
                    // combined with the opacity byte by ImageUtils.SetAlphaToBrush.
                    Brush savedBrushColorNormal = GlobalDataModel.Instance.WhiteMarkData.Colors[ColorNormalId];
                    InternalImageStatusNormal = ImageUtils.SetAlphaToBrush(opacityNormal, savedBrushColorNormal);
                }

                if ((propertyName == BackgroundTypeProperty.Name || propertyName == ColorOverIdProperty.Name ||
                    propertyName == DirectOpacityMouseOverProperty.Name) || refreshAllProperties) {
                    Brush savedBrushColorOver = GlobalDataModel.Instance.WhiteMarkData.Colors[ColorOverId];
                    InternalImageMouseOver = ImageUtils.SetAlphaToBrush(opacityOver, savedBrushColorOver);
                }
                if ((propertyName == BackgroundTypeProperty.Name || propertyName == ColorClickIdProperty.Name ||
                    propertyName == DirectOpacityMouseClickProperty.Name) || refreshAllProperties) {
                    Brush savedBrushColorClick = GlobalDataModel.Instance.WhiteMarkData.Colors[ColorClickId];
                    InternalImageMouseClick = ImageUtils.SetAlphaToBrush(opacityClick, savedBrushColorClick);
                }
                if ((propertyName == BackgroundTypeProperty.Name || propertyName == ColorDisabledIdProperty.Name ||
                    propertyName == DirectOpacityMouseDisabledProperty.Name) || refreshAllProperties) {
                    Brush savedBrushColorDisabled = GlobalDataModel.Instance.WhiteMarkData.Colors[ColorDisabledId];
                    InternalImageMouseDisabled = ImageUtils.SetAlphaToBrush(opacityDisabled, savedBrushColorDisabled);
                }
            } else if (BackgroundType == BackgroundTypes.DirectColors) {
                //Calculate the color                            
                InternalImageStatusNormal = ImageUtils.SetAlphaToBrush(opacityNormal, DirectColorStatusNormal);
                // Together with the line above, this branch has no name filtering: all four
                // brushes are rebuilt from the DirectColor* values on every call.
                InternalImageMouseOver = ImageUtils.SetAlphaToBrush(opacityOver, DirectColorMouseOver);
                InternalImageMouseClick = ImageUtils.SetAlphaToBrush(opacityClick, DirectColorMouseClick);
                InternalImageMouseDisabled = ImageUtils.SetAlphaToBrush(opacityDisabled, DirectColorMouseDisabled);
            } else if (BackgroundType == BackgroundTypes.Images) {
                //Calculate the image
                if (ImageStatusNormalId != -1) {
                    // Runs only for a set id; with -1 the normal brush and its SVG keep whatever
                    // an earlier pass left.
                    ImageBrush savedImageNormal = new ImageBrush();
                    ResourceLoader.ImageType type;
                    // The loader reports the resource kind through type. Non-vector resources are
                    // treated as a BitmapFrame; vector ones as a MemoryStream holding SVG data.
                    Object theImage = ResourceLoader.GetDefaultResourceInstance().GetImageFromId(ImageStatusNormalId, out type);
                    if (type != ResourceLoader.ImageType.Vectorial) {
                        savedImageNormal.ImageSource = theImage as BitmapFrame;
                        // A byte of 0 falls back to full opacity 1 rather than an invisible image;
                        // 128 gives about 0.502.
                        savedImageNormal.Opacity = (opacityNormal > 0) ? opacityNormal / 255.0 : 1;
                        InternalImageStatusNormal = savedImageNormal;
                    } else {
                        // Vector path: the state's opacity byte is not applied here; the output
                        // goes to the SVG property instead of the brush.
                        try {
                            SolidColorBrush brush = ApplyColorToSvg as SolidColorBrush;
                            DrawingImage drawing = null;
                            // Color equality compares all four channels, so only the exact default
                            // transparent black skips recolouring, and a brush that is not a
                            // SolidColorBrush gives null and skips it too. Any other solid colour,
                            // even another fully transparent one, goes through the converter.
                            if (brush != null && Color.FromArgb(0, 0, 0, 0) != brush.Color) {
                                // The converter gets the image id and the brush as a two-element
                                // array, with null for target type, parameter and culture.
                                ImageResourcesSvgModifingColorConverter converter = new ImageResourcesSvgModifingColorConverter();
                                object[] value = new object[2] { ImageStatusNormalId, brush };
                                drawing = converter.Convert(value, null, null, null) as DrawingImage;
                            } else drawing = SvgReader.Load(theImage as MemoryStream, null);
                            // Storing the drawing and then making the brush transparent means the
                            // vector image shows through the SVG property while the background for
                            // this state paints nothing.
                            InternalImageSvgStatusNormal = drawing;
                            InternalImageStatusNormal = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));
                        } catch (Exception exception) {
                            // Only the normal state's log includes the exception message; the
                            // other states log just the id.
                            Logger.GetLogger().TraceMessage("CONTROLS_AREA", Logger.LogLevel.Error,
                                "Error loading image. id {0}. Exception {1}", ImageStatusNormalId, exception.Message);
                        }
                    }
                }

                // Coercion often makes this id equal the normal id, in which case the same
                // resource is loaded a second time for the over state.
                if (ImageMouseOverId != -1) {
                    ImageBrush savedImageOver = new ImageBrush();
                    ResourceLoader.ImageType type;
                    Object theImage = ResourceLoader.GetDefaultResourceInstance().GetImageFromId(ImageMouseOverId, out type);
                    if (type != ResourceLoader.ImageType.Vectorial) {
                        savedImageOver.ImageSource = theImage as BitmapFrame;
                        savedImageOver.Opacity = (opacityOver > 0) ? opacityOver / 255.0 : 1;
                        InternalImageMouseOver = savedImageOver;
                    } else {
                        try {
                            SolidColorBrush brush = ApplyColorToSvg as SolidColorBrush;
                            DrawingImage drawing = null;
                            if (brush != null && Color.FromArgb(0, 0, 0, 0) != brush.Color) {
                                ImageResourcesSvgModifingColorConverter converter = new ImageResourcesSvgModifingColorConverter();
                                object[] value = new object[2] { ImageMouseOverId, brush };
                                drawing = converter.Convert(value, null, null, null) as DrawingImage;
                            } else drawing = SvgReader.Load(theImage as MemoryStream, null);
                            InternalImageSvgMouseOver = drawing;
                            InternalImageMouseOver = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));
                        } catch {
                            Logger.GetLogger().TraceMessage("CONTROLS_AREA", Logger.LogLevel.Error,
                                "Error loading image. id {0}", ImageMouseOverId);
                        }
                    }
                }
                // Same sequence for the click state, using opacityClick for raster images.
                if (ImageMouseClickId != -1) {
                    ImageBrush savedImageClick = new ImageBrush();
                    ResourceLoader.ImageType type;
                    Object theImage = ResourceLoader.GetDefaultResourceInstance().GetImageFromId(ImageMouseClickId, out type);
                    if (type != ResourceLoader.ImageType.Vectorial) {
                        savedImageClick.ImageSource = theImage as BitmapFrame;
                        savedImageClick.Opacity = (opacityClick > 0) ? opacityClick / 255.0 : 1;
                        InternalImageMouseClick = savedImageClick;
                    } else {
                        try {
                            SolidColorBrush brush = ApplyColorToSvg as SolidColorBrush;
                            DrawingImage drawing = null;
                            if (brush != null && Color.FromArgb(0, 0, 0, 0) != brush.Color) {
                                ImageResourcesSvgModifingColorConverter converter = new ImageResourcesSvgModifingColorConverter();
                                object[] value = new object[2] { ImageMouseClickId, brush };
                                drawing = converter.Convert(value, null, null, null) as DrawingImage;
                            } else drawing = SvgReader.Load(theImage as MemoryStream, null);
                            InternalImageSvgMouseClick = drawing;
                            InternalImageMouseClick = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));
                        } catch {
                            Logger.GetLogger().TraceMessage("CONTROLS_AREA", Logger.LogLevel.Error,
                                "Error loading image. id {0}", ImageMouseClickId);
                        }
                    }
                }

                // Coercion never seeds the disabled id, so this state is built only when
                // ImageMouseDisabledId was set explicitly.
                if (ImageMouseDisabledId != -1) {
                    ImageBrush savedImageDisabled = new ImageBrush();
                    ResourceLoader.ImageType type;
                    Object theImage = ResourceLoader.GetDefaultResourceInstance().GetImageFromId(ImageMouseDisabledId, out type);
                    if (type != ResourceLoader.ImageType.Vectorial) {
                        savedImageDisabled.ImageSource = theImage as BitmapFrame;
                        savedImageDisabled.Opacity = (opacityDisabled > 0) ? opacityDisabled / 255.0 : 1;
                        InternalImageMouseDisabled = savedImageDisabled;
                    } else {
                        try {
                            SolidColorBrush brush = ApplyColorToSvg as SolidColorBrush;
                            DrawingImage drawing = null;
                            if (brush != null && Color.FromArgb(0, 0, 0, 0) != brush.Color) {
                                ImageResourcesSvgModifingColorConverter converter = new ImageResourcesSvgModifingColorConverter();
                                object[] value = new object[2] { ImageMouseDisabledId, brush };
                                drawing = converter.Convert(value, null, null, null) as DrawingImage;
                            } else drawing = SvgReader.Load(theImage as MemoryStream, null);                           
                            InternalImageSvgMouseDisabled = drawing;
                            InternalImageMouseDisabled = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));
                        } catch {
                            Logger.GetLogger().TraceMessage("CONTROLS_AREA", Logger.LogLevel.Error,
                                "Error loading image. id {0}", ImageMouseDisabledId);
                        }
                    }
                }
            } else if (BackgroundType == BackgroundTypes.WhitemarkImages) {
                // One converter instance serves all four states; each call passes the white-mark
                // key as the converter parameter, with null value and target type.
                WhiteMarkImageConverter converter = new WhiteMarkImageConverter();
                // An empty key skips the state and leaves its previous brush. Brushes built in
                // this branch get no opacity byte.
                if (ImageStatusNormalWhiteMark.Length > 0) {
                    ImageBrush imageBrush = new ImageBrush();
                    // The converter result is cast to BitmapFrame; a result of any other type
                    // leaves ImageSource null.
                    imageBrush.ImageSource = converter.Convert(null, null, ImageStatusNormalWhiteMark, null) as BitmapFrame;
                    InternalImageStatusNormal = imageBrush;
                }
                if (ImageMouseOverWhiteMark.Length > 0) {
                    ImageBrush imageBrush = new ImageBrush();
                    imageBrush.ImageSource = converter.Convert(null, null, ImageMouseOverWhiteMark, null) as BitmapFrame;
                    InternalImageMouseOver = imageBrush;
                }
                if (ImageMouseClickWhiteMark.Length > 0) {
                    ImageBrush imageBrush = new ImageBrush();
                    imageBrush.ImageSource = converter.Convert(null, null, ImageMouseClickWhiteMark, null) as BitmapFrame;
                    InternalImageMouseClick = imageBrush;
                }
                if (ImageMouseDisabledWhiteMark.Length > 0) {
                    ImageBrush imageBrush = new ImageBrush();
                    imageBrush.ImageSource = converter.Convert(null, null, ImageMouseDisabledWhiteMark, null) as BitmapFrame;
                    InternalImageMouseDisabled = imageBrush;
                }
            }
        }   
        #endregion

    }

}
