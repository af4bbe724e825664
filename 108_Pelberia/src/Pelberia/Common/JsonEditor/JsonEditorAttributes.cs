using System;

namespace Pelberia.Common.JsonEditor
{
    /// <summary>
    /// Defines a field as an advanced field, meaning it will be hidden for users who don't have advanced mode
    /// toggled on.
    /// </summary>
    public class AdvancedAttribute : Attribute
    {
    }

    /// <summary>
    /// Defines the defaults of the doublecheck in a bool field, including the case when the list is null.
    /// </summary>
    public class BoolDefaultsAttribute : Attribute
    {
        /// <summary>
        /// Sets the defaults for a bool field: the value given to a new entry, whether null means
        /// the previous value, and the labels used for true and false.
        /// </summary>
        public bool   DefaultNewValue;
        public bool   NullMeansPrevious;
        public string TrueName;
        public string FalseName;

        public BoolDefaultsAttribute(bool defaultNewValue = true, bool nullMeansPrevious = false, string trueName = "True", string falseName = "False")
        {
            DefaultNewValue = defaultNewValue;
            NullMeansPrevious = nullMeansPrevious;
            TrueName = trueName;
            FalseName = falseName;
        }
    }

    /// <summary>
    /// Defines a string to be shown when adding a element to a list of this type,
    /// instead of the default type's display name.
    /// </summary>
    public class ChildAddLabelAttribute : Attribute
    {
        private readonly string _label;
        private readonly string _toolTip;

        public string Label => _label;
        public string ToolTip => _toolTip;

        public ChildAddLabelAttribute(string label, string toolTip)
        {
            _label = label;
            _toolTip = toolTip;
        }
    }

    /// <summary>
    /// Defines a field that by default child's of this type should select from preexisting children, where
    /// fieldName is the field containing that preexisting list.
    /// </summary>
    public class ChildSelectAttribute : Attribute
    {

        public string FieldName;
        /// <summary>
        /// Records which field holds the existing children to pick from, and the mode to use.
        /// OnlyNew is the default.
        /// </summary>
        public ChildSelectMode Mode = ChildSelectMode.OnlyNew;

        public ChildSelectAttribute(string fieldName, ChildSelectMode mode = ChildSelectMode.OnlyNew)
        {
            FieldName = fieldName;
            Mode = mode;
        }
    }

    /// <summary>
    /// Manually sets a string as a read only value
    /// 
    /// NOTE: CURRENTLY ONLY IMPLIMENTED USING THE 'Memory' FORMAT
    ///       IT IS EXPECTED THAT THE ORIGENAL VALUE WAS STORED WITHOUT PRECISION LOSS E.G. A LONG
    /// </summary>
    public class CustomReadOnlyAttribute : Attribute
    {
        private CustomReadOnlyFormat _format;
        public CustomReadOnlyFormat Format => _format;

        public CustomReadOnlyAttribute(CustomReadOnlyFormat format = CustomReadOnlyFormat.None)
        {
            _format = format;
        }

        public static string GetFormattedString(string raw, CustomReadOnlyFormat format)
        {
            switch (format)
            {
                case CustomReadOnlyFormat.Memory:
                    // long.Parse uses the current culture and throws on text that is not a number.
                    return BelvoTo.ContentSystem.DataManagement.FileUtilities.GetFormattedFileSize(long.Parse(raw));
            }
            return raw;
        }
    }

    public class DiscourageNullInChildren : Attribute
    {
    }


    public class DisplayTitleAttribute : Attribute
    {
        private readonly string _displayTitle;
        private readonly string _icon;

        /// <summary>
        /// If the GetInstanceName() method is not overridden in the PropertyDrawer or 
        /// PropertyContainer, this string will appear wherever this type of object is 
        /// displayed. 
        /// </summary>
        public string DisplayTitle => _displayTitle;
        public string Icon => _icon;

        /// <summary>
        /// Defined the string that should be appear wherever the decorated object is displayed.
        /// </summary>
        /// <param name="displayTitle">Title.</param>
        public DisplayTitleAttribute(string displayTitle, string icon = null)
        {
            _displayTitle = displayTitle;
            _icon = icon;
        }

        public static (string displayTitle, string icon) TryGetDisplayTitleAndIcon(Type type)
        {
            var attributes = Attribute.GetCustomAttribute(type, typeof(DisplayTitleAttribute), inherit: false) as DisplayTitleAttribute;

            if (attributes == null)
            {
                // With no attribute, the plain type name is used and there is no icon. Attributes
                // on base types are not inherited.
                return (type.Name, null);
            }

            return (attributes.DisplayTitle, attributes.Icon);
        }
    }

    /// <summary>
    /// Shows a group of fields under a title that can be folded.
    /// </summary>
    [Obsolete("Warning: Only use this grouping mechanism with simple children!")]
    public class GroupInFoldableAttribute : Attribute
    {
        private readonly string _displayTitle;

        /// <summary>
        /// If the GetInstanceName() method is not overridden in the PropertyDrawer or 
        /// PropertyContainer, this string will appear wherever this type of object is 
        /// displayed. 
        /// </summary>
        public string DisplayTitle => _displayTitle;

        /// <summary>
        /// Defined the string that should be appear wherever the decorated object is displayed.
        /// </summary>
        /// <param name="withTitle">Title.</param>
        public GroupInFoldableAttribute(string withTitle)
        {
            _displayTitle = withTitle;
        }
    }

    /// <summary>
    /// Causes the class to remain 'active' even if not being viewed in the hierarchy.  This can be useful if
    /// you need to run internal code to determine if another tab should be opened.  Note the rest of the class
    /// will still only run when it is actually being viewed in the hiearchy.
    /// </summary>
    public class HiddenButActiveAttribute : Attribute
    {
    }


    /// <summary>
    /// Marker attribute, read by the editor's display code.
    /// </summary>
    public class HideDeleteAttribute : Attribute
    {
    }

    /// <summary>
    /// Hides an object or property from simple details and json editor.
    /// </summary>
    public class HideInEditorAttribute : Attribute
    {
    }

    /// <summary>
    /// Removes the default none option at the top of a primitive dropdown, row; (active, bool, enum) and type selector.
    /// </summary>
    public class HideNullOptionAttribute : Attribute
    {
    }

    public class HidePlusAttribute : Attribute
    {
    }

    /// <summary>
    /// Gives the placeholder text for a string input field.
    /// </summary>
    public class InputFieldStyle : Attribute
    {
        private readonly string _placeholderText;
        public string PlaceHolderText => _placeholderText;

        public InputFieldStyle(string placeholderText)
        {
            _placeholderText = placeholderText;
        }
    }

    public class KeepAdvancedSeparateAttribute : Attribute
    {
    }

    /// <summary>
    /// Defines this string fields as a language field.
    /// </summary>
    public class LanguageFieldAttribute : Attribute
    {
        public bool HidePlayback;

        public LanguageFieldAttribute(bool hidePlayback = false)
        {
            HidePlayback = hidePlayback;
        }
    }

    public class NotSearchableAttribute : Attribute
    {
    }

    /// <summary>
    /// Sets the number precision a field is shown and edited with.
    /// </summary>
    public class PrecisionAttribute : Attribute
    {
        public BelvoTo.ContentSystem.DataManagement.InputLimiter.PrecisionType Precision;

        public PrecisionAttribute(BelvoTo.ContentSystem.DataManagement.InputLimiter.PrecisionType precision)
        {
            Precision = precision;
        }
    }

    public class PreventEditAttribute : Attribute
    {
    }
}
