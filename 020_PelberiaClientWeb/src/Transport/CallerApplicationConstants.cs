/*
 * Caller property key names; nameof makes each value equal its identifier, so Platform holds the
 * string "Platform".
 */
namespace Pelberia.Client.Web.Transport
{
    public static class CallerApplicationConstants
    {
        public const string ProductName = nameof(ProductName);

        public const string ProductVersion = nameof(ProductVersion);

        public const string SystemInformation = nameof(SystemInformation);

        public const string Platform = nameof(Platform);

        public const string PlatformDetails = nameof(PlatformDetails);
    }
}
