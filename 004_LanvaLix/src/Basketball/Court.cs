/*
 * Court entity holding only a name; BasketballGame refers to a court through a document reference.
 */
namespace LanvaLix.Basketball {
    public class Court : ApiEntity {
        public string Name { get; set; }
    }
}
