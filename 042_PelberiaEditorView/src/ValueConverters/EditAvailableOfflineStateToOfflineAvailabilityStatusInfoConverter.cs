/*
 * Maps an offline-availability state to one piece of its display info. The switch builds an
 * OfflineAvailabilityStatusInfo holding an icon resource, a brush and a label for the state, and
 * the converter parameter names which property of it to return through a lookup by name. The three
 * public constants are parameter strings for that lookup, so one binding per property can share
 * the same converter.
 */
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Media;
using Pelberia.Client;
using Pelberia.Editor.Infrastructure.Services.Media.Local;
using Pelberia.Editor.View.Controls;

namespace Pelberia.Editor.View.ValueConverters
{
    public class EditAvailableOfflineStateToOfflineAvailabilityStatusInfoConverter : ConverterBase
    {
        /// <summary>
        /// Each constant is passed unchanged as the property name to
        /// ObjectExtensions.GetPropertyValue.
        /// </summary>
        public const string ParameterResource = "Resource";
        public const string ParameterColor = "Color";
        public const string ParameterTooltip = "Tooltip";

        #region Variables


        /// <summary>
        /// The brushes are created when the converter instance is constructed, so
        /// Application.Current must already exist; the pending brush is null if the P10T1 resource
        /// is missing or is not a brush.
        /// </summary>
        IBrush PendingColor { get; } = Application.Current.FindResource("P10T1") as IBrush;
        IBrush DoneColor { get; } = new SolidColorBrush(EditorKnowColors.OkColor);

        IBrush ErrorColor { get; } = new SolidColorBrush(EditorKnowColors.ErrorColor);
        #endregion

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A state value and a string parameter are both required; with either missing the
            // binding receives null.
            if (value is EditAvailableOfflineState state && parameter is string wanted)
            {

                OfflineAvailabilityStatusInfo info;
                switch (state)
                {
                    case EditAvailableOfflineState.Pending:
                        info = new OfflineAvailabilityStatusInfo(Application.Current.FindResource("AvailableOfflinePending"),
                            PendingColor, 
                            "Pending");
                        break;
                    case EditAvailableOfflineState.Synced:
                        info = new OfflineAvailabilityStatusInfo(Application.Current.FindResource("AvailableOfflineSynced"),
                            DoneColor, 
                            "Available");
                        break;
                    case EditAvailableOfflineState.Failed:
                        info = new OfflineAvailabilityStatusInfo(Application.Current.FindResource("AvailableOfflineFailed"),
                            ErrorColor, 
                            "Download Failure");
                        break;

                    // Any other state gets a default-constructed info object, so the returned
                    // property is whatever its parameterless constructor leaves there.
                    default:
                        info = new OfflineAvailabilityStatusInfo();
                        break;
                }

                // The parameter string is used as a property name on info, so it must name a
                // property of OfflineAvailabilityStatusInfo.
                return ObjectExtensions.GetPropertyValue(info, wanted);

            }

            return null;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return BindingOperations.DoNothing;
        }
    }
}
