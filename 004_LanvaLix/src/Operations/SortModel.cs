/*
 * Pairs a field name with a sort order for sorting queries.
 */
namespace LanvaLix.Operations
{
    public class SortModel
    {
        public string FieldName { get; set; }

        public SortOrder SortOrder { get; set; }
    }
}
