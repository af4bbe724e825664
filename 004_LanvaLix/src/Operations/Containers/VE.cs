/*
 * A container with an API URL and an FTP host.
 */
using Newtonsoft.Json;

namespace LanvaLix.Operations.Containers;

public class VE : Container
{
    public string ApiUrl { get; set; }

    public string FtpHost { get; set; }
}
