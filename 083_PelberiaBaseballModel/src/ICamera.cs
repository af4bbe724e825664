/*
 * Describes a camera by name, address and angle, with settable audio and live-encoding switches.
 */
namespace Pelberia.Baseball.Model
{
    public interface ICamera
    {
        string Name
        { get; set; }

        string Address
        { get; set; }

        string Angle
        { get; set; }

        bool EnableAudio
        { get; set; }

        bool LiveEncode
        { get; set; }
    }
}
