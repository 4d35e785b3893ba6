/*
 * Draws one slice of a ring-shaped pie chart without a callout: an Arc from the control template
 * spans Value percent of 360 degrees from StartAngle. A Value change runs OnValueChange, which
 * clamps it to 0..100. GetPieShare then computes SegmentAngle, and UpdatePiecePosition applies the
 * angles to the arc and starts the animation named by AnimationStyle. Until OnApplyTemplate finds
 * the arc, value changes return early and the Loaded handler replays the current value. Nothing is
 * laid out in design mode.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Expression.Shapes;
using System.ComponentModel;
using System.Windows.Media.Animation;

namespace Cannoli.Controls
{
    public class SimplePieChartPiece : Control
    {
        /// <summary>
        /// Taken from PART_Arc in OnApplyTemplate; value changes are not laid out while it is null.
        /// </summary>
        protected Arc MyArc;
        protected Grid ChartArea;
        protected Grid RingArea;

        public static readonly DependencyProperty ColorProperty
            = DependencyProperty.Register("Color", typeof(Brush), typeof(SimplePieChartPiece),
            new UIPropertyMetadata(null));
        public Brush Color
        {
            get { return (Brush)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public static readonly DependencyProperty ValueProperty
            = DependencyProperty.Register("Value", typeof(double), typeof(SimplePieChartPiece),
            new UIPropertyMetadata(OnValueChange));

        /// <summary>
        /// Handled as a percentage: values are clamped to 0..100, and 100 becomes a full 360 degree
        /// slice.
        /// </summary>
        [Category("Cannoli")]
        [Description("Value. Either percentage or total count")]
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Together with EndAngle's default of 90, an applied template shows a quarter arc until a
        /// value is laid out.
        /// </summary>
        public static readonly DependencyProperty StartAngleProperty
            = DependencyProperty.Register("StartAngle", typeof(double), typeof(SimplePieChartPiece),
            new UIPropertyMetadata(0.0));

        [Category("Cannoli")]
        [Description("Start Angle for this portion")]
        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }

        public static readonly DependencyProperty EndAngleProperty
            = DependencyProperty.Register("EndAngle", typeof(double), typeof(SimplePieChartPiece),
            new UIPropertyMetadata(90.0));

        [Category("Cannoli")]
        [Description("End Angle for this portion")]
        public double EndAngle
        {
            get { return (double)GetValue(EndAngleProperty); }
            set { SetValue(EndAngleProperty, value); }
        }

        public static readonly DependencyProperty DisableAnimationsProperty = DependencyProperty.Register("DisableAnimations", typeof(bool),
            typeof(SimplePieChartPiece), new UIPropertyMetadata(false));

        [Category("Cannoli")]
        public bool DisableAnimations
        {
            get { return (bool)GetValue(DisableAnimationsProperty); }
            set { SetValue(DisableAnimationsProperty, value); }
        }

        public static readonly DependencyProperty AnimationStyleProperty =
            DependencyProperty.Register("AnimationStyle", typeof(string), typeof(SimplePieChartPiece),
            new UIPropertyMetadata(null)
            );

        [Category("Cannoli")]
        public string AnimationStyle
        {
            get { return (string)GetValue(AnimationStyleProperty); }
            set { SetValue(AnimationStyleProperty, value); }
        }

        public static readonly DependencyProperty ArcThicknessProperty =
            DependencyProperty.Register("ArcThickness", typeof(double), typeof(SimplePieChartPiece),
            new UIPropertyMetadata(5.0)
            );
        [Category("Cannoli")]

        public double ArcThickness
        {
            get { return (double)GetValue(ArcThicknessProperty); }
            set { SetValue(ArcThicknessProperty, value); }
        }

        public static readonly DependencyProperty IsValueBelowThresholdProperty =
               DependencyProperty.Register("IsValueBelowThreshold", typeof(bool), typeof(SimplePieChartPiece),
               new UIPropertyMetadata(null)
               );
        public bool IsValueBelowThreshold
        {
            get { return (bool)GetValue(IsValueBelowThresholdProperty); }
            set { SetValue(IsValueBelowThresholdProperty, value); }
        }

        static SimplePieChartPiece()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SimplePieChartPiece), new FrameworkPropertyMetadata(typeof(SimplePieChartPiece)));
        }

        /// <summary>
        /// Lays out the Value given before the template once the piece is loaded, when the template
        /// is applied and the first layout is done.
        /// </summary>
        public SimplePieChartPiece()
        {
            // The same value is passed as old and new because OnValueChange reads the current
            // Value, not the event arguments.
            Loaded += (sender, e) => OnValueChange(this, new DependencyPropertyChangedEventArgs(ValueProperty, Value, Value));
        }

        public double SegmentAngle { get; set; }

        /// <summary>
        /// SegmentAngle must already be current. For example, start 300 with SegmentAngle 90 gives
        /// min(360, 390) = 360, so the end never passes 360 degrees.
        /// </summary>
        internal void UpdatePiecePosition(double startAngle)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            // Null removes running angle animations; otherwise an unfinished animation would keep
            // overriding the angles assigned below.
            MyArc.BeginAnimation(Arc.EndAngleProperty, null);
            MyArc.BeginAnimation(Arc.StartAngleProperty, null);
            StartAngle = startAngle;
            EndAngle = Math.Min(360, StartAngle + SegmentAngle);
            // A zero SegmentAngle or a start already at 360 makes the angles equal, and the arc is
            // hidden.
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
            // The animation starts from the angles just set, so it replays the sweep toward the
            // same final shape.
            if (!DisableAnimations)
            {
                AnimateChange();
            }
        }
        private static void OnValueChange(DependencyObject d,
    DependencyPropertyChangedEventArgs e)
        {
            SimplePieChartPiece piece = d as SimplePieChartPiece;
            if (piece == null)
                return;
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
            // GetPieShare runs first because UpdatePiecePosition reads SegmentAngle; the current
            // StartAngle is kept and only the extent changes.
            piece.GetPieShare();
            piece.UpdatePiecePosition(piece.StartAngle);
        }
        /// <summary>
        /// Floor for any non-empty slice so that tiny values remain visible.
        /// </summary>
        public double MinAngle = 4;

        /// <summary>
        /// At 3.6 degrees per percent, 50 gives 180 and 1 gives 3.6, which is raised to 4. A value
        /// of 0 stays 0 and hides the arc. The result is also stored in SegmentAngle.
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
        /// A part that is absent comes back null, but one of the wrong type throws on its cast. Any
        /// exception turns animations off and is logged to the console before the base call runs.
        /// </summary>
        public override void OnApplyTemplate()
        {
            try
            {
                MyArc = (Arc)Template.FindName("PART_Arc", this);
                ChartArea = (Grid)Template.FindName("PART_Chart", this);
                RingArea = (Grid)Template.FindName("PART_Ring_Area", this);
                if (MyArc != null)
                {
                    MyArc.StartAngle = StartAngle;
                    MyArc.EndAngle = EndAngle;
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
        /// Chooses by AnimationStyle. Counter-Clockwise moves StartAngle back from the end,
        /// MiddleOut grows both edges from the midpoint, and anything else, null included, grows
        /// EndAngle from the start. At the default one-second duration, SpeedRatio 1.5 gives about
        /// 0.67 s and 2 gives 0.5 s. A zero Value animates nothing.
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
                    // The arc already holds these angles; for example, 90 and 270 give a midpoint
                    // of 180.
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
        private static double DegToRad(double angle)
        {
            return Math.PI * angle / 180.0;
        }
    }
}
