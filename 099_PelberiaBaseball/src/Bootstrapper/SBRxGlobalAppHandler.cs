/*
 * Shows unhandled errors to the user as an error popup and skips graceful cancellations.
 * ProcessError tries the default notification service first. Only if showing that message throws
 * does it fall back to the service registered under "native". Each popup failure is logged as a
 * warning rather than rethrown.
 */
using System;
using System.Threading.Tasks;
using Pelberia.Common.Services;
using Serilog;
using System.Threading;
using Pelberia.Baseball.Resources.Core;
using Splat;

namespace Pelberia.Baseball.Bootstrapper
{
    public class SBRxGlobalAppHandler : RxGlobalAppHandler
    {
        /// <summary>
        /// Resolved from Splat on first use. A missing registration gives null, so the Value! call
        /// below throws a NullReferenceException, which is caught and leads to the native fallback.
        /// </summary>
        private readonly Lazy<INotificationService?> _messageBoxService = new(() => Locator.Current.GetService<INotificationService>());

        private readonly Lazy<INotificationService?> _messageBoxServiceNative = new(() => Locator.Current.GetService<INotificationService>("native"));

        protected override async Task ProcessError(Exception exception, string errMsg)
        {
            if (exception.IsGracefulCancel(CancellationToken.None))
            {
                return;
            }

            try
            {
                await _messageBoxService.Value!.ShowMessage($"{Errors.AnErrorOccurred}:\n{errMsg}\n{Errors.AllDetailsHaveBeenLogged}",
                                                            Errors.UnhandledError,
                                                            MessageButtons.OK,
                                                            MessageIcon.Error);
                return;
            }
            catch (Exception ex2)
            {
                Log.Warning(ex2, $"Failed to show error popup for: {errMsg}");
            }

            // Lazy rethrows a failed lookup on each access, so reading Value is guarded
            // separately; a failure or a null here ends the handler.
            try
            {
                if (_messageBoxServiceNative.Value is null)
                {
                    return;
                }
            }
            catch (Exception ex2)
            {
                Log.Warning(ex2, "Failed to check for native notification service.");
                return;
            }

            try
            {
                await _messageBoxServiceNative.Value.ShowMessage($"{Errors.AnErrorOccurred}:\n{errMsg}\n{Errors.AllDetailsHaveBeenLogged}",
                                                                 Errors.UnhandledError,
                                                                 MessageButtons.OK,
                                                                 MessageIcon.Error);
            }
            catch (Exception ex2)
            {
                Log.Warning(ex2, $"Failed to show native error popup for: {errMsg}");
            }
        }
    }
}
