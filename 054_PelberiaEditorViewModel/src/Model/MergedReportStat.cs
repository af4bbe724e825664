/*
 * Merges several stats into one column whose text joins their formatted counts with hyphens, such
 * as "4-9". Each tag goes to every inner stat that accepts it, and the DisplayEmptyValue setting
 * is copied to all inner stats.
 */
using System.Linq;
using Pelberia.Client.Reporting.Generating;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Model;

internal class MergedReportStat : ReportStat
{
    public ReportStat[] Stats { get; }

    public override bool DisplayEmptyValue
    {
        get => base.DisplayEmptyValue;
        set
        {
            base.DisplayEmptyValue = value;
            foreach (var s in Stats)
            {
                s.DisplayEmptyValue = value;
            }
        }
    }

    public MergedReportStat(string statName, params ReportStat[] stats) : base(statName)
    {
        CellBorderStyle |= ReportCellBorderStyle.RightBorder;
        Stats = stats;
    }

    public override string GetFormattedCount()
    {
        if (!DisplayEmptyValue)
        {
            // Even with empty values hidden, the column shows once any inner stat has text: the
            // flag is set for one recursive call that joins all parts, then cleared on this stat
            // and its inner stats.
            if (Stats.Any(s => s.GetFormattedCount() != ""))
            {
                DisplayEmptyValue = true;
                string result = GetFormattedCount();
                DisplayEmptyValue = false;
                return result;
            }
            else
            {
                return "";
            }
        }
        return string.Join("-", Stats.Select(s => s.GetFormattedCount()));
    }

    public override bool IncludesTag(EventTag tag)
    {
        return Stats.Any(s => s.IncludesTag(tag));
    }

    public override void AddTag(EventTag matchingTag)
    {
        foreach (var stat in Stats.Where(s => s.IncludesTag(matchingTag)))
        {
            stat.AddTag(matchingTag);
        }
        Tags.Add(matchingTag);
    }
}
