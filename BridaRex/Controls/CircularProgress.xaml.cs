/*
 * Draws a circular progress indicator by recomputing its geometry whenever the control's rendered
 * size or a registered appearance or mode property changes. The public properties are inputs, and
 * the Browsable(false) ones are mostly outputs written by UpdatePath. Size changes come in through
 * the OnPropertyChanged override, and property changes come in through the shared
 * OnCriticalPropertiesChanged callback; both call UpdatePath. UpdatePath sizes an outer circle, an
 * inner circle inset from it and the path the ball geometry follows. In PROGRESSING mode it also
 * derives the progress arc from ProgressPercent, using CalculateCircleCoordinates to turn the
 * sweep angle into an end point.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace BridaRex.Controls
{
/// <summary>
/// Interaction logic for CircularProgress.xaml
/// </summary>
public partial class CircularProgress : System.Windows.Controls.UserControl
{
	
	/// <summary>
	/// INDETERMINATE makes UpdatePath skip the arc calculation, and PROGRESSING derives the arc
	/// from ProgressPercent.
	/// </summary>
	public enum ModeTypes
	{
		INDETERMINATE,
		PROGRESSING
	}

	/// <summary>
	/// Chooses which circle UpdatePath copies into BallPathGeometry, and whether BallMargin is zero
	/// or moved inward.
	/// </summary>
	public enum BallCircularAnchorTypes
	{
		EXTERN_CIRCLE,
		INTERN_CIRCLE
	}

	/// <summary>
	/// Every property registered with OnCriticalPropertiesChanged reruns UpdatePath when it
	/// changes. InternalCircleMargin has no callback, so a new margin reaches the geometry only on
	/// the next resize or callback-triggering change.
	/// </summary>
	public static readonly DependencyProperty ModeTypeProperty = DependencyProperty.Register("ModeType", typeof(ModeTypes), typeof(CircularProgress), new PropertyMetadata(ModeTypes.INDETERMINATE, OnCriticalPropertiesChanged));

	public static readonly DependencyProperty ProgressPercentProperty = DependencyProperty.Register("ProgressPercent", typeof(double), typeof(CircularProgress), new PropertyMetadata(0d, OnCriticalPropertiesChanged));

	/// <summary>
	/// Derived sweep of the progress arc in degrees, written by UpdatePath and capped at 359.99.
	/// </summary>
	public static readonly DependencyProperty ProgressAngleProperty = DependencyProperty.Register("ProgressAngle", typeof(double), typeof(CircularProgress));

	/// <summary>
	/// Derived: true above 50 percent, where the sweep passes 180 degrees and the longer of the two
	/// possible arcs is the one wanted.
	/// </summary>
	public static readonly DependencyProperty ProgressAngleIsLargeProperty = DependencyProperty.Register("ProgressAngleIsLarge", typeof(bool), typeof(CircularProgress));

	public static readonly DependencyProperty ProgressEndPointProperty = DependencyProperty.Register("ProgressEndPoint", typeof(Point), typeof(CircularProgress));

	public static readonly DependencyProperty ProgressCenterProperty = DependencyProperty.Register("ProgressCenter", typeof(Point), typeof(CircularProgress));

	public static readonly DependencyProperty ProgresStartPointProperty = DependencyProperty.Register("ProgresStartPoint", typeof(Point), typeof(CircularProgress));

	public static readonly DependencyProperty ProgresEndPointProperty = DependencyProperty.Register("ProgresEndPoint", typeof(Point), typeof(CircularProgress));

	/// <summary>
	/// Derived arc size, whose width and height both equal the inner circle radius.
	/// </summary>
	public static readonly DependencyProperty ProgresSizeProperty = DependencyProperty.Register("ProgresSize", typeof(Size), typeof(CircularProgress));

	public static readonly DependencyProperty ProgressThicknessProperty = DependencyProperty.Register("ProgressThickness", typeof(double), typeof(CircularProgress), new PropertyMetadata(1.0));

	public static readonly DependencyProperty ProgressColorProperty = DependencyProperty.Register("ProgressColor", typeof(System.Windows.Media.Brush), typeof(CircularProgress), new PropertyMetadata(Brushes.Transparent, OnCriticalPropertiesChanged));

	public static readonly DependencyProperty ExternalCirclePathGeometryProperty = DependencyProperty.Register("ExternalCirclePathGeometry", typeof(PathGeometry), typeof(CircularProgress));

	/// <summary>
	/// Derived as half of BallSize.
	/// </summary>
	public static readonly DependencyProperty ExternalCircleOffsetProperty = DependencyProperty.Register("ExternalCircleOffset", typeof(double), typeof(CircularProgress));

	public static readonly DependencyProperty ExternalCircleThicknessProperty = DependencyProperty.Register("ExternalCircleThickness", typeof(double), typeof(CircularProgress), new PropertyMetadata(1.0));

	public static readonly DependencyProperty ExternalCircleFillColorProperty = DependencyProperty.Register("ExternalCircleFillColor", typeof(System.Windows.Media.Brush), typeof(CircularProgress), new PropertyMetadata(Brushes.Transparent, OnCriticalPropertiesChanged));

	public static readonly DependencyProperty ExternalCircleStrokeColorProperty = DependencyProperty.Register("ExternalCircleStrokeColor", typeof(System.Windows.Media.Brush), typeof(CircularProgress), new PropertyMetadata(Brushes.Black, OnCriticalPropertiesChanged));

	public static readonly DependencyProperty InternalCirclePathGeometryProperty = DependencyProperty.Register("InternalCirclePathGeometry", typeof(PathGeometry), typeof(CircularProgress));

	/// <summary>
	/// Derived as ExternalCircleOffset plus InternalCircleMargin, the inset of the inner circle
	/// from the control edge.
	/// </summary>
	public static readonly DependencyProperty InternalCircleOffsetProperty = DependencyProperty.Register("InternalCircleOffset", typeof(double), typeof(CircularProgress));

	public static readonly DependencyProperty InternalCircleMarginProperty = DependencyProperty.Register("InternalCircleMargin", typeof(double), typeof(CircularProgress), new PropertyMetadata(10.0));

	public static readonly DependencyProperty InternalCircleThicknessProperty = DependencyProperty.Register("InternalCircleThickness", typeof(double), typeof(CircularProgress), new PropertyMetadata(1.0));

	public static readonly DependencyProperty InternalCircleFillColorProperty = DependencyProperty.Register("InternalCircleFillColor", typeof(System.Windows.Media.Brush), typeof(CircularProgress), new PropertyMetadata(Brushes.Transparent, OnCriticalPropertiesChanged));

	public static readonly DependencyProperty InternalCircleVisibilityProperty = DependencyProperty.Register("InternalCircleVisibility", typeof(Visibility), typeof(CircularProgress), new PropertyMetadata(Visibility.Hidden, OnCriticalPropertiesChanged));

	public static readonly DependencyProperty InternalCircleStrokeColorProperty = DependencyProperty.Register("InternalCircleStrokeColor", typeof(System.Windows.Media.Brush), typeof(CircularProgress), new PropertyMetadata(Brushes.Black, OnCriticalPropertiesChanged));

	public static readonly DependencyProperty BallPathGeometryProperty = DependencyProperty.Register("BallPathGeometry", typeof(PathGeometry), typeof(CircularProgress));

	public static readonly DependencyProperty BallVisibilityProperty = DependencyProperty.Register("BallVisibility", typeof(Visibility), typeof(CircularProgress), new PropertyMetadata(Visibility.Visible, OnCriticalPropertiesChanged));

	public static readonly DependencyProperty BallSizeProperty = DependencyProperty.Register("BallSize", typeof(double), typeof(CircularProgress), new PropertyMetadata(10d, OnCriticalPropertiesChanged));

	public static readonly DependencyProperty BallColorProperty = DependencyProperty.Register("BallColor", typeof(System.Windows.Media.Brush), typeof(CircularProgress), new PropertyMetadata(Brushes.Green, OnCriticalPropertiesChanged));

	/// <summary>
	/// Derived by UpdatePath from BallCircularAnchor and InternalCircleOffset.
	/// </summary>
	public static readonly DependencyProperty BallMarginProperty = DependencyProperty.Register("BallMargin", typeof(Thickness), typeof(CircularProgress));

	public static readonly DependencyProperty BallCircularAnchorProperty = DependencyProperty.Register("BallCircularAnchor", typeof(BallCircularAnchorTypes), typeof(CircularProgress), new PropertyMetadata(BallCircularAnchorTypes.EXTERN_CIRCLE, OnCriticalPropertiesChanged));

	/// <summary>
	/// Defaults to two seconds.
	/// </summary>
	public static readonly DependencyProperty AnimationDurationProperty = DependencyProperty.Register("AnimationDuration", typeof(Duration), typeof(CircularProgress), new PropertyMetadata(new Duration(new TimeSpan(0, 0, 2)), OnCriticalPropertiesChanged));

	public static readonly DependencyProperty AdditionalContentProperty = DependencyProperty.Register("AdditionalContent", typeof(object), typeof(CircularProgress));

	/// <summary>
	/// ActualWidth and ActualHeight are read-only layout properties with no callback in this class,
	/// so they are matched by name here and every resize recomputes the geometry.
	/// </summary>
	protected override void OnPropertyChanged(System.Windows.DependencyPropertyChangedEventArgs e)
	{
		base.OnPropertyChanged(e);

		if (string.Equals(e.Property.Name, "ActualHeight") || string.Equals(e.Property.Name, "ActualWidth"))
			UpdatePath();
	}

	public CircularProgress()
	{
		InitializeComponent();

		// Until UpdatePath first runs with a positive radius, the outer ring and the ball path use
		// a radius-50 circle in a 100 by 100 box, and the inner geometry stays empty.
		ExternalCirclePathGeometry = new PathGeometry();
		ExternalCirclePathGeometry.Figures = System.Windows.Media.PathFigureCollection.Parse("M 0,50 A 50,50 0 1 1 100,50 A 50,50 0 1 1 0,50");
		InternalCirclePathGeometry = new PathGeometry();
		BallPathGeometry = new PathGeometry();
		BallPathGeometry.Figures = System.Windows.Media.PathFigureCollection.Parse("M 0,50 A 50,50 0 1 1 100,50 A 50,50 0 1 1 0,50");
	}

	/// <summary>
	/// Fits all circles into a square sized by the smaller of ActualWidth and ActualHeight.
	/// Example: a 100 by 200 control with BallSize 10 and InternalCircleMargin 10 gives offsets 5
	/// and 15, an outer radius of 45 and an inner radius of 35.
	/// </summary>
	private void UpdatePath()
	{
		double externalCircleRadius = 0;
		double internalCicleRadius = 0;

		// The outer diameter is the side minus BallSize, which leaves half a ball on each side of
		// it.
		ExternalCircleOffset = BallSize / 2;

		InternalCircleOffset = ExternalCircleOffset + InternalCircleMargin;

		if (ActualHeight < ActualWidth)
		{
			// The cast truncates (side minus BallSize) to an int before dividing, so this is
			// integer division and the radius is whole. For example, side 101 with BallSize 10
			// gives 91 / 2 = 45. For the inner radius only side / 2 is truncated, so the offset
			// can leave a fraction.
			externalCircleRadius = (int)((ActualHeight) - BallSize) / 2;
			internalCicleRadius = (int)(ActualHeight / 2) - InternalCircleOffset;

			// The outer anchor leaves BallMargin at zero; the inner anchor moves it in by half of
			// InternalCircleOffset on the left and top.
			if (BallCircularAnchor == BallCircularAnchorTypes.EXTERN_CIRCLE)
				BallMargin = new Thickness(0);
			else
				BallMargin = new Thickness(InternalCircleOffset / 2, InternalCircleOffset / 2, 0, 0);
		}
		else
		{
			// Same computation with the width as the limiting side; this branch is also taken when
			// width and height are equal.
			externalCircleRadius = (int)((ActualWidth) - BallSize) / 2;
			internalCicleRadius = (int)(ActualWidth / 2) - InternalCircleOffset;

			if (BallCircularAnchor == BallCircularAnchorTypes.EXTERN_CIRCLE)
				BallMargin = new Thickness(0);
			else
				BallMargin = new Thickness(InternalCircleOffset / 2, InternalCircleOffset / 2, 0, 0);
		}

		//Progress Control
		if ((ModeType == ModeTypes.PROGRESSING) && (internalCicleRadius > 0))
		{
			// The arc radius is the inner radius, and it starts at the top centre of a 2r by 2r
			// square.
			ProgresSize = new Size(internalCicleRadius, internalCicleRadius);
			ProgresStartPoint = new Point(internalCicleRadius, 0);

			// Example: 25 percent gives 90 degrees. Values over 100 give more than 360 and are
			// capped below.
			ProgressAngle = 360 * (ProgressPercent / 100);

			// Computed from the percentage itself, before the angle cap is applied.
			ProgressAngleIsLarge = (ProgressPercent > 50);

			// A 360-degree sweep would put the end point on the start point, and an arc between
			// two equal points draws nothing, so a full circle is kept just short of closing.
			if (ProgressAngle >= 360)
				ProgressAngle = 359.99;

			// With y growing downward, angles run clockwise from the positive x axis. Subtracting
			// 90 moves zero to the top, to match the start point.
			double angle = ProgressAngle - 90;

			// Example: r = 35 at 25 percent gives angle 0 and end point (70, 35), the rightmost
			// point of the inner circle.
			ProgressEndPoint = CalculateCircleCoordinates(new Point(internalCicleRadius, internalCicleRadius), internalCicleRadius, angle);

		}

		// Before the first layout ActualWidth and ActualHeight are 0, so this radius is negative
		// and every geometry keeps its earlier figures.
		if (externalCircleRadius > 0)
		{
			// Two half-circle arcs, from the left edge to the right edge and back, close a full
			// circle in a 2r box. The radius is a whole positive number, so ToString produces no
			// decimal separator.
			string path = "M 0," + externalCircleRadius.ToString() + " A " + externalCircleRadius.ToString() + "," + externalCircleRadius.ToString() + " 0 1 1 " + (externalCircleRadius * 2).ToString() + "," + externalCircleRadius.ToString() + " A " + externalCircleRadius.ToString() + "," + externalCircleRadius.ToString() + " 0 1 1 0," + externalCircleRadius.ToString();
			ExternalCirclePathGeometry.Figures = System.Windows.Media.PathFigureCollection.Parse(path);


			// The inner radius can be fractional, or negative when InternalCircleOffset exceeds
			// half the side. It is floored at 0 and formatted with the invariant culture, so the
			// path markup always uses a dot.
			internalCicleRadius = Math.Max(0, internalCicleRadius);
			string r1 = internalCicleRadius.ToString(CultureInfo.InvariantCulture);
			string path1 = "M 0," + r1 + " A " + r1 + "," + r1 + " 0 1 1 " + (internalCicleRadius * 2).ToString(CultureInfo.InvariantCulture) + "," + r1 + " A " + r1 + "," + r1 + " 0 1 1 0," + r1;
			InternalCirclePathGeometry.Figures = System.Windows.Media.PathFigureCollection.Parse(path1);

			// The ball follows the outer circle's path or the inner circle's path, matching the
			// BallMargin chosen above.
			if (BallCircularAnchor == BallCircularAnchorTypes.EXTERN_CIRCLE)
				BallPathGeometry.Figures = System.Windows.Media.PathFigureCollection.Parse(path);
			else
				BallPathGeometry.Figures = System.Windows.Media.PathFigureCollection.Parse(path1);
		}
	}

	#region Properties

	#region Circular Progress
	[Description("Control mode type")]
	[Category("Circular Properties")]
	public ModeTypes ModeType
	{
		get
		{
			return (ModeTypes)GetValue(ModeTypeProperty);
		}
		set
		{
			SetValue(ModeTypeProperty, value);
		}
	}

	[Description("Progress percent")]
	[Category("Circular Properties")]
	public double ProgressPercent
	{
		get
		{
			return (double)GetValue(ProgressPercentProperty);
		}
		set
		{
			SetValue(ProgressPercentProperty, value);
		}
	}

	[Browsable(false)]
	public double ProgressAngle
	{
		get
		{
			return (double)GetValue(ProgressAngleProperty);
		}
		set
		{
			SetValue(ProgressAngleProperty, value);
		}
	}

	[Browsable(false)]
	public bool ProgressAngleIsLarge
	{
		get
		{
			return (bool)GetValue(ProgressAngleIsLargeProperty);
		}
		set
		{
			SetValue(ProgressAngleIsLargeProperty, value);
		}
	}

	[Browsable(false)]
	public Point ProgressEndPoint
	{
		get
		{
			return (Point)GetValue(ProgressEndPointProperty);
		}
		set
		{
			SetValue(ProgressEndPointProperty, value);
		}
	}

	[Browsable(false)]
	public Point ProgressCenter
	{
		get
		{
			return (Point)GetValue(ProgressCenterProperty);
		}
		set
		{
			SetValue(ProgressCenterProperty, value);
		}
	}

	[Browsable(false)]
	public Point ProgresStartPoint
	{
		get
		{
			return (Point)GetValue(ProgresStartPointProperty);
		}
		set
		{
			SetValue(ProgresStartPointProperty, value);
		}
	}

	[Browsable(false)]
	public Point ProgresEndPoint
	{
		get
		{
			return (Point)GetValue(ProgresEndPointProperty);
		}
		set
		{
			SetValue(ProgresEndPointProperty, value);
		}
	}

	[Browsable(false)]
	public Size ProgresSize
	{
		get
		{
			return (Size)GetValue(ProgresSizeProperty);
		}
		set
		{
			SetValue(ProgresSizeProperty, value);
		}
	}


	[Description("Progress thickness")]
	[Category("Circular Properties")]
	public double ProgressThickness
	{
		get
		{
			return (double)GetValue(ProgressThicknessProperty);
		}
		set
		{
			SetValue(ProgressThicknessProperty, value);
		}
	}

	[Description("Progress color")]
	[Category("Circular Properties")]
	public System.Windows.Media.Brush ProgressColor
	{
		get
		{
			return (System.Windows.Media.Brush)GetValue(ProgressColorProperty);
		}
		set
		{
			SetValue(ProgressColorProperty, value);
		}
	}
	#endregion

	#region External Circle

	[Browsable(false)]
	public PathGeometry ExternalCirclePathGeometry
	{
		get
		{
			return (PathGeometry)GetValue(ExternalCirclePathGeometryProperty);
		}
		set
		{
			SetValue(ExternalCirclePathGeometryProperty, value);
		}
	}

	[Browsable(false)]
	public double ExternalCircleOffset
	{
		get
		{
			return (double)GetValue(ExternalCircleOffsetProperty);
		}
		set
		{
			SetValue(ExternalCircleOffsetProperty, value);
		}
	}


	[Description("External cicle thickness")]
	[Category("Circular Properties")]
	public double ExternalCircleThickness
	{
		get
		{
			return (double)GetValue(ExternalCircleThicknessProperty);
		}
		set
		{
			SetValue(ExternalCircleThicknessProperty, value);
		}
	}

	[Description("External cicle fill color")]
	[Category("Circular Properties")]
	public System.Windows.Media.Brush ExternalCircleFillColor
	{
		get
		{
			return (System.Windows.Media.Brush)GetValue(ExternalCircleFillColorProperty);
		}
		set
		{
			SetValue(ExternalCircleFillColorProperty, value);
		}
	}

	[Description("External circle color")]
	[Category("Circular Properties")]
	public System.Windows.Media.Brush ExternalCircleStrokeColor
	{
		get
		{
			return (System.Windows.Media.Brush)GetValue(ExternalCircleStrokeColorProperty);
		}
		set
		{
			SetValue(ExternalCircleStrokeColorProperty, value);
		}
	}
	#endregion

	#region Internal Circle

	[Browsable(false)]
	public PathGeometry InternalCirclePathGeometry
	{
		get
		{
			return (PathGeometry)GetValue(InternalCirclePathGeometryProperty);
		}
		set
		{
			SetValue(InternalCirclePathGeometryProperty, value);
		}
	}

	[Browsable(false)]
	public double InternalCircleOffset
	{
		get
		{
			return (double)GetValue(InternalCircleOffsetProperty);
		}
		set
		{
			SetValue(InternalCircleOffsetProperty, value);
		}
	}

	[Description("Internal cicle margin")]
	[Category("Circular Properties")]
	public double InternalCircleMargin
	{
		get
		{
			return (double)GetValue(InternalCircleMarginProperty);
		}
		set
		{
			SetValue(InternalCircleMarginProperty, value);
		}
	}

	[Description("Internal cicle thickness")]
	[Category("Circular Properties")]
	public double InternalCircleThickness
	{
		get
		{
			return (double)GetValue(InternalCircleThicknessProperty);
		}
		set
		{
			SetValue(InternalCircleThicknessProperty, value);
		}
	}

	[Description("Internal cicle fill color")]
	[Category("Circular Properties")]
	public System.Windows.Media.Brush InternalCircleFillColor
	{
		get
		{
			return (System.Windows.Media.Brush)GetValue(InternalCircleFillColorProperty);
		}
		set
		{
			SetValue(InternalCircleFillColorProperty, value);
		}
	}

	[Description("Internal cicle visibility")]
	[Category("Circular Properties")]
	public Visibility InternalCircleVisibility
	{
		get
		{
			return (Visibility)GetValue(InternalCircleVisibilityProperty);
		}
		set
		{
			SetValue(InternalCircleVisibilityProperty, value);
		}
	}

	[Description("Internal circle color")]
	[Category("Circular Properties")]
	public System.Windows.Media.Brush InternalCircleStrokeColor
	{
		get
		{
			return (System.Windows.Media.Brush)GetValue(InternalCircleStrokeColorProperty);
		}
		set
		{
			SetValue(InternalCircleStrokeColorProperty, value);
		}
	}
	#endregion

	#region Ball

	[Browsable(false)]
	public PathGeometry BallPathGeometry
	{
		get
		{
			return (PathGeometry)GetValue(BallPathGeometryProperty);
		}
		set
		{
			SetValue(BallPathGeometryProperty, value);
		}
	}

	[Description("Internal cicle visibility")]
	[Category("Circular Properties")]
	public Visibility BallVisibility
	{
		get
		{
			return (Visibility)GetValue(BallVisibilityProperty);
		}
		set
		{
			SetValue(BallVisibilityProperty, value);
		}
	}

	[Description("Ball size")]
	[Category("Circular Properties")]
	public double BallSize
	{
		get
		{
			return (double)GetValue(BallSizeProperty);
		}
		set
		{
			SetValue(BallSizeProperty, value);
		}
	}

	[Description("Ball color")]
	[Category("Circular Properties")]
	public System.Windows.Media.Brush BallColor
	{
		get
		{
			return (System.Windows.Media.Brush)GetValue(BallColorProperty);
		}
		set
		{
			SetValue(BallColorProperty, value);
		}
	}

	[Browsable(false)]
	public Thickness BallMargin
	{
		get
		{
			return (Thickness)GetValue(BallMarginProperty);
		}
		set
		{
			SetValue(BallMarginProperty, value);
		}
	}

	[Description("Ball circular anchor")]
	[Category("Circular Properties")]
	public BallCircularAnchorTypes BallCircularAnchor
	{
		get
		{
			return (BallCircularAnchorTypes)GetValue(BallCircularAnchorProperty);
		}
		set
		{
			SetValue(BallCircularAnchorProperty, value);
		}
	}
	#endregion

	#region Animation

	[Description("Animation duration")]
	[Category("Circular Properties")]
	public System.Windows.Duration AnimationDuration
	{
		get
		{
			return (Duration)GetValue(AnimationDurationProperty);
		}
		set
		{
			SetValue(AnimationDurationProperty, value);
		}
	}

	#endregion

	[Description("Aditional content")]
	[Category("Circular Properties")]
	public object AdditionalContent
	{
		get
		{
			return GetValue(AdditionalContentProperty);
		}
		set
		{
			SetValue(AdditionalContentProperty, value);
		}
	}
	#endregion

	/// <summary>
	/// Shared change callback for every property registered with it; it ignores senders of any
	/// other type and recomputes the geometry.
	/// </summary>
	private static void OnCriticalPropertiesChanged(DependencyObject sender, System.Windows.DependencyPropertyChangedEventArgs e)
	{
		if (sender as CircularProgress != null)
		{
			CircularProgress control = (CircularProgress)sender;

			control.UpdatePath();
		}
	}

	/// <summary>
	/// Converts degrees to radians and returns the point at that angle on the circle. Example:
	/// center (35, 35), radius 35 and angle -90 give (35, 0), the top.
	/// </summary>
	private Point CalculateCircleCoordinates(Point center, double radius, double angle)
	{
		double angleInRadians = angle * Math.PI / 180;

		return new Point(center.X + radius * Math.Cos(angleInRadians), center.Y + radius * Math.Sin(angleInRadians));
	}
}
}
