/*
 * Named state with a code, linked to its country by a document reference.
 */
namespace LanvaLix.Config {

    public class State : ApiEntity {
        public string Name { get; set; }
        public string Code { get; set; }
        public DocumentRef Country { get; set; }
    }


}
