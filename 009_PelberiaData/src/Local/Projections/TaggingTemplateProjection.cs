/*
 * Reduced tagging template record, read from its own local store and mapped to template refs by
 * LocalEventTagsProvider.
 */
using LanvaLix;
using LanvaLix.Security;

namespace Pelberia.Data.Local.Projections;

public class TaggingTemplateProjection : ApiEntity
{
    public UserRef UserOwner { get; set; }
    public string Title { get; set; }
    public MonikerRef Team { get; set; }
    public DateTime Created { get; set; }
    public bool IsSystem { get; set; } 
}
