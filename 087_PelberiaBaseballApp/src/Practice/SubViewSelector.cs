/*
 * Chooses a view for a practice session type: Match accepts a PracticeSessionType only if
 * AvailableTemplates has an entry for it, and Build passes the value to that entry's template.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Metadata;
using Pelberia.Baseball.Model.Practice;
using System.Collections.Generic;

namespace Pelberia.Baseball.App.Practice
{
    public class SubViewSelector : IDataTemplate
    {
        [Content]
        public Dictionary<PracticeSessionType, IDataTemplate> AvailableTemplates { get; } = new Dictionary<PracticeSessionType, IDataTemplate>();

        public Control? Build(object? param)
        {
            if (param is PracticeSessionType practiceSessionType)
            {
                // The indexer throws KeyNotFoundException for a type with no entry, so this relies
                // on Match having rejected such types.
                return AvailableTemplates[practiceSessionType].Build(param);
            }

            return null;

        }

        public bool Match(object? data)
        {
            if (data is PracticeSessionType practiceSessionType)
                return AvailableTemplates.ContainsKey(practiceSessionType);
            else
                return false;
        }
    }
}
