/*
 * Reads the attributes on one reflected field once and turns them into read-only flags and values.
 * These cover ignore and visibility switches, read-only format, titles and icons, bool defaults
 * and labels, sort order, tooltip, add-child labels, numeric range and precision. Each attribute
 * is looked up by its exact runtime type in a dictionary built in the constructor. Default stands
 * for a field with no attributes, leaving every flag false and every value null or zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using UnityEngine;
using static BelvoTo.ContentSystem.DataManagement.InputLimiter;

namespace Pelberia.Common.JsonEditor
{
    public class CustomAttributes
    {
        /// <summary>
        /// Built with the private constructor, so all its properties keep their default values.
        /// </summary>
        public static readonly CustomAttributes Default = new CustomAttributes();

        public bool JsonIgnore { get; }
        public bool Ignore { get; }
        public bool IsAdvanced { get; }
        public bool ReadOnly { get; }
        public bool HidePlus { get; }
        public bool HideDelete { get; }
        public bool HideNullOption { get; }
        public bool DiscourageNullInChildren { get; }
        public bool GroupInFoldable { get; }
        public string GroupInFoldableDisplayTitle { get; }
        public CustomReadOnlyFormat ReadOnlyFormat { get; }
        public string InputPlaceHolderText { get; }
        public string DisplayTitle { get; }
        public string Icon { get; }
        public bool HasBoolDefaults { get; }
        public bool DefaultNewValue { get; }
        public bool NullMeansPrevious { get; }
        public string TrueName { get; }
        public string FalseName { get; }
        public bool HasSortOrder { get; }
        public int SortOrder { get; }
        public bool HasTooltip { get; }
        public string TooltipText { get; }

        public bool HasPreventEdit { get; }
        public bool HiddenButActive { get; }

        public bool NotSearchable { get; }
        public string ChildAddLabel { get; }
        public string ChildAddTooltip { get; }
        public bool HasRange { get; }
        public float RangeMin { get; }
        public float RangeMax { get; }
        public float RangeSensitivity { get; }
        public PrecisionType? Precision { get; }
        public bool HidePlayback { get; }
        
        private CustomAttributes()
        {
        }

        public CustomAttributes(FieldInfo fieldInfo)
        {
            // Keys are exact runtime types, so a subclass of an attribute is not found under its
            // base type. Two attributes of the same type on one field would make ToDictionary
            // throw on the repeated key.
            Dictionary<Type, Attribute> customAttributes = fieldInfo.GetCustomAttributes(true).ToDictionary(attribute => attribute.GetType(), attribute => (Attribute)attribute);

            if (customAttributes == null || customAttributes.Count == 0)
            {
                // Nothing to do here
                return;
            }

            // The Json.NET ignore marker and NonSerialized both count as JSON-ignored, and
            // anything JSON-ignored is also hidden through Ignore.
            JsonIgnore = HasAttribute<JsonIgnoreAttribute>(customAttributes) || HasAttribute<NonSerializedAttribute>(customAttributes);
            Ignore = JsonIgnore || HasAttribute<HideInEditorAttribute>(customAttributes);
            IsAdvanced = HasAttribute<AdvancedAttribute>(customAttributes);
            HideNullOption = HasAttribute<HideNullOptionAttribute>(customAttributes);
            DiscourageNullInChildren = HasAttribute<DiscourageNullInChildren>(customAttributes);

            HideDelete = HasAttribute<HideDeleteAttribute>(customAttributes);
            HidePlus = HasAttribute<HidePlusAttribute>(customAttributes);
            HasPreventEdit = HasAttribute<PreventEditAttribute>(customAttributes);
            HiddenButActive = HasAttribute<HiddenButActiveAttribute>(customAttributes);
            NotSearchable = HasAttribute<NotSearchableAttribute>(customAttributes);

            // The flag comes from presence alone, and the title is copied from the same attribute
            // instance.
            GroupInFoldable = HasAttribute<GroupInFoldableAttribute>(customAttributes);
            if (TryGetAttribute(out GroupInFoldableAttribute groupInFoldable, customAttributes))
            {
                GroupInFoldableDisplayTitle = groupInFoldable.DisplayTitle;
            }
            if (TryGetAttribute(out InputFieldStyle inputFieldStyle, customAttributes))
            {
                InputPlaceHolderText = inputFieldStyle.PlaceHolderText;
            }
            // ReadOnly becomes true only through CustomReadOnlyAttribute; HasPreventEdit above is
            // a separate flag.
            if (TryGetAttribute(out CustomReadOnlyAttribute readOnlyAttribute, customAttributes))
            {
                ReadOnly = true;
                ReadOnlyFormat = readOnlyAttribute.Format;
            }
            if (TryGetAttribute(out DisplayTitleAttribute displayTitle, customAttributes))
            {
                DisplayTitle = displayTitle.DisplayTitle;
                Icon = displayTitle.Icon;
            }
            // All five bool-related values come from one attribute. HasBoolDefaults tells whether
            // they were set or are just defaults.
            if (TryGetAttribute(out BoolDefaultsAttribute boolDefaults, customAttributes))
            {
                HasBoolDefaults = true;
                DefaultNewValue = boolDefaults.DefaultNewValue;
                NullMeansPrevious = boolDefaults.NullMeansPrevious;
                TrueName = boolDefaults.TrueName;
                FalseName = boolDefaults.FalseName;
            }
            // HasSortOrder separates an explicit order of 0 from no order at all.
            if (TryGetAttribute(out SortOrderAttribute sortOrder, customAttributes))
            {
                HasSortOrder = true;
                SortOrder = sortOrder.Order;
            }
            // The lowercase tooltip field matches Unity's TooltipAttribute from UnityEngine.
            if (TryGetAttribute(out TooltipAttribute tooltipAttribute, customAttributes))
            {
                HasTooltip = true;
                TooltipText = tooltipAttribute.tooltip;
            }
            if (TryGetAttribute(out ChildAddLabelAttribute childAddLabel, customAttributes))
            {
                ChildAddLabel = childAddLabel.Label;
                ChildAddTooltip = childAddLabel.ToolTip;
            }
            // HasRange marks presence, since a min and max of 0 could not otherwise be told apart
            // from unset.
            if (TryGetAttribute(out RangeAndChangeAttribute rangeAttribute, customAttributes))
            {
                HasRange = true;
                RangeMin = rangeAttribute.Min;
                RangeMax = rangeAttribute.Max;
                RangeSensitivity = rangeAttribute.Sensitivity;
            }
            // Null, rather than a default enum value, marks a field without a precision attribute.
            if (TryGetAttribute(out PrecisionAttribute precision, customAttributes))
            {
                Precision = precision.Precision;
            }
            else
            {
                Precision = null;
            }

            if (TryGetAttribute(out LanguageFieldAttribute languageField, customAttributes))
            {
                HidePlayback = languageField.HidePlayback;
            }
        }

        /// <summary>
        /// Checks presence only and discards the stored attribute.
        /// </summary>
        private static bool HasAttribute<T>(Dictionary<Type, Attribute> customAttributes) where T : Attribute
        {
            return customAttributes.TryGetValue(typeof(T), out Attribute _);
        }

        private static bool TryGetAttribute<T>(out T attribute, Dictionary<Type, Attribute> customAttributes) where T : Attribute
        {
            if (customAttributes.TryGetValue(typeof(T), out Attribute rawAttribute))
            {
                // The key is typeof(T), so the as-cast matches the stored instance's type and does
                // not yield null.
                attribute = rawAttribute as T;
                return true;
            }

            attribute = null;
            return false;
        }
    }
}
