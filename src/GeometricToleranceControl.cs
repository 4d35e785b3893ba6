/*
 * Declares a templated WPF control whose default style is looked up by its own type and which
 * exposes one SizeTolerance dependency property holding a SizeToleranceDescription. The two
 * description classes have no members.
 */
using System.Windows;

namespace Cannoli.Controls
{
    internal class GeometricDescription
    {
    }

    public class SizeToleranceDescription
    {
    }

    public class GeometricToleranceControl : System.Windows.Controls.Control
    {
        /// <summary>
        /// There is no default value or change callback, so the property starts null and setting it
        /// only stores the value for bindings and the template.
        /// </summary>
        public static readonly DependencyProperty SizeToleranceProperty = DependencyProperty.Register("SizeTolerance", typeof(SizeToleranceDescription), typeof(GeometricToleranceControl), new UIPropertyMetadata());

        public SizeToleranceDescription SizeTolerance
        {
            get { return (SizeToleranceDescription)GetValue(SizeToleranceProperty); }
            set { SetValue(SizeToleranceProperty, value); }
        }

        public GeometricToleranceControl()
        {
        }

        static GeometricToleranceControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GeometricToleranceControl), new FrameworkPropertyMetadata(typeof(GeometricToleranceControl)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }
    }
}
