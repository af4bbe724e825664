/*
 * Country entity with a name and its ISO 3166 two-letter and three-letter codes.
 */
namespace LanvaLix.Config {

    public class Country : ApiEntity {
        public string Name { get; set; }
        public string IsoAlpha2Code { get; set; }
        public string IsoAlpha3Code { get; set; }
    }

}
