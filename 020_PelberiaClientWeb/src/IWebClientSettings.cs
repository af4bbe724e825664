/*
 * Holds the client's mutable settings: flags for request body compression and automatic
 * decompression, a timeout, and one base address per service. The command classes here read a base
 * address on each request to form their paths, such as AssetsBaseAddress plus "/assets". Changing
 * a property therefore affects later calls.
 */
using System;

namespace Pelberia.Client.Web
{
    public interface IWebClientSettings
    {
        bool CompressRequestBody { get; set; }
        bool AutoDecompression { get; set; }
        TimeSpan Timeout { get; set; }

        string SportBaseAddress { get; set; }
        string BasketballBaseAddress { get; set; }
        string BaseballBaseAddress { get; set; }
        string SecurityBaseAddress { get; set; }
        string EditorBaseAddress { get; set; }
        string ConfigBaseAddress { get; set; }
        string OperationsBaseAddress { get; set; }
        string OperationsLegacyBaseAddress { get; set; }
        string OperationsBasketballParsersAddress { get; set; }
        string EncodeBaseAddress { get; set; }
        string AssetsBaseAddress { get; set; }
        string MobileBaseAddress { get; set; }
        string ScrapedBaseAddress { get; set; }
        string TaggingBaseAddress { get; set; }
        string NotificationBaseAddress { get; set; }
        string VideoAnalysisBaseAddress { get; set; }
        string TicketingBaseAddress { get; set; }
        string PayrollBaseAddress { get; set; }
    }
}
