/*
 * Base for controls that display one MeasureNode. SetNode stores the node and its ViewNode,
 * subscribes once to the node's value and name events, then calls the virtual Init. Value events
 * are re-posted to the control's Dispatcher, so the derived ValueChanged override runs on the UI
 * thread, while name events reach NameChanged directly on whatever thread raises them. The
 * position is kept as a top/left Margin that SavePosition copies back into the ViewNode, and
 * OnDestroy removes the subscriptions before raising DestroyHandler.
 */
using System;
using System.Windows.Controls;
using Solronor.Devices;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace GraphControl
{
    public class ValueViewerBase : UserControl, IViewerElement
    {
        /// <summary>
        /// Keeps repeated SetNode calls from adding the same handlers a second time.
        /// </summary>
        bool registered = false;
        protected MeasureNode _Node;
        protected ViewNode _ViewNode;
        /// <summary>
        /// Backing values for PositionTop and PositionLeft; each setter rebuilds Margin from both
        /// of them.
        /// </summary>
        int _top = 0, _left = 0;


        public ValueViewerBase()
        {
        }

        public void SetNode(MeasureNode Node, ViewNode viewNode)
        {
            this._Node = Node;
            this._ViewNode = viewNode;
            if (!registered)
            {
                _Node.OnValueChange += ValueChangedSafe;
                _Node.OnNameChanged += NameChanged;
                registered = true;
            }
            // Init runs on every SetNode call, so derived classes reset their display each time a
            // node is assigned.
            Init();
        }

        virtual internal void Init()
        {
            
        }

        virtual internal void NameChanged(MeasureNode node, string value)
        {
        }

        private void ValueChangedSafe(MeasureNode node, decimal value, ValueErrors error)
        {
            // BeginInvoke queues the update and returns at once, so the raising thread does not
            // wait for the UI; the queued updates run later in the order they were posted.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                ValueChanged(node, value, error);
            }));
        }

        protected string ExceptionToString(ValueErrors error)
        {
            // Turns an error code into the label text shown by derived viewers; any value not
            // listed here gets the generic default text.
            switch (error)
            {
                case ValueErrors.BadRegisterCount:
                    return "Špatný počet registrů";
                case ValueErrors.CommandException:
                    return "Neznámý příkaz";
                case ValueErrors.InputOutOfRange:
                    return "Vstup mimo rozsah";
                case ValueErrors.UnknownFunction:
                    return "Neznámá funkce";
                case ValueErrors.Stop:
                    return "Zastaveno";
                case ValueErrors.Identify:
                    return "Identifikace";
                default:
                    return "Chyba";
            }
        }

        virtual internal void ValueChanged(MeasureNode node, decimal value, ValueErrors error)
        {
            
        }


        /// <summary>
        /// Both bounds default to 0, so until they are set, every nonzero reading counts as out of
        /// range in the derived viewers.
        /// </summary>
        virtual public decimal MinimalValue { set; get; }

        virtual public decimal MaximalValue { set; get; }


        public int PositionTop
        {
            get
            {
                return _top;
            }
            set
            {
                _top = value;
                // The right and bottom margins stay 0, so the control is placed by its offset from
                // the top-left of its layout slot.
                this.Margin = new Thickness(_left,_top,0,0);
            }
        }

        public int PositionLeft
        {
            get
            {
                return _left;
            }
            set
            {
                _left = value;
                this.Margin = new Thickness(_left, _top, 0, 0);
            }
        }

        /// <summary>
        /// These reuse the names of UserControl's mouse events and hide them. Code that holds a
        /// ValueViewerBase reference subscribes to these plain events, which are raised below with
        /// empty EventArgs before the base handling runs.
        /// </summary>
        public event EventHandler MouseDoubleClick;
        public event EventHandler DestroyHandler;
        public event EventHandler MouseDown;

        public void SavePosition()
        {
            _ViewNode.PositionLeft = this.PositionLeft;
            _ViewNode.PositionTop = this.PositionTop;
        }

        /// <summary>
        /// Detaches value and name updates before notifying listeners. Needs SetNode first.
        /// </summary>
        public void OnDestroy()
        {
            _Node.OnValueChange -= this.ValueChangedSafe;
            _Node.OnNameChanged -= this.NameChanged;
            if (DestroyHandler != null)
                DestroyHandler(this, new EventArgs());
        }


        protected override void OnPreviewMouseDoubleClick(MouseButtonEventArgs e)
        {
            if (MouseDoubleClick != null)
                MouseDoubleClick(this, new EventArgs());
            base.OnPreviewMouseDoubleClick(e);
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            if (MouseDown != null)
                MouseDown(this, new EventArgs());
            base.OnMouseDown(e);
        }

        public void Mark(bool value)
        {
            // Unmarking only sets the thickness to zero, so the blue brush stays set for the next
            // Mark(true).
            if (value)
            {
                BorderBrush = System.Windows.Media.Brushes.Blue;
                BorderThickness = new System.Windows.Thickness(1);
            }
            else
            { BorderThickness = new System.Windows.Thickness(0); }
        }
        
        #region IViewerElement Members


        public string NodeName
        {
            get
            {
                // Fallback text for when SetNode has not been called yet.
                if (_Node != null)
                    return _Node.Name;
                else
                    return "Neznámý uzel";
            }
        }

        public string NodeDescription
        {
            get 
            {
                // Reports the name of the owning device, not anything stored on the node itself.
                if (_Node != null)
                    return _Node.Device.Name;
                else
                    return "Neznámý uzel";
            }
        }

        public ViewNode ViewNode
        {
           get { return _ViewNode; }
        }

        #endregion

        /// <summary>
        /// Holds the last reading as plain text without its unit, or the error text, as set by the
        /// derived ValueChanged overrides; it is null before the first update.
        /// </summary>
        public string NodeValue { get; set; }
    }
}
