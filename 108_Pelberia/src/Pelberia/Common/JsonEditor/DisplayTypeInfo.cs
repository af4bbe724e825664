using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using UnityEngine;

using Pelberia.Common.UI;

namespace Pelberia.Common.JsonEditor
{
    /// <summary>
    /// Display metadata for a type, built once by reflection and reused. The display type has
    /// Nullable&lt;T&gt; removed, and fields are sorted into standard, advanced and ignored groups.
    /// </summary>
    public class DisplayTypeInfo
    {
        public static DisplayTypeInfo GetCachedInfoForType(Type type)
        {
            // The cache has no lock, so this must be called from one thread only.
            if (!_cache.TryGetValue(type, out DisplayTypeInfo output))
            {
                output = new DisplayTypeInfo(type);
                _cache[type] = output;
            }

            return output;
        }

        private DisplayTypeInfo(Type valueType)
        {
            ValueType = valueType;

            DisplayType = ValueType;
            // For Nullable<T>, all metadata is read from T and the type is marked as nullable.
            Type nullableUnderlyingType = Nullable.GetUnderlyingType(ValueType);
            if (nullableUnderlyingType != null)
            {
                DisplayType = nullableUnderlyingType;
                IsNullable = true;
            }

            (string displayTitle, string icon) = DisplayTitleAttribute.TryGetDisplayTitleAndIcon(DisplayType);
            TypeDisplayName = displayTitle;
            IconName = icon;

            // Deal with this special case of missing nulls
            if (DisplayType == typeof(string))
            {
                // String is a reference type, so it may be null even though it is not Nullable<T>.
                IsNullable = true;
            }

            // Only List<T> and one-dimensional arrays count as lists.
            IsList = DisplayType.IsGenericType && (DisplayType.GetGenericTypeDefinition() == typeof(List<>)) ||
                     (DisplayType.IsArray && DisplayType.GetArrayRank() == 1);

            KeepAdvancedSeparate = DisplayType.GetCustomAttribute(typeof(KeepAdvancedSeparateAttribute)) != null;

            if (DisplayType.GetCustomAttribute(typeof(ChildSelectAttribute)) is ChildSelectAttribute childSelectAttribute)
            {
                ChildSelectField = childSelectAttribute.FieldName;
                ChildSelectMode = childSelectAttribute.Mode;
            }

            if (IsList)
            {
                // Arrays use their element type, and lists their first generic argument. Lists
                // return before any fields are read.
                ChildType = DisplayType.IsArray ? DisplayType.GetElementType() : GetChildTypeFromListType(ValueType);

                return;
            }

            List<FieldInfo> allFields = GetFieldsParentFirst(DisplayType);

            foreach (FieldInfo field in allFields)
            {
                // Skip family fields as they are usually protected which we don't edit
                if (field.IsFamily)
                {
                    // Protected fields are skipped. Private fields are never collected by
                    // GetFieldsParentFirst.
                    continue;
                }

                // A base field hidden by a derived field of the same name is skipped.
                if (allFields.Any(other => other.Name == field.Name && other.DeclaringType.IsSubclassOf(field.DeclaringType)))
                {
                    continue;
                }

                CustomAttributes customFieldAttributes = new CustomAttributes(field);
                _nestedFieldsCustomAttributes.Add(field.Name, customFieldAttributes);

                // Ignore fields with the Ignore custom attribute
                if (customFieldAttributes.Ignore)
                {
                    // Dont show JSON-specific ignored attributes
                    if (!customFieldAttributes.JsonIgnore)
                    {
                        // Fields ignored only for JSON are left out of every list. Other ignored
                        // fields can still be edited in the JSON editor.
                        IgnoredFields.Add(field);
                    }
                }
                else if (customFieldAttributes.IsAdvanced)
                {
                    AdvancedFields.Add(field);
                }
                else
                {
                    StandardFields.Add(field);
                }
            }

            // Sort the field lists by their CustomAttribute sortOrder value
            Sort(AdvancedFields);
            // Sort is stable within each sort order, so fields with equal order keep the
            // base-first declaration order.
            Sort(StandardFields);

            NestedFields = new List<FieldInfo>(StandardFields);
            NestedFields.AddRange(AdvancedFields);

            AllFields = new List<FieldInfo>(NestedFields);
            AllFields.AddRange(IgnoredFields);

            // After the merge, advanced fields mix in among standard ones by sort order, because
            // each advanced field gets 5 added to its order.
            Sort(NestedFields);
            Sort(AllFields);
        }

        // Caches output of DisplayTypeInfo construction
        private static Dictionary<Type, DisplayTypeInfo> _cache = new Dictionary<Type, DisplayTypeInfo>();

        public Type    ValueType;    // May be nullable
        public Type    DisplayType;  // Never nullable
        public string  TypeDisplayName;
        public bool    IsNullable;

        public bool IsList;
        public Type ChildType;

        public readonly bool KeepAdvancedSeparate;

        public List<FieldInfo> NestedFields = new List<FieldInfo>();       // Options list in UI edit


        public List<FieldInfo> StandardFields = new List<FieldInfo>();
        public List<FieldInfo> AdvancedFields = new List<FieldInfo>();
        public List<FieldInfo> IgnoredFields  = new List<FieldInfo>();     // Optional editing list in JSON editor
        public List<FieldInfo> AllFields      = new List<FieldInfo>();      // Standard fields + Advanced fields + Ignored fields

        public string IconName;

        public Sprite IconSprite
        {
            get
            {
                // The lookup is retried until a sprite dictionary exists, and once it has run it
                // is not done again. A missing sprite leaves the value null.
                if (!_iconLookedUp)
                {
                    if (SpriteDictionary.Active != null)
                    {
                        SpriteDictionary.Active.TryGetSprite(IconName, out _iconSprite);
                        _iconLookedUp = true;
                    }
                }

                return _iconSprite;
            }
        }

        private Sprite _iconSprite;
        private bool _iconLookedUp;
       

        private           Dictionary<string, CustomAttributes> _nestedFieldsCustomAttributes = new Dictionary<string, CustomAttributes>();

        public string                                          ChildSelectField;
        public ChildSelectMode                                 ChildSelectMode;

        public CustomAttributes GetCustomAttributesForField(FieldInfo fieldInfo)
        {
            // Throws KeyNotFoundException for fields that were skipped or never read, for example
            // on list types.
            return _nestedFieldsCustomAttributes[fieldInfo.Name];
        }

        public CustomAttributes GetCustomAttributesForField(string fieldName)
        {
            return _nestedFieldsCustomAttributes[fieldName];
        }

        private void Sort(List<FieldInfo> fields)
        {
            Dictionary<int, List<FieldInfo>> sortedFields = new Dictionary<int, List<FieldInfo>>();

            foreach (FieldInfo field in fields)
            {
                CustomAttributes attributes = GetCustomAttributesForField(field);

                int sortOrder = attributes.SortOrder;
                if (attributes.IsAdvanced)
                {
                    // An advanced field with order 0 sorts as 5, so it comes after standard fields
                    // with orders 0 to 4.
                    sortOrder += 5; // to get them at the end
                }

                if (!sortedFields.TryGetValue(sortOrder, out List<FieldInfo> fieldsForOrder))
                {
                    fieldsForOrder = new List<FieldInfo>();
                    sortedFields[sortOrder] = fieldsForOrder;
                }

                fieldsForOrder.Add(field);
            }

            // Sort keys
            List<int> ordering = sortedFields.Keys.ToList();
            ordering.Sort();

            fields.Clear();
            foreach (int order in ordering)
            {
                fields.AddRange(sortedFields[order]);
            }
        }

        /// <summary>
        /// Fields in the hierarchy are given in declaration order, except when one is the base class of the other.
        /// However the most base class should come first in the list, so there can be a guarantee that there are no
        /// repeat fields later in the list. Assumes a well behaved C#-like language, and that FieldInfo.DeclaringType
        /// gives us all we need to know about parent child relationships.
        /// </summary>
        private static List<FieldInfo> GetFieldsParentFirst(Type type)
        {
            // The flags read only public instance fields, or public static ones for enums.
            // FlattenHierarchy affects only statics, and inherited public instance fields are
            // included anyway.
            BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy;
            if (type.IsEnum)
            {
                // enum values are static fields
                flags |= BindingFlags.Static;
            }
            FieldInfo[] bakedFields = type.GetFields(flags);

            Dictionary<Type, List<FieldInfo>> fieldsByType = new Dictionary<Type, List<FieldInfo>>();

            foreach (FieldInfo field in bakedFields)
            {
                Type fieldType = field.DeclaringType;

                if (!fieldsByType.TryGetValue(fieldType, out List<FieldInfo> fields))
                {
                    fields = new List<FieldInfo>();
                    fieldsByType[fieldType] = fields;
                }

                fields.Add(field);
            }

            // Construct a list of fields from base to derived.
            List<FieldInfo> output = new List<FieldInfo>();
            // Walks from the type up toward object, putting each ancestor's fields in front, so
            // the most basic class comes first.
            while (type != null && type != typeof(object))
            {
                if (fieldsByType.TryGetValue(type, out List<FieldInfo> newFieldsList))
                {
                    newFieldsList.AddRange(output);
                    output = newFieldsList;
                }

                type = type.BaseType;
            }

            return output;
        }

        public static Type GetChildTypeFromListType(Type valueType)
        {
            // Only the first generic argument is used, and a non-generic type makes this throw.
            Type[] childTypes = valueType.GetGenericArguments();
            Type   childType  = childTypes[0];
            return childType;
        }
    }
}
