/*
 * An API entity that pairs an angle id and name with a sport.
 */
namespace LanvaLix.Operations
{
    public class UploadAngle : ApiEntity
    {
        public uint AngleId { get; set; }
        public string Angle { get; set; }
        public BasicMonikerRef Sport { get; set; }
    }
}
