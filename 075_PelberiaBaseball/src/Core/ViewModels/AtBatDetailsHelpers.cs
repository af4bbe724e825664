/*
 * Supplies the column setup for an at-bat details grid: which SelectableColumn values show by
 * default, which SavedColumnContext value applies to an entity, and which columns a user may pick
 * from, each paired with its localized header. GetDefaultColumns and GetContext both branch first
 * on whether the entity is a PracticeSession and then on bullpen versus batting practice, so a new
 * practice type needs handling in both. Every column list is built as a new array on each call,
 * and the bullpen, batting practice and game lists each contain every column of the matching
 * default set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Model.Configurations;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Common;
using Strings = Pelberia.Baseball.Resources.Core;

namespace Pelberia.Baseball.Core.ViewModels;

/// <summary>
/// Holds no state; T appears only as the type of the entity parameters, so every closed form of
/// this class returns the same results for the same entity.
/// </summary>
public static class AtBatDetailsHelpers<T> where T : Game
{

    /// <summary>
    /// Returns six default column picks in display order, plus a grid-length array, as one named
    /// tuple so callers can deconstruct all seven values at once.
    /// </summary>
    internal static (
        SelectableColumn DefaultColumn1,
        SelectableColumn DefaultColumn2,
        SelectableColumn DefaultColumn3,
        SelectableColumn DefaultColumn4,
        SelectableColumn DefaultColumn5,
        SelectableColumn DefaultColumn6,
        double[] DefaultGridLength)
        GetDefaultColumns(T entity)
    {
        // Entities that are not practice sessions skip the switch and fall through to the game
        // defaults at the final return.
        if (entity is PracticeSession ps)
        {
            // Picks the default set by practice type; for example, a bullpen session gets
            // PitchType, PitchExecutionIcon, PitchVelocity, PitchExecution, IntendedLocation and
            // PitchDelivery.
            switch (ps.PracticeType)
                {
                    case PracticeSessionType.BattingPractice:
                        // DefaultGridLength is a new six-element array, one slot per column, with
                        // each element zero as allocated; because it is new on every call, a
                        // caller that writes into it does not change what later calls return.
                        return
                        (
                            DefaultColumn1: SelectableColumn.PitchType,
                            DefaultColumn2: SelectableColumn.SwingResultIcon,
                            DefaultColumn3: SelectableColumn.PitchVelocity,
                            DefaultColumn4: SelectableColumn.SwingResult,
                            DefaultColumn5: SelectableColumn.SessionBipType,
                            DefaultColumn6: SelectableColumn.BipHardness,
                            DefaultGridLength: new double[6]
                        );

                    case PracticeSessionType.Bullpen:
                        return
                        (
                            DefaultColumn1: SelectableColumn.PitchType,
                            DefaultColumn2: SelectableColumn.PitchExecutionIcon,
                            DefaultColumn3: SelectableColumn.PitchVelocity,
                            DefaultColumn4: SelectableColumn.PitchExecution,
                            DefaultColumn5: SelectableColumn.IntendedLocation,
                            DefaultColumn6: SelectableColumn.PitchDelivery,
                            DefaultGridLength: new double[6]
                        );
                    // Any practice type other than batting practice or bullpen gets the same six
                    // columns that a non-practice game gets.
                    default:
                        return
                        (
                            DefaultColumn1: SelectableColumn.Count,
                            DefaultColumn2: SelectableColumn.PitchType,
                            DefaultColumn3: SelectableColumn.PitchResultIcon,
                            DefaultColumn4: SelectableColumn.PitchVelocity,
                            DefaultColumn5: SelectableColumn.PitchResult,
                            DefaultColumn6: SelectableColumn.BaserunnerMovement,
                            DefaultGridLength: new double[6]
                        );
                }
        }
        // Game default: count, pitch type, result icon, velocity, pitch result and baserunner
        // movement.
        return
        (
            DefaultColumn1: SelectableColumn.Count,
            DefaultColumn2: SelectableColumn.PitchType,
            DefaultColumn3: SelectableColumn.PitchResultIcon,
            DefaultColumn4: SelectableColumn.PitchVelocity,
            DefaultColumn5: SelectableColumn.PitchResult,
            DefaultColumn6: SelectableColumn.BaserunnerMovement,
            DefaultGridLength: new double[6]
        );
    }

    /// <summary>
    /// Maps the sport flag and the entity kind to one of ten contexts; for example, isBaseball
    /// false and a non-practice game whose Owner is empty gives SimGameSoftball, while a non-empty
    /// Owner gives SingleGameMyTeamSoftball.
    /// </summary>
    internal static SavedColumnContext GetContext(bool isBaseball, T entity)
    {
        // A null entity fails the pattern match, so hasOwner is false and a null non-practice
        // entity resolves to a sim-game context.
        bool hasOwner = entity is Game g && !g.Owner.IsEmpty;
        SavedColumnContext context;
        if (isBaseball)
        {
            if (entity is PracticeSession)
            {
                // Bullpen is tested before batting practice; a session matching neither falls back
                // to the general practice context for the sport.
                if(entity.IsPracticeSessionOfType(PracticeSessionType.Bullpen))
                    context = SavedColumnContext.BullpenBaseball;
                else if (entity.IsPracticeSessionOfType(PracticeSessionType.BattingPractice))
                    context = SavedColumnContext.BattingPracticeBaseball;
                else
                    context = SavedColumnContext.BaseballPractice;
            }
            else
                context = hasOwner ? SavedColumnContext.SingleGameMyTeamBaseball : SavedColumnContext.SimGameBaseball;
        }
        else if (entity is PracticeSession)
        {
            // Softball branch, mirroring the baseball checks in the same order.
            if (entity.IsPracticeSessionOfType(PracticeSessionType.Bullpen))
                context = SavedColumnContext.BullpenSoftball;
            else if (entity.IsPracticeSessionOfType(PracticeSessionType.BattingPractice))
                context = SavedColumnContext.BattingPracticeSoftball;
            else
                context = SavedColumnContext.SoftballPractice;
        }
        else
            context = hasOwner ? SavedColumnContext.SingleGameMyTeamSoftball : SavedColumnContext.SimGameSoftball;
        // Every branch above assigns context exactly once, so it is always set here.
        return context;
    }

    /// <summary>
    /// Returns exactly the six bullpen defaults, in the same order; velocityText is appended in
    /// parentheses to the velocity header, so passing "mph" yields the Velo resource text followed
    /// by " (mph)".
    /// </summary>
    internal static IEnumerable<NamedModel<SelectableColumn>> BullpenColumns(string velocityText)
    {
        return new[]
        {
            new NamedModel<SelectableColumn> (SelectableColumn.PitchType, Strings.Master.PitchType),
            new NamedModel<SelectableColumn> (SelectableColumn.PitchExecutionIcon,  Strings.Master.PitchExecutionIcon),
            new NamedModel<SelectableColumn> (SelectableColumn.PitchVelocity, $"{Strings.Master.Velo} ({velocityText})"),
            new NamedModel<SelectableColumn> (SelectableColumn.PitchExecution,  Strings.Master.Execution),
            new NamedModel<SelectableColumn> (SelectableColumn.IntendedLocation, Strings.Master.IntendedLoc),
            new NamedModel<SelectableColumn> (SelectableColumn.PitchDelivery,  Strings.Master.Delivery)
        };
    }
    
     /// <summary>
     /// Offers BipResult in addition to the six default batting practice columns.
     /// </summary>
     internal static IEnumerable<NamedModel<SelectableColumn>> BattingPracticeColumns(string velocityText)
    {
        // Seven choices: the six batting practice defaults with BipResult placed between
        // SessionBipType and BipHardness.
        return new[]
        {
            new NamedModel<SelectableColumn> (SelectableColumn.PitchType, Strings.Master.PitchType),
            new NamedModel<SelectableColumn> (SelectableColumn.SwingResultIcon,  Strings.Master.SwingResultIcon),
            new NamedModel<SelectableColumn> (SelectableColumn.PitchVelocity, $"{Strings.Master.Velo} ({velocityText})"),
            new NamedModel<SelectableColumn> (SelectableColumn.SwingResult,  Strings.Master.SwingResult),
            new NamedModel<SelectableColumn> (SelectableColumn.SessionBipType, Strings.DataFilter.BIPType),
            new NamedModel<SelectableColumn> (SelectableColumn.BipResult,  Strings.Master.BIPResult),
            new NamedModel<SelectableColumn> (SelectableColumn.BipHardness,  Strings.DataFilter.BipHardness)
        };
    }

    /// <summary>
    /// Ten choices for games: the six game defaults in order, then BipType, BipResult, BipHardness
    /// and NonBipResult; this list offers BipType, whereas batting practice offers SessionBipType.
    /// </summary>
    internal static IEnumerable<NamedModel<SelectableColumn>> SimGameGameColumns(string velocityText)
    {
        return new[]
        {
            new NamedModel<SelectableColumn> (SelectableColumn.Count, Strings.Master.Count),
            new NamedModel<SelectableColumn> (SelectableColumn.PitchType, Strings.Master.PitchType),
            new NamedModel<SelectableColumn> (SelectableColumn.PitchResultIcon,  Strings.Master.PitchResultIcon),
            new NamedModel<SelectableColumn> (SelectableColumn.PitchVelocity, $"{Strings.Master.Velo} ({velocityText})"),
            new NamedModel<SelectableColumn> (SelectableColumn.PitchResult, Strings.DataFilter.PitchResult),
            new NamedModel<SelectableColumn> (SelectableColumn.BaserunnerMovement,  Strings.Master.BaseRunner),
            new NamedModel<SelectableColumn> (SelectableColumn.BipType, Strings.DataFilter.BIPType),
            new NamedModel<SelectableColumn> (SelectableColumn.BipResult,  Strings.Master.BIPResult),
            new NamedModel<SelectableColumn> (SelectableColumn.BipHardness,  Strings.DataFilter.BipHardness),
            new NamedModel<SelectableColumn> (SelectableColumn.NonBipResult, Strings.DataFilter.NonBipResult)
        };
    }

    /// <summary>
    /// Unlike the other lists it takes no velocity unit; each get builds a new 25-entry array, with
    /// pitch measurements first, then batted-ball measurements, then CatcherPopTime last.
    /// </summary>
    internal static IEnumerable<NamedModel<SelectableColumn>> TrackmanColumns
    {
        get
        {
            return new[]
            {
                new NamedModel<SelectableColumn> (SelectableColumn.VerticalReleaseAngle, Strings.DataFilter.PitchTypeVerticalReleaseAngle),  
                new NamedModel<SelectableColumn> (SelectableColumn.HorizontalReleaseAngle, Strings.DataFilter.PitchTypeHorizontalReleaseAngle), 
                new NamedModel<SelectableColumn> (SelectableColumn.SpinRate, Strings.DataFilter.PitchTypeSpinRate),
                new NamedModel<SelectableColumn> (SelectableColumn.SpinAxis, Strings.DataFilter.PitchTypeSpinAxis), 
                new NamedModel<SelectableColumn> (SelectableColumn.Tilt, Strings.DataFilter.PitchTypeTilt),
                new NamedModel<SelectableColumn> (SelectableColumn.ReleaseHeight, Strings.DataFilter.PitchTypeReleaseHeight),
                new NamedModel<SelectableColumn> (SelectableColumn.ReleaseSide, Strings.DataFilter.PitchTypeReleaseSide),
                new NamedModel<SelectableColumn> (SelectableColumn.Extension, Strings.DataFilter.PitchTypeExtensionFeet),
                new NamedModel<SelectableColumn> (SelectableColumn.VerticalBreak, Strings.DataFilter.PitchTypeVerticalBreak),
                new NamedModel<SelectableColumn> (SelectableColumn.InducedVerticalBreak, Strings.DataFilter.PitchTypeInducedVerticalBreak), 
                new NamedModel<SelectableColumn> (SelectableColumn.HorizontalBreak, Strings.DataFilter.PitchTypeHorizontalBreak), 
                new NamedModel<SelectableColumn> (SelectableColumn.HomePlateSpeed, Strings.DataFilter.PitchTypeHomePlateSpeed),
                new NamedModel<SelectableColumn> (SelectableColumn.VerticalApproachAngle, Strings.DataFilter.PitchTypeVerticalApproachAngle), 
                new NamedModel<SelectableColumn> (SelectableColumn.HorizontalApproachAngle, Strings.DataFilter.PitchTypeHorizontalApproachAngle), 
                new NamedModel<SelectableColumn> (SelectableColumn.TimeToHomePlate, Strings.DataFilter.PitchTypeTimeToHomePlate),
                new NamedModel<SelectableColumn> (SelectableColumn.EffectiveVelocity, Strings.DataFilter.PitchTypeEffectiveVelocity), 
                new NamedModel<SelectableColumn> (SelectableColumn.ExitVelocity, Strings.DataFilter.ExitVelocity), 
                new NamedModel<SelectableColumn> (SelectableColumn.LaunchAngle, Strings.DataFilter.BatterLaunchAngle),
                new NamedModel<SelectableColumn> (SelectableColumn.Direction, Strings.DataFilter.BatterDirection), 
                new NamedModel<SelectableColumn> (SelectableColumn.HitSpinRate, Strings.DataFilter.BatterHitSpinRate), 
                new NamedModel<SelectableColumn> (SelectableColumn.EstimatedHitDistance, Strings.DataFilter.BatterEstimatedHitDistance),
                new NamedModel<SelectableColumn> (SelectableColumn.LastTrackedDistance, Strings.DataFilter.BatterLastTrackedDistance), 
                new NamedModel<SelectableColumn> (SelectableColumn.Bearing, Strings.DataFilter.BatterBearing),
                new NamedModel<SelectableColumn> (SelectableColumn.HangTime, Strings.DataFilter.BatterHangTime),
                new NamedModel<SelectableColumn> (SelectableColumn.CatcherPopTime, Strings.DataFilter.CatcherPopTime)
            };
        }
    }
}
