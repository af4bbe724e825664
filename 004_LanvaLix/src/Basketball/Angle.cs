/*
 * Named angle entity of some type, linked to a sport through a document reference.
 */
namespace LanvaLix.Basketball {

    public class Angle : ApiEntity {
        public string Name { get; set; }
        public DocumentRef Sport { get; set; }
        public string Type { get; set; }
    }

}
