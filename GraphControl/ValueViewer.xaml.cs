/*
 * Shows one measurement node as a title label and a value label, which Init fills and the
 * overrides below refresh. A reading outside MinimalValue..MaximalValue, or any error, turns the
 * value label red.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Solronor.Devices;

namespace GraphControl
{
    public partial class ValueViewer : ValueViewerBase, IViewerElement
    {

        public ValueViewer()
        {
            InitializeComponent();
        }

        internal override void Init()
        {
            lblTitle.Content = _Node.Name;
            // Placeholder text shown until the first reading arrives.
            lblValue.Content = "(neznámá)";
        }


        internal override void NameChanged(MeasureNode node, string value)
        {
            lblTitle.Content = value;
        }

        internal override void ValueChanged(MeasureNode node, decimal value, ValueErrors error)
        {
            if (error == ValueErrors.None)
            {

                // The bounds are inclusive: with MinimalValue 0 and MaximalValue 100, both 0 and
                // 100 keep the normal colour, while 100.5 turns red.
                if (value < MinimalValue || value > MaximalValue)
                {
                    lblValue.Foreground = System.Windows.Media.Brushes.Red;
                }
                else
                {
                    lblValue.Foreground = this.Foreground;
                }
                lblValue.Content = value.ToString() + " " + node.unit;
                NodeValue = value.ToString();
            }
            else
            {
                lblValue.Foreground = System.Windows.Media.Brushes.Red;
                lblValue.Content = ExceptionToString(error);
                NodeValue = lblValue.Content.ToString();
            }
        }
    }
}
