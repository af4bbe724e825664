/*
 * Gathers facts about the running process into a string dictionary when it is constructed. It
 * records the entry assembly's name and version, the runtime description with the processor
 * architecture, the OS version and the OS architecture. Setter-only private properties write each
 * fact under a fixed key. If there is no entry assembly, only the two platform keys are filled.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Pelberia.Client.Web.Transport
{
    public class ReflectionBasedCallerApplication : ICallerApplication
    {
        /// <summary>
        /// A capacity of 5 matches the five keys written below. The dictionary is mutable and is
        /// exposed as is.
        /// </summary>
        public IDictionary<string, string> CallerProperties { get; } = new Dictionary<string, string>(5);

        public ReflectionBasedCallerApplication()
        {
            // GetEntryAssembly can return null, for example when it is called from unmanaged code.
            // In that case the product and system keys are never written.
            var assemblyName = Assembly.GetEntryAssembly()?.GetName();

            if (assemblyName != null)
            {
                ProductName = assemblyName.Name;
                ProductVersion = assemblyName.Version.ToString();
                SystemInformation = $"{RuntimeInformation.FrameworkDescription} {assemblyName.ProcessorArchitecture}";
            }
            
            Platform = Environment.OSVersion.ToString();
            PlatformDetails = RuntimeInformation.OSArchitecture.ToString();
        }

        private string ProductName
        {
            // Each of these setters overwrites its key in CallerProperties, so assigning one twice
            // keeps only the last value.
            set => CallerProperties["ProductName"] = value;
        }

        private string ProductVersion
        {
            set => CallerProperties["ProductVersion"] = value;
        }

        private string SystemInformation
        {
            set => CallerProperties["SystemInformation"] = value;
        }

        private string Platform
        {
            set => CallerProperties["Platform"] = value;
        }

        private string PlatformDetails
        {
            set => CallerProperties["PlatformDetails"] = value;
        }
    }
}
