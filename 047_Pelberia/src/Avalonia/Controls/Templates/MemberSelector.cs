using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace Avalonia.Controls
{
    /// <summary>
    /// Picks the value of an item that a drop-down shows and searches (Avalonia 0.10's member selector,
    /// which Avalonia 11 no longer has). Markup sets it from a member name, e.g. MemberSelector="Name".
    /// </summary>
    [TypeConverter(typeof(MemberSelectorTypeConverter))]
    public interface IMemberSelector
    {
        object? Select(object? o);
    }

    /// <summary>
    /// Selects a member by name (a dotted path is followed member by member); a null on the way gives null.
    /// </summary>
    public class MemberSelector : AvaloniaObject, IMemberSelector
    {
        public static readonly StyledProperty<IMemberSelector> ValueProperty =
            AvaloniaProperty.Register<MemberSelector, IMemberSelector>("Value");

        public string? MemberName { get; set; }

        public object? Select(object? o)
        {
            if (string.IsNullOrEmpty(MemberName))
                return o;
            var value = o;
            foreach (var name in MemberName.Split('.'))
            {
                if (value is null)
                    return null;
                var type = value.GetType();
                var property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
                if (property != null)
                {
                    value = property.GetValue(value);
                    continue;
                }
                var field = type.GetField(name, BindingFlags.Public | BindingFlags.Instance);
                if (field == null)
                    return null;
                value = field.GetValue(value);
            }
            return value;
        }
    }

    public class FuncMemberSelector<TObject, TMember> : IMemberSelector
    {
        private readonly Func<TObject, TMember> _selector;

        public FuncMemberSelector(Func<TObject, TMember> selector) => _selector = selector;

        public object? Select(object? o) => o is TObject obj ? _selector(obj) : default(TMember);
    }

    public class MemberSelectorTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext? context, Type sourceType) => sourceType == typeof(string);

        public override object? ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object value) =>
            new MemberSelector { MemberName = (string)value };
    }
}
