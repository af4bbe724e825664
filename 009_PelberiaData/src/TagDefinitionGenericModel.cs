/*
 * Models a tag definition whose hierarchy id, tag definition id, archived flag and last-used date
 * live in the wrapped item's Extended dictionary, and whose GenericType maps directly to the
 * item's Type.
 */
using LanvaLix.Editor;
using System;

namespace Pelberia.Data
{
    public class TagDefinitionGenericModel: GenericModelBase
    {
        const string HierarchyIdKey = "hierarchyId";
        const string TagDefinitionIdKey = "tagDefinitionId";
        const string ArchivedKey = "isArchived";
        const string LastUsedDateKey = "lastUsedDate";

        public string HierarchyId { get => GetExtendedStringData(HierarchyIdKey); set => this.SetExtendedData(HierarchyIdKey, value); }
        public string TagDefinitionId { get => GetExtendedStringData(TagDefinitionIdKey); set => this.SetExtendedData(TagDefinitionIdKey, value); }
        /// <summary>
        /// A flag that is missing or cannot be parsed reads as false, and a stored false cannot be
        /// told apart from an absent one.
        /// </summary>
        public bool IsArchived { get => GetExtendedBoolData(ArchivedKey) ?? default; set => this.SetExtendedData(ArchivedKey, value); }
        public DateTime LastUsedDate
        {
            // Without a usable stored date, the getter returns tick zero marked as UTC.
            get => GetExtendedDateTimeData(LastUsedDateKey) ?? new DateTime(0L, DateTimeKind.Utc);
            set => this.SetExtendedData(LastUsedDateKey, value);
        }

        public GenericItemType GenericType { get => Data.Type; set => Data.Type = value; }

        /// <summary>
        /// A null argument is replaced by a new GenericItem, and the base constructor then gives it
        /// an empty Extended dictionary.
        /// </summary>
        public TagDefinitionGenericModel(GenericItem genericItem = null) : base(genericItem ?? new GenericItem()) { }

    }
}
