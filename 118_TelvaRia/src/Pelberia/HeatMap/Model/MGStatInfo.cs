/*
 * Adds a name, a report order, a visibility rule and a preview-selection flag to a HeatMapZone so
 * it can serve as a row in stat lists. Order and IsSelectedForPreview raise change notifications
 * when set. IsVisible is computed from FGA and announced again whenever shots change.
 */
using HeatMap.Model.Entities;

using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;

namespace Pelberia.HeatMap.Model
{
    public class MGStatInfo : HeatMapZone
    {
        #region Public properties

        /// <summary>
        /// Stat name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Stat order in list (reports specific)
        /// </summary>
        public int Order
        {
            get { return _order; }
            set
            {
                _order = value;
                // Raises the notification on every set, even when the value is the same, unlike
                // IsSelectedForPreview.
                RaisePropertyChanged(nameof(Order));
            }
        }

        /// <summary>
        /// Visibility of stat (by FGA > 0)
        /// </summary>
        public bool IsVisible
        {
            // A stat with zero field-goal attempts is hidden.
            get { return FGA > 0; }
        }

        public bool IsSelectedForPreview
        {
            get { return _isSelectedForPreview; }
            set
            {
                if (_isSelectedForPreview != value)
                {
                    _isSelectedForPreview = value;
                    RaisePropertyChanged(nameof(IsSelectedForPreview));
                }
            }
        }

        #endregion

        #region helpers

        private int _order;
        private bool _isSelectedForPreview;

        /// <summary>
        /// IsVisible has no setter, so this override is what makes bindings re-read it after the
        /// shots change, since its value comes from the inherited FGA.
        /// </summary>
        public override void RaiseShotsChanged()
        {
            base.RaiseShotsChanged();
            RaisePropertyChanged(nameof(IsVisible));
        }
        #endregion
    }
}
