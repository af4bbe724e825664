/*
 * Turns a HotKey into an Avalonia KeyGesture through AvaloniaKeyMap. A value that is not a HotKey,
 * a key with no mapping, or a mapping call that throws all yield UnsetValue. Missing mappings are
 * logged as warnings and exceptions as errors, both carrying the key and modifiers.
 */
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Input;
using Avalonia.Data.Converters;
using Pelberia.Client.Skia.Services;
using Serilog;

namespace Pelberia.Editor.View.ValueConverters
{
    public class HotKeyToKeyGestureConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            HotKey hotKey;
            if (value is HotKey actualHotKey)
            {
                hotKey = actualHotKey;
            }
            else
            {
                // UnsetValue rather than null makes the binding behave as if it produced no value,
                // so the target falls back to its fallback or default.
                return AvaloniaProperty.UnsetValue;
            }

            // Catching here keeps an exception from the key mapping inside the converter; it is
            // logged and the binding gets UnsetValue.
            try
            {
                var (found, keyGesture) = AvaloniaKeyMap.TryGetAvaloniaKeyGesture(hotKey);

                if (found)
                    return keyGesture;

                Log.Warning("Input gesture not found {HotkeyKey} {HotkeyModifiers}", hotKey.Key, hotKey.Modifiers);
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Error while converting input gesture {HotkeyKey} {HotkeyModifiers}", hotKey.Key, hotKey.Modifiers);
            }

            return AvaloniaProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
