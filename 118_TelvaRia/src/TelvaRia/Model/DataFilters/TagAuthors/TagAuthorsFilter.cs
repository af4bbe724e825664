/*
 * Filter over the users who tagged shots, offering User entries ordered by last name and marked as
 * a server filter. Its selection is persisted as an array of usernames. Saving maps the selected
 * users to their Username. Loading selects again the users whose Username appears in the saved
 * list.
 */
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using System.Collections.Generic;
using System.Linq;
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.Utils;
using TelvaRia.Model.Utilities;
using Pelberia.Filtering;

namespace TelvaRia.Model.DataFilters.TagAuthors
{
    [PCLAFilter]
    [DataFilterKey(nameof(TagAuthorsFilter))]
    public class TagAuthorsFilter : DataFilterValueFacetGroup<TagAuthorsFilter, User>
    {
        public TagAuthorsFilter()
            : base(CreateModelComparer())
        {
            InitDefault();
        }

        /// <summary>
        /// Label shown for this filter.
        /// </summary>
        public override string Name => "Tagged By";

        public override bool IsServerFilter => true;

        public override IFilterFacetGroupState<HeatMapShot> GetState() => new TagAuthorsFilterState(this);

        public override ISelectionState GetFilterSelectionState(DataFiltersSelectionState filtersState)
        {
            return filtersState.TagAuthors;
        }

        protected override void LoadSelection(DataFiltersSelectionState source)
        {
            // Matching is by Username, the same key TrueSaveSelectionState writes.
            SelectFrom(source.TagAuthors.UserNames, (st) => st.Username);
        }

        protected override void TrueSaveSelectionState(DataFiltersSelectionState selectionState)
        {
            // Despite the variable name, the array holds usernames.
            string[] teamNames = Selected.Select(st => st.Username).ToArray();

            selectionState.TagAuthors = new TagAuthorsFilterSelectionState { UserNames = teamNames };
        }

        private static IComparer<User> CreateModelComparer()
        {
            // Ordering key is LastName, and the second argument is passed as false.
            return new EntityComparer<User>(user => user.LastName, false);
        }
    }
}
