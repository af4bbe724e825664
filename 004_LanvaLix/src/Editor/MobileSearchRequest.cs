/*
 * Search query for edits from mobile: paging, optional type and ownership filters, a sort field,
 * title, sport id and an object-typed Watched filter.
 */
namespace LanvaLix.Editor {

    public sealed class MobileSearchRequest {
        public int? Skip { get; set; }

        public int? Take { get; set; }

        public EditType? Type { get; set; }

        public EditOwnership? Ownership { get; set; }

        public string SortBy { get; set; }

        public string Title { get; set; }

        public string SportId { get; set; }

        public object Watched { get; set; }

    }

}
