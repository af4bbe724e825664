/*
 * Models a segment type whose color, archived flag and last-used date live under fixed keys in the
 * wrapped item's Extended dictionary.
 */
using LanvaLix.Editor;
using System;

namespace Pelberia.Data
{
    public class SegmentTypeGenericModel: GenericModelBase
    {
        const string ColorKey = "color";
        const string ArchivedKey = "isArchived";
        const string LastUsedDateKey = "lastUsedDate";

        public string Color { get => GetExtendedStringData(ColorKey); set => this.SetExtendedData(ColorKey, value); }
        /// <summary>
        /// A flag that is missing or cannot be parsed reads as false.
        /// </summary>
        public bool IsArchived { get => GetExtendedBoolData(ArchivedKey) ?? default; set => this.SetExtendedData(ArchivedKey, value); }
        public DateTime LastUsedDate
        {
            // A date that is missing, or stored as neither a DateTime nor a parsable string, reads
            // as tick zero in UTC, the minimum DateTime value.
            get => GetExtendedDateTimeData(LastUsedDateKey) ?? new DateTime(0L, DateTimeKind.Utc);
            set => this.SetExtendedData(LastUsedDateKey, value);
        }

        /// <summary>
        /// A null item is replaced by an empty GenericItem, as for tag definitions.
        /// </summary>
        public SegmentTypeGenericModel(GenericItem genericItem = null) : base(genericItem ?? new GenericItem()) { }
    }
}
