using System.Collections.Generic;
using System.Linq;

namespace SynergyXR.ContentProcessingModule.Analyzer
{
    /// <summary>One finding on a report entry: what is wrong, how bad, and what to do about it.</summary>
    public class Issue
    {
        public IssueSeverity Severity;
        public string Description;
        public string Mitigation;

        public Issue()
        {
        }

        public Issue(IssueSeverity severity, string description, string mitigation = null)
        {
            Severity = severity;
            Description = description;
            Mitigation = mitigation;
        }

        /// <summary>The issues as one text, one line each, the mitigation after its issue.</summary>
        public static string GetText(IEnumerable<Issue> issues)
        {
            return string.Join("\n", issues.Where(issue => issue != null)
                .Select(issue => string.IsNullOrEmpty(issue.Mitigation) ? issue.Description : issue.Description + " " + issue.Mitigation));
        }

        public override string ToString() => $"{Severity}: {Description}";
    }
}
