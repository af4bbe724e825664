/*
 * Report column that counts a tag when both its hierarchy id and its text match, with the text
 * also used as the column name.
 */
using Pelberia.Client.Reporting.Generating;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Model.BoxScore;

public class TagHierarchyAndTextReportStat : ReportStat
{
    private readonly string _tagText;
    private readonly string _tagHierarchyId;

    public TagHierarchyAndTextReportStat(string tagText, string tagHierarchyId, ReportCellBorderStyle? borderStyle = null) : base(tagText)
    {
        _tagText = tagText;
        _tagHierarchyId = tagHierarchyId;
        if (borderStyle.HasValue)
        {
            CellBorderStyle = borderStyle.Value;
        }
    }

    public override bool IncludesTag(EventTag tag)
    {
        // == compares the text ordinally, so a difference in case means no match.
        return tag.TagHierarchyId == _tagHierarchyId && tag.Text == _tagText;
    }

    public TagHierarchyAndTextReportStat Clone()
    {
        // Carries over the current CellBorderStyle, including changes made after construction.
        return new TagHierarchyAndTextReportStat(_tagText, _tagHierarchyId,
            CellBorderStyle);
    }
}
