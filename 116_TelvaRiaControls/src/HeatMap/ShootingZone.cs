/*
 * Extends a heat-map zone with display text that changes with whether the zone has shots and a
 * Group: a made-versus-count string, a percentage with its sign, a label taken from the cell's
 * group string, or "None". RaiseShotsChanged re-announces these computed properties so bindings
 * re-read them. Selection changes are passed on to ChildZones, and ShootingZoneUIData holds layout
 * settings for the view.
 */
using TelvaRia.Model;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using System.Collections.Generic;
using Avalonia.Media;

namespace TelvaRia.Controls.HeatMap
{
    public class ShootingZone : HeatMapZone
    {
        private ShootingZoneUIData _ShootingZoneUIData;
        public IEnumerable<HeatMapZone> ChildZones { get; set; }
        public string CellMetadataKey { get; set; }

        /// <summary>
        /// Takes the two characters before the last one, so for "ABCDEFG" (length 7) it returns
        /// Substring(4, 2), which is "EF". The input needs at least three characters.
        /// </summary>
        private string GetCellMainGroupName(string group)
        {
            var pgName = group.Substring(group.Length - 3, 2);

            return pgName;
        }

        /// <summary>
        /// Returns the last two characters, so "ABCDEFG" gives "FG". The input needs at least two
        /// characters.
        /// </summary>
        private string GetCellGroupName(string group)
        {
            var pgName = group.Substring(group.Length - 2, 2);

            return pgName;
        }

        /// <summary>
        /// Joins the pair that starts five from the end with the last pair, so "ABCDEFG" gives "CD"
        /// and "FG", and the result is "CD.FG". The input needs at least five characters.
        /// </summary>
        private string GetCellSubGroupName(string group)
        {
            var pgName = group.Substring(group.Length - 2, 2);
            var sgName = group.Substring(group.Length - 5, 2);

            return $"{sgName}.{pgName}";
        }

        /// <summary>
        /// The four properties below are computed from HasShots, so they are announced after the
        /// base notification.
        /// </summary>
        public override void RaiseShotsChanged()
        {
            base.RaiseShotsChanged();

            RaisePropertyChanged("Description");
            RaisePropertyChanged("FGPercentDescription");
            RaisePropertyChanged("FGPercentDescription2");
            RaisePropertyChanged("NoneDescription");
        }

        public string Description
        {
            get
            {
                if (HasShots == false && this.Group == null)
                {
                    return null;
                }

                if (HasShots == false)
                {
                    return null;
                }

                return this.MadeVsCountDescription;
            }
        }

        /// <summary>
        /// Only an empty zone that has a Group shows "None", and Description and
        /// FGPercentDescription return null in that case.
        /// </summary>
        public string NoneDescription
        {
            get
            {
                if (HasShots == false && this.Group != null)
                {
                    return $"None";
                }

                return null;
            }
        }

        /// <summary>
        /// Paired with FGPercentDescription, the percent sign appears only when the zone has shots.
        /// </summary>
        public string FGPercentDescription2
        {
            get
            {
                if (HasShots == false)
                {
                    return "";
                }

                return "%";
            }
        }


        public string FGPercentDescription
        {
            get
            {
                // For an empty zone without a Group, the label comes from the cell's group string
                // chosen by CellMetadataKey. An unmatched key falls through to null.
                if (HasShots == false && this.Group == null)
                {
                    if (this.CellMetadataKey == "CellMainGroup")
                    {
                        return this.GetCellMainGroupName(this.Cell.CellMainGroup);
                    }
                    else if (this.CellMetadataKey == "CellGroup")
                    {
                        return this.GetCellGroupName(this.Cell.CellGroup);
                    }
                    else if (this.CellMetadataKey == "CellSubGroup")
                    {
                        return this.GetCellSubGroupName(this.Cell.CellSubGroup);
                    }
                }

                if (HasShots == false)
                {
                    return null;
                }

                return $"{this.FGP}";
            }
        }

        /// <summary>
        /// An empty zone reports 101 instead of the base value. FGPercentDescription prints FGP
        /// only when there are shots.
        /// </summary>
        public override double FGP
        {
            get
            {
                if (HasShots == false)
                {
                    return 101;
                }

                return base.FGP;
            }
            protected set
            {
                base.FGP = value;
            }
        }

        public ShootingZoneUIData ShootingZoneUIData
        {
            get
            {
                return _ShootingZoneUIData;
            }
            set
            {
                // Assigning the same instance again raises no notification.
                if (_ShootingZoneUIData != value)
                {
                    _ShootingZoneUIData = value;
                    RaisePropertyChanged("ShootingZoneUIData");
                }
            }
        }

        protected override void OnIsSelectedChanged()
        {
            base.OnIsSelectedChanged();

            // ChildZones must be set before selection changes. Each child takes this zone's
            // IsSelected value.
            foreach (var childZone in ChildZones)
            {
                childZone.IsSelected = this.IsSelected;
            }
        }
    }
}
