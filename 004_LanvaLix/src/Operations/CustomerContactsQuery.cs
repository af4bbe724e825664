/*
 * Query shapes for customer contacts: SportId is marked required for data-annotation validation,
 * permission groups and sorting are optional, and the paged form adds Skip and Take.
 */
using System.ComponentModel.DataAnnotations;

namespace LanvaLix.Operations
{
    public class CustomerContactsQuery
    {
        [Required]
        public string SportId { get; set; }

        public string[] PermissionGroupIds { get; set; }

        public SortModel Sort { get; set; }
    }

    public class CustomerContactsPagedQuery : CustomerContactsQuery
    {
        public int? Skip { get; set; }

        public int? Take { get; set; }
    }
}
