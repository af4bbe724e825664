/*
 * Opens a URL with the platform's default handler through the injected process launcher: shell
 * execute on Windows, open on macOS and xdg-open on Linux. OpenLink resolves relative URLs against
 * the configured website address first, while OpenLocalLink passes them through unchanged.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using TelvaRia.Core.Services;
using TelvaRia.Model.Services;

namespace TelvaRia.Core.Services {
	public class LinksNavigator : ILinksNavigator {
		private readonly IConfigurationProvider _configurationProvider;
		private readonly IProcessLauncher _processLauncher;

		public LinksNavigator(IConfigurationProvider configurationProvider, IProcessLauncher processLauncher) {
			_configurationProvider = configurationProvider;
			_processLauncher = processLauncher;
		}

		public bool OpenLocalLink(string url) {
			return OpenLink(url, false);
		}
		
		public bool OpenLink(string url) {
			return OpenLink(url, true);
		}

		private bool OpenLink(string url, bool useDefaultWebsiteForRelative) {
			if (string.IsNullOrEmpty(url)) throw new ArgumentException("url cannot be empty.");
			// Example: "/help" is relative, so OpenLink combines it with the configured address,
			// while an absolute URL is used as given.
			var isServerRelative = new Uri(url, UriKind.RelativeOrAbsolute).IsAbsoluteUri == false;
			if (isServerRelative && useDefaultWebsiteForRelative)
				url = new Uri(new Uri(_configurationProvider.SynergyWebsiteAddress), url).AbsoluteUri;
			Process? process = null;
			if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) {
				process = _processLauncher.Start(new ProcessStartInfo { FileName = url, UseShellExecute = true });
			} else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) {
				process = _processLauncher.Start(new ProcessStartInfo("open") { ArgumentList = { url } });
			}
			else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux)) {
				process = _processLauncher.Start(new ProcessStartInfo("xdg-open") { ArgumentList = { url } });
			}
			// Returns false on any other operating system or when the launcher returns no process.
			return process != null;
		}
	}
}
