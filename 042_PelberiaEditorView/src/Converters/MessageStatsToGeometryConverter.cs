/*
 * Picks an application resource for a thread's chat icon: ChatFilled when it has unread messages,
 * Chat when it has any messages, and ChatNew for everything else, including null or non-thread
 * values.
 */
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Media;
using Pelberia.Editor.ViewModel.Services.Messaging;

namespace Pelberia.Editor.View.Converters;

public class MessageStatsToGeometryConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is ThreadModel thread && thread.UnreadMessages > 0)
        {
            // Unread is tested before total, so a thread with both gets ChatFilled; with no
            // current application every branch yields null.
            return Application.Current?.FindResource("ChatFilled");
        }

        if (value is ThreadModel thread2 && thread2.TotalMessages > 0)
        {
            return Application.Current?.FindResource("Chat");
        }

        return Application.Current?.FindResource("ChatNew");
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
