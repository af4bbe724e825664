/*
 * Holds transport options and one base address per service. GetDefaultSettings derives every
 * service address from one base address. That base is either a template whose "{0}" is filled with
 * the service name, or a prefix followed by "/name". Every address ends in "/api", and operations
 * also gets legacy and basketball-parser variants. AutoDecompression and the addresses not set
 * there keep their default values.
 */
using System;

namespace Pelberia.Client.Web
{
    public class WebClientSettings : IWebClientSettings
    {
        public bool CompressRequestBody { get; set; }
        public bool AutoDecompression { get; set; }
        public TimeSpan Timeout { get; set; }
        public string SportBaseAddress { get; set; }
        public string BasketballBaseAddress { get; set; }
        public string BaseballBaseAddress { get; set; }
        public string SecurityBaseAddress { get; set; }
        public string EditorBaseAddress { get; set; }
        public string ConfigBaseAddress { get; set; }
        public string EncodeBaseAddress { get; set; }
        public string OperationsBaseAddress { get; set; }
        public string OperationsLegacyBaseAddress { get; set; }
        public string OperationsBasketballParsersAddress { get; set; }
        public string AssetsBaseAddress { get; set; }
        public string MobileBaseAddress { get; set; }
        public string ScrapedBaseAddress { get; set; }
        public string OpsBaseAddress { get; set; }
        public string TaggingBaseAddress { get; set; }
        public string NotificationBaseAddress { get; set; }
        public string VideoAnalysisBaseAddress { get; set; }
        public string TicketingBaseAddress { get; set; }
        public string CollapsibleBaseAddress { get; set; }
        public string PayrollBaseAddress { get; set; }

        public static IWebClientSettings GetDefaultSettings(string baseAddress)
        {
            // OperationsBaseAddress and OpsBaseAddress are built from the same arguments, so they
            // hold equal strings.
            return new WebClientSettings
            {
                CompressRequestBody = false,
                Timeout = TimeSpan.FromSeconds(90),
                SecurityBaseAddress = Create(baseAddress, "security"),
                BasketballBaseAddress = Create(baseAddress, "basketball"),
                SportBaseAddress = Create(baseAddress, "sport"),
                BaseballBaseAddress = Create(baseAddress, "baseball"),
                EditorBaseAddress = Create(baseAddress, "editor"),
                ConfigBaseAddress = Create(baseAddress, "config"),
                EncodeBaseAddress = Create(baseAddress, "encode"),
                OperationsBaseAddress = Create(baseAddress, "operations"),
                OperationsLegacyBaseAddress = CreateLegacy(baseAddress, "operations"),
                OperationsBasketballParsersAddress = CreateBasketballParser(baseAddress, "operations"),
                AssetsBaseAddress = Create(baseAddress, "assets"),
                MobileBaseAddress = Create(baseAddress, "mobile"),
                ScrapedBaseAddress = Create(baseAddress, "scraped"),
                OpsBaseAddress = Create(baseAddress, "operations"),
                TaggingBaseAddress = Create(baseAddress, "tagging"),
                NotificationBaseAddress = Create(baseAddress, "notification"),
                TicketingBaseAddress = Create(baseAddress, "ticketing"),
                VideoAnalysisBaseAddress = Create(baseAddress, "videoanalysis"),
                CollapsibleBaseAddress = Create(baseAddress, "collapsible"),
                PayrollBaseAddress = Create(baseAddress, "payroll"),
            };
        }

        private static string Create(string address, string vertical)
        {
            // For a template such as "A/{0}", "tagging" gives "A/tagging/api". Only in template
            // form is "encode" replaced by "encoding". The plain form "A" gives "A/encode/api".
            if (address.Contains("{0}"))
            {
                return string.Format(address, vertical == "encode" ? "encoding" : vertical) + "/api";
            }

            // The address must not be null, because Contains is called on it.
            return address + "/" + vertical + "/api";
        }
        
        private static string CreateLegacy(string address, string vertical)
        {
            if (address.Contains("{0}")) {
                // For example, "A/{0}" gives "A/operations/legacy/api".
                return string.Format(address, vertical) + "/legacy/api";
            }

            return address + "/" + vertical + "/legacy/api";
        }
        
        private static string CreateBasketballParser(string address, string vertical)
        {
            if (address.Contains("{0}"))
            {
                // For example, "A/{0}" gives "A/operations/basketball-parsers/api", and a plain
                // "A" gives the same path after "A/".
                return string.Format(address, vertical) + "/basketball-parsers/api";
            }

            return address + "/" + vertical + "/basketball-parsers/api";
        }
    }
}
