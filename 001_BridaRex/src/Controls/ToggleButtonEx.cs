/*
 * A toggle button that holds eight bitmap slots, one for each pairing of checked or unchecked with
 * normal, mouse-over, pressed or disabled, plus a Stretch value, all as dependency properties. The
 * slots can be set directly. When BackgroundType is Ids, they are instead filled from integer
 * resource ids: BackgroundType and all eight id properties share one change callback that reloads
 * every slot through LoadImage. LoadImage turns the value -1 into null and passes any other id to
 * the default ResourceLoader instance. The class stores the bitmaps but never picks which one is
 * shown, and its default style is looked up under its own type key.
 */
using BridaRex.Utils;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;


namespace BridaRex.Controls
{
    /// <summary>
    /// The class has no instance fields. All its state lives in the dependency properties below, so
    /// values from XAML, styles or bindings all pass through the same change callback.
    /// </summary>
    public class ToggleButtonEx : ToggleButton
    {
        /// <summary>
        /// The metadata value is the type itself, so a theme style meant for this control must be
        /// keyed by ToggleButtonEx, not by ToggleButton.
        /// </summary>
        static ToggleButtonEx()
        {
            //This OverrideMetadata call tells the system that this element wants to provide a style that is different than its base class.
            ToggleButtonEx.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ToggleButtonEx), new FrameworkPropertyMetadata(typeof(ToggleButtonEx)));
        }

        #region Properties

        /// <summary>
        /// No default is given, so BackgroundType starts at Normal, the first enum member. In that
        /// mode the shared callback does nothing, and id changes are stored but ignored. If the ids
        /// were set first, changing this property to Ids triggers the first load.
        /// </summary>
        public static readonly DependencyProperty BackgroundTypeProperty =
            DependencyProperty.Register("BackgroundType", typeof(BackgroundTypes), typeof(ToggleButtonEx), new PropertyMetadata(OnImageResourceChanged));

        /// <summary>
        /// Each id property defaults to -1, the value LoadImage treats as no image. A change to any
        /// one of the eight ids reloads all eight bitmaps, not just the matching slot. Setting
        /// eight ids in markup while in Ids mode therefore runs eight full reloads.
        /// </summary>
        public static readonly DependencyProperty ImageStatusNormalOnIdProperty =
            DependencyProperty.Register("ImageStatusNormalOnId", typeof(System.Int32), typeof(ToggleButtonEx), new PropertyMetadata(-1, OnImageResourceChanged));

        public static readonly DependencyProperty ImageMouseOverOnIdProperty =
            DependencyProperty.Register("ImageMouseOverOnId", typeof(System.Int32), typeof(ToggleButtonEx), new PropertyMetadata(-1, OnImageResourceChanged));

        public static readonly DependencyProperty ImageMouseClickOnIdProperty =
            DependencyProperty.Register("ImageMouseClickOnId", typeof(System.Int32), typeof(ToggleButtonEx), new PropertyMetadata(-1, OnImageResourceChanged));

        public static readonly DependencyProperty ImageMouseDisabledOnIdProperty =
            DependencyProperty.Register("ImageMouseDisabledOnId", typeof(System.Int32), typeof(ToggleButtonEx), new PropertyMetadata(-1, OnImageResourceChanged));

        /// <summary>
        /// The field name has a doubled Id, but the registered name is ImageStatusNormalOffId,
        /// which is the name XAML and bindings use. The ImageStatusNormalOffId wrapper reads and
        /// writes through this field.
        /// </summary>
        public static readonly DependencyProperty ImageStatusNormalOffIdIdProperty =
            DependencyProperty.Register("ImageStatusNormalOffId", typeof(System.Int32), typeof(ToggleButtonEx), new PropertyMetadata(-1, OnImageResourceChanged));

        public static readonly DependencyProperty ImageMouseOverOffIdProperty =
            DependencyProperty.Register("ImageMouseOverOffId", typeof(System.Int32), typeof(ToggleButtonEx), new PropertyMetadata(-1, OnImageResourceChanged));

        public static readonly DependencyProperty ImageMouseClickOffIdProperty =
            DependencyProperty.Register("ImageMouseClickOffId", typeof(System.Int32), typeof(ToggleButtonEx), new PropertyMetadata(-1, OnImageResourceChanged));

        public static readonly DependencyProperty ImageMouseDisabledOffIdProperty =
            DependencyProperty.Register("ImageMouseDisabledOffId", typeof(System.Int32), typeof(ToggleButtonEx), new PropertyMetadata(-1, OnImageResourceChanged));

        /// <summary>
        /// The bitmap slots are registered without metadata, so they start null and have no
        /// callback. That is why the shared callback can set them without calling itself again.
        /// </summary>
        public static readonly DependencyProperty ImageStatusNormalOnProperty =
            DependencyProperty.Register("ImageStatusNormalOn", typeof(BitmapFrame), typeof(ToggleButtonEx));

        public static readonly DependencyProperty ImageMouseOverOnProperty =
            DependencyProperty.Register("ImageMouseOverOn", typeof(BitmapFrame), typeof(ToggleButtonEx));

        public static readonly DependencyProperty ImageMouseClickOnProperty =
            DependencyProperty.Register("ImageMouseClickOn", typeof(BitmapFrame), typeof(ToggleButtonEx));

        public static readonly DependencyProperty ImageMouseDisabledOnProperty =
            DependencyProperty.Register("ImageMouseDisabledOn", typeof(BitmapFrame), typeof(ToggleButtonEx));

        public static readonly DependencyProperty ImageStatusNormalOffProperty =
            DependencyProperty.Register("ImageStatusNormalOff", typeof(BitmapFrame), typeof(ToggleButtonEx));

        public static readonly DependencyProperty ImageMouseOverOffProperty =
            DependencyProperty.Register("ImageMouseOverOff", typeof(BitmapFrame), typeof(ToggleButtonEx));

        public static readonly DependencyProperty ImageMouseClickOffProperty =
            DependencyProperty.Register("ImageMouseClickOff", typeof(BitmapFrame), typeof(ToggleButtonEx));

        public static readonly DependencyProperty ImageMouseDisabledOffProperty =
            DependencyProperty.Register("ImageMouseDisabledOff", typeof(BitmapFrame), typeof(ToggleButtonEx));

        /// <summary>
        /// Registered without metadata, so it starts at the default Stretch value. Nothing in this
        /// class reads it.
        /// </summary>
        public static readonly DependencyProperty StretchProperty =
            DependencyProperty.Register("Stretch", typeof(Stretch), typeof(ToggleButtonEx));

        /// <summary>
        /// Normal means the bitmap slots are set directly. Ids means they come from the id
        /// properties, and any bitmap set directly is overwritten on the next id or BackgroundType
        /// change.
        /// </summary>
        public enum BackgroundTypes { Normal, Ids };

        [Category("Image Properties"), Description("Background type")]
        public BackgroundTypes BackgroundType
        {
            get { return (BackgroundTypes)GetValue(BackgroundTypeProperty); }
            // Setting the value it already holds raises no change notification, so it does not
            // force a reload.
            set { SetValue(BackgroundTypeProperty, value); }
        }

        [Category("Image Properties"), Description("The image displayed by the button when the status is normal")]
        public System.Int32 ImageStatusNormalOnId
        {
            get { return (System.Int32)GetValue(ImageStatusNormalOnIdProperty); }
            set { SetValue(ImageStatusNormalOnIdProperty, value); }
        }

        [Category("Image Properties"), Description("The image displayed by the button when mouse is over")]
        public System.Int32 ImageMouseOverOnId
        {
            get { return (System.Int32)GetValue(ImageMouseOverOnIdProperty); }
            set { SetValue(ImageMouseOverOnIdProperty, value); }
        }

        [Category("Image Properties"), Description("The image displayed by the button when mouse is clicked")]
        public System.Int32 ImageMouseClickOnId
        {
            get { return (System.Int32)GetValue(ImageMouseClickOnIdProperty); }
            set { SetValue(ImageMouseClickOnIdProperty, value); }
        }

        /// <summary>
        /// This id feeds ImageMouseDisabledOn, the checked-and-disabled slot.
        /// </summary>
        [Category("Image Properties"), Description("The image displayed by the button when mouse is clicked")]
        public System.Int32 ImageMouseDisabledOnId
        {
            get { return (System.Int32)GetValue(ImageMouseDisabledOnIdProperty); }
            set { SetValue(ImageMouseDisabledOnIdProperty, value); }
        }

        [Category("Image Properties"), Description("The image displayed by the button when the status is normal")]
        public System.Int32 ImageStatusNormalOffId
        {
            get { return (System.Int32)GetValue(ImageStatusNormalOffIdIdProperty); }
            set { SetValue(ImageStatusNormalOffIdIdProperty, value); }
        }

        [Category("Image Properties"), Description("The image displayed by the button when mouse is over")]
        public System.Int32 ImageMouseOverOffId
        {
            get { return (System.Int32)GetValue(ImageMouseOverOffIdProperty); }
            set { SetValue(ImageMouseOverOffIdProperty, value); }
        }

        [Category("Image Properties"), Description("The image displayed by the button when mouse is clicked")]
        public System.Int32 ImageMouseClickOffId
        {
            get { return (System.Int32)GetValue(ImageMouseClickOffIdProperty); }
            set { SetValue(ImageMouseClickOffIdProperty, value); }
        }

        /// <summary>
        /// This id feeds ImageMouseDisabledOff, the unchecked-and-disabled slot.
        /// </summary>
        [Category("Image Properties"), Description("The image displayed by the button when mouse is clicked")]
        public System.Int32 ImageMouseDisabledOffId
        {
            get { return (System.Int32)GetValue(ImageMouseDisabledOffIdProperty); }
            set { SetValue(ImageMouseDisabledOffIdProperty, value); }
        }

        [Category("Image Properties"), Description("The image displayed by the button when the status is normal and checked")]
        public BitmapFrame ImageStatusNormalOn
        {
            get { return (BitmapFrame)GetValue(ImageStatusNormalOnProperty); }
            set { SetValue(ImageStatusNormalOnProperty, value); }
        }

        [Category("Image Properties"), Description("The internal image displayed by the button when mouse is over and checked")]
        public BitmapFrame ImageMouseOverOn
        {
            get { return (BitmapFrame)GetValue(ImageMouseOverOnProperty); }
            set { SetValue(ImageMouseOverOnProperty, value); }
        }

        [Category("Image Properties"), Description("The internal image displayed by the button when mouse is clicked and checked")]
        public BitmapFrame ImageMouseClickOn
        {
            get { return (BitmapFrame)GetValue(ImageMouseClickOnProperty); }
            set { SetValue(ImageMouseClickOnProperty, value); }
        }

        [Category("Image Properties"), Description("The internal image displayed by the button when mouse is disabled and checked")]
        public BitmapFrame ImageMouseDisabledOn
        {
            get { return (BitmapFrame)GetValue(ImageMouseDisabledOnProperty); }
            set { SetValue(ImageMouseDisabledOnProperty, value); }
        }

        [Category("Image Properties"), Description("The image displayed by the button when the status is normal and no checked")]
        public BitmapFrame ImageStatusNormalOff
        {
            get { return (BitmapFrame)GetValue(ImageStatusNormalOffProperty); }
            set { SetValue(ImageStatusNormalOffProperty, value); }
        }

        [Category("Image Properties"), Description("The internal image displayed by the button when mouse is over and no checked")]
        public BitmapFrame ImageMouseOverOff
        {
            get { return (BitmapFrame)GetValue(ImageMouseOverOffProperty); }
            set { SetValue(ImageMouseOverOffProperty, value); }
        }

        [Category("Image Properties"), Description("The internal image displayed by the button when mouse is clicked and no checked")]
        public BitmapFrame ImageMouseClickOff
        {
            get { return (BitmapFrame)GetValue(ImageMouseClickOffProperty); }
            set { SetValue(ImageMouseClickOffProperty, value); }
        }

        [Category("Image Properties"), Description("The internal image displayed by the button when mouse is disabled and no checked")]
        public BitmapFrame ImageMouseDisabledOff
        {
            get { return (BitmapFrame)GetValue(ImageMouseDisabledOffProperty); }
            set { SetValue(ImageMouseDisabledOffProperty, value); }
        }

        [Category("Image Properties"), Description("The image stretch type")]
        public Stretch Stretch
        {
            get { return (Stretch)GetValue(StretchProperty); }
            set { SetValue(StretchProperty, value); }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Change callback shared by BackgroundType and the eight id properties. It ignores which
        /// property changed and to what value, and recomputes every slot from the current ids, so
        /// each slot stays in step with its id however the ids were set. Switching from Ids back to
        /// Normal also runs it but changes nothing, so the last loaded bitmaps stay until they are
        /// replaced.
        /// </summary>
        private static void OnImageResourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The as-cast and null check keep the callback from throwing if it is ever called with
            // an object of another type.
            ToggleButtonEx tb = d as ToggleButtonEx;
            if (tb != null)
            {
                // Example: with BackgroundType set to Ids, setting ImageMouseOverOnId to 5 loads
                // resource 5 into ImageMouseOverOn. At the same time, every slot whose id is still
                // -1 is set to null, which clears any bitmap set there earlier.
                if (tb.BackgroundType == BackgroundTypes.Ids)
                {
                    // Checked slots are filled first, then unchecked ones. The order does not
                    // matter, because each assignment stands alone and none of them fires a
                    // callback.
                    tb.ImageStatusNormalOn = tb.LoadImage(tb.ImageStatusNormalOnId);
                    tb.ImageMouseOverOn = tb.LoadImage(tb.ImageMouseOverOnId);
                    tb.ImageMouseClickOn = tb.LoadImage(tb.ImageMouseClickOnId);
                    tb.ImageMouseDisabledOn = tb.LoadImage(tb.ImageMouseDisabledOnId);
                    tb.ImageStatusNormalOff = tb.LoadImage(tb.ImageStatusNormalOffId);
                    tb.ImageMouseOverOff = tb.LoadImage(tb.ImageMouseOverOffId);
                    tb.ImageMouseClickOff = tb.LoadImage(tb.ImageMouseClickOffId);
                    tb.ImageMouseDisabledOff = tb.LoadImage(tb.ImageMouseDisabledOffId);
                }
            }
        }
        #endregion

        #region Utils
        /// <summary>
        /// Public, so other code can resolve an id the same way. Only -1 maps to null here; every
        /// other id, including zero and other negative numbers, goes to the resource loader, and
        /// its result is returned unchanged.
        /// </summary>
        public BitmapFrame LoadImage(System.Int32 resourceId)
        {
            // Looks up the shared default loader instance on every call, so this control keeps no
            // cache of bitmaps itself.
            if (resourceId != -1)
                return ResourceLoader.GetDefaultResourceInstance().GetImageFromId(resourceId);
            return null;
        }
        #endregion

    }
}
