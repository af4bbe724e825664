using System;
using System.Collections.Generic;
using System.Diagnostics;
using Avalonia;
using ReactiveUI;

namespace Pelberia.Core.HeatMap
{
    /// <summary>
    /// Cell of an HM Grid
    /// </summary>
    [DebuggerDisplay("Cell Row={Row.Index},Column={Column.Index}, Bounds={Bounds}, IsEnabled={IsEnabled}")]
    public class HMCell : ReactiveObject
    {
        /// <summary>
        /// Every reactive property on the cell stores its value here under a string key, so custom
        /// metadata must not reuse the keys "Bounds", "IsEnabled", "IsSelected" or "Middle".
        /// </summary>
        private Dictionary<object, object> _metadata = new Dictionary<object, object>();

        /// <summary>
        /// Initializes a new cell
        /// </summary>
        /// <param name="owner">Owner of the cell</param>
        /// <param name="row">Row that this cell will be a part of</param>
        /// <param name="column">Column that this cell will be a part of</param>
        /// <param name="bounds">Bounds of the cell in it's parent coordinates (pixels)</param>
        public HMCell(IHMGrid owner, HMGridRow row, HMGridColumn column, Rect bounds)
        {
            Owner = owner;
            Row = row;
            Column = column;
            // IsEnabled is set explicitly because an unset key reads as false.
            IsEnabled = true;
            // IsSelected already reads as false, so this set raises no change notification.
            IsSelected = false;
            Bounds = bounds;
        }

        /// <summary>
        /// Gets or sets the bounds of the cell
        /// </summary>
        public Rect Bounds
        {
            get
            {
                return GetMetadata<Rect>("Bounds");
            }
            set
            {
                // Setting the same value again raises no notifications and leaves Middle as it is.
                Rect r = Bounds;
                if (r != value)
                {
                    this.RaisePropertyChanging(nameof(Bounds));
                    SetMetadata("Bounds", value);
                    this.RaisePropertyChanged(nameof(Bounds));
                    // Middle is recalculated after the Bounds change is raised. For example,
                    // bounds (10,20,30,40) give a Middle of (25,40).
                    Middle = new Point(value.X + (value.Width / 2), value.Y + value.Height / 2);
                }
            }
        }

        /// <summary>
        /// Gets the column this cell exists in
        /// </summary>
        public HMGridColumn Column { get; private set; }

        /// <summary>
        /// Gets or sets when the is enabled
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return GetMetadata<bool>("IsEnabled");
            }
            set
            {
                bool r = IsEnabled;
                if (r != value)
                {
                    this.RaisePropertyChanging(nameof(IsEnabled));
                    SetMetadata("IsEnabled", value);
                    this.RaisePropertyChanged(nameof(IsEnabled));
                }
            }
        }

        /// <summary>
        /// Gets or sets when the cell is selected
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return GetMetadata<bool>("IsSelected");
            }
            set
            {
                bool r = IsSelected;
                if (r != value)
                {
                    this.RaisePropertyChanging(nameof(IsSelected));
                    SetMetadata("IsSelected", value);
                    this.RaisePropertyChanged(nameof(IsSelected));
                }
            }
        }

        /// <summary>
        /// Gets a dictionary collection whose values are stored per cell. 
        /// </summary>
        /// <remarks>
        /// This collection is loosely mapping additional meta information onto a cell. This can be used to store custom information
        /// that helps improve the runtime of a task or render the UI
        /// </remarks>
        /// <remarks>
        /// Free reign is given to store whatever object you feel you need, but you should do some housekeeping on what you assign
        /// </remarks>
        public IDictionary<object, object> Metadata { get { return _metadata; } }

        /// <summary>
        /// Gets or sets the middle of the cell
        /// </summary>
        public Point Middle
        {
            get
            {
                return GetMetadata<Point>("Middle");
            }
            set
            {
                Point r = Middle;
                if (r != value)
                {
                    this.RaisePropertyChanging(nameof(Middle));
                    SetMetadata("Middle", value);
                    this.RaisePropertyChanged(nameof(Middle));
                }
            }
        }

        /// <summary>
        /// Gets the owner of the cell
        /// </summary>
        public IHMGrid Owner { get; private set; }
        /// <summary>
        /// Gets the row this cell exists in
        /// </summary>
        public HMGridRow Row { get; private set; }

        /// <summary>
        /// Gets data that is stored with the key onto the cell as extended properties 
        /// </summary>
        /// <typeparam name="T">Type coercion</typeparam>
        /// <param name="key">Key value to lookup</param>
        /// <returns>Stored value, or the default of the type when the key is absent</returns>
        public T GetMetadata<T>(object key)
        {
            // If a value stored under the key has a different type, the cast throws
            // InvalidCastException. Only an absent key returns the default value.
            return Metadata.ContainsKey(key) ? (T)Metadata[key] : default(T);
        }

        /// <summary>
        /// Sets data onto the cell as extended properties designoated by the given key
        /// </summary>
        /// <typeparam name="T">Type coercion</typeparam>
        /// <param name="key">Key that defines the extended property</param>
        /// <param name="value">Value of the extended property</param>
        public void SetMetadata<T>(object key, T value)
        {
            // This writes the value directly and raises no property change, even for the keys that
            // back the reactive properties.
            Metadata[key] = value;
        }

        /// <summary>
        /// General string conversions
        /// </summary>
        /// <returns>String</returns>
        public override string ToString()
        {
            return $"Cell Row={Row.Index}, Column={Column.Index}, Bounds={Bounds}, IsEnabled={IsEnabled}";
        }
    }
}
