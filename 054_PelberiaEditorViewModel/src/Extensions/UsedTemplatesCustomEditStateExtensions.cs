using Pelberia.Data;
using Pelberia.Data.Commands;
using Pelberia.Editor.Infrastructure.Extensions;
using LanvaLix.Editor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Pelberia.Editor.ViewModel.Extensions
{
    public static class UsedTemplatesCustomEditStateExtensions
    {
        /// <summary>
        /// Get list of template ids that were used to create edit.
        /// </summary>
        /// <param name="edit">Edit state where template ids are set.</param>
        public static IEnumerable<string> GetUsedTemplates(this CustomerEditState edit)
        {
            return edit.Data.GetUsedTemplates();
        }

        /// <summary>
        /// Add templete id to the list of used templates to <paramref name="edit"/> and send command to server to store this info.
        /// </summary>
        /// <param name="edit">Edit state that should save the info about a used template.</param>
        /// <param name="templateId">Template id to add to the list.</param>
        /// <param name="dataAggregator"><see cref="IDataAggregator"/> service that stores edit info to local db and to the server.</param>
        public static async Task AddUsedTemplate(this CustomerEditState edit, string templateId, IDataAggregator dataAggregator)
        {
            // A null or empty id is ignored, and nothing is stored or sent.
            if(string.IsNullOrEmpty(templateId))
            {
                return;
            }
            var templates = edit.GetUsedTemplates()
                .ToList();

            // A duplicate id causes no change and no server update, so repeated calls with one id
            // are harmless.
            if(templates.Contains(templateId))
            {
                return;
            }

            templates.Add(templateId);

            // The edit is changed in memory before Update is awaited. If Update fails, the edit
            // still holds the new id.
            edit.Data.SetUsedTemplates(templates);

            await dataAggregator.Edits.Update(new[] { edit });
        }
    }
}
