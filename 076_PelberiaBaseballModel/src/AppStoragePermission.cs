/*
 * Holds a user identifier string in a single settable property.
 */
namespace Pelberia.Baseball.Model
{
    public class AppStoragePermission
    {
        public string UserId { get; set; }
    }
}
