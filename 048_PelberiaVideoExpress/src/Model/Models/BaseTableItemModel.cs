/*
 * Adds a check flag, an attached data row and access to properties by name to the bindable base,
 * so table items can be read, written and keyed generically. Subclasses supply RowKey, typically
 * through FormatKey, which pairs each listed property's column-name attribute with its current
 * value.
 */
using System.Linq;
using CalsaNix;
using Pelberia.VideoExpress.Model.Models.Attributes;

namespace Pelberia.VideoExpress.Model.Models
{
    public abstract class BaseTableItemModel : BaseModel
    {
        #region Fields

        private bool _IsChecked;
        private MDataRow _Row;

        #endregion

        #region Properties
        
        public abstract string RowKey { get; }
        
        public bool IsChecked
        {
            get => _IsChecked;
            set
            {
                if(_IsChecked != value)
                {
                    _IsChecked = value;
                    OnPropertyChanged(nameof(IsChecked));
                }
            }
        }

        public MDataRow Row
        {
            get => _Row;
            set
            {
                if(_Row != value)
                {
                    _Row = value;
                    OnPropertyChanged(nameof(Row));
                    OnPropertyChanged(nameof(RowKey));
                }
            }
        }

        /// <summary>
        /// Reads or writes a public property by name through reflection. A name with no matching
        /// property makes GetProperty return null, and the following call then throws
        /// NullReferenceException.
        /// </summary>
        public object this[string propertyName]
        {
            get
            {
                return GetType().GetProperty(propertyName).GetValue(this);
            }
            set
            {
                GetType().GetProperty(propertyName).SetValue(this, value);
            }
        }

        #endregion
        #region Methods

        /// <summary>
        /// Builds column=value pairs joined by semicolons, e.g. AngleID 7 with column iAngleID
        /// gives "iAngleID=7". Each listed property needs a DataColumnName attribute and a non-null
        /// value, or the chained calls throw.
        /// </summary>
        protected virtual string FormatKey(params string[] properties)
        {
            return string.Join(";", properties.Select(propertyName => $"{GetType().GetProperty(propertyName).GetCustomAttributes(false).OfType<DataColumnNameAttribute>().FirstOrDefault().Value}={GetType().GetProperty(propertyName).GetValue(this).ToString()}"));
        }

        #endregion
    }
}
