using System.Collections.Generic;
using System.Linq;
using LanvaLix.Tagging;
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;

namespace Pelberia.Editor.ViewModel.Extensions
{
    public static class EventTagPathExtensions
    {
        /// <summary>
        /// The names from the hierarchy's top tag down to the tag's node, joined by '>' like
        /// TagDefinitionViewModel.FullName; the tag's own text when its node is not in the hierarchy.
        /// </summary>
        public static string GetTagFullPath(this EventTag tag, TagHierarchy hierarchy, bool includeHierarchyName)
        {
            var node = hierarchy?.Tags?.SelectMany(x => x.GetAllTags()).FirstOrDefault(x => x.Id == tag.NodeId);
            var names = new List<string>();
            for (var current = node; current != null; current = current.ParentTag)
            {
                names.Insert(0, current.Name);
            }

            if (names.Count == 0)
            {
                names.Add(tag.Text);
            }

            if (includeHierarchyName && hierarchy != null)
            {
                names.Insert(0, hierarchy.Name);
            }

            return string.Join(">", names);
        }
    }
}
