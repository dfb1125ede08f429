/*
 * Toggle button that slides its template part named EmptyArea sideways when its checked state
 * changes, and that can load its eight state images from numeric resource ids. Checking animates
 * EmptyArea's TranslateTransform.X to the width left free inside EmptyArea's parent. Unchecking
 * animates it back to 0. Both raise Animating while their 200 ms storyboard runs. After the first
 * check, ActualWidth listeners on EmptyArea and its parent replay the animation that matches the
 * current state whenever either width changes, and Unloaded detaches them. When BackgroundType is
 * Ids, a change to any id property or to BackgroundType reloads all eight image properties through
 * LoadImage.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.IO;
using BridaRex.Utils;

namespace BridaRex.Controls
{
    public class ToggleButtonEx : ToggleButton
    {
        #region Dependency Properties

        /// <summary>
        /// Becomes true when a slide storyboard begins and false in that storyboard's Completed
        /// handler. It has no change callback, so setting it from outside starts or stops nothing.
        /// </summary>
        public static readonly DependencyProperty AnimatingProperty;
        /// <summary>
        /// Changes to BackgroundType run the same reload callback as the id properties, so
        /// switching to Ids loads all eight images at once from whatever ids are already set.
        /// </summary>
        public static readonly DependencyProperty BackgroundTypeProperty;

        /// <summary>
        /// The eight id properties default to -1, which LoadImage treats as no image. Every change
        /// runs OnImageResourceChanged, which reloads all eight images, not only the changed one.
        /// </summary>
        public static readonly DependencyProperty ImageStatusNormalOnIdProperty;
        public static readonly DependencyProperty ImageMouseOverOnIdProperty;
        public static readonly DependencyProperty ImageMouseClickOnIdProperty;
        public static readonly DependencyProperty ImageMouseDisabledOnIdProperty;

        public static readonly DependencyProperty ImageStatusNormalOffIdIdProperty;
        public static readonly DependencyProperty ImageMouseOverOffIdProperty;
        public static readonly DependencyProperty ImageMouseClickOffIdProperty;
        public static readonly DependencyProperty ImageMouseDisabledOffIdProperty;

        /// <summary>
        /// The eight object-typed image properties have no change callback. OnImageResourceChanged
        /// overwrites them only while BackgroundType is Ids; otherwise they keep whatever value is
        /// assigned to them.
        /// </summary>
        public static readonly DependencyProperty ImageStatusNormalOnProperty;
        public static readonly DependencyProperty ImageMouseOverOnProperty;
        public static readonly DependencyProperty ImageMouseClickOnProperty;
        public static readonly DependencyProperty ImageMouseDisabledOnProperty;

        public static readonly DependencyProperty ImageStatusNormalOffProperty;
        public static readonly DependencyProperty ImageMouseOverOffProperty;
        public static readonly DependencyProperty ImageMouseClickOffProperty;
        public static readonly DependencyProperty ImageMouseDisabledOffProperty;

        /// <summary>
        /// Registered without metadata, so it starts at the enum's default value, Stretch.None.
        /// </summary>
        public static readonly DependencyProperty StretchProperty;
        #endregion

        #region Constructor
        static ToggleButtonEx()
        {
            AnimatingProperty = DependencyProperty.Register("Animating", typeof(bool), typeof(ToggleButtonEx), new PropertyMetadata(false));
            // No default value is given, so BackgroundType starts at 0, which is Normal. Until it
            // is set to Ids, id changes load nothing.
            BackgroundTypeProperty = DependencyProperty.Register("BackgroundType", typeof(BackgroundTypes), typeof(ToggleButtonEx), new PropertyMetadata(new PropertyChangedCallback(OnImageResourceChanged)));

            // The -1 default is the LoadImage sentinel for no resource. Setting an id back to -1
            // clears the matching image on the next reload.
            ImageStatusNormalOnIdProperty = DependencyProperty.Register("ImageStatusNormalOnId", typeof(int), typeof(ToggleButtonEx), new PropertyMetadata(-1, new PropertyChangedCallback(OnImageResourceChanged)));
            ImageMouseOverOnIdProperty = DependencyProperty.Register("ImageMouseOverOnId", typeof(int), typeof(ToggleButtonEx), new PropertyMetadata(-1, new PropertyChangedCallback(OnImageResourceChanged)));
            ImageMouseClickOnIdProperty = DependencyProperty.Register("ImageMouseClickOnId", typeof(int), typeof(ToggleButtonEx), new PropertyMetadata(-1, new PropertyChangedCallback(OnImageResourceChanged)));
            ImageMouseDisabledOnIdProperty = DependencyProperty.Register("ImageMouseDisabledOnId", typeof(int), typeof(ToggleButtonEx), new PropertyMetadata(-1, new PropertyChangedCallback(OnImageResourceChanged)));

            ImageStatusNormalOffIdIdProperty = DependencyProperty.Register("ImageStatusNormalOffId", typeof(int), typeof(ToggleButtonEx), new PropertyMetadata(-1, new PropertyChangedCallback(OnImageResourceChanged)));
            ImageMouseOverOffIdProperty = DependencyProperty.Register("ImageMouseOverOffId", typeof(int), typeof(ToggleButtonEx), new PropertyMetadata(-1, new PropertyChangedCallback(OnImageResourceChanged)));
            ImageMouseClickOffIdProperty = DependencyProperty.Register("ImageMouseClickOffId", typeof(int), typeof(ToggleButtonEx), new PropertyMetadata(-1, new PropertyChangedCallback(OnImageResourceChanged)));
            ImageMouseDisabledOffIdProperty = DependencyProperty.Register("ImageMouseDisabledOffId", typeof(int), typeof(ToggleButtonEx), new PropertyMetadata(-1, new PropertyChangedCallback(OnImageResourceChanged)));

            ImageStatusNormalOnProperty = DependencyProperty.Register("ImageStatusNormalOn", typeof(object), typeof(ToggleButtonEx));
            ImageMouseOverOnProperty = DependencyProperty.Register("ImageMouseOverOn", typeof(object), typeof(ToggleButtonEx));
            ImageMouseClickOnProperty = DependencyProperty.Register("ImageMouseClickOn", typeof(object), typeof(ToggleButtonEx));
            ImageMouseDisabledOnProperty = DependencyProperty.Register("ImageMouseDisabledOn", typeof(object), typeof(ToggleButtonEx));

            ImageStatusNormalOffProperty = DependencyProperty.Register("ImageStatusNormalOff", typeof(object), typeof(ToggleButtonEx));
            ImageMouseOverOffProperty = DependencyProperty.Register("ImageMouseOverOff", typeof(object), typeof(ToggleButtonEx));
            ImageMouseClickOffProperty = DependencyProperty.Register("ImageMouseClickOff", typeof(object), typeof(ToggleButtonEx));
            ImageMouseDisabledOffProperty = DependencyProperty.Register("ImageMouseDisabledOff", typeof(object), typeof(ToggleButtonEx));

            StretchProperty = DependencyProperty.Register("Stretch", typeof(System.Windows.Media.Stretch), typeof(ToggleButtonEx));

            // Makes WPF look up a default style keyed by ToggleButtonEx instead of the base
            // ToggleButton style. This style is where the EmptyArea part has to come from.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
            typeof(ToggleButtonEx), new FrameworkPropertyMetadata(typeof(ToggleButtonEx)));
        }

        /// <summary>
        /// The instance handlers drive every slide: Checked and Unchecked start the animations,
        /// Loaded replays the checked position, and Unloaded detaches the width listeners.
        /// </summary>
        public ToggleButtonEx()
        {
            this.Checked += new RoutedEventHandler(ToggleButtonEx_Checked);
            this.Unchecked += new RoutedEventHandler(ToggleButtonEx_Unchecked);
            this.Loaded += new RoutedEventHandler(ToggleButtonEx_Loaded);
            this.Unloaded += new RoutedEventHandler(ToggleButtonEx_Unloaded);
        }

        /// <summary>
        /// Replays the check animation once the control is in the tree, so the target offset is
        /// computed from the widths the element and its parent have at that point. An unchecked
        /// button needs no replay because its target is always 0.
        /// </summary>
        void ToggleButtonEx_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.IsChecked == true)
                AnimateCheck();
        }

        /// <summary>
        /// Detaches the ActualWidth listeners that AnimateCheck added to EmptyArea and its parent,
        /// so width changes stop starting animations while the control is out of the tree.
        /// </summary>
        void ToggleButtonEx_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.Template != null)
            {
                FrameworkElement EmptyArea = this.Template.FindName("EmptyArea", this) as FrameworkElement;
                if (EmptyArea != null)
                {
                    FrameworkElement header = EmptyArea.Parent as FrameworkElement;
                    System.ComponentModel.DependencyPropertyDescriptor prop = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(
                        FrameworkElement.ActualWidthProperty, header.GetType());
                    // A freshly created delegate removes the earlier subscription because
                    // delegates compare equal by target and method.
                    prop.RemoveValueChanged(header, new EventHandler(widthParentEmptyAreaChanged));

                    prop = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(
                        FrameworkElement.ActualWidthProperty, header.GetType());
                    prop.RemoveValueChanged(EmptyArea, new EventHandler(widthParentEmptyAreaChanged));
                }
            }
        }
        #endregion

        # region Event Handlers
        /// <summary>
        /// Unchecked always slides EmptyArea back to offset 0, whatever its current position is.
        /// </summary>
        void ToggleButtonEx_Unchecked(object sender, RoutedEventArgs e)
        {
            AnimateUnCheck();
        }

        /// <summary>
        /// Puts EmptyArea in the state's position as soon as template parts can be found. IsChecked
        /// false and null both take the unchecked branch, because only true counts as checked.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (this.Template != null)
                if (this.IsChecked == true)
                    AnimateCheck();
                else
                    AnimateUnCheck();
        }

        /// <summary>
        /// Finds EmptyArea in the applied template and makes sure width listeners are attached to
        /// it and its parent. It then slides EmptyArea from its current offset to the parent's
        /// width minus its own. If the template has no EmptyArea, nothing happens.
        /// </summary>
        private void AnimateCheck()
        {
            if (this.Template != null)
            {
                FrameworkElement EmptyArea = this.Template.FindName("EmptyArea", this) as FrameworkElement;
                if (EmptyArea != null)
                {
                    FrameworkElement header = EmptyArea.Parent as FrameworkElement;
                    System.ComponentModel.DependencyPropertyDescriptor prop = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(
                        FrameworkElement.ActualWidthProperty, header.GetType());
                    // Removing before adding keeps a single subscription per element, even though
                    // this method runs again from Checked, Loaded, OnApplyTemplate and the width
                    // listener itself.
                    prop.RemoveValueChanged(header, new EventHandler(widthParentEmptyAreaChanged));
                    prop.AddValueChanged(header, new EventHandler(widthParentEmptyAreaChanged));

                    prop = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(
                        FrameworkElement.ActualWidthProperty, header.GetType());
                    prop.RemoveValueChanged(EmptyArea, new EventHandler(widthParentEmptyAreaChanged));
                    prop.AddValueChanged(EmptyArea, new EventHandler(widthParentEmptyAreaChanged));

                    System.Windows.Media.Animation.DoubleAnimation anim = new System.Windows.Media.Animation.DoubleAnimation();
                    anim.Duration = new Duration(TimeSpan.FromMilliseconds(200));
                    // For example, with a parent 120 wide and EmptyArea 40 wide, the target offset
                    // is 80.
                    anim.To = (header.ActualWidth - EmptyArea.ActualWidth);

                    System.Windows.Media.Animation.Storyboard.SetTarget(anim, EmptyArea);
                    // This path resolves only if the template gives EmptyArea a TranslateTransform
                    // as its RenderTransform.
                    System.Windows.Media.Animation.Storyboard.SetTargetProperty(anim, new PropertyPath("RenderTransform.(TranslateTransform.X)"));

                    System.Windows.Media.Animation.Storyboard storyboard = new System.Windows.Media.Animation.Storyboard();
                    storyboard.Children.Add(anim);
                    // Each run starts a new storyboard. Its Completed event clears Animating.
                    storyboard.Completed += new EventHandler(Anim_Completed);
                    storyboard.Begin();

                    Animating = true;
                }
            }
        }

        /// <summary>
        /// Runs when the ActualWidth of EmptyArea or its parent changes. It replays the state's
        /// animation so a checked EmptyArea follows the new free width, for example moving from 80
        /// to 110 when the parent grows from 120 to 150.
        /// </summary>
        void widthParentEmptyAreaChanged(object sender, EventArgs e)
        {
            if (this.IsChecked == true)
                AnimateCheck();
            else
                AnimateUnCheck();
        }

        /// <summary>
        /// Slides EmptyArea back to offset 0 over 200 ms. It neither adds nor removes width
        /// listeners, so listeners attached by an earlier check stay active until Unloaded.
        /// </summary>
        private void AnimateUnCheck()
        {
            if (this.Template != null)
            {
                DependencyObject EmptyArea = this.Template.FindName("EmptyArea", this) as DependencyObject;
                if (EmptyArea != null)
                {
                    System.Windows.Media.Animation.DoubleAnimation anim = new System.Windows.Media.Animation.DoubleAnimation();
                    anim.Duration = new Duration(TimeSpan.FromMilliseconds(200));
                    // An offset of 0 puts EmptyArea back at its untranslated layout position.
                    anim.To = 0;

                    System.Windows.Media.Animation.Storyboard.SetTarget(anim, EmptyArea);
                    System.Windows.Media.Animation.Storyboard.SetTargetProperty(anim, new PropertyPath("RenderTransform.(TranslateTransform.X)"));

                    System.Windows.Media.Animation.Storyboard storyboard = new System.Windows.Media.Animation.Storyboard();
                    storyboard.Children.Add(anim);
                    storyboard.Completed += new EventHandler(Anim_Completed);
                    storyboard.Begin();

                    Animating = true;
                }
            }
        }

        void ToggleButtonEx_Checked(object sender, RoutedEventArgs e)
        {
            AnimateCheck();
        }

        /// <summary>
        /// Shared Completed handler for both slide storyboards.
        /// </summary>
        void Anim_Completed(object sender, EventArgs e)
        {
            Animating = false;
        }
        #endregion

        #region public properties
        /// <summary>
        /// Gets or sets whether the button is animating
        /// </summary>
        [System.ComponentModel.Description("Animation status"), System.ComponentModel.Browsable(false)]
        public bool Animating
        {
            get { return (bool)GetValue(AnimatingProperty); }
            set { SetValue(AnimatingProperty, value); }
        }

        /// <summary>
        /// Gets or sets the background type.
        /// </summary>
        [System.ComponentModel.Description("Background type"), System.ComponentModel.Category("Image Properties")]
        public BackgroundTypes BackgroundType
        {
            get { return (BackgroundTypes)GetValue(BackgroundTypeProperty); }
            set { SetValue(BackgroundTypeProperty, value); }
        }

        [System.ComponentModel.Description("The image displayed by the button when the status is normal"), System.ComponentModel.Category("Image Properties")]
        public int ImageStatusNormalOnId
        {
            get { return (int)GetValue(ImageStatusNormalOnIdProperty); }
            set { SetValue(ImageStatusNormalOnIdProperty, value); }
        }


        [System.ComponentModel.Description("The image displayed by the button when mouse is over"), System.ComponentModel.Category("Image Properties")]
        public int ImageMouseOverOnId
        {
            get { return (int)GetValue(ImageMouseOverOnIdProperty); }
            set { SetValue(ImageMouseOverOnIdProperty, value); }
        }

        [System.ComponentModel.Description("The image displayed by the button when mouse is clicked"), System.ComponentModel.Category("Image Properties")]
        public int ImageMouseClickOnId
        {
            get { return (int)GetValue(ImageMouseClickOnIdProperty); }
            set { SetValue(ImageMouseClickOnIdProperty, value); }
        }

        [System.ComponentModel.Description("The image displayed by the button when mouse is clicked"), System.ComponentModel.Category("Image Properties")]
        public int ImageMouseDisabledOnId
        {
            get { return (int)GetValue(ImageMouseDisabledOnIdProperty); }
            set { SetValue(ImageMouseDisabledOnIdProperty, value); }
        }


        [System.ComponentModel.Description("The image displayed by the button when the status is normal"), System.ComponentModel.Category("Image Properties")]
        public int ImageStatusNormalOffId
        {
            get { return (int)GetValue(ImageStatusNormalOffIdIdProperty); }
            set { SetValue(ImageStatusNormalOffIdIdProperty, value); }
        }

        [System.ComponentModel.Description("The image displayed by the button when mouse is over"), System.ComponentModel.Category("Image Properties")]
        public int ImageMouseOverOffId
        {
            get { return (int)GetValue(ImageMouseOverOffIdProperty); }
            set { SetValue(ImageMouseOverOffIdProperty, value); }
        }

        [System.ComponentModel.Description("The image displayed by the button when mouse is clicked"), System.ComponentModel.Category("Image Properties")]
        public int ImageMouseClickOffId
        {
            get { return (int)GetValue(ImageMouseClickOffIdProperty); }
            set { SetValue(ImageMouseClickOffIdProperty, value); }
        }

        [System.ComponentModel.Description("The image displayed by the button when mouse is clicked"), System.ComponentModel.Category("Image Properties")]
        public int ImageMouseDisabledOffId
        {
            get { return (int)GetValue(ImageMouseDisabledOffIdProperty); }
            set { SetValue(ImageMouseDisabledOffIdProperty, value); }
        }


        [System.ComponentModel.Description("The image displayed by the button when the status is normal and checked"), System.ComponentModel.Category("Image Properties")]
        public object ImageStatusNormalOn
        {
            get { return GetValue(ImageStatusNormalOnProperty); }
            set { SetValue(ImageStatusNormalOnProperty, value); }
        }


        [System.ComponentModel.Description("The internal image displayed by the button when mouse is over and checked"), System.ComponentModel.Category("Image Properties")]
        public object ImageMouseOverOn
        {
            get { return GetValue(ImageMouseOverOnProperty); }
            set { SetValue(ImageMouseOverOnProperty, value); }
        }

        [System.ComponentModel.Description("The internal image displayed by the button when mouse is clicked and checked"), System.ComponentModel.Category("Image Properties")]
        public object ImageMouseClickOn
        {
            get { return GetValue(ImageMouseClickOnProperty); }
            set { SetValue(ImageMouseClickOnProperty, value); }
        }

        [System.ComponentModel.Description("The internal image displayed by the button when mouse is disabled and checked"), System.ComponentModel.Category("Image Properties")]
        public object ImageMouseDisabledOn
        {
            get { return GetValue(ImageMouseDisabledOnProperty); }
            set { SetValue(ImageMouseDisabledOnProperty, value); }
        }



        [System.ComponentModel.Description("The image displayed by the button when the status is normal and no checked"), System.ComponentModel.Category("Image Properties")]
        public object ImageStatusNormalOff
        {
            get { return GetValue(ImageStatusNormalOffProperty); }
            set { SetValue(ImageStatusNormalOffProperty, value); }
        }


        [System.ComponentModel.Description("The internal image displayed by the button when mouse is over and no checked"), System.ComponentModel.Category("Image Properties")]
        public object ImageMouseOverOff
        {
            get { return GetValue(ImageMouseOverOffProperty); }
            set { SetValue(ImageMouseOverOffProperty, value); }
        }

        [System.ComponentModel.Description("The internal image displayed by the button when mouse is clicked and no checked"), System.ComponentModel.Category("Image Properties")]
        public object ImageMouseClickOff
        {
            get { return GetValue(ImageMouseClickOffProperty); }
            set { SetValue(ImageMouseClickOffProperty, value); }
        }

        [System.ComponentModel.Description("The internal image displayed by the button when mouse is disabled and no checked"), System.ComponentModel.Category("Image Properties")]
        public object ImageMouseDisabledOff
        {
            get { return GetValue(ImageMouseDisabledOffProperty); }
            set { SetValue(ImageMouseDisabledOffProperty, value); }
        }

        [System.ComponentModel.Description("The image stretch type"), System.ComponentModel.Category("Image Properties")]
        public System.Windows.Media.Stretch Stretch
        {
            get { return (System.Windows.Media.Stretch)GetValue(StretchProperty); }
            set { SetValue(StretchProperty, value); }
        }
        #endregion

        /// <summary>
        /// Runs for each change to BackgroundType or any id property. Only while BackgroundType is
        /// Ids does it resolve all eight ids through LoadImage and assign the results to the object
        /// image properties that match them.
        /// </summary>
        private static void OnImageResourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ToggleButtonEx control = d as ToggleButtonEx;
            if (control != null)
            {
                if (control.BackgroundType == BackgroundTypes.Ids)
                {
                    control.ImageStatusNormalOn = control.LoadImage(control.ImageStatusNormalOnId);
                    control.ImageMouseOverOn = control.LoadImage(control.ImageMouseOverOnId);
                    control.ImageMouseClickOn = control.LoadImage(control.ImageMouseClickOnId);
                    control.ImageMouseDisabledOn = control.LoadImage(control.ImageMouseDisabledOnId);
                    control.ImageStatusNormalOff = control.LoadImage(control.ImageStatusNormalOffId);
                    control.ImageMouseOverOff = control.LoadImage(control.ImageMouseOverOffId);
                    control.ImageMouseClickOff = control.LoadImage(control.ImageMouseClickOffId);
                    control.ImageMouseDisabledOff = control.LoadImage(control.ImageMouseDisabledOffId);
                }
            }
        }

        /// <summary>
        /// Turns a resource id into an image object through the default ResourceLoader instance. It
        /// returns null for the -1 sentinel. Results flagged as vectorial are read as a
        /// MemoryStream and converted with SvgReader.
        /// </summary>
        public object LoadImage(int resourceId)
        {
            object ret = null;
            // -1 is the id properties' default and means no image, so no lookup happens.
            if (resourceId != -1)
            {
                try
                {
                    ResourceLoader.ImageType type;
                    // GetImageFromId also reports through its out parameter whether the image is
                    // vectorial, and that decides whether a conversion follows.
                    ret = ResourceLoader.GetDefaultResourceInstance().GetImageFromId(resourceId, out type);
                    if (type == ResourceLoader.ImageType.Vectorial)
                        ret = Svg2Xaml.SvgReader.Load(ret as MemoryStream);
                }
                catch
                {
                }
            }
            // Any exception is swallowed, so ret keeps its last assigned value. It is null if the
            // lookup threw, or the raw value from GetImageFromId if only the SVG conversion threw.
            return ret;
        }

        #region BackgroundTypes
        /// <summary>
        /// Chooses whether the id properties drive the image properties.
        /// </summary>
        public enum BackgroundTypes
        {
            /// <summary>
            /// Normal leaves the image properties as assigned. With Normal, id changes still run
            /// the callback but load nothing.
            /// </summary>
            Normal = 0,
            
            /// <summary>
            /// Use the specified ids from local resources
            /// </summary>
            Ids = 1
        }
        #endregion
    }
}
