/*
 * Supplies the product version, built from AppVersion.Current's base version and build, and the
 * entry assembly name as fixed caller properties for the web transport.
 */
using System.Collections.Generic;
using System.Reflection;

using Pelberia.Client.Web.Transport;

namespace Pelberia.Baseball.App
{
    public class CallerApplication : ICallerApplication
    {
        public CallerApplication()
        {
            // Filled once at construction; ProductName is empty when no entry assembly exists.
            CallerProperties = new Dictionary<string, string>()
            {
                { "ProductVersion", $"{AppVersion.Current.BaseVersion}.{AppVersion.Current.Build}" },
                { "ProductName", Assembly.GetEntryAssembly()?.GetName().Name ?? string.Empty }
            };
        }
        public IDictionary<string, string> CallerProperties { get; }
    }
}
