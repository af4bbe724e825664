/*
 * A user's named tag that points at a node in a tag hierarchy, with a template id.
 */
namespace LanvaLix.Editor {

    public class UserTag : ApiEntity {
        public string Name { get; set; }
        public string TagHierarchyId { get; set; }
        public string NodeId { get; set; }
        public string TemplateId { get; set; }
    }

}
