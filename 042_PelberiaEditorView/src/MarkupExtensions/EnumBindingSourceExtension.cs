/*
 * Supplies XAML with the list of an enum's values for binding, such as an item source. The
 * EnumType setter rejects non-enum types early, looking through Nullable<T>. ProvideValue builds
 * the array and adds an extra leading slot when the type is nullable.
 */
using Avalonia.Markup.Xaml;
using System;

namespace Pelberia.Editor.View.MarkupExtensions
{
    /// <summary>
    /// A markup extension that returns the members of the provided enum type. Supports nullable types.
    /// </summary>
    /// <example>
    /// <x:Static xmlns:MarkupExtensions="clr-namespace:Synergy.Editor.View.MarkupExtensions">
    ///   Member="{MarkupExtensions:EnumBindingSource {x:Type nullable:NullableEnum}}"
    /// </example>
    public class EnumBindingSourceExtension : MarkupExtension
    {
        private Type _enumType;

        public EnumBindingSourceExtension()
        {
        }

        public EnumBindingSourceExtension(Type enumType)
        {
            EnumType = enumType;
        }

        public Type EnumType
        {
            get => _enumType;
            set
            {
                if (value != _enumType)
                {
                    if (null != value)
                    {
                        // For Nullable<T> the check runs on T, so nullable enums pass; null itself
                        // is accepted here and caught later by ProvideValue.
                        Type enumType = Nullable.GetUnderlyingType(value) ?? value;

                        if (!enumType.IsEnum)
                            throw new ArgumentException("Type must be for an Enum.");
                    }

                    _enumType = value;
                }
            }
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (null == _enumType)
                throw new InvalidOperationException("The EnumType must be specified.");

            Type actualEnumType = Nullable.GetUnderlyingType(_enumType) ?? _enumType;
            Array enumValues = Enum.GetValues(actualEnumType);

            if (actualEnumType == _enumType)
                return enumValues;

            // For a nullable enum with three members the array has four slots: values are copied
            // from index 1, leaving slot 0 at the enum's default zero value.
            Array tempArray = Array.CreateInstance(actualEnumType, enumValues.Length + 1);
            enumValues.CopyTo(tempArray, 1);
            return tempArray;
        }
    }
}
