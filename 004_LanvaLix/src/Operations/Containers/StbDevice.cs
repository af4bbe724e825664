/*
 * A container for a device that is linked to an encoder and to a manage endpoint, each with a
 * host, name and type, plus stream and manage URLs and a DVR flag. The manage endpoint reuses the
 * EncoderType enum for its type.
 */
namespace LanvaLix.Operations.Containers
{
    public class StbDevice : Container
    {
        public StbDeviceType Type { get; set; }

        public string DeviceHost { get; set; }

        public string EncoderHost { get; set; }

        public string EncoderName { get; set; }

        public EncoderType EncoderType { get; set; }

        public string EncoderStreamUrl { get; set; }

        public string ManageName { get; set; }

        public EncoderType ManageType { get; set; }

        public string ManageHost { get; set; }

        public string ManageUrl { get; set; }

        public bool DvrEnabled { get; set; }
    }
}
