using Pelberia.Vid.Sdk.Service.Encode;

namespace Pelberia.Asset.EncodeClient
{
    //used to get access to the protected path of the installed SDK
    internal class ProcessManagerOverride : EncoderHls
    {
        public string VidSdkPath => EmbeddedExecutablePath;

        /// <summary>
        /// Internal, so the exposed path stays within this assembly.
        /// </summary>
        public ProcessManagerOverride() : base(false, null) { }
    }
}
