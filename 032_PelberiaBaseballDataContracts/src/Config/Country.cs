/*
 * A configuration country: the ApiEntity base with a Name added.
 */
namespace Pelberia.Baseball.DataContracts.Config
{
    public class Country : ApiEntity
    {
        public string Name { get; set; }
    }
}
