/*
 * Picks the Avalonia data template that renders one cell for a given SelectableColumn value. Some
 * columns use templates stored in this dictionary under fixed key names, so those keys must be
 * added before Convert runs. Every other column gets a template built in code: a TextBlock whose
 * Text is bound one-way. That binding is either a single path from GetBindingPath through an
 * IValueConverter, or several paths from GetMultiBindingPaths through an IMultiValueConverter.
 * Every path starts at Model, so the cell's data context must expose a Model property. Converting
 * back is not supported.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml.Templates;
using ReactiveUI;
using Pelberia.Baseball.Model.Games;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using HittingBallTrackingData = Pelberia.Baseball.Model.Games.IReadOnlyPitch;

namespace Pelberia.Baseball.App
{
    /// <summary>
    /// Acts both as the store of prebuilt templates, keyed by name, and as the converter that
    /// chooses among them or builds new ones.
    /// </summary>
    public class ColumnTemplateConverter : Dictionary<string, IDataTemplate>, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not a SelectableColumn, null included, gets a fresh empty
            // DataTemplate instead of an exception.
            if (value is not SelectableColumn typedValue)
            {
                return new DataTemplate();
            }

            // These columns use templates that were added to the dictionary. The indexer throws
            // KeyNotFoundException if the matching key was never added.
            switch (typedValue)
            {
                case SelectableColumn.Count:
                    return this["CountDataTemplate"];
                case SelectableColumn.PitchType:
                    return this["PitchTypeDataTemplate"];
                case SelectableColumn.PitchResultIcon:
                    return this["PitchResultIconDataTemplate"];
                case SelectableColumn.SwingResultIcon:
                    return this["SwingResultIconDataTemplate"];
                case SelectableColumn.PitchExecutionIcon:
                    return this["PitchExecutionIconDataTemplate"];
                case SelectableColumn.PitchVelocity:
                    return this["PitchVelocityDataTemplate"];
                case SelectableColumn.PitchResult:
                    return this["PitchResultDataTemplate"];
                case SelectableColumn.BaserunnerMovement:
                    return this["BaserunnerMovementDataTemplate"];
                case SelectableColumn.None:
                    return this["EmptyCellDataTemplate"];
            }

            // Ball-tracking values shown through a single-path binding. Each case here also needs
            // a matching case in GetBindingPath, or building the template throws.
            IValueConverter converter;
            switch (typedValue)
            {
                case SelectableColumn.VerticalReleaseAngle:
                case SelectableColumn.HorizontalReleaseAngle:
                case SelectableColumn.SpinRate:
                case SelectableColumn.SpinAxis:
                case SelectableColumn.Tilt:
                case SelectableColumn.ReleaseHeight:
                case SelectableColumn.ReleaseSide:
                case SelectableColumn.Extension:
                case SelectableColumn.VerticalBreak:
                case SelectableColumn.InducedVerticalBreak:
                case SelectableColumn.HorizontalBreak:
                case SelectableColumn.HomePlateSpeed:
                case SelectableColumn.VerticalApproachAngle:
                case SelectableColumn.HorizontalApproachAngle:
                case SelectableColumn.EffectiveVelocity:
                case SelectableColumn.ExitVelocity:
                case SelectableColumn.LaunchAngle:
                case SelectableColumn.Direction:
                case SelectableColumn.HitSpinRate:
                case SelectableColumn.EstimatedHitDistance:
                case SelectableColumn.LastTrackedDistance:
                case SelectableColumn.Bearing:
                    converter = Converters.DefaultBallTrackingDataConverter;
                    break;
                // Time values go through the short time-span converter rather than the default
                // ball-tracking one.
                case SelectableColumn.TimeToHomePlate:
                case SelectableColumn.HangTime:
                case SelectableColumn.CatcherPopTime:
                    converter = Converters.ShortTimeSpanBallTrackingDataConverter;
                    break;
                case SelectableColumn.BipHardness:
                    converter = Converters.HitQualityNameForColumns;
                    break;
                default:
                    converter = null;
                    break;
            }

            // Returns early so that the later switches never overwrite a converter already chosen
            // here.
            if (converter != null)
            {
                return BuildEmptyDataTemplate(typedValue, converter);
            }

            // These columns need several source values at once, so they go through a
            // multi-binding.
            IMultiValueConverter multiConverter;
            switch (typedValue)
            {
                case SelectableColumn.NonBipResult:
                    multiConverter = Converters.AtBatResultToNonBipResultConverter;
                    break;
                case SelectableColumn.BipResult:
                    multiConverter = Converters.AtBatResultToBipResultConverter;
                    break;
                case SelectableColumn.BipType:
                    multiConverter = Converters.HitTrajectoryNameForLastPitch;
                    break;
                default:
                    multiConverter = null;
                    break;
            }

            if (multiConverter != null)
            {
                return BuildMultiBindingDataTemplate(typedValue, multiConverter);
            }

            // The remaining single-binding columns. IntendedLocation and PitchDelivery bind to the
            // whole Model, not to one property, so their converters receive the model object
            // itself.
            switch (typedValue)
            {
                case SelectableColumn.SessionBipType:
                    converter = Converters.HitTrajectoryName;
                    break;
                case SelectableColumn.SwingResult:
                    converter = Converters.SwingResultToString;
                    break;
                case SelectableColumn.PitchExecution:
                    converter = Converters.PitchExecutionToStringEmDash;
                    break;
                case SelectableColumn.IntendedLocation:
                    converter = Converters.IntendedPitchZoneToStringEmDash;
                    break;
                case SelectableColumn.PitchDelivery:
                    converter = Converters.PitchDeliveryConverter;
                    break;
                default:
                    converter = null;
                    break;
            }

            if (converter != null)
            {
                return BuildEmptyDataTemplate(typedValue, converter);
            }

            // Reached by any SelectableColumn value not handled in the switches above, so a new
            // enum member must be added to one of them.
            throw new NotSupportedException("value");
        }
        
        private static FuncDataTemplate<object> BuildEmptyDataTemplate(SelectableColumn column, IValueConverter converter)
        {
            // Both template arguments are ignored. A new TextBlock is created each time the
            // template is applied, so cells never share a control.
            return new FuncDataTemplate<object>((_, _) =>
            {
                var textBlock = new TextBlock();

                // The indexer with the ! operator attaches the binding to TextProperty. The path
                // is resolved against each cell's data context. For example, HangTime becomes
                // "Model.BallHangTime", and that value is passed through the short time-span
                // converter.
                textBlock[!TextBlock.TextProperty] = new Binding(GetBindingPath(column), BindingMode.OneWay)
                {
                    Converter = converter
                };

                return textBlock;
            });
        }

        private static FuncDataTemplate<object> BuildMultiBindingDataTemplate(SelectableColumn column, IMultiValueConverter converter)
        {
            return new FuncDataTemplate<object>((_, _) =>
            {
                var textBlock = new TextBlock();

                // Bindings are created in the order the paths are yielded, and the multi-value
                // converter receives the values in that same order.
                var bindings = GetMultiBindingPaths(column)
                    .Select(x => new Binding(x, BindingMode.OneWay))
                    .Cast<IBinding>()
                    .ToList();

                var multiBinding = new MultiBinding
                {
                    Bindings = bindings,
                    Converter = converter
                };

                textBlock[!TextBlock.TextProperty] = multiBinding;

                return textBlock;
            });
        }

        /// <summary>
        /// Yields the source paths for each multi-binding column. Any other column throws, but only
        /// when the sequence is enumerated, not when this method is called.
        /// </summary>
        internal static IEnumerable<string> GetMultiBindingPaths(SelectableColumn column)
        {
            switch (column)
            {
                case SelectableColumn.BipResult:
                case SelectableColumn.NonBipResult:
                    // The at-bat result comes first, followed by the whole model for any further
                    // details the converter needs.
                    yield return "Model.AtBat.Result";
                    yield return "Model";
                    break;

                case SelectableColumn.BipType:
                    // BipType adds the hit trajectory between the result and the model, so its
                    // converter gets three values.
                    yield return "Model.AtBat.Result";
                    yield return "Model.AtBat.HitTrajectory";
                    yield return "Model";
                    break;

                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Maps a single-binding column to a property path under Model. nameof on the
        /// IReadOnlyPitch alias yields just the member name, so renaming that property updates the
        /// path at compile time.
        /// </summary>
        internal static string GetBindingPath(SelectableColumn column)
        {
            string propertyName;
            switch (column)
            {
                case SelectableColumn.SessionBipType:
                    propertyName = nameof(HittingBallTrackingData.SessionHitTrajectory);
                    break;
                case SelectableColumn.BipHardness:
                    propertyName = nameof(HittingBallTrackingData.HitQuality);
                    break;
                case SelectableColumn.VerticalReleaseAngle:
                    propertyName = nameof(HittingBallTrackingData.ReleaseVerticalAngle);
                    break;
                case SelectableColumn.HorizontalReleaseAngle:
                    propertyName = nameof(HittingBallTrackingData.ReleaseHorizontalAngle);
                    break;
                case SelectableColumn.SpinRate:
                    propertyName = nameof(HittingBallTrackingData.SpinRate);
                    break;
                case SelectableColumn.SpinAxis:
                    propertyName = nameof(HittingBallTrackingData.SpinAxis);
                    break;
                case SelectableColumn.Tilt:
                    propertyName = nameof(HittingBallTrackingData.Tilt);
                    break;
                case SelectableColumn.ReleaseHeight:
                    propertyName = nameof(HittingBallTrackingData.ReleasePositionInchesVertical);
                    break;
                case SelectableColumn.ReleaseSide:
                    propertyName = nameof(HittingBallTrackingData.ReleasePositionInchesHorizontal);
                    break;
                case SelectableColumn.Extension:
                    propertyName = nameof(HittingBallTrackingData.ExtensionFeet);
                    break;
                case SelectableColumn.VerticalBreak:
                    propertyName = nameof(HittingBallTrackingData.BreakInchesVertical);
                    break;
                case SelectableColumn.InducedVerticalBreak:
                    propertyName = nameof(HittingBallTrackingData.BreakInchesVerticalInduced);
                    break;
                case SelectableColumn.HorizontalBreak:
                    propertyName = nameof(HittingBallTrackingData.BreakInchesHorizontal);
                    break;
                case SelectableColumn.HomePlateSpeed:
                    propertyName = nameof(HittingBallTrackingData.PlateSpeedMph);
                    break;
                case SelectableColumn.VerticalApproachAngle:
                    propertyName = nameof(HittingBallTrackingData.VerticalApproachAngle);
                    break;
                case SelectableColumn.HorizontalApproachAngle:
                    propertyName = nameof(HittingBallTrackingData.HorizontalApproachAngle);
                    break;
                case SelectableColumn.TimeToHomePlate:
                    propertyName = nameof(HittingBallTrackingData.TimeToPlate);
                    break;
                case SelectableColumn.EffectiveVelocity:
                    propertyName = nameof(HittingBallTrackingData.EffectiveSpeed);
                    break;
                case SelectableColumn.ExitVelocity:
                    propertyName = nameof(HittingBallTrackingData.ExitSpeedMph);
                    break;
                case SelectableColumn.LaunchAngle:
                    propertyName = nameof(HittingBallTrackingData.LaunchAngleDegrees);
                    break;
                case SelectableColumn.Direction:
                    propertyName = nameof(HittingBallTrackingData.ExitDirectionAngle);
                    break;
                case SelectableColumn.HitSpinRate:
                    propertyName = nameof(HittingBallTrackingData.ContactSpinRpm);
                    break;
                case SelectableColumn.EstimatedHitDistance:
                    propertyName = nameof(HittingBallTrackingData.ContactDistanceFeet);
                    break;
                case SelectableColumn.LastTrackedDistance:
                    propertyName = nameof(HittingBallTrackingData.DistanceLastTracked);
                    break;
                case SelectableColumn.Bearing:
                    propertyName = nameof(HittingBallTrackingData.BearingFeetHorizontal);
                    break;
                case SelectableColumn.HangTime:
                    propertyName = nameof(HittingBallTrackingData.BallHangTime);
                    break;
                case SelectableColumn.CatcherPopTime:
                    propertyName = nameof(HittingBallTrackingData.CatcherPopTime);
                    break;
                case SelectableColumn.SwingResult:
                    propertyName = nameof(HittingBallTrackingData.SwingResult);
                    break;
                case SelectableColumn.PitchExecution:
                    propertyName = nameof(HittingBallTrackingData.PitchExecution);
                    break;
                case SelectableColumn.IntendedLocation:
                case SelectableColumn.PitchDelivery:
                    // An empty name makes the final step return just "Model", so the converter
                    // gets the whole model.
                    propertyName = string.Empty;
                    break;
                default:
                    // Columns served from the dictionary or by a multi-binding land here if they
                    // are ever passed in.
                    throw new NotSupportedException($"The column type is not expected to have a simple value.");
            }

            // For example, SpinRate gives "Model.SpinRate", and IntendedLocation gives "Model".
            return string.IsNullOrWhiteSpace(propertyName) ? $"Model" : $"Model.{propertyName}";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The bindings are one-way, so no value ever flows back from the cell.
            throw new NotSupportedException();
        }
    }
}
