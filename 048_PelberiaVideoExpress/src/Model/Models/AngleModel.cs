/*
 * Holds one angle's numeric ID and name, and raises a change notification only when a new value
 * differs from the current one. The row key is built from the ID's column name and its current
 * value.
 */
using Pelberia.VideoExpress.Model.Models.Attributes;

namespace Pelberia.VideoExpress.Model.Models
{
    public sealed class AngleModel : BaseTableItemModel
    {
        private int _AngleID;
        private string _AngleName;
        
        /// <summary>
        /// Gives a key such as "iAngleID=7": FormatKey reads the DataColumnName attribute on
        /// AngleID and pairs it with the ID's current value.
        /// </summary>
        public override string RowKey => this.FormatKey(nameof(AngleID));

        [DataColumnName("iAngleID")]
        public int AngleID
        {
            get => _AngleID;
            set
            {
                if(_AngleID != value)
                {
                    _AngleID = value;
                    OnPropertyChanged(nameof(AngleID));
                }
            }
        }

        [DataColumnName("strAngle")]
        public string AngleName
        {
            get => _AngleName;
            set
            {
                if(_AngleName != value)
                {
                    _AngleName = value;
                    OnPropertyChanged(nameof(AngleName));
                }
            }
        }
    }
}
