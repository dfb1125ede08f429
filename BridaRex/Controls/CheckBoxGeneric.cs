/*
 * Builds a WPF check box whose mark is drawn as two concentric circles: the circle shapes and
 * their positions are computed in code and exposed as dependency properties for the control's
 * style to bind. Most sizing and brush properties register OnCriticalPropertiesChanged, and
 * OnPropertyChanged watches ActualHeight, ActualWidth and CheckSize; both routes end in
 * UpdatePath. UpdatePath works out whole-number radii from the rendered size, CheckSize,
 * CheckMargin and InternalCirclePercentByExternal. It then rebuilds the Figures of the two
 * PathGeometry objects created in the constructor, sets the circles' offsets and refreshes
 * InternalMinHeight. The checked and disabled brushes are only stored here, and this class never
 * chooses between them.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BridaRex.Controls
{
    /// <summary>
    /// Controllo CheckBox generico
    /// </summary>
    public class CheckBoxGeneric : CheckBox
    {
        /// <summary>
        /// Altezza minima standard del presente controllo
        /// </summary>
        public static readonly DependencyProperty InternalMinHeightProperty = DependencyProperty.Register("InternalMinHeight", typeof(double), typeof(CheckBoxGeneric), new PropertyMetadata(18.0, OnCriticalPropertiesChanged));

        /// <summary>
        /// Dimensione del cerchio esterno
        /// </summary>
        public static readonly DependencyProperty CheckSizeProperty = DependencyProperty.Register("CheckSize", typeof(double), typeof(CheckBoxGeneric), new PropertyMetadata(15.0, OnCriticalPropertiesChanged));

        /// <summary>
        /// Allineamento del cerchio esterno
        /// </summary>
        public static readonly DependencyProperty CheckVerticalAlignmentProperty = DependencyProperty.Register("CheckVerticalAlignment", typeof(VerticalAlignment), typeof(CheckBoxGeneric), new PropertyMetadata(VerticalAlignment.Top, OnCriticalPropertiesChanged));

        /// <summary>
        /// Offset visivo del cerchio esterno
        /// </summary>
        public static readonly DependencyProperty CheckMarginProperty = DependencyProperty.Register("CheckMargin", typeof(Thickness), typeof(CheckBoxGeneric), new PropertyMetadata(new Thickness(2.0), OnCriticalPropertiesChanged));

        /// <summary>
        /// Margine contenuto
        /// </summary>
        public static readonly DependencyProperty ContentMarginProperty = DependencyProperty.Register("ContentMargin", typeof(Thickness), typeof(CheckBoxGeneric), new PropertyMetadata(new Thickness(5, 0, 5, 0), OnCriticalPropertiesChanged));


        /// <summary>
        /// Percorso della geometria del cerchio esterno
        /// </summary>
        public static readonly DependencyProperty ExternalCirclePathGeometryProperty = DependencyProperty.Register("ExternalCirclePathGeometry", typeof(PathGeometry), typeof(CheckBoxGeneric));

        /// <summary>
        /// Offset da sinistra per il cerchio esterno
        /// </summary>
        public static readonly DependencyProperty ExternalCircleLeftOffsetProperty = DependencyProperty.Register("ExternalCircleLeftOffset", typeof(double), typeof(CheckBoxGeneric));

        /// <summary>
        /// Offset da nord per il cerchio esterno
        /// </summary>
        public static readonly DependencyProperty ExternalCircleTopOffsetProperty = DependencyProperty.Register("ExternalCircleTopOffset", typeof(double), typeof(CheckBoxGeneric));

        /// <summary>
        /// Spessore del cerchio esterno
        /// </summary>
        public static readonly DependencyProperty ExternalCircleThicknessProperty = DependencyProperty.Register("ExternalCircleThickness", typeof(double), typeof(CheckBoxGeneric), new PropertyMetadata(1.0));

        /// <summary>
        /// SideColor di sfondo del cerchio esterno
        /// </summary>
        public static readonly DependencyProperty ExternalCircleFillColorProperty = DependencyProperty.Register("ExternalCircleFillColor", typeof(System.Windows.Media.Brush), typeof(CheckBoxGeneric), new PropertyMetadata(Brushes.Transparent, OnCriticalPropertiesChanged));

        /// <summary>
        /// SideColor term del cerchio esterno
        /// </summary>
        public static readonly DependencyProperty ExternalCircleStrokeColorProperty = DependencyProperty.Register("ExternalCircleStrokeColor", typeof(System.Windows.Media.Brush), typeof(CheckBoxGeneric), new PropertyMetadata(Brushes.Black, OnCriticalPropertiesChanged));


        /// <summary>
        /// Percorso della geometria del cerchio interno
        /// </summary>
        public static readonly DependencyProperty InternalCirclePathGeometryProperty = DependencyProperty.Register("InternalCirclePathGeometry", typeof(PathGeometry), typeof(CheckBoxGeneric));

        /// <summary>
        /// Offset da sinistra per il cerchio interno
        /// </summary>
        public static readonly DependencyProperty InternalCircleLeftOffsetProperty = DependencyProperty.Register("InternalCircleLeftOffset", typeof(double), typeof(CheckBoxGeneric));

        /// <summary>
        /// Offset da nord per il cerchio interno
        /// </summary>
        public static readonly DependencyProperty InternalCircleTopOffsetProperty = DependencyProperty.Register("InternalCircleTopOffset", typeof(double), typeof(CheckBoxGeneric));

        /// <summary>
        /// Percentule rappresentativa del cerchio interno rispetto al cerchio esterno
        /// </summary>
        public static readonly DependencyProperty InternalCirclePercentByExternalProperty = DependencyProperty.Register("InternalCirclePercentByExternal", typeof(double), typeof(CheckBoxGeneric), new PropertyMetadata(40.0));

        /// <summary>
        /// Spessore del cerchio interno
        /// </summary>
        public static readonly DependencyProperty InternalCircleThicknessProperty = DependencyProperty.Register("InternalCircleThickness", typeof(double), typeof(CheckBoxGeneric), new PropertyMetadata(1.0));

        /// <summary>
        /// SideColor di sfondo del cerchio interno
        /// </summary>
        public static readonly DependencyProperty InternalCircleFillColorProperty = DependencyProperty.Register("InternalCircleFillColor", typeof(System.Windows.Media.Brush), typeof(CheckBoxGeneric), new PropertyMetadata(Brushes.Gray, OnCriticalPropertiesChanged));

        /// <summary>
        /// SideColor di sfondo del cerchio interno selezionato
        /// </summary>
        public static readonly DependencyProperty InternalCircleFillColorCheckedProperty = DependencyProperty.Register("InternalCircleFillColorChecked", typeof(System.Windows.Media.Brush), typeof(CheckBoxGeneric), new PropertyMetadata(Brushes.Black, OnCriticalPropertiesChanged));


        /// <summary>
        /// SideColor term del cerchio interno
        /// </summary>
        public static readonly DependencyProperty InternalCircleStrokeColorProperty = DependencyProperty.Register("InternalCircleStrokeColor", typeof(System.Windows.Media.Brush), typeof(CheckBoxGeneric), new PropertyMetadata(Brushes.Gray, OnCriticalPropertiesChanged));

        /// <summary>
        /// SideColor term del cerchio interno quando viene selezionato
        /// </summary>
        public static readonly DependencyProperty InternalCircleStrokeColorCheckedProperty = DependencyProperty.Register("InternalCircleStrokeColorChecked", typeof(System.Windows.Media.Brush), typeof(CheckBoxGeneric), new PropertyMetadata(Brushes.Black, OnCriticalPropertiesChanged));


        /// <summary>
        /// SideColor di sfondo del cerchio interno disabilitato
        /// </summary>
        public static readonly DependencyProperty InternalCircleFillColorDisabledProperty = DependencyProperty.Register("InternalCircleFillColorDisabled", typeof(System.Windows.Media.Brush), typeof(CheckBoxGeneric), new PropertyMetadata(Brushes.Black, OnCriticalPropertiesChanged));

        /// <summary>
        /// SideColor di sfondo del cerchio interno selezionato disabilitato
        /// </summary>
        public static readonly DependencyProperty InternalCircleFillColorCheckedDisabledProperty = DependencyProperty.Register("InternalCircleFillColorCheckedDisabled", typeof(System.Windows.Media.Brush), typeof(CheckBoxGeneric), new PropertyMetadata(Brushes.Black, OnCriticalPropertiesChanged));


        /// <summary>
        /// SideColor term del cerchio interno disabilitato
        /// </summary>
        public static readonly DependencyProperty InternalCircleStrokeColorDisabledProperty = DependencyProperty.Register("InternalCircleStrokeColorDisabled", typeof(System.Windows.Media.Brush), typeof(CheckBoxGeneric), new PropertyMetadata(Brushes.Gray, OnCriticalPropertiesChanged));

        /// <summary>
        /// SideColor term del cerchio interno quando viene selezionato disabilitato
        /// </summary>
        public static readonly DependencyProperty InternalCircleStrokeColorCheckedDisabledProperty = DependencyProperty.Register("InternalCircleStrokeColorCheckedDisabled", typeof(System.Windows.Media.Brush), typeof(CheckBoxGeneric), new PropertyMetadata(Brushes.Black, OnCriticalPropertiesChanged));

        /// <summary>
        /// SideColor di sfondo del cerchio esterno disabilitato
        /// </summary>
        public static readonly DependencyProperty ExternalCircleFillColorDisabledProperty = DependencyProperty.Register("ExternalCircleFillColorDisabled", typeof(System.Windows.Media.Brush), typeof(CheckBoxGeneric), new PropertyMetadata(Brushes.Transparent, OnCriticalPropertiesChanged));

        /// <summary>
        /// SideColor term del cerchio esterno disabilitato
        /// </summary>
        public static readonly DependencyProperty ExternalCircleStrokeColorDisabledProperty = DependencyProperty.Register("ExternalCircleStrokeColorDisabled", typeof(System.Windows.Media.Brush), typeof(CheckBoxGeneric), new PropertyMetadata(Brushes.Black, OnCriticalPropertiesChanged));


        /// <summary>
        /// Metodo statico
        /// </summary>
        static CheckBoxGeneric()
        {
            // Makes WPF look up a default style keyed on CheckBoxGeneric instead of the CheckBox
            // one. The computed geometry, offsets and brushes become visible only through that
            // style's template.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CheckBoxGeneric), new FrameworkPropertyMetadata(typeof(CheckBoxGeneric)));
        }

        /// <summary>
        /// ActualHeight and ActualWidth have no change callback in this class, so this override is
        /// the route by which resizing reaches UpdatePath. The filter compares property names, so
        /// any other property change, including the offsets UpdatePath writes itself, passes
        /// through without recomputing.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // Runs the CheckBox handling before the extra check, so the normal behaviour of every
            // property change is kept.
            base.OnPropertyChanged(e);

            if ((string.Equals(e.Property.Name, "ActualHeight") || (string.Equals(e.Property.Name, "ActualWidth"))) || (string.Equals(e.Property.Name, "CheckSize")))
            {
                UpdatePath();
            }
        }

        /// <summary>
        /// Costruttore standard
        /// </summary>
        public CheckBoxGeneric()
        {
            // Each instance gets its own geometry objects, because the registrations give no
            // default. UpdatePath assigns Figures on these instances rather than replacing them,
            // so they must exist before the first recompute, or reading Figures on a null geometry
            // would throw.
            ExternalCirclePathGeometry = new PathGeometry();
            // This is the same requirement for the inner circle, whose Figures UpdatePath also
            // writes directly.
            InternalCirclePathGeometry = new PathGeometry();
        }

        /// <summary>
        /// This static callback is shared by every property registered with it. It only recomputes
        /// when the sender really is a CheckBoxGeneric, so another object type using the same
        /// property is ignored.
        /// </summary>
        private static void OnCriticalPropertiesChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            CheckBoxGeneric owner = sender as CheckBoxGeneric;
            if (owner != null)
                owner.UpdatePath();
        }

        /// <summary>
        /// Recomputes circle geometry, offsets and minimum height. Example with width 100, height
        /// 18, CheckMargin 2 on all sides, CheckSize 15 and percent 40: outer radius
        /// (int)(min(16,15)/2)=7, inner offset (int)(7-2.8)=4, inner radius (int)(7.5-4)=3. The
        /// outer circle sits at (2,2) and the inner one at (6,6). Since 6+3 = 2+7, the circles
        /// share a centre. InternalMinHeight becomes 15+4=19.
        /// </summary>
        private void UpdatePath()
        {
            // The vertical margin sum is computed outside the size check because InternalMinHeight
            // needs it even before the control has been laid out.
            double hMarginSum = CheckMargin.Top + CheckMargin.Bottom;

            // Before the first layout pass both actual sizes are 0. In that case no geometry or
            // offsets are touched, and only InternalMinHeight is refreshed below.
            if ((ActualHeight > 0) && (ActualWidth > 0))
            {
                double externalCircleRadius = 0;
                double internalCircleRadius = 0;
                // The outer circle's top-left corner starts at the margin. The alignment step
                // below may push it further down.
                ExternalCircleLeftOffset = CheckMargin.Left;
                ExternalCircleTopOffset = CheckMargin.Top;

                // This is the inset of the inner circle inside the outer one, applied equally on
                // both axes so the two stay concentric.
                double internalCircleOffset = 0;
                // The smaller of the two rendered sizes limits the circle. Both branches subtract
                // CheckMargin.Top from the dimension they use for the outer radius.
                if (ActualHeight < ActualWidth)
                {
                    // The cast truncates the radius to a whole number, so an odd CheckSize gives
                    // an even diameter (15 gives radius 7, diameter 14). A height within 2 of the
                    // top margin gives radius 0.
                    externalCircleRadius = (int)(Math.Min(ActualHeight - CheckMargin.Top, CheckSize) / 2.0);
                    // The percentage is clamped to 0..100. At 100 the offset is 0 and the inner
                    // circle reaches the outer edge, while at 0 the offset equals the outer
                    // radius.
                    internalCircleOffset = (int)(externalCircleRadius - (externalCircleRadius * (Math.Min(100, Math.Max(0, InternalCirclePercentByExternal)) / 100.0)));
                    // The inner radius starts from half of the untruncated limiting size, minus
                    // the whole-number offset, and is then truncated again. With 7.5 and an offset
                    // of 4 it becomes 3.
                    internalCircleRadius = (int)(Math.Min(ActualHeight, CheckSize) / 2 - internalCircleOffset);
                }
                else
                {
                    // This is the same calculation as the branch above, using ActualWidth when the
                    // control is at least as tall as it is wide.
                    externalCircleRadius = (int)(Math.Min(ActualWidth - CheckMargin.Top, CheckSize) / 2.0);
                    internalCircleOffset = (int)(externalCircleRadius - (externalCircleRadius * (Math.Min(100, Math.Max(0, InternalCirclePercentByExternal)) / 100.0)));
                    internalCircleRadius = (int)(Math.Min(ActualWidth, CheckSize) / 2 - internalCircleOffset);
                }

                // When the outer radius truncates to 0 the path text is not rebuilt, and both
                // geometries keep the figures from the previous successful pass.
                if (externalCircleRadius > 0)
                {
                    // The path mini-language draws a full circle in two half arcs. It starts at
                    // the left edge (0,r), arcs to the right edge (2r,r) and arcs back, so the
                    // shape fills a 2r by 2r box from the origin. The radii are whole numbers, so
                    // ToString writes no decimal separator and the text parses the same under any
                    // culture.
                    string pathExternalString = "M 0," + externalCircleRadius.ToString() + " A " + externalCircleRadius.ToString() + "," + externalCircleRadius.ToString() + " 0 1 1 " + (externalCircleRadius * 2).ToString() + "," + externalCircleRadius.ToString() + " A " + externalCircleRadius.ToString() + "," + externalCircleRadius.ToString() + " 0 1 1 0," + externalCircleRadius.ToString();
                    // Replaces the figures on the existing geometry object. Anything bound to
                    // ExternalCirclePathGeometry keeps the same instance and sees the new shape.
                    ExternalCirclePathGeometry.Figures = PathFigureCollection.Parse(pathExternalString);

                    // This builds the same two-arc circle for the inner radius, again in its own
                    // coordinates from the origin. The offsets below place it inside the outer
                    // circle.
                    string pathInternalString = "M 0," + internalCircleRadius.ToString() + " A " + internalCircleRadius.ToString() + "," + internalCircleRadius.ToString() + " 0 1 1 " + (internalCircleRadius * 2).ToString() + "," + internalCircleRadius.ToString() + " A " + internalCircleRadius.ToString() + "," + internalCircleRadius.ToString() + " 0 1 1 0," + internalCircleRadius.ToString();
                    InternalCirclePathGeometry.Figures = PathFigureCollection.Parse(pathInternalString);
                }


                // The inner circle is placed relative to the outer circle's offsets before any
                // vertical shift. The shifts below then move both by the same amount, so the
                // shared centre is kept.
                InternalCircleTopOffset = ExternalCircleTopOffset + internalCircleOffset;
                InternalCircleLeftOffset = ExternalCircleLeftOffset + internalCircleOffset;

                // Only Center and Bottom move the circles. Top, which is the default, and Stretch
                // leave the outer circle at CheckMargin.Top.
                if (CheckVerticalAlignment == VerticalAlignment.Center)
                {
                    // The whole-number diameter is used, not CheckSize. With radius 7 the check is
                    // 14 high even when CheckSize is 15.
                    double currentCheckHeight = externalCircleRadius * 2;
                    double currentExternalHeight = (currentCheckHeight + hMarginSum);
                    // A shift happens only when the inner circle has a positive radius and the
                    // check plus its vertical margins is shorter than the control.
                    if ((internalCircleRadius > 0) && (currentExternalHeight < ActualHeight))
                    {
                        // Example with height 30, radius 7 and margins of 2: 30-(14+4) leaves 12
                        // spare.
                        double tHeight = ActualHeight - currentExternalHeight;
                        // A spare height of 2 or less is ignored, so tiny differences do not move
                        // the circles.
                        if (tHeight > 2)
                        {
                            // Half of the spare height goes above the check. In the example, 6 is
                            // added, so the outer top goes from 2 to 8 and the inner top from 6 to
                            // 12.
                            ExternalCircleTopOffset += tHeight / 2;
                            InternalCircleTopOffset += tHeight / 2;
                        }
                    }
                }
                else if (CheckVerticalAlignment == VerticalAlignment.Bottom)
                {
                    // The Bottom case measures the spare height in the same way as the Center
                    // case.
                    double currentCheckHeight = externalCircleRadius * 2;
                    double currentExternalHeight = (currentCheckHeight + hMarginSum);
                    // The Bottom case uses the same conditions as the Center case: a positive
                    // inner radius and room left below the check.
                    if ((internalCircleRadius > 0) && (currentExternalHeight < ActualHeight))
                    {
                        double tHeight = ActualHeight - currentExternalHeight;
                        if (tHeight > 2)
                        {
                            // All of the spare height goes above the check, so it ends up against
                            // the bottom margin. In the 30-high example the outer top becomes 14.
                            ExternalCircleTopOffset += tHeight;
                            InternalCircleTopOffset += tHeight;
                        }
                    }
                }
            }

            // The minimum height uses the requested CheckSize, not the truncated diameter, and
            // does not depend on the rendered size. Writing it fires OnCriticalPropertiesChanged
            // again. The second pass writes the same value, so WPF reports no change and the
            // recursion stops there.
            InternalMinHeight = CheckSize + hMarginSum;
        }

        /// <summary>
        /// Altezza minima standard del presente controllo
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public double InternalMinHeight
        {
            // A value set from outside also triggers UpdatePath, which overwrites it with
            // CheckSize plus the vertical margins. Only the computed value remains.
            set { SetValue(InternalMinHeightProperty, value); }
            get { return (double)GetValue(InternalMinHeightProperty); }
        }


        /// <summary>
        /// Dimensione del cerchio esterno
        /// </summary>
        [System.ComponentModel.Description("Check size"), System.ComponentModel.Category("Extend Properties")]
        public double CheckSize
        {
            // This is an upper bound for the outer diameter. The drawn circle is smaller when the
            // control's shorter side minus the top margin is smaller, and it is truncated to an
            // even diameter.
            set { SetValue(CheckSizeProperty, value); }
            get { return (double)GetValue(CheckSizeProperty); }
        }

        /// <summary>
        /// Allineamento del cerchio esterno
        /// </summary>
        [System.ComponentModel.Description("Check size"), System.ComponentModel.Category("Extend Properties")]
        public VerticalAlignment CheckVerticalAlignment
        {
            // Only Center and Bottom change the computed top offsets. Any other value leaves the
            // circles at the top margin.
            set { SetValue(CheckVerticalAlignmentProperty, value); }
            get { return (VerticalAlignment)GetValue(CheckVerticalAlignmentProperty); }
        }

        /// <summary>
        /// Offset visivo del cerchio esterno
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public Thickness CheckMargin
        {
            // UpdatePath reads Left and Top as the outer circle's offsets and adds Top plus Bottom
            // into InternalMinHeight. Right is not read there.
            set { SetValue(CheckMarginProperty, value); }
            get { return (Thickness)GetValue(CheckMarginProperty); }
        }

        /// <summary>
        /// Margine contenuto
        /// </summary>
        [System.ComponentModel.Description("Content margin"), System.ComponentModel.Category("Extend Properties")]
        public Thickness ContentMargin
        {
            // UpdatePath does not use this value, but its change callback still triggers a full
            // recompute.
            set { SetValue(ContentMarginProperty, value); }
            get { return (Thickness)GetValue(ContentMarginProperty); }
        }


        /// <summary>
        /// Percorso della geometria del cerchio esterno
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public PathGeometry ExternalCirclePathGeometry
        {
            // UpdatePath writes Figures on whatever instance this holds, so assigning null here
            // would make the next recompute throw.
            set { SetValue(ExternalCirclePathGeometryProperty, value); }
            get { return (PathGeometry)GetValue(ExternalCirclePathGeometryProperty); }
        }

        /// <summary>
        /// Offset da sinistra per il cerchio esterno
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public double ExternalCircleLeftOffset
        {
            // UpdatePath writes this as CheckMargin.Left on every pass where the control has a
            // size, so a value set from outside does not last.
            set { SetValue(ExternalCircleLeftOffsetProperty, value); }
            get { return (double)GetValue(ExternalCircleLeftOffsetProperty); }
        }

        /// <summary>
        /// Offset da nord per il cerchio esterno
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public double ExternalCircleTopOffset
        {
            // UpdatePath computes this from CheckMargin.Top plus any Center or Bottom shift, and
            // writes it again on every sized pass.
            set { SetValue(ExternalCircleTopOffsetProperty, value); }
            get { return (double)GetValue(ExternalCircleTopOffsetProperty); }
        }


        /// <summary>
        /// Spessore del cerchio esterno
        /// </summary>
        [System.ComponentModel.Description("External cicle thickness"), System.ComponentModel.Category("Extend Properties")]
        public double ExternalCircleThickness
        {
            // This property has no change callback, and the geometry ignores stroke width. A thick
            // stroke is drawn centred on the computed outline.
            set { SetValue(ExternalCircleThicknessProperty, value); }
            get { return (double)GetValue(ExternalCircleThicknessProperty); }
        }

        /// <summary>
        /// SideColor di sfondo del cerchio esterno
        /// </summary>
        [System.ComponentModel.Description("External cicle fill color"), System.ComponentModel.Category("Extend Properties")]
        public System.Windows.Media.Brush ExternalCircleFillColor
        {
            // Changing this brush runs UpdatePath even though the geometry does not depend on it.
            set { SetValue(ExternalCircleFillColorProperty, value); }
            get { return (System.Windows.Media.Brush)GetValue(ExternalCircleFillColorProperty); }
        }

        /// <summary>
        /// SideColor term del cerchio esterno
        /// </summary>
        [System.ComponentModel.Description("External circle color"), System.ComponentModel.Category("Extend Properties")]
        public System.Windows.Media.Brush ExternalCircleStrokeColor
        {
            set { SetValue(ExternalCircleStrokeColorProperty, value); }
            get { return (System.Windows.Media.Brush)GetValue(ExternalCircleStrokeColorProperty); }
        }


        /// <summary>
        /// Percorso della geometria del cerchio interno
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public PathGeometry InternalCirclePathGeometry
        {
            // As with the outer geometry, UpdatePath assigns Figures on this instance, so it must
            // stay non-null.
            set { SetValue(InternalCirclePathGeometryProperty, value); }
            get { return (PathGeometry)GetValue(InternalCirclePathGeometryProperty); }
        }

        /// <summary>
        /// Offset da sinistra per il cerchio interno
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public double InternalCircleLeftOffset
        {
            // Always equals the outer left offset plus the inner offset, so the inner circle's
            // horizontal position follows CheckMargin.Left.
            set { SetValue(InternalCircleLeftOffsetProperty, value); }
            get { return (double)GetValue(InternalCircleLeftOffsetProperty); }
        }

        /// <summary>
        /// Offset da nord per il cerchio interno
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public double InternalCircleTopOffset
        {
            // Equals the outer top offset plus the inner offset, and receives the same alignment
            // shift as the outer circle.
            set { SetValue(InternalCircleTopOffsetProperty, value); }
            get { return (double)GetValue(InternalCircleTopOffsetProperty); }
        }

        /// <summary>
        /// Percentule rappresentativa del cerchio interno rispetto al cerchio esterno
        /// </summary>
        [System.ComponentModel.Description("Internal cicle percent size respect to external circle"), System.ComponentModel.Category("Extend Properties")]
        public double InternalCirclePercentByExternal
        {
            // Values outside 0..100 are clamped inside UpdatePath. There is no change callback, so
            // a new value only reshapes the inner circle on the next recompute caused by a size or
            // other registered property change.
            set { SetValue(InternalCirclePercentByExternalProperty, value); }
            get { return (double)GetValue(InternalCirclePercentByExternalProperty); }
        }

        /// <summary>
        /// Spessore del cerchio interno
        /// </summary>
        [System.ComponentModel.Description("Internal cicle thickness"), System.ComponentModel.Category("Extend Properties")]
        public double InternalCircleThickness
        {
            // Like the outer thickness, this has no callback and is not part of the geometry
            // calculation.
            set { SetValue(InternalCircleThicknessProperty, value); }
            get { return (double)GetValue(InternalCircleThicknessProperty); }
        }

        /// <summary>
        /// SideColor di sfondo del cerchio interno
        /// </summary>
        [System.ComponentModel.Description("Internal cicle fill color"), System.ComponentModel.Category("Extend Properties")]
        public System.Windows.Media.Brush InternalCircleFillColor
        {
            set { SetValue(InternalCircleFillColorProperty, value); }
            get { return (System.Windows.Media.Brush)GetValue(InternalCircleFillColorProperty); }
        }

        /// <summary>
        /// SideColor di sfondo del cerchio interno selezionato
        /// </summary>
        [System.ComponentModel.Description("Internal cicle fill color"), System.ComponentModel.Category("Extend Properties")]
        public System.Windows.Media.Brush InternalCircleFillColorChecked
        {
            // The checked, disabled and checked-disabled brushes that follow are only stored. Each
            // one still triggers a recompute when it changes.
            set { SetValue(InternalCircleFillColorCheckedProperty, value); }
            get { return (System.Windows.Media.Brush)GetValue(InternalCircleFillColorCheckedProperty); }
        }


        /// <summary>
        /// SideColor term del cerchio interno
        /// </summary>
        [System.ComponentModel.Description("Internal circle color"), System.ComponentModel.Category("Extend Properties")]
        public System.Windows.Media.Brush InternalCircleStrokeColor
        {
            set { SetValue(InternalCircleStrokeColorProperty, value); }
            get { return (System.Windows.Media.Brush)GetValue(InternalCircleStrokeColorProperty); }
        }

        /// <summary>
        /// SideColor term del cerchio interno quando viene selezionato
        /// </summary>
        [System.ComponentModel.Description("Internal circle color"), System.ComponentModel.Category("Extend Properties")]
        public System.Windows.Media.Brush InternalCircleStrokeColorChecked
        {
            set { SetValue(InternalCircleStrokeColorCheckedProperty, value); }
            get { return (System.Windows.Media.Brush)GetValue(InternalCircleStrokeColorCheckedProperty); }
        }


        /// <summary>
        /// SideColor di sfondo del cerchio interno disabilitato
        /// </summary>
        [System.ComponentModel.Description("Internal cicle fill color disabled"), System.ComponentModel.Category("Extend Properties")]
        public System.Windows.Media.Brush InternalCircleFillColorDisabled
        {
            // The default, Black, differs from the Gray default of the unchecked enabled fill.
            set { SetValue(InternalCircleFillColorDisabledProperty, value); }
            get { return (System.Windows.Media.Brush)GetValue(InternalCircleFillColorDisabledProperty); }
        }

        /// <summary>
        /// SideColor di sfondo del cerchio interno selezionato disabilitato
        /// </summary>
        [System.ComponentModel.Description("Internal cicle fill color disabled"), System.ComponentModel.Category("Extend Properties")]
        public System.Windows.Media.Brush InternalCircleFillColorCheckedDisabled
        {
            set { SetValue(InternalCircleFillColorCheckedDisabledProperty, value); }
            get { return (System.Windows.Media.Brush)GetValue(InternalCircleFillColorCheckedDisabledProperty); }
        }


        /// <summary>
        /// SideColor term del cerchio interno disabilitato
        /// </summary>
        [System.ComponentModel.Description("Internal circle color disabled"), System.ComponentModel.Category("Extend Properties")]
        public System.Windows.Media.Brush InternalCircleStrokeColorDisabled
        {
            // The default stroke is Gray, the same as the enabled unchecked stroke.
            set { SetValue(InternalCircleStrokeColorDisabledProperty, value); }
            get { return (System.Windows.Media.Brush)GetValue(InternalCircleStrokeColorDisabledProperty); }
        }

        /// <summary>
        /// SideColor term del cerchio interno quando viene selezionato disabilitato
        /// </summary>
        [System.ComponentModel.Description("Internal circle color disabled"), System.ComponentModel.Category("Extend Properties")]
        public System.Windows.Media.Brush InternalCircleStrokeColorCheckedDisabled
        {
            set { SetValue(InternalCircleStrokeColorCheckedDisabledProperty, value); }
            get { return (System.Windows.Media.Brush)GetValue(InternalCircleStrokeColorCheckedDisabledProperty); }
        }

        /// <summary>
        /// SideColor di sfondo del cerchio esterno disabilitato
        /// </summary>
        [System.ComponentModel.Description("External cicle fill color"), System.ComponentModel.Category("Extend Properties")]
        public System.Windows.Media.Brush ExternalCircleFillColorDisabled
        {
            // The default is Transparent, the same as the enabled outer fill.
            set { SetValue(ExternalCircleFillColorDisabledProperty, value); }
            get { return (System.Windows.Media.Brush)GetValue(ExternalCircleFillColorDisabledProperty); }
        }

        /// <summary>
        /// SideColor term del cerchio esterno disabilitato
        /// </summary>
        [System.ComponentModel.Description("External circle color"), System.ComponentModel.Category("Extend Properties")]
        public System.Windows.Media.Brush ExternalCircleStrokeColorDisabled
        {
            // The default is Black, the same as the enabled outer stroke.
            set { SetValue(ExternalCircleStrokeColorDisabledProperty, value); }
            get { return (System.Windows.Media.Brush)GetValue(ExternalCircleStrokeColorDisabledProperty); }
        }
    }
}
