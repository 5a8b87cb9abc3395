/*
 * Binds a measurement node, identified by an ID string, to a display element that is created on
 * demand. ViewNode keeps its own min, max and position values and mirrors each change to the
 * current IViewerElement. Values set before any viewer exists are therefore pushed over by
 * TryToAssignValues once a viewer is made. A viewer is requested from GetViewerCallback for the
 * current ViewerType whenever that callback or the type is set, after the previous viewer is
 * destroyed. GetNodeCallback turns the stored ID into a MeasureNode, which is handed to the viewer
 * with SetNode.
 */
using System;

namespace Solronor.Devices
{
    /// <summary>
    /// Finds a MeasureNode by its ID; ViewNode calls it with the stored node ID each time it binds
    /// or returns a node.
    /// </summary>
    public delegate MeasureNode GetNodeByIDDelegate(string ID);
    /// <summary>
    /// Creates a display element of the requested type; TryToAssignValues treats a null result as
    /// having no viewer.
    /// </summary>
    public delegate IViewerElement GetViewerElementDelegate(ViewerType type);
    public enum ViewerType
    {
		ViewerNormal,
		ViewerProgressVertical,
		ViewerProgressHorizontal
    }

    /// <summary>
    /// Zobrazovací prvek
    /// </summary>
    public interface IViewerElement
    {
        void SetNode( MeasureNode node, ViewNode viewNode);
        decimal MinimalValue { get; set; }
        decimal MaximalValue { get; set; }
        int PositionTop { get; set; }
        int PositionLeft { get; set; }

        string NodeName { get; }
        string NodeDescription { get; }
        string NodeValue { get; }
        ViewNode ViewNode { get; }
        void OnDestroy();
        void SavePosition();
        void Mark(bool value);
        event EventHandler MouseDoubleClick;
        event EventHandler MouseDown;
        event EventHandler DestroyHandler;



    }

    /// <summary>
    /// Linka na zobrazovací prvek
    /// </summary>
	public class ViewNode
    {
		/// <summary>
		/// Defaults to 1 while the minimum defaults to 0, giving a 0 to 1 range until these are
		/// set.
		/// </summary>
		private decimal _maximalvalue = 1;
        public decimal MaximalValue
        {
            get { return _maximalvalue; }
            set
            {
                _maximalvalue = value;
                if (viewer != null)
                    viewer.MaximalValue = value;
            }
        }

        private string _nodeid = "";
        /// <summary>
        /// Replacing the factory destroys the current viewer and at once tries to build a new one
        /// from the new factory; setting null leaves the node with no viewer.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public GetViewerElementDelegate GetViewerCallback
        {
            get
            {
                return _getviewercallback;
            }
            set
            {
                _getviewercallback = value;
                if (viewer != null)
                {
                    viewer.OnDestroy();
                    viewer = null;
                }
                TryToAssignValues();
            }
        }

        /// <summary>
        /// Text name of the viewer type, for example "ViewerProgressVertical"; there is no setter.
        /// </summary>
        public string Type
        {
            get
            {
                return ViewerType.ToString();
            }
        }

        /// <summary>
        /// Setting the lookup rebinds an existing viewer to the node for the current ID; without a
        /// viewer, binding waits until TryToAssignValues runs.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public GetNodeByIDDelegate GetNodeCallback
        {
            get
            {
                return _getnodecallback;
            }
            set
            {
                _getnodecallback = value;
                if (_getnodecallback != null && viewer != null)
                    viewer.SetNode(_getnodecallback(_nodeid),this );
            }
        }
        GetNodeByIDDelegate _getnodecallback;
        GetViewerElementDelegate _getviewercallback;

        private IViewerElement viewer;

        public string NodeName
        {
            get
            {
                if (viewer != null)
                    return viewer.NodeName;

                // Fallback text returned when no viewer exists.
                return "Nenalezený uzel";
            }
        }
        /// <summary>
        /// Vrací hodnoty pro jeden CSV řádek
        /// </summary>
        /// <returns></returns>
        public string CSVData()
        {
            // One CSV row is the viewer's name and value joined by a semicolon, for example
            // "Temp;21.5"; with no viewer the row is empty.
            if (viewer != null)
            {
                return viewer.NodeName + ";" + viewer.NodeValue;
            }
            return "";
        }

        public string NodeDescription
        {
            get
            {
                if (viewer != null)
                    return viewer.NodeDescription;
                // Returns null, not a placeholder, when no viewer exists.
                return null;
            }
        }

        public string NodeID
        {
            get
            {
                return _nodeid;
            }
            set
            {
                // The ID change rebinds only when both a viewer and the lookup exist; otherwise
                // the new ID is used at the next bind.
                _nodeid = value;
                if (_getnodecallback != null && viewer != null)
                    viewer.SetNode( _getnodecallback(_nodeid) ,this);
            }
        }

        /// <summary>
        /// Vrací instanci MeasureNode
        /// </summary>
        public MeasureNode Node
        {
            get
            {
                // Resolved again on every read, so the result follows the current ID and lookup;
                // returns null when no lookup is set.
                if (_getnodecallback != null)
                    return _getnodecallback(_nodeid);
                return null;
            }
        }

        private decimal _minimalvalue;
        public decimal MinimalValue
        {
            get
            {
                return _minimalvalue;
            }
            set
            {
                _minimalvalue = value;
                if(viewer != null)
                    viewer.MinimalValue = value;
            }
        }

        private int _positiontop;
        public int PositionTop
        {
            get
            {
                return _positiontop;
            }
            set
            {
                _positiontop = value;
                if (viewer != null)
                    viewer.PositionTop = value;
            }
        }

        private int _positionleft;
        public int PositionLeft
        {
            get
            {
                return _positionleft;
            }
            set
            {
                _positionleft = value;
                if (viewer != null)
                    viewer.PositionLeft = value;
            }
        }

        private ViewerType _viewertype;
        public ViewerType ViewerType
        {
            get
            {
                return _viewertype;
            }
            set
            {
                // The old viewer is destroyed even when the type does not change, and then a
                // viewer of the new type is requested.
                if (viewer != null)
                {
                    viewer.OnDestroy();
                    viewer = null;
                }

                _viewertype = value;
                TryToAssignValues();
            }
        }

        public ViewNode()
        {
        }


        public void Mark(bool  value)
        {
            // Forwarded only when a viewer exists; otherwise the mark is dropped.
            if (viewer != null)
                viewer.Mark(value);
        }

        /// <summary>
        /// Creates a viewer if none exists, then copies all stored range and position values onto
        /// it and binds the node. This works whether the values were set before or after the viewer
        /// appeared. Returns false when there is no factory or the factory returns null.
        /// </summary>
        private bool TryToAssignValues()
        {
            if(viewer == null)
            { 
                if (_getviewercallback == null)
                    return false;

                viewer = _getviewercallback( _viewertype );
                if (viewer == null)
                    return false;

            }
            // These are copied every time, onto an existing viewer as well, so the viewer always
            // matches this node's stored values.
            viewer.MaximalValue = MaximalValue;
            viewer.MinimalValue = MinimalValue;
            viewer.PositionLeft = PositionLeft;
            viewer.PositionTop = PositionTop;

            if (_getnodecallback != null)
                viewer.SetNode(_getnodecallback( _nodeid) ,this);

            return true;
        }

        /// <summary>
        /// Destroys and drops the viewer but keeps the stored values and callbacks, so setting
        /// ViewerType or GetViewerCallback again builds a new viewer.
        /// </summary>
        public void Delete()
        {
            if (viewer != null)
            {
                viewer.OnDestroy();
                viewer = null;
            }
        }
    }
}
