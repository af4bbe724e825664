/*
 * Turns a BuntsFilter into a string filter expression with two parts joined by Or: the
 * ball-in-play part and the bunt-attempt part. For each part, every selected facet goes through a
 * converter for its option, and results that are null or empty are dropped. A ball-in-play part
 * that still has expressions is also tied to SharedExpressions.HitIntoPlay. The baserunner entry
 * points walk the filter the same way but plug in other converters for each option. The static
 * expressions and helpers are made from enum value sets that are filtered with HasBunt, IsBunt and
 * IsBipBunt.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Pelberia.Common;
using Pelberia.Baseball.Model.DataFilters.Expressions;
using Pelberia.Baseball.Model.Games;

using static Pelberia.Baseball.Model.DataFilters.Expressions.DataFilterStringExpression;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class BuntsExpressionConverter : IDataFilterExpressionConverter<BuntsFilter, DataFilterStringExpression>
{
    /// <summary>
    /// Matches balls in play with no bunt marker at all: not a sacrifice, a trajectory that is
    /// neither None, Unknown nor a bunt trajectory, a swing type that is not a bunt and a bunt
    /// type that is not a ball-in-play bunt.
    /// </summary>
    public static string NoBuntBipExpression => And(SharedExpressions.NoSacrificeBunt, Build("trajectory", EnumHelper.GetValues<HitTrajectory>().Except(HitTrajectory.None, HitTrajectory.Unknown).Where(t => !t.HasBunt()).Cast<int>().ToArray()), Build("swingtype", CompareOptions.Nin, EnumHelper.GetValues<SwingType>().Where(v => v.IsBunt()).Cast<int>().ToArray()), Build("bunttype", CompareOptions.Nin, EnumHelper.GetValues<BuntType>().Where(v => v.IsBipBunt()).Cast<int>().ToArray()));

    /// <summary>
    /// Same trajectory and swing-type tests as NoBuntBipExpression, but without the sacrifice-bunt
    /// and bunt-type conditions; the property builds a new string each time it is read.
    /// </summary>
    public static string NoSwingTypeBipExpression => And(Build("trajectory", EnumHelper.GetValues<HitTrajectory>().Except(HitTrajectory.None, HitTrajectory.Unknown).Where(t => !t.HasBunt()).Cast<int>().ToArray()), Build("swingtype", CompareOptions.Nin, EnumHelper.GetValues<SwingType>().Where(v => v.IsBunt()).Cast<int>().ToArray()));

    /// <summary>
    /// Requires a bunt trajectory, then ORs the swing-type and bunt-type markers with an optional
    /// sacrifice term. With true, a sacrifice bunt counts even without a bunt swing or bunt type;
    /// with false, any non-sacrifice bunt trajectory counts; with null, only the two marker
    /// alternatives apply.
    /// </summary>
    public static string GetBuntBipExpression(bool? includeSacrificeBunt = null)
    {
        List<string> list = new List<string>
        {
            Build("swingtype", EnumHelper.GetValues<SwingType>().Where(v => v.IsBunt()).Cast<int>().ToArray()),
            Build("bunttype", EnumHelper.GetValues<BuntType>().Where(v => v.IsBipBunt()).Cast<int>().ToArray())
        };

        if (includeSacrificeBunt.HasValue)
        {
            // Inserting at index 0 places the sacrifice term first among the Or alternatives,
            // beside the two markers and not in place of them.
            list.Insert(0, includeSacrificeBunt.Value ? SharedExpressions.SacrificeBunt : SharedExpressions.NoSacrificeBunt);
        }

        return And(Build("trajectory", EnumHelper.GetValues<HitTrajectory>().Where(t => t.HasBunt()).Cast<int>().ToArray()), Or(list));
    }

    public DataFilterStringExpression GetExpression(BuntsFilter filter, FilterExpressionContext context = FilterExpressionContext.Default)
    {
        ModelContract.RequiresArgumentNotNull(filter != null, nameof(filter));

        // The two method groups bind by delegate type to the overloads for BuntBipFilterOption and
        // BuntAttemptFilterOption.
        return GetExpression(filter, GetExpression, GetExpression);
    }

    private static DataFilterStringExpression GetExpression(BuntsFilter filter, Func<BuntBipFilterOption, string> converterBip, Func<BuntAttemptFilterOption, string> converterAttempt)
    {
        // Each half may come back empty, for example when no facet in it is selected.
        return Or(GetExpression(filter.BuntBip, converterBip), GetExpression(filter.BuntAttempt, converterAttempt));
    }

    private static string GetExpression(BuntsFilter.BuntBipFilter filter, Func<BuntBipFilterOption, string> converter)
    {
        // Converters may return an empty string for options they do not handle, as the baserunner
        // converter does; the Where drops these so they add no Or branch.
        string[] valueExpressions = filter.AllFacets.Cast<ISelectableModel<BuntBipFilterOption>>().Where(f => f.IsSelected).Select(f => converter(f.Model)).Where(e => !String.IsNullOrEmpty(e)).ToArray();

        // When nothing is left, the HitIntoPlay condition is left out as well, so this half adds
        // no constraint of its own.
        if (valueExpressions.IsEmpty())
            return String.Empty;

        return And(SharedExpressions.HitIntoPlay, Or(valueExpressions));
    }

    private static string GetNoSacrificeBuntExpression<T>(IEnumerable<T> explicitBuntValues, IEnumerable<T> swingOrBuntTypeValues)
    {
        // Trajectories in the second set count only when a bunt swing type or a ball-in-play bunt
        // type is also recorded; an empty set adds no such branch.
        string swingBuntExpr = swingOrBuntTypeValues.IsEmpty() ? String.Empty : And(Build("trajectory", swingOrBuntTypeValues.Cast<int>().ToArray()), BuntOrSwingTypeExpr);

        return And(SharedExpressions.NoSacrificeBunt, Or(Build("trajectory", explicitBuntValues.Cast<int>().ToArray()), swingBuntExpr));
    }

    private static string GetNoSacrificeBuntExpression(HitTrajectory explicitBuntValue, HitTrajectory? swingOrBuntTypeValue = null)
    {
        // A null second value becomes an empty collection, so only the explicit trajectory test
        // and the no-sacrifice condition remain.
        return GetNoSacrificeBuntExpression([explicitBuntValue], swingOrBuntTypeValue is not null ? [swingOrBuntTypeValue.Value] : []);
    }

    internal static string GetExpression(BuntBipFilterOption value)
    {
        switch (value)
        {
            case BuntBipFilterOption.Bunt:
                return GetNoSacrificeBuntExpression(HitTrajectory.Bunt);

            case BuntBipFilterOption.BuntSacrifice:
                return SharedExpressions.SacrificeBunt;

            case BuntBipFilterOption.BuntGroundBall:
                // Gives NoSacrificeBunt AND (trajectory GroundBall OR (trajectory BuntGroundBall
                // AND BuntOrSwingTypeExpr)).
                return GetNoSacrificeBuntExpression(HitTrajectory.GroundBall, HitTrajectory.BuntGroundBall);

            case BuntBipFilterOption.BuntLineDrive:
                return GetNoSacrificeBuntExpression(HitTrajectory.LineDrive, HitTrajectory.BuntLineDrive);

            case BuntBipFilterOption.BuntFlyBall:
                // Two trajectories on each side, so flares are matched together with fly balls
                // here.
                return GetNoSacrificeBuntExpression([HitTrajectory.FlyBall, HitTrajectory.Flare], [HitTrajectory.BuntFlyBall, HitTrajectory.BuntFlare]);

            case BuntBipFilterOption.BuntPopup:
                return GetNoSacrificeBuntExpression(HitTrajectory.Popup, HitTrajectory.BuntPopup);

            case BuntBipFilterOption.BuntFlare:
                return GetNoSacrificeBuntExpression(HitTrajectory.Flare, HitTrajectory.BuntFlare);

            case BuntBipFilterOption.AllBuntBip:
                // Sacrifice bunts are included, so this matches every ball in play with a bunt
                // trajectory that is a sacrifice or carries a bunt marker.
                return GetBuntBipExpression(true);

            // There are no explicit trajectories here. A None or Unknown trajectory counts
            // only when the swing type or bunt type marks a bunt.
            case BuntBipFilterOption.Other:
                return GetNoSacrificeBuntExpression([], [HitTrajectory.None, HitTrajectory.Unknown]);

            default:
                throw new NotSupportedException<BuntBipFilterOption>(value);
        }
    }

    /// <summary>
    /// Unlike the ball-in-play half, there is no empty check and no HitIntoPlay gate; the selected
    /// expressions are ORed as they are.
    /// </summary>
    private static string GetExpression(BuntsFilter.BuntAttemptFilter filter, Func<BuntAttemptFilterOption, string> converter)
    {
        string[] valueExpressions = filter.AllFacets.Cast<ISelectableModel<BuntAttemptFilterOption>>().Where(f => f.IsSelected).Select(f => converter(f.Model)).Where(e => !String.IsNullOrEmpty(e)).ToArray();

        return Or(valueExpressions);
    }

    private static string GetExpression(BuntAttemptFilterOption value)
    {
        switch (value)
        {
            case BuntAttemptFilterOption.BuntSacrificeAttempt:
                // A sacrifice attempt matches on bunt type alone, or on pitch type and at-bat type
                // together.
                return Or(Build("bunttype", 1, 8), And(Build("pitchtype", 13, 14), Build("atbattype", 31, 32)));

            case BuntAttemptFilterOption.BuntHitAttempt:
                return Or(Build("bunttype", 2, 6));

            case BuntAttemptFilterOption.BuntDragAttempt:
                return Build("bunttype", (int)BuntType.DragAttempt, CompareOptions.Equal);

            case BuntAttemptFilterOption.BuntPushAttempt:
                return Build("bunttype", (int)BuntType.PushAttempt, CompareOptions.Equal);

            case BuntAttemptFilterOption.BuntSqueezeAttempt:
                return Or(Build("bunttype", 4, 5));

            case BuntAttemptFilterOption.AllBuntAttempts:
                // Recurses through every option in ValuesWithoutAll, which must not contain
                // AllBuntAttempts or the recursion would not end.
                return Or(BuntsFilter.BuntAttemptFilter.ValuesWithoutAll.Select(GetExpression));

            case BuntAttemptFilterOption.Other:
                return Build("bunttype", (int)BuntType.Unknown, CompareOptions.Equal);

            default:
                throw new NotSupportedException<BuntAttemptFilterOption>(value);
        }
    }

    [Obsolete("TODO: Revise ...")]
    private static string GetExpressionNotMatch(BuntAttemptFilterOption value)
    {
        // Only a sacrifice attempt produces a condition here, and it is the at-bat type test
        // alone; every other option yields an empty string, which the attempt walker drops.
        switch (value)
        {
            case BuntAttemptFilterOption.BuntSacrificeAttempt:
                return Build("atbattype", 31, 32);

            case BuntAttemptFilterOption.AllBuntAttempts:
                return Or(BuntsFilter.BuntAttemptFilter.ValuesWithoutAll.Select(GetExpressionNotMatch));

            case BuntAttemptFilterOption.BuntHitAttempt:
            case BuntAttemptFilterOption.BuntDragAttempt:
            case BuntAttemptFilterOption.BuntPushAttempt:
            case BuntAttemptFilterOption.BuntSqueezeAttempt:
            case BuntAttemptFilterOption.Other:
                return String.Empty;

            default:
                throw new NotSupportedException<BuntAttemptFilterOption>(value);
        }
    }

    [Obsolete("TODO: Revise ...")]
    private static string GetExpressionMatch(BuntAttemptFilterOption value)
    {
        // Matches GetExpression for attempts, except that the sacrifice case leaves out the at-bat
        // type condition.
        switch (value)
        {
            case BuntAttemptFilterOption.BuntSacrificeAttempt:
                return Or(Build("bunttype", 1, 8), And(Build("pitchtype", 13, 14)));

            case BuntAttemptFilterOption.BuntHitAttempt:
                return Build("bunttype", 2, 6);

            case BuntAttemptFilterOption.BuntDragAttempt:
                return Build("bunttype", (int)BuntType.DragAttempt, CompareOptions.Equal);

            case BuntAttemptFilterOption.BuntPushAttempt:
                return Build("bunttype", (int)BuntType.PushAttempt, CompareOptions.Equal);

            case BuntAttemptFilterOption.BuntSqueezeAttempt:
                return Build("bunttype", 4, 5);

            case BuntAttemptFilterOption.AllBuntAttempts:
                return Or(BuntsFilter.BuntAttemptFilter.ValuesWithoutAll.Select(GetExpressionMatch));

            case BuntAttemptFilterOption.Other:
                return Build("bunttype", (int)BuntType.Unknown, CompareOptions.Equal);

            default:
                throw new NotSupportedException<BuntAttemptFilterOption>(value);
        }
    }

    [Obsolete("TODO: Revise ...")]
    public static string GetNonPitchPropertiesForBaserunnerExpression(BuntsFilter filter)
    {
        // Ball-in-play options use the normal converter; attempt options use the at-bat-type-only
        // mapping.
        return GetExpression(filter, GetExpression, GetExpressionNotMatch);
    }

    [Obsolete("TODO: Revise ...")]
    public static string GetPropertiesForBaserunnerExpression(BuntsFilter filter)
    {
        // Pairs the baserunner ball-in-play mapping with the attempt mapping that has no at-bat
        // type test.
        return GetExpression(filter, GetExpressionInMatchForBaserunner, GetExpressionMatch);
    }

    [Obsolete("TODO: Revise ...")]
    private static string GetExpressionInMatchForBaserunner(BuntBipFilterOption value)
    {
        // Options that are only trajectories return empty and so drop out; only sacrifice and
        // Other produce conditions, tested on bunt type and pitch type instead of trajectory.
        switch (value)
        {
            case BuntBipFilterOption.BuntSacrifice:
                return Or(Build("bunttype", 1, 8), Build("pitchtype", 13, 14));

            case BuntBipFilterOption.Bunt:
            case BuntBipFilterOption.BuntGroundBall:
            case BuntBipFilterOption.BuntLineDrive:
            case BuntBipFilterOption.BuntFlyBall:
            case BuntBipFilterOption.BuntPopup:
            case BuntBipFilterOption.BuntFlare:
                return String.Empty;

            case BuntBipFilterOption.Other:
                return And(Build("bunttype", (int)BuntType.None, CompareOptions.NotEqual));

            case BuntBipFilterOption.AllBuntBip:
                // The empty strings from trajectory options are passed to Or here, since this path
                // does not filter them out.
                return Or(BuntsFilter.BuntBipFilter.ValuesWithoutAll.Select(GetExpressionInMatchForBaserunner).ToArray());

            default:
                throw new NotSupportedException<BuntBipFilterOption>(value);
        }
    }

    /// <summary>
    /// Built once when the type is initialized, unlike the expression-bodied properties; it is true
    /// when the swing type is a bunt or the bunt type is a ball-in-play bunt.
    /// </summary>
    public static readonly string BuntOrSwingTypeExpr = Or(Build("swingtype", CompareOptions.In, EnumHelper.GetValues<SwingType>().Where(v => v.IsBunt()).Cast<int>().ToArray()), Build("bunttype", CompareOptions.In, EnumHelper.GetValues<BuntType>().Where(v => v.IsBipBunt()).Cast<int>().ToArray()));

    /// <summary>
    /// Only the swing-type half of BuntOrSwingTypeExpr, with no bunt-type alternative.
    /// </summary>
    public static readonly string SwingTypeExpr = Build("swingtype", CompareOptions.In, EnumHelper.GetValues<SwingType>().Where(v => v.IsBunt()).Cast<int>().ToArray());
}
