/*
 * Vertical variant of the progress viewer. The node's name goes in a title label, the latest
 * reading and its unit in a value label, and a bar ranged by MinimalValue and MaximalValue shows
 * the reading. An error, or a reading outside the inclusive bounds, turns the label and the bar
 * red, and an out-of-range reading pins the bar at its maximum.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Solronor.Devices;

namespace GraphControl
{
    public partial class ViewerProgressVertical : ValueViewerBase
    {

        public ViewerProgressVertical()
        {
            InitializeComponent();
        }

        internal override void Init()
        {
            lblTitle.Content = _Node.Name;
            // The bar starts empty, and the value label shows placeholder text until the first
            // reading arrives.
            pValue.Value = pValue.Minimum;
            lblValue.Content = "";
            lblValue.Content = "(neznámá)";
        }

        internal override void ValueChanged(MeasureNode node, decimal value, ValueErrors error)
        {
            if (error == ValueErrors.None)
            {

                if (value < MinimalValue || value > MaximalValue)
                {
                    lblValue.Foreground = System.Windows.Media.Brushes.Red;
                    pValue.Foreground = System.Windows.Media.Brushes.Red;
                    pValue.Value = pValue.Maximum;
                }
                else
                {
                    lblValue.Foreground = this.Foreground;
                    pValue.Foreground = System.Windows.Media.Brushes.Green;
                    // Example: with bounds 20 and 80, a reading of 45.5 gives a green bar at 45.5
                    // and the label text 45.5 followed by a space and the unit.
                    pValue.Value = (double)value;
                }
                lblValue.Content = value.ToString() + " " + node.unit;
                NodeValue = value.ToString();
            }
            else
            {
                lblValue.Foreground = System.Windows.Media.Brushes.Red;
                pValue.Foreground = System.Windows.Media.Brushes.Red;
                // The error text replaces the number, and NodeValue receives the same text, so
                // anything reading NodeValue sees the error too.
                lblValue.Content = ExceptionToString(error);
                NodeValue = lblValue.Content.ToString();
            }
        }


        internal override void NameChanged(MeasureNode node, string value)
        {
            lblTitle.Content = value;
        }

        public override decimal MinimalValue
        {
            get
            {
                return base.MinimalValue;
            }
            set
            {
                // When a raised lower bound passes the current bar value, the bar is moved to its
                // maximum before Minimum changes.
                if ((decimal)pValue.Value < value)
                    pValue.Value = pValue.Maximum;
                pValue.Minimum = (double)value;
                base.MinimalValue = value;
            }
        }

        public override decimal MaximalValue
        {
            get
            {
                return base.MaximalValue;
            }
            set
            {
                // When a lowered upper bound falls below the current bar value, the bar is first
                // moved back to its minimum.
                if ((decimal)pValue.Value > value)
                    pValue.Value = pValue.Minimum;
                pValue.Maximum = (double)value;
                base.MaximalValue = value;
            }
        }
    }
}
