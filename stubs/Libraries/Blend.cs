// Stand-in for the Blend SDK (Microsoft.Expression.Controls and the drawing shapes of
// http://schemas.microsoft.com/expression/2010/drawing), which no registry here serves. Plain:
// PathListBox places itself on an ellipse at its first LayoutPath's Start, and Arc draws a ring
// segment. Only the members this module uses are here.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/controls", "Microsoft.Expression.Controls")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/drawing", "Microsoft.Expression.Shapes")]

namespace Microsoft.Expression.Controls
{
    public enum Orientation
    {
        None,
        OrientToPath
    }

    /// <summary>
    /// A ListBox that sits on the outline of its first layout path's source element, at the
    /// fraction Start of the way round (0 at the right, clockwise).
    /// </summary>
    public class PathListBox : ListBox
    {
        private readonly RotateTransform _rotate = new RotateTransform();
        private readonly TranslateTransform _translate = new TranslateTransform();

        public static readonly DependencyProperty LayoutPathsProperty =
            DependencyProperty.Register("LayoutPaths", typeof(ObservableCollection<LayoutPath>), typeof(PathListBox));

        public PathListBox()
        {
            HorizontalAlignment = HorizontalAlignment.Center;
            VerticalAlignment = VerticalAlignment.Center;
            RenderTransformOrigin = new Point(0.5, 0.5);
            RenderTransform = new TransformGroup { Children = { _rotate, _translate } };
            SetValue(LayoutPathsProperty, new ObservableCollection<LayoutPath>());
            // Place reruns only here and when a path's Start or Orientation changes. A later
            // resize of SourceElement does not move the box, and a SourceElement measured at zero
            // leaves it centred.
            LayoutPaths.CollectionChanged += (s, e) =>
            {
                foreach (LayoutPath path in e.NewItems ?? new LayoutPath[0])
                {
                    path.Owner = this;
                }
                Place();
            };
        }

        public ObservableCollection<LayoutPath> LayoutPaths => (ObservableCollection<LayoutPath>) GetValue(LayoutPathsProperty);

        /// <summary>
        /// Unlike Blend's PathListBox, which lays out each item along the layout path, this stub
        /// moves the whole ListBox as one block. It goes to one point on an ellipse whose radii are
        /// SourceElement's half width and half height, measured from the box's centred position.
        /// With Start 0.25 the angle is π/2, so the offset is (0, ActualHeight/2), at the bottom,
        /// and OrientToPath turns the box 0.25*360+90 = 180 degrees.
        /// </summary>
        internal void Place()
        {
            var path = LayoutPaths.FirstOrDefault();
            if (path?.SourceElement == null) return;
            var angle = path.Start * 2 * Math.PI;
            _translate.X = path.SourceElement.ActualWidth / 2 * Math.Cos(angle);
            _translate.Y = path.SourceElement.ActualHeight / 2 * Math.Sin(angle);
            _rotate.Angle = path.Orientation == Orientation.OrientToPath ? path.Start * 360 + 90 : 0;
        }
    }

    public class LayoutPath : Animatable
    {
        public static readonly DependencyProperty StartProperty =
            DependencyProperty.Register("Start", typeof(double), typeof(LayoutPath),
                new PropertyMetadata(0d, (s, e) => ((LayoutPath) s).Owner?.Place()));

        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation), typeof(LayoutPath),
                new PropertyMetadata(Orientation.None, (s, e) => ((LayoutPath) s).Owner?.Place()));

        public double Start
        {
            get => (double) GetValue(StartProperty);
            set => SetValue(StartProperty, value);
        }

        public Orientation Orientation
        {
            get => (Orientation) GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        public FrameworkElement SourceElement { get; set; }

        internal PathListBox Owner { get; set; }

        protected override Freezable CreateInstanceCore()
        {
            return new LayoutPath();
        }
    }
}

namespace Microsoft.Expression.Shapes
{
    public enum UnitType
    {
        Pixel,
        Percent
    }

    /// <summary>
    /// A ring segment from StartAngle to EndAngle (degrees, 0 at the top, clockwise), ArcThickness
    /// wide: in pixels, or as a fraction of the radius.
    /// </summary>
    public class Arc : Shape
    {
        public static readonly DependencyProperty StartAngleProperty = Register("StartAngle", typeof(double), 0d);
        public static readonly DependencyProperty EndAngleProperty = Register("EndAngle", typeof(double), 90d);
        public static readonly DependencyProperty ArcThicknessProperty = Register("ArcThickness", typeof(double), 0d);
        public static readonly DependencyProperty ArcThicknessUnitProperty = Register("ArcThicknessUnit", typeof(UnitType), UnitType.Pixel);

        private Size _size;

        public double StartAngle
        {
            get => (double) GetValue(StartAngleProperty);
            set => SetValue(StartAngleProperty, value);
        }

        public double EndAngle
        {
            get => (double) GetValue(EndAngleProperty);
            set => SetValue(EndAngleProperty, value);
        }

        public double ArcThickness
        {
            get => (double) GetValue(ArcThicknessProperty);
            set => SetValue(ArcThicknessProperty, value);
        }

        public UnitType ArcThicknessUnit
        {
            get => (UnitType) GetValue(ArcThicknessUnitProperty);
            set => SetValue(ArcThicknessUnitProperty, value);
        }

        private static DependencyProperty Register(string name, Type type, object defaultValue)
        {
            return DependencyProperty.Register(name, type, typeof(Arc),
                new FrameworkPropertyMetadata(defaultValue, FrameworkPropertyMetadataOptions.AffectsRender));
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _size = finalSize;
            return base.ArrangeOverride(finalSize);
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                var radius = Math.Min(_size.Width, _size.Height) / 2;
                if (radius <= 0) return Geometry.Empty;
                var thickness = ArcThicknessUnit == UnitType.Percent ? radius * ArcThickness : ArcThickness;
                var inner = Math.Max(0, radius - thickness);
                var center = new Point(_size.Width / 2, _size.Height / 2);
                var isLarge = Math.Abs(EndAngle - StartAngle) > 180;
                var figure = new PathFigure { StartPoint = PointAt(center, radius, StartAngle), IsClosed = true };
                figure.Segments.Add(new ArcSegment(PointAt(center, radius, EndAngle), new Size(radius, radius), 0,
                    isLarge, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(PointAt(center, inner, EndAngle), true));
                figure.Segments.Add(new ArcSegment(PointAt(center, inner, StartAngle), new Size(inner, inner), 0,
                    isLarge, SweepDirection.Counterclockwise, true));
                return new PathGeometry(new[] { figure });
            }
        }

        private static Point PointAt(Point center, double radius, double degrees)
        {
            var angle = degrees * Math.PI / 180;
            return new Point(center.X + radius * Math.Sin(angle), center.Y - radius * Math.Cos(angle));
        }
    }
}
