// Stand-in for Microsoft.Expression.Shapes.Arc of the Blend SDK (Microsoft.Expression.Drawing), which no
// package registry serves here. It holds only what Cannoli.Controls uses, so the real assembly can take
// its place.
using System;
using System.Windows;
using System.Windows.Media;

namespace Microsoft.Expression.Shapes
{
    /// <summary>
    /// Draws a ring segment with Fill. Angles are in degrees, clockwise from straight up, so 0 is the
    /// top and 90 the right. The outer radius is half the smaller side of the render size, and the
    /// inner radius is that less ArcThickness. The segment runs clockwise from StartAngle to EndAngle,
    /// so an EndAngle at or before StartAngle draws nothing, and a sweep of 360 or more the whole ring.
    /// </summary>
    public class Arc : FrameworkElement
    {
        public static readonly DependencyProperty StartAngleProperty
            = DependencyProperty.Register("StartAngle", typeof(double), typeof(Arc),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));
        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }

        public static readonly DependencyProperty EndAngleProperty
            = DependencyProperty.Register("EndAngle", typeof(double), typeof(Arc),
            new FrameworkPropertyMetadata(90.0, FrameworkPropertyMetadataOptions.AffectsRender));
        public double EndAngle
        {
            get { return (double)GetValue(EndAngleProperty); }
            set { SetValue(EndAngleProperty, value); }
        }

        public static readonly DependencyProperty ArcThicknessProperty
            = DependencyProperty.Register("ArcThickness", typeof(double), typeof(Arc),
            new FrameworkPropertyMetadata(5.0, FrameworkPropertyMetadataOptions.AffectsRender));
        public double ArcThickness
        {
            get { return (double)GetValue(ArcThicknessProperty); }
            set { SetValue(ArcThicknessProperty, value); }
        }

        public static readonly DependencyProperty FillProperty
            = DependencyProperty.Register("Fill", typeof(Brush), typeof(Arc),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
        public Brush Fill
        {
            get { return (Brush)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Point center = new Point(RenderSize.Width / 2, RenderSize.Height / 2);
            double outer = Math.Min(RenderSize.Width, RenderSize.Height) / 2;
            double inner = Math.Max(0, outer - ArcThickness);
            double start = StartAngle;
            double sweep = EndAngle - StartAngle;
            if (outer <= 0 || sweep <= 0)
            {
                return;
            }
            Geometry geometry;
            if (sweep >= 360)
            {
                // A whole turn has no edges, so it is the outer circle less the inner one.
                geometry = new CombinedGeometry(GeometryCombineMode.Exclude,
                    new EllipseGeometry(center, outer, outer), new EllipseGeometry(center, inner, inner));
            }
            else
            {
                StreamGeometry segment = new StreamGeometry();
                using (StreamGeometryContext context = segment.Open())
                {
                    context.BeginFigure(PointAt(center, start, outer), true, true);
                    context.ArcTo(PointAt(center, start + sweep, outer), new Size(outer, outer), 0,
                        sweep > 180, SweepDirection.Clockwise, true, false);
                    context.LineTo(PointAt(center, start + sweep, inner), true, false);
                    context.ArcTo(PointAt(center, start, inner), new Size(inner, inner), 0,
                        sweep > 180, SweepDirection.Counterclockwise, true, false);
                }
                geometry = segment;
            }
            drawingContext.DrawGeometry(Fill, null, geometry);
        }

        private static Point PointAt(Point center, double angle, double radius)
        {
            double radians = Math.PI * angle / 180.0;
            return new Point(center.X + Math.Sin(radians) * radius, center.Y - Math.Cos(radians) * radius);
        }
    }
}
