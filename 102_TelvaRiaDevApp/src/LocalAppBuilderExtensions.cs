/*
 * Extension methods on AppBuilder that set up platform-specific behaviour, mostly for macOS. They
 * choose the native backend and rendering mode and register login, instance and update services in
 * the app container. Work that needs the running Avalonia application is deferred into AfterSetup
 * callbacks. Updates come from the Sparkle framework when it is present; otherwise a background
 * task reads a release web page, compares versions and offers to open that page and exit. Program
 * chains these methods in a fixed order, so container registrations happen at build time and the
 * deferred callbacks run later, in the order they were added.
 */
using Pelberia.Security.IdentityServer.Mac;
using System;
using System.Reactive.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Platform;
using Avalonia.Threading;
using MonoMac.AppKit;
using Serilog;
using SparkleNetCore;
using TelvaRia.App;
using TelvaRia.App.Services;
using TelvaRia.App.Services.CrossInstance;
using TelvaRia.Core.Services;
using Pelberia.Common;
using Pelberia.Common.Security;
using Pelberia.Common.Services;
using Pelberia.Controls;
using Pelberia.Security.IdentityServer;

namespace TelvaRia.DevApp
{
    public static class LocalAppBuilderExtensions
    {
        /// <summary>
        /// Returns early on non-macOS systems, so the login dialog factory and authentication
        /// service are registered only on macOS.
        /// </summary>
        public static AppBuilder RegisterMacOsSpecificServices(this AppBuilder builder)
        {
            if (!OperatingSystem.IsMacOS())
            {
                return builder;
            }

            // The singleton is a factory, not a dialog, so each call of the resolved Func builds a
            // new IdentityLoginDialogMac.
            AppContainer.Current.RegisterSingleton<Func<ILoginModalBrowserDialog>>(v =>
                () => new IdentityLoginDialogMac());

            AppContainer.Current.RegisterSingleton<IAuthenticationService, BrowserLoginDialogIdentityServerService>();

            builder.AfterSetup(b =>
            {
                // The dialog's own preparation has to run before NSApplication.Init, and both wait
                // for AfterSetup so they run once Avalonia setup has finished.
                IdentityLoginDialogMac.InitBeforeMonoMacApplicationInit();
                NSApplication.Init(); //Для macOS
            });

            return builder;
        }

        /// <summary>
        /// Rendering modes are tried in order, so GPU mode falls back to software. For example,
        /// UseGpu null or true gives OpenGl then Software, while UseGpu false gives Software only.
        /// </summary>
        public static AppBuilder UsePlatformDetectCustom(this AppBuilder builder)
        {
            if (OperatingSystem.IsMacOS())
            {
                return builder
                    .UseAvaloniaNative()
                    .UseSkia()
                    .With(new AvaloniaNativePlatformOptions
                    {
                        // Use GPU acceleration by default (if not specified directly in application settings);
                        // Avalonia 11 always composes, so the deferred renderer switch is gone.
                        RenderingMode = AppSettingsProvider.Current.Settings.UseGpu ?? true
                            ? new[] { AvaloniaNativeRenderingMode.OpenGl, AvaloniaNativeRenderingMode.Software }
                            : new[] { AvaloniaNativeRenderingMode.Software }
                    });
            }

            // Elsewhere Avalonia picks the platform's own backend (X11 on Linux, Win32 on Windows).
            return builder.UsePlatformDetect();
        }

        /// <summary>
        /// FocusHack is applied on every platform; only the AfterSetup hook and the global menu
        /// workaround are limited to macOS.
        /// </summary>
        public static AppBuilder InitSomePlatformHacks(this AppBuilder builder)
        {
            FocusHack.ApplyHack();

            if (OperatingSystem.IsMacOS())
            {
                // We need this empty AfterSetup() in order app works on macOS
                builder.AfterSetup(b => { });
                MacOSGlobalMenuHack.HackFixFirstTimeShowApplicationGlobalMenuBar(builder);
            }

            return builder;
        }

        public static AppBuilder SetupContextLaunchHandling(this AppBuilder builder)
        {
            // This registration is not gated by an OS check, so it happens on every platform.
            AppContainer.Current.RegisterSingleton<IAppInstancesService, MacAppInstancesService>();

            // Subscribing needs Application.Current, which exists only after setup, so the call is
            // deferred.
            builder.AfterSetup(_ => { AppUriSchemeRegistrationService.EnsureCustomSchemeAssociation(); });

            return builder;
        }

        /// <summary>
        /// Picks exactly one update path on macOS: Sparkle when its framework is found, otherwise
        /// the page-based check. Other systems get no update setup.
        /// </summary>
        public static AppBuilder TryInitMacUpdates(this AppBuilder builder)
        {
            if (OperatingSystem.IsMacOS())
            {
                if (SparkleSupport.IsSparkleFrameworkPresent())
                {
                    return builder.InitSparkleMacUpdates();
                }

                return builder.SimpleCheckForUpdatesMac();
            }

            return builder;
        }

        private static AppBuilder InitSparkleMacUpdates(this AppBuilder builder)
        {
            AppContainer.Current.RegisterSingleton<IAutoUpdateService, SparkleAutoUpdate>();

            return builder.AfterSetup(b =>
            {
                // Polls every 500 ms on the UI thread until the main window is active. Take(1)
                // then stops the polling after one background update check.
                Observable.Interval(TimeSpan.FromMilliseconds(500))
                    .ObserveOnUI()
                    .Where(_ => Application.Current!.MainWindow()?.IsActive ?? false)
                    .Take(1)
                    .Subscribe(_ =>
                    {
                        AppContainer.Current.GetInstance<IAutoUpdateService>().CheckForUpdates(
                            onBackground: true);
                    });
            });
        }

        private static AppBuilder SimpleCheckForUpdatesMac(this AppBuilder builder)
        {
            builder.AfterSetup(b =>
            {
                // Runs off the UI thread so that the network request does not block startup.
                Task.Run(async () =>
                {
                    var assembly = Assembly.GetExecutingAssembly();

                    var informationalVersion =
                        (AssemblyInformationalVersionAttribute)assembly.GetCustomAttribute(
                            typeof(AssemblyInformationalVersionAttribute))!;

                    var currentVersion = assembly.GetName().Version!.ToString();

                    // Reads the release channel from the informational version. For example,
                    // 1.2.3-build45-beta-abc gives releasetype beta. A version that lacks this
                    // shape ends the check silently.
                    var releaseTest = Regex.Match(informationalVersion.InformationalVersion,
                        @"\d\.\d\.\d-build(\d)*-(?<releasetype>([a-zA-Z])*)-");

                    if (!releaseTest.Success)
                        return;

                    var releaseType = releaseTest.Groups["releasetype"].Value;

                    // The channel name selects the page path, so each release channel checks its
                    // own page.
                    var webAddress =
                        $"https://www.sylaro.com/Apps/Basketball/{releaseType}/macOS/default.htm";

                    using var httpClient = new System.Net.Http.HttpClient();

                    // Only HttpRequestException is caught here; it is logged as a warning and the
                    // check ends without a prompt.
                    try
                    {
                        var data = await httpClient.GetStringAsync(webAddress);

                        releaseTest = Regex.Match(data,
                            @"<TD>.*Version:.*</TD>.*<TD>(?<version>((\d+)\.(\d+)\.(\d+)\.(\d+)))</TD>");
                    }
                    catch (System.Net.Http.HttpRequestException e)
                    {
                        Log.Warning("Failed to get information about udate " + e.Message);
                        return;
                    }

                    if (!releaseTest.Success)
                        return;

                    var lastVersion = releaseTest.Groups["version"].Value;

                    if (Version.TryParse(lastVersion, out var latest) && latest > Version.Parse(currentVersion))
                    {
                        // The message box has to be shown on the UI thread, so the prompt is
                        // marshalled there and awaited.
                        await Dispatcher.UIThread.InvokeAsync(async () =>
                        {
                            var msgBox = AppContainer.Current.GetInstance<IMessageBoxService>();

                            var message =
                                $"A new version is available {lastVersion}, current one is {currentVersion}.\n" +
                                $"Do you want to update now?";

                            var result = await msgBox.ShowMessage("Update Available", message,
                                MessageButtons.YesNo);

                            // Because the result is compared with true, a No answer or a null
                            // result leaves the app running.
                            if (result == true)
                            {
                                var navigator = AppContainer.Current.GetInstance<ILinksNavigator>();

                                // Opens the same release page that was checked, and the app then
                                // exits with code 0.
                                navigator.OpenLink(webAddress);

                                // closing app
                                Application.Current!.Exit(0);
                            }
                        });
                    }
                });
            });

            return builder;
        }

        class SparkleAutoUpdate : IAutoUpdateService
        {
            /// <summary>
            /// Sparkle is initialised when the container creates this service. That creation
            /// happens inside the deferred AfterSetup callback, not at registration.
            /// </summary>
            public SparkleAutoUpdate()
            {
                SparkleSupport.Init();
            }

            public bool SupportAutoUpdate => true;

            public void CheckForUpdates(bool onBackground)
            {
                SparkleSupport.CheckForUpdates(onBackground);
            }
        }
    }
}
