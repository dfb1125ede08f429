/*
 * Draws a check box whose mark is two circles, an outer one and an inner one, with the circle
 * geometry and position computed in code. Dependency properties hold sizes, margins, alignment and
 * brushes. Most of them, along with ActualHeight, ActualWidth and CheckSize through
 * OnPropertyChanged, lead into UpdatePath. UpdatePath takes whole-unit radii from the shorter side
 * and CheckSize, writes circle figures into the two per-instance PathGeometry objects, and
 * publishes left/top offsets and a minimum height as dependency properties that bindings can read.
 * Geometry and offsets stay unset until layout gives the control a non-zero width and height.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BridaRex.Controls
{

    /**
     * CheckBox type component
     */
    public class CheckBoxGeneric : System.Windows.Controls.CheckBox
    {
        // The min height it should have
        public static readonly DependencyProperty InternalMinHeightProperty;
        // The check size must be...
        public static readonly DependencyProperty CheckSizeProperty;
        // The check alignment on content
        public static readonly DependencyProperty CheckVerticalAlignmentProperty;
        // Check comp margin
        public static readonly DependencyProperty CheckMarginProperty;
        // The margin of all content
        public static readonly DependencyProperty ContentMarginProperty;

        // External / primary circle geometry
        public static readonly DependencyProperty ExternalCirclePathGeometryProperty;
        // Left offset for primary circle
        public static readonly DependencyProperty ExternalCircleLeftOffsetProperty;
        // Top offset for primary circle
        public static readonly DependencyProperty ExternalCircleTopOffsetProperty;
        // Thickness for the primary circle
        public static readonly DependencyProperty ExternalCircleThicknessProperty;
        // External circle fill color
        public static readonly DependencyProperty ExternalCircleFillColorProperty;
        // Extenral circle stroke color
        public static readonly DependencyProperty ExternalCircleStrokeColorProperty;
        
        // Internal / secondary circle geometry
        public static readonly DependencyProperty InternalCirclePathGeometryProperty;
        // Left offset for secondary circle
        public static readonly DependencyProperty InternalCircleLeftOffsetProperty;
        // Top offset for secondary circle
        public static readonly DependencyProperty InternalCircleTopOffsetProperty;
        // Percent of secondary circle size respecto at primary circle
        public static readonly DependencyProperty InternalCirclePercentByExternalProperty;
        // Internal circle thickness
        public static readonly DependencyProperty InternalCircleThicknessProperty;
        //Internal / secondary circle primary color
        public static readonly DependencyProperty InternalCircleFillColorProperty;
        //Internal / secondary circle color checked
        public static readonly DependencyProperty InternalCircleFillColorCheckedProperty;
        //Internal / secondary circle secondary / stroke color
        public static readonly DependencyProperty InternalCircleStrokeColorProperty;
        //Internal / secondary circle secondary / stroke color checked
        public static readonly DependencyProperty InternalCircleStrokeColorCheckedProperty;

       

        /**
        * Static constructor
        */
        static CheckBoxGeneric()
        {
            // Each default is cast to Double because Register throws when a default's type differs
            // from the property type, and a bare float literal would do that. Every property in
            // this first group has OnCriticalPropertiesChanged as its change callback, so any new
            // value reruns UpdatePath.
            InternalMinHeightProperty = DependencyProperty.Register("InternalMinHeight", typeof(Double), typeof(CheckBoxGeneric), new PropertyMetadata((Double)18.0f, OnCriticalPropertiesChanged));
            CheckSizeProperty = DependencyProperty.Register("CheckSize", typeof(Double), typeof(CheckBoxGeneric), new PropertyMetadata((Double)15.0f, OnCriticalPropertiesChanged));
            CheckVerticalAlignmentProperty = DependencyProperty.Register("CheckVerticalAlignment", typeof(VerticalAlignment), typeof(CheckBoxGeneric), new PropertyMetadata(VerticalAlignment.Top, OnCriticalPropertiesChanged));
            CheckMarginProperty = DependencyProperty.Register("CheckMargin", typeof(Thickness), typeof(CheckBoxGeneric), new PropertyMetadata(new Thickness(2.0f), OnCriticalPropertiesChanged));
            ContentMarginProperty = DependencyProperty.Register("ContentMargin", typeof(Thickness), typeof(CheckBoxGeneric), new PropertyMetadata(new Thickness(5.0f, 0.0f, 5.0f, 0.0f), OnCriticalPropertiesChanged));

            // The geometry and offset properties get no metadata, so they default to null and 0.0
            // and have no change callback. UpdatePath writes the offsets and the constructor
            // supplies the geometries.
            ExternalCirclePathGeometryProperty = DependencyProperty.Register("ExternalCirclePathGeometry", typeof(PathGeometry), typeof(CheckBoxGeneric));
            ExternalCircleLeftOffsetProperty = DependencyProperty.Register("ExternalCircleLeftOffset", typeof(Double), typeof(CheckBoxGeneric));
            ExternalCircleTopOffsetProperty = DependencyProperty.Register("ExternalCircleTopOffset", typeof(Double), typeof(CheckBoxGeneric));
            // ExternalCircleThickness has a default but no callback, so changing it does not rerun
            // UpdatePath.
            ExternalCircleThicknessProperty = DependencyProperty.Register("ExternalCircleThickness", typeof(Double), typeof(CheckBoxGeneric), new PropertyMetadata((Double)1.0f));
            // The Brushes defaults are shared frozen instances, so one default brush object serves
            // every control.
            ExternalCircleFillColorProperty = DependencyProperty.Register("ExternalCircleFillColor", typeof(Brush), typeof(CheckBoxGeneric), new PropertyMetadata(Brushes.Transparent, OnCriticalPropertiesChanged));
            ExternalCircleStrokeColorProperty = DependencyProperty.Register("ExternalCircleStrokeColor", typeof(Brush), typeof(CheckBoxGeneric), new PropertyMetadata(Brushes.Black, OnCriticalPropertiesChanged));
            
            
            InternalCirclePathGeometryProperty = DependencyProperty.Register("InternalCirclePathGeometry", typeof(PathGeometry), typeof(CheckBoxGeneric));
            InternalCircleLeftOffsetProperty = DependencyProperty.Register("InternalCircleLeftOffset", typeof(Double), typeof(CheckBoxGeneric));
            InternalCircleTopOffsetProperty = DependencyProperty.Register("InternalCircleTopOffset", typeof(Double), typeof(CheckBoxGeneric));
            // InternalCirclePercentByExternal defaults to 40 and has no callback. A new value is
            // only used at the next UpdatePath run, which clamps it to 0–100.
            InternalCirclePercentByExternalProperty = DependencyProperty.Register("InternalCirclePercentByExternal", typeof(Double), typeof(CheckBoxGeneric), new PropertyMetadata((Double)40.0f));
            InternalCircleThicknessProperty = DependencyProperty.Register("InternalCircleThickness", typeof(Double), typeof(CheckBoxGeneric), new PropertyMetadata((Double)1.0f));
            InternalCircleFillColorProperty = DependencyProperty.Register("InternalCircleFillColor", typeof(Brush), typeof(CheckBoxGeneric), new PropertyMetadata(Brushes.Gray, OnCriticalPropertiesChanged));
            InternalCircleFillColorCheckedProperty = DependencyProperty.Register("InternalCircleFillColorChecked", typeof(Brush), typeof(CheckBoxGeneric), new PropertyMetadata(Brushes.Black, OnCriticalPropertiesChanged));
            InternalCircleStrokeColorProperty = DependencyProperty.Register("InternalCircleStrokeColor", typeof(Brush), typeof(CheckBoxGeneric), new PropertyMetadata(Brushes.Gray, OnCriticalPropertiesChanged));
            InternalCircleStrokeColorCheckedProperty = DependencyProperty.Register("InternalCircleStrokeColorChecked", typeof(Brush), typeof(CheckBoxGeneric), new PropertyMetadata(Brushes.Black, OnCriticalPropertiesChanged));

            // Makes WPF look up the default style keyed by CheckBoxGeneric instead of CheckBox's,
            // so the control's look comes from a style that targets this type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CheckBoxGeneric), new FrameworkPropertyMetadata(typeof(CheckBoxGeneric)));
        }

        /**
         * Overrides origin OnPropertyChanged
         */
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // Base runs first so CheckBox's own property handling is done before the geometry is
            // rebuilt.
            base.OnPropertyChanged(e);

            // ActualHeight and ActualWidth are read-only dependency properties set by layout, so
            // this name check is how a resize reaches UpdatePath.
            if (string.Equals(e.Property.Name, "ActualHeight") || string.Equals(e.Property.Name, "ActualWidth")
                || string.Equals(e.Property.Name, "CheckSize"))
            {
                UpdatePath();
            }

        }

        /**
         * Constructor
         */
        public CheckBoxGeneric()
        {
            // Each instance gets its own geometries because the registered default is null and
            // UpdatePath assigns Figures on these objects. A single shared object would be
            // rewritten by every control that uses it.
            ExternalCirclePathGeometry = new PathGeometry();
            InternalCirclePathGeometry = new PathGeometry();
        }

        /**
         * If give critical parameters has changed, internal path will be refresh
         **/
        private static void OnCriticalPropertiesChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // One static callback serves all properties registered with it; the cast recovers the
            // instance whose value changed and skips anything else.
            CheckBoxGeneric component = sender as CheckBoxGeneric;
            
            if (component != null)
            {
                component.UpdatePath();
            }
        }

        /**
         * Update check path, and add vertical align if need
         */
        private void UpdatePath()
        {
            // The vertical margin is read before the size check so that InternalMinHeight is still
            // set while the control has no size yet.
            Double checkMarginVertical = CheckMargin.Top + CheckMargin.Bottom;
               
            // Before the first layout both actual sizes are 0, so geometry and offsets keep their
            // previous values and only InternalMinHeight is updated.
            if (this.ActualHeight > 0 && this.ActualWidth > 0)
            {
                double secondaryCircleRadius = 0;
                double mainCircleRadius = 0;
                // The outer circle starts at the check margin's left and top; the alignment steps
                // below may push it down.
                ExternalCircleLeftOffset = CheckMargin.Left;
                ExternalCircleTopOffset = CheckMargin.Top;
                double circleOffset = 0;

                // Radii come from the shorter side so the circle fits. When both sides are equal,
                // the width branch is used.
                if (this.ActualHeight < this.ActualWidth)
                {
                    // Example with defaults (CheckSize 15, margin 2, percent 40) at 100×30: main
                    // radius = (int)(Min(28, 15) / 2) = (int)7.5 = 7; offset = (int)(7 − 7 × 0.4)
                    // = (int)4.2 = 4; inner radius = (int)(Min(30, 15) / 2 − 4) = (int)3.5 = 3.
                    // The casts truncate, which keeps the radii and the offset on whole units.
                    mainCircleRadius = (int)(Math.Min(this.ActualHeight - CheckMargin.Top, CheckSize) / 2);
                    // The percent is clamped to 0–100 before use: at 100 the offset is 0, and at 0
                    // it equals the main radius.
                    circleOffset = (int)(mainCircleRadius - (mainCircleRadius * (Math.Min(100, Math.Max(0, InternalCirclePercentByExternal)) / 100)));
                    secondaryCircleRadius = (int)(Math.Min(this.ActualHeight, CheckSize) / 2 - circleOffset);
                }
                else
                {
                    // Same formulas as the branch above, with ActualWidth as the limiting side.
                    mainCircleRadius = (int)(Math.Min(this.ActualWidth - CheckMargin.Top, CheckSize) / 2);
                    circleOffset = (int)(mainCircleRadius - (mainCircleRadius * (Math.Min(100, Math.Max(0, InternalCirclePercentByExternal)) / 100)));
                    secondaryCircleRadius = (int)(Math.Min(this.ActualWidth, CheckSize) / 2 - circleOffset);
                }


                // A main radius of 0 happens when the Min(...) term is below 2. In that case the
                // previous figures stay in place.
                if (mainCircleRadius > 0)
                {
                    // Two arcs make a full circle: start at (0,r), arc to (2r,r), then arc back,
                    // giving diameter 2r with its bounding box at the origin. For r = 7 the string
                    // is M 0,7 A 7,7 0 1 1 14,7 A 7,7 0 1 1 0,7. Because the radii are whole
                    // numbers, their text has no decimal separator for the culture to affect.
                    String pathExternalCircle = "M 0," + mainCircleRadius + " A " + mainCircleRadius + "," + mainCircleRadius + " 0 1 1 " + (mainCircleRadius * 2) + "," + mainCircleRadius + " A " + mainCircleRadius + "," + mainCircleRadius + " 0 1 1 0," + mainCircleRadius;
                    // Parse reads the path mini-language. Replacing Figures changes the existing
                    // geometry object, so whatever renders it updates while the property keeps the
                    // same instance.
                    ExternalCirclePathGeometry.Figures = PathFigureCollection.Parse(pathExternalCircle);

                    // The inner circle uses the same pattern with the smaller radius; for example,
                    // r = 3 gives a 6-unit circle.
                    String pathInternalCicrle = "M 0," + secondaryCircleRadius + " A " + secondaryCircleRadius + "," + secondaryCircleRadius + " 0 1 1 " + (secondaryCircleRadius * 2) + "," + secondaryCircleRadius + " A " + secondaryCircleRadius + "," + secondaryCircleRadius + " 0 1 1 0," + secondaryCircleRadius;
                    InternalCirclePathGeometry.Figures = PathFigureCollection.Parse(pathInternalCicrle);
                }

                // The inner circle is shifted right and down by the offset so it sits inside the
                // outer one. With margin 2 and offset 4, both inner offsets are 6, and both
                // centres land at 9.
                InternalCircleTopOffset = ExternalCircleTopOffset + circleOffset;
                InternalCircleLeftOffset = ExternalCircleLeftOffset + circleOffset;
                
                // Vertical align center
                if (CheckVerticalAlignment == VerticalAlignment.Center)
                {
                    Double calculated = mainCircleRadius * 2;
                    Double size = calculated + checkMarginVertical;

                    // No shift happens when the inner radius is not positive or when the check
                    // already fills the height.
                    if (secondaryCircleRadius > 0 && size < this.ActualHeight)
                    {
                        Double dif = this.ActualHeight - size;

                        // Spare height of 2 or less is ignored, so a tiny gap does not move the
                        // check.
                        if (dif > 2)
                        {
                            ExternalCircleTopOffset += (dif / 2);
                            InternalCircleTopOffset += (dif / 2);
                        }
                    }
                }
                // Vertical align bottom
                else if (CheckVerticalAlignment == VerticalAlignment.Bottom)
                {
                    // Bottom alignment moves both circles down by the full spare height, 12 in the
                    // example, so the outer top becomes 14 and its bottom plus the 2-unit margin
                    // meets the edge at 30. Top and Stretch match neither branch and keep the top
                    // at CheckMargin.Top.
                    Double calculated = mainCircleRadius * 2;
                    Double size = calculated + checkMarginVertical;

                    if (secondaryCircleRadius > 0 && size < this.ActualHeight)
                    {
                        Double dif = this.ActualHeight - size;

                        if (dif > 2)
                        {
                            ExternalCircleTopOffset += dif;
                            InternalCircleTopOffset += dif;
                        }
                    }
                }
            }

            // InternalMinHeight is CheckSize plus the vertical margins, 15 + 4 = 19 by default,
            // whatever the actual size. Setting it fires OnCriticalPropertiesChanged and runs
            // UpdatePath once more; that pass writes the same value, which WPF does not count as a
            // change, so the recursion stops there.
            InternalMinHeight = CheckSize + checkMarginVertical;
        }


        /// <summary>
        /// Browsable(false) hides this from the designer's property grid. The value is an output of
        /// UpdatePath and is overwritten on its next run.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public Double InternalMinHeight
        {
            get { return (Double)GetValue(InternalMinHeightProperty); }
            set { SetValue(InternalMinHeightProperty, value); }
        }

        /// <summary>
        /// CheckSize caps the outer diameter. The real diameter can be smaller when the shorter
        /// side minus the margin is less, and odd sizes lose a unit to truncation (15 → 14).
        /// Category and Description group and label the property in the designer's grid.
        /// </summary>
        [System.ComponentModel.Description("Check size")]
        [System.ComponentModel.Category("Extend Properties")]
        public Double CheckSize
        {
            get { return (Double)GetValue(CheckSizeProperty); }
            set { SetValue(CheckSizeProperty, value); }
        }

        /// <summary>
        /// Only Center and Bottom change the computed top offsets; every other value leaves the
        /// check at the top margin.
        /// </summary>
        [System.ComponentModel.Description("Check size")]
        [System.ComponentModel.Category("Extend Properties")]
        public VerticalAlignment CheckVerticalAlignment
        {
            get { return (VerticalAlignment)GetValue(CheckVerticalAlignmentProperty); }
            set { SetValue(CheckVerticalAlignmentProperty, value); }
        }

        /// <summary>
        /// The margin's left and top place the outer circle, and its top plus bottom count toward
        /// InternalMinHeight and the alignment math.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public Thickness CheckMargin
        {
            get { return (Thickness)GetValue(CheckMarginProperty); }
            set { SetValue(CheckMarginProperty, value); }
        }

        [System.ComponentModel.Description("Content margin")]
        [System.ComponentModel.Category("Extend Properties")]
        public Thickness ContentMargin
        {
            get { return (Thickness)GetValue(ContentMarginProperty); }
            set { SetValue(ContentMarginProperty, value); }
        }

        /// <summary>
        /// This is an output: UpdatePath replaces Figures in place rather than assigning a new
        /// PathGeometry.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public PathGeometry ExternalCirclePathGeometry
        {
            get { return (PathGeometry)GetValue(ExternalCirclePathGeometryProperty); }
            set { SetValue(ExternalCirclePathGeometryProperty, value); }
        }

        /// <summary>
        /// The offsets are outputs, rewritten on every UpdatePath run once the control has a size,
        /// so values set from outside last only until that run.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public Double ExternalCircleLeftOffset
        {
            get { return (Double)GetValue(ExternalCircleLeftOffsetProperty); }
            set { SetValue(ExternalCircleLeftOffsetProperty, value); }
        }

        [System.ComponentModel.Browsable(false)]
        public Double ExternalCircleTopOffset
        {
            get { return (Double)GetValue(ExternalCircleTopOffsetProperty); }
            set { SetValue(ExternalCircleTopOffsetProperty, value); }
        }

        [System.ComponentModel.Description("External cicle thickness")]
        [System.ComponentModel.Category("Extend Properties")]
        public Double ExternalCircleThickness
        {
            get { return (Double)GetValue(ExternalCircleThicknessProperty); }
            set { SetValue(ExternalCircleThicknessProperty, value); }
        }

        [System.ComponentModel.Description("External cicle fill color")]
        [System.ComponentModel.Category("Extend Properties")]
        public Brush ExternalCircleFillColor
        {
            get { return (Brush)GetValue(ExternalCircleFillColorProperty); }
            set { SetValue(ExternalCircleFillColorProperty, value); }
        }

        [System.ComponentModel.Description("External circle color")]
        [System.ComponentModel.Category("Extend Properties")]
        public Brush ExternalCircleStrokeColor
        {
            get { return (Brush)GetValue(ExternalCircleStrokeColorProperty); }
            set { SetValue(ExternalCircleStrokeColorProperty, value); }
        }

        [System.ComponentModel.Browsable(false)]
        public PathGeometry InternalCirclePathGeometry
        {
            get { return (PathGeometry)GetValue(InternalCirclePathGeometryProperty); }
            set { SetValue(InternalCirclePathGeometryProperty, value); }
        }

        [System.ComponentModel.Browsable(false)]
        public Double InternalCircleLeftOffset
        {
            get { return (Double)GetValue(InternalCircleLeftOffsetProperty); }
            set { SetValue(InternalCircleLeftOffsetProperty, value); }
        }

        [System.ComponentModel.Browsable(false)]
        public Double InternalCircleTopOffset
        {
            get { return (Double)GetValue(InternalCircleTopOffsetProperty); }
            set { SetValue(InternalCircleTopOffsetProperty, value); }
        }

        /// <summary>
        /// This value is only read inside UpdatePath, clamped to 0–100. Since it has no change
        /// callback, a new value appears after the next resize or after a change to a property that
        /// has the callback.
        /// </summary>
        [System.ComponentModel.Description("Internal cicle percent size respect to external circle")]
        [System.ComponentModel.Category("Extend Properties")]
        public Double InternalCirclePercentByExternal
        {
            get { return (Double)GetValue(InternalCirclePercentByExternalProperty); }
            set { SetValue(InternalCirclePercentByExternalProperty, value); }
        }

        [System.ComponentModel.Description("Internal cicle thickness")]
        [System.ComponentModel.Category("Extend Properties")]
        public Double InternalCircleThickness
        {
            get { return (Double)GetValue(InternalCircleThicknessProperty); }
            set { SetValue(InternalCircleThicknessProperty, value); }
        }

        [System.ComponentModel.Description("Internal cicle fill color")]
        [System.ComponentModel.Category("Extend Properties")]
        public Brush InternalCircleFillColor
        {
            get { return (Brush)GetValue(InternalCircleFillColorProperty); }
            set { SetValue(InternalCircleFillColorProperty, value); }
        }

        [System.ComponentModel.Description("Internal cicle fill color")]
        [System.ComponentModel.Category("Extend Properties")]
        public Brush InternalCircleFillColorChecked
        {
            get { return (Brush)GetValue(InternalCircleFillColorCheckedProperty); }
            set { SetValue(InternalCircleFillColorCheckedProperty, value); }
        }

        [System.ComponentModel.Description("Internal circle color")]
        [System.ComponentModel.Category("Extend Properties")]
        public Brush InternalCircleStrokeColor
        {
            get { return (Brush)GetValue(InternalCircleStrokeColorProperty); }
            set { SetValue(InternalCircleStrokeColorProperty, value); }
        }


        [System.ComponentModel.Description("Internal circle color")]
        [System.ComponentModel.Category("Extend Properties")]
        public Brush InternalCircleStrokeColorChecked
        {
            get { return (Brush)GetValue(InternalCircleStrokeColorCheckedProperty); }
            set { SetValue(InternalCircleStrokeColorCheckedProperty, value); }
        }       
        
    }
}
