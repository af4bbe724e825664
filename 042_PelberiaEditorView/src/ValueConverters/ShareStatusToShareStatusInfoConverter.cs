/*
 * Maps a ShareStatus to either its icon resource or its tooltip text, chosen by the converter
 * parameter. Each call builds the icon and tooltip pair for the status from application resources
 * and then returns one of the two.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Pelberia.Data;
using System;
using System.Globalization;

namespace Pelberia.Editor.View.ValueConverters
{
    public class ShareStatusToShareStatusInfoConverter : ConverterBase
    {
        public const string ParameterResource = "Resource";
        public const string ParameterTooltip = "Tooltip";

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ShareStatus status)
            {
                // Statuses other than the four listed produce a pair of nulls.
                var statusInfo = status switch
                {
                    ShareStatus.SharingReadOnly => new ShareStatusInfo(Application.Current.FindResource("ShareFilled"), "You are sharing for Viewers only"),
                    ShareStatus.SharingReadWrite => new ShareStatusInfo(Application.Current.FindResource("ShareFilled"), "You are sharing for Editors"),
                    ShareStatus.SharedReadOnly => new ShareStatusInfo(Application.Current.FindResource("LockLockedFilled"), "Shared with you as Read-Only"),
                    ShareStatus.SharedReadWrite => new ShareStatusInfo(Application.Current.FindResource("Share"), "Shared with you with full access"),
                    _ => new ShareStatusInfo(null, null)
                };

                // The parameter is compared by reference with the two constant strings, not by
                // content, and a parameter matching neither returns null.
                if (parameter == (object) ParameterResource)
                {
                    return statusInfo.Resource;
                }
                if (parameter == (object) ParameterTooltip)
                {
                    return statusInfo.Tooltip;
                }
            }

            return null;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // DoNothing tells the binding to leave the source value unchanged when the target is
            // edited.
            return BindingOperations.DoNothing;
        }

    }
}
