using System;
using TelvaRia.Core.ViewModels.DataPanel;
using TelvaRia.Core.ViewModels.ReportGrid;

namespace TelvaRia.App.Converters
{
    public class TagReportsLinkCommandParameterConverter : ITagLinkCommandParameterConverter
    {
        /// <summary>
        /// Enum.Parse throws when the stat name matches no TagReportsColumn member.
        /// </summary>
        public TagReportLineLinkCommandParameter? Convert(IReportRow row, string statName)
        {
            var tagReportsColumn = (TagReportsColumn)Enum.Parse(typeof(TagReportsColumn), statName);
            return new TagReportLineLinkCommandParameter(row, tagReportsColumn);
        }
    }
}
