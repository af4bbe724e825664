/*
 * Names a user and holds its identifier, both as settable strings.
 */
namespace Pelberia.Baseball.Model
{
    public class UserReference
    {
        public string Name { get; set; }

        public string Id { get; set; }
    }
}
