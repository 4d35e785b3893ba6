/*
 * Draws one slice of a ring-shaped pie chart: an Arc from the control template spans Value percent
 * of 360 degrees from StartAngle, and a line with a rounded percent label leads outward from the
 * slice midpoint. A Value change runs OnValueChange, which clamps it to 0..100. GetPieShare then
 * turns it into SegmentAngle, and UpdatePiecePosition sets the arc angles, starts the chosen
 * animation and rebuilds the callout. OnApplyTemplate must find the template parts first; until
 * then value changes stop early and the Loaded handler replays them. Layout and callouts are
 * skipped in design mode.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Microsoft.Expression.Shapes;

namespace Cannoli.Controls
{
    public class PieChartPiece : Control
    {
        /// <summary>
        /// The arc that shows this slice, taken from PART_Arc in OnApplyTemplate; value changes are
        /// not laid out while it is still null.
        /// </summary>
        protected Arc MyArc;
        protected Path CalloutLine;
        protected TextBlock CalloutText;
        protected Viewbox CalloutBox;
        protected Grid ChartArea;
        protected Grid RingArea;
        protected Grid Callout;

        public static readonly DependencyProperty ColorProperty
            = DependencyProperty.Register("Color", typeof(Brush), typeof(PieChartPiece),
            new UIPropertyMetadata(null));
        public static readonly DependencyProperty CalloutLineBrushProperty
            = DependencyProperty.Register("CalloutLineBrush", typeof(Brush), typeof(PieChartPiece),
            new UIPropertyMetadata(null));

        public Brush Color
        {
            get { return (Brush)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public Brush CalloutLineBrush
        {
            get { return (Brush)GetValue(CalloutLineBrushProperty); }
            set { SetValue(CalloutLineBrushProperty, value); }
        }

        public static readonly DependencyProperty ValueProperty
            = DependencyProperty.Register("Value", typeof(double), typeof(PieChartPiece),
            new UIPropertyMetadata(OnValueChange));

        /// <summary>
        /// Treated as a percentage: it is clamped to 0..100, and GetPieShare maps 100 to a full 360
        /// degrees.
        /// </summary>
        [Category("Cannoli")]
        [Description("Value. Either percentage or total count")]
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// With this default and EndAngle's default of 90, an applied template shows a quarter arc
        /// until a value is laid out.
        /// </summary>
        public static readonly DependencyProperty StartAngleProperty
            = DependencyProperty.Register("StartAngle", typeof(double), typeof(PieChartPiece),
            new UIPropertyMetadata(0.0));

        [Category("Cannoli")]
        [Description("Start Angle for this portion")]
        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }

        public static readonly DependencyProperty EndAngleProperty
            = DependencyProperty.Register("EndAngle", typeof(double), typeof(PieChartPiece),
            new UIPropertyMetadata(90.0));

        [Category("Cannoli")]
        [Description("End Angle for this portion")]
        public double EndAngle
        {
            get { return (double)GetValue(EndAngleProperty); }
            set { SetValue(EndAngleProperty, value); }
        }

        public static readonly DependencyProperty DisableAnimationsProperty = DependencyProperty.Register("DisableAnimations", typeof(bool),
            typeof(PieChartPiece), new UIPropertyMetadata(false));

        [Category("Cannoli")]
        public bool DisableAnimations
        {
            get { return (bool)GetValue(DisableAnimationsProperty); }
            set { SetValue(DisableAnimationsProperty, value); }
        }

        public static readonly DependencyProperty AnimationStyleProperty =
            DependencyProperty.Register("AnimationStyle", typeof(string), typeof(PieChartPiece),
            new UIPropertyMetadata(null)
            );

        [Category("Cannoli")]
        public string AnimationStyle
        {
            get { return (string)GetValue(AnimationStyleProperty); }
            set { SetValue(AnimationStyleProperty, value); }
        }

        public static readonly DependencyProperty ArcThicknessProperty =
            DependencyProperty.Register("ArcThickness", typeof(double), typeof(PieChartPiece),
            new UIPropertyMetadata(5.0)
            );
        [Category("Cannoli")]

        public double ArcThickness
        {
            get { return (double)GetValue(ArcThicknessProperty); }
            set { SetValue(ArcThicknessProperty, value); }
        }
        /// <summary>
        /// Turning this on rebuilds the callout at once; turning it off runs no code here, so an
        /// existing line and label stay.
        /// </summary>
        public static readonly DependencyProperty AlwaysShowCalloutsProperty =
            DependencyProperty.Register("AlwaysShowCallouts", typeof(bool), typeof(PieChartPiece),
            new UIPropertyMetadata(OnAlwaysShowCalloutsChanged)
            );
        [Category("Cannoli")]

        public bool AlwaysShowCallouts
        {
            get { return (bool)GetValue(AlwaysShowCalloutsProperty); }
            set { SetValue(AlwaysShowCalloutsProperty, value); }
        }

        /// <summary>
        /// IsValueBelowThreshold is true for values under this; OnValueChange refreshes it on every
        /// change, even before the template is applied.
        /// </summary>
        private const double MinimumValueForCallout = 5;
        public static readonly DependencyProperty IsValueBelowThresholdProperty =
            DependencyProperty.Register("IsValueBelowThreshold", typeof(bool), typeof(PieChartPiece),
            new UIPropertyMetadata(null)
            );
        public bool IsValueBelowThreshold
        {
            get { return (bool)GetValue(IsValueBelowThresholdProperty); }
            set { SetValue(IsValueBelowThresholdProperty, value); }
        }

        static PieChartPiece()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PieChartPiece), new FrameworkPropertyMetadata(typeof(PieChartPiece)));
        }

        /// <summary>
        /// Lays out the Value given before the template once the piece is loaded, when the template
        /// is applied and the first layout is done.
        /// </summary>
        public PieChartPiece()
        {
            // The old and new values passed are the same because OnValueChange reads the current
            // Value, not the event arguments.
            Loaded += (sender, e) => OnValueChange(this, new DependencyPropertyChangedEventArgs(ValueProperty, Value, Value));
        }

        private static void OnAlwaysShowCalloutsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PieChartPiece piece = d as PieChartPiece;
            if (piece != null && piece.AlwaysShowCallouts)
            {
                BuildCalloutLine(piece);
            }
        }

        public double SegmentAngle { get; set; }

        /// <summary>
        /// Needs a current SegmentAngle. For example, start 300 with SegmentAngle 90 ends at
        /// min(360, 390) = 360, so a slice never runs past 360 degrees.
        /// </summary>
        internal void UpdatePiecePosition(double startAngle)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            // Passing null removes running angle animations; without this an unfinished animation
            // would keep overriding the values set below.
            MyArc.BeginAnimation(Arc.EndAngleProperty, null);
            MyArc.BeginAnimation(Arc.StartAngleProperty, null);
            StartAngle = startAngle;
            EndAngle = Math.Min(360, StartAngle + SegmentAngle);
            // Equal angles come from a zero SegmentAngle or a start already at 360; the arc is
            // then hidden.
            if (StartAngle == EndAngle)
            {
                MyArc.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                MyArc.Visibility = System.Windows.Visibility.Visible;
                MyArc.StartAngle = StartAngle;
                MyArc.EndAngle = EndAngle;
            }
            if (!DisableAnimations)
            {
                AnimateChange();
            }
            // The callout is rebuilt after the angles change because its position comes from
            // StartAngle and EndAngle.
            BuildCalloutLine(this);
        }

        private static void OnValueChange(DependencyObject d,
    DependencyPropertyChangedEventArgs e)
        {

            PieChartPiece piece = d as PieChartPiece;
            if (piece == null)
                return;
            // For example, 3 sets it true and 5 sets it false.
            piece.IsValueBelowThreshold = piece.Value < MinimumValueForCallout;
            // Values set before the template has supplied the arc are laid out when the piece is
            // loaded. Values are clamped to 0..100; reassigning Value re-enters this callback,
            // which then finds it in range.
            if (piece.MyArc == null)
            {
                return;
            }
            if (piece.Value < 0)
            {
                piece.Value = 0;
            }
            if (piece.Value > 100)
            {
                piece.Value = 100;
            }
            // GetPieShare must run first because UpdatePiecePosition reads SegmentAngle; the slice
            // keeps its current StartAngle and only its extent changes.
            piece.GetPieShare();
            piece.UpdatePiecePosition(piece.StartAngle);
        }

        /// <summary>
        /// Draws a line outward from the ring edge at the slice midpoint, then a horizontal run as
        /// long as the label box, and places the box at its end. A slice with no angle clears the
        /// line and text instead.
        /// </summary>
        private static void BuildCalloutLine(PieChartPiece segment)
        {
            if (DesignerProperties.GetIsInDesignMode(segment))
            {
                return;
            }
            if (segment.SegmentAngle > 0)
            {
                // With y growing downward, the sin/cos pair below puts 180 straight up, 90 right
                // and -90 left. A slice from 0 to 90 has midpoint 45, giving 135: up and to the
                // right. Negative values mean a midpoint past 180, left of centre.
                var centerAngle = -((segment.StartAngle + segment.EndAngle) / 2) + 180;
                double pieCenterX = segment.ChartArea.ActualWidth / 2;
                double pieCenterY = segment.ChartArea.ActualHeight / 2;
                // A ring 200 wide gives a radius of 98, and the line runs 10 further, to 108 from
                // the centre.
                double radius = segment.RingArea.ActualWidth / 2 - segment._borderThickness;

                int lineLength = 10;

                var outerX = pieCenterX + Math.Sin(DegToRad(centerAngle)) * radius;
                var outerY = pieCenterY + Math.Cos(DegToRad(centerAngle)) * radius;
                var lineEndX = pieCenterX + Math.Sin(DegToRad(centerAngle)) * (radius + lineLength);
                double lineEndY = pieCenterY + Math.Cos(DegToRad(centerAngle)) * (radius + lineLength);

                PathFigure pathFigure = new PathFigure() { StartPoint = new Point(outerX, outerY) };
                LineSegment lineSegment = new LineSegment() { Point = new Point(lineEndX, lineEndY) };
                pathFigure.Segments.Add(lineSegment);
                // Math.Round rounds halves to even, so 0.4 and 0.5 both give 0 and show as <1%,
                // while 12.6 shows as 13%.
                double roundedPercent = Math.Round(segment.Value);
                if (roundedPercent == 0)
                {
                    segment.CalloutText.Text = "<1%";
                }
                else
                {
                    segment.CalloutText.Text = roundedPercent + "%";
                }
                // Forces layout so that the CalloutBox sizes read below reflect the new text.
                segment.CalloutText.UpdateLayout();

                double horizontalLineLength = segment.CalloutBox.ActualWidth;
                // Left of centre the horizontal run points left, away from the chart.
                if (centerAngle < 0)
                {
                    horizontalLineLength *= -1;
                }
                LineSegment lineExtension = new LineSegment() { Point = new Point(lineEndX + horizontalLineLength, lineEndY) };
                pathFigure.Segments.Add(lineExtension);

                PathGeometry geometry = new PathGeometry() { Figures = new PathFigureCollection { pathFigure } };
                segment.CalloutLine.Data = geometry;
                // The box is placed through its margin: its left edge starts at the line end and
                // its bottom rests on the line. On the left side its right edge meets the line end
                // instead.
                Thickness margin = segment.CalloutBox.Margin;
                margin.Left = lineEndX;
                margin.Top = lineEndY - segment.CalloutBox.ActualHeight;
                if (centerAngle < 0)
                {
                    margin.Left = lineEndX - segment.CalloutBox.ActualWidth;
                }

                // Midpoints between 135 and 225 degrees, the bottom of the chart, put the box's
                // top at the line end so it hangs below.
                if (centerAngle > -45 && centerAngle < 45) // For some reason, the top of the callout is actually the start of the callout
                {
                    margin.Top = lineEndY;
                }

                segment.CalloutBox.Margin = margin;
            }
            else
            {
                // CalloutLine is null until the template has been applied.
                if (segment.CalloutLine != null)
                {
                    segment.CalloutLine.Data = null;
                    segment.CalloutText.Text = null;
                }
            }
        }

        /// <summary>
        /// Smallest angle a non-empty slice is given, so a tiny value stays visible.
        /// </summary>
        public double MinAngle = 4;

        /// <summary>
        /// Maps Value at 3.6 degrees per percent and stores it in SegmentAngle. For example, 25
        /// gives 90; 0.5 gives 1.8, which is raised to 4; 0 stays 0, so the slice is hidden.
        /// </summary>
        internal double GetPieShare()
        {
            SegmentAngle = Math.Max(0, Value * 3.6);
            if (SegmentAngle > 0 && SegmentAngle < MinAngle)
            {
                SegmentAngle = MinAngle;
            }
            return SegmentAngle;
        }

        /// <summary>
        /// A missing part comes back null, while a part of the wrong type throws on its cast. Any
        /// exception turns animations off and is written to the console, and the base call still
        /// runs afterwards.
        /// </summary>
        public override void OnApplyTemplate()
        {
            try
            {
                MyArc = (Arc)Template.FindName("PART_Arc", this);
                ChartArea = (Grid)Template.FindName("PART_Chart", this);
                RingArea = (Grid)Template.FindName("PART_Ring_Area", this);
                CalloutLine = (Path)Template.FindName("PART_Callout_Line", this);
                CalloutText = (TextBlock)Template.FindName("PART_Callout_Text", this);
                CalloutBox = (Viewbox)Template.FindName("PART_Callout_Box", this);
                if (MyArc != null)
                {
                    MyArc.StartAngle = StartAngle;
                    MyArc.EndAngle = EndAngle;
                    BuildCalloutLine(this);
                }
            }
            catch (Exception ex)
            {
                DisableAnimations = true;
                Console.WriteLine(ex);
            }
            base.OnApplyTemplate();
        }
        private double _borderThickness = 2;
        /// <summary>
        /// Replays the sweep toward the angles already set. Counter-Clockwise moves StartAngle back
        /// from the end, MiddleOut grows both edges from the midpoint, and any other value, null
        /// included, grows EndAngle from the start. The default one-second duration at SpeedRatio
        /// 1.5 lasts about 0.67 s, and at 2 it lasts 0.5 s.
        /// </summary>
        internal void AnimateChange()
        {
            if ((MyArc == null) || (Value == 0))
            {
                return;
            }
            DoubleAnimation doubleAnimation;
            switch (AnimationStyle)
            {
                case "Counter-Clockwise":
                    doubleAnimation = new DoubleAnimation()
                    {
                        From = MyArc.EndAngle,
                        To = MyArc.StartAngle,
                        EasingFunction = new ExponentialEase()
                        {
                            EasingMode = EasingMode.EaseOut
                        },
                        SpeedRatio = 1.5,
                    };
                    MyArc.BeginAnimation(Arc.StartAngleProperty, doubleAnimation);
                    break;
                case "MiddleOut":
                    // The arc already holds these angles; for example, 0 and 90 give a midpoint of
                    // 45.
                    var middle = (StartAngle + EndAngle) / 2;
                    doubleAnimation = new DoubleAnimation()
                    {
                        From = middle,
                        To = MyArc.EndAngle,
                        EasingFunction = new ExponentialEase()
                        {
                            EasingMode = EasingMode.EaseOut
                        },
                        SpeedRatio = 2,
                    };
                    MyArc.BeginAnimation(Arc.EndAngleProperty, doubleAnimation);
                    doubleAnimation = new DoubleAnimation()
                    {
                        From = middle,
                        To = MyArc.StartAngle,
                        EasingFunction = new ExponentialEase()
                        {
                            EasingMode = EasingMode.EaseOut
                        },
                        SpeedRatio = 2,
                    };
                    MyArc.BeginAnimation(Arc.StartAngleProperty, doubleAnimation);
                    break;
                default:
                    doubleAnimation = new DoubleAnimation()
                    {
                        From = MyArc.StartAngle,
                        To = MyArc.EndAngle,
                        EasingFunction = new ExponentialEase()
                        {
                            EasingMode = EasingMode.EaseOut
                        },
                        SpeedRatio = 1.5,
                    };
                    MyArc.BeginAnimation(Arc.EndAngleProperty, doubleAnimation);
                    break;
            }
        }
        /// <summary>
        /// Degrees to radians for Math.Sin and Math.Cos; 180 gives pi.
        /// </summary>
        private static double DegToRad(double angle)
        {
            return Math.PI * angle / 180.0;
        }
    }
}
