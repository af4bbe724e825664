/*
 * Shows a waiting dialog while a local capture starts and returns whether that dialog ended
 * accepted. Show starts the dialog navigation on a background task and, alongside it, awaits the
 * caller's OnInit and OnWait hooks and then the start monitor for AssetId, accepting if nothing
 * was cancelled. Close cancels the shared token source, which stops Wait early.
 */
using System.Threading;

using System.Threading.Tasks;

using ReactiveUI;

using Pelberia.Data;

using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services;

using Pelberia.Editor.ViewModel.Brokers;

using Pelberia.Editor.ViewModel.Dialogs;



namespace Pelberia.Editor.ViewModel

{

    using System;



    public class LocalCaptureStartViewModel : DialogViewModel, IWaitingDialog

    {
        private Serilog.ILogger _logger;
        private Serilog.ILogger Logger => _logger ??= Serilog.Log.ForContext(GetType());


        private readonly IEncodingStartMonitor _localCaptureStartMonitor;

        private CancellationTokenSource _cts;

        private string _busyText;



        public string BusyText

        {

            get => _busyText;

            set => this.RaiseAndSetIfChanged(ref _busyText, value);

        }



        public string AssetId { get; set; }



        public Func<Task> OnInit { get; set; }



        public Func<Task> OnWait { get; set; }



        public LocalCaptureStartViewModel(InfrastructureBroker infrastructureBroker, AppBroker appBroker, IEncodingStartMonitor localCaptureStartMonitor) : base(infrastructureBroker, appBroker)

        {

            _localCaptureStartMonitor = localCaptureStartMonitor ?? throw new ArgumentNullException(nameof(localCaptureStartMonitor));

        }



        public async Task<bool> Show()

        {

            // Both the dialog task and the startup sequence report into this source, and only the
            // first TrySet call takes effect.
            var tcs = new TaskCompletionSource<bool>();

            _cts = new CancellationTokenSource();

            _ = Task.Run(async () =>

            {

                try

                {

                    _ = await DialogService.NavigateToAsync<LocalCaptureStartViewModel>(this);

                    // Accepted is read only after the dialog navigation has finished.
                    tcs.TrySetResult(Accepted);

                }

                catch (Exception ex)

                {

                    Logger.Error("LocalCapture", ex);

                    tcs.TrySetException(ex);

                }

            });



            try

            {

                Logger.Information("LocalCapture - OnInit");

                // If OnInit or OnWait is unset, the resulting exception is caught below and
                // becomes the result of Show.
                await OnInit();

                Logger.Information("LocalCapture - Wait");

                await Wait();

                Logger.Information("LocalCapture - connected");

            }

            catch (Exception ex)

            {

                Logger.Error("LocalCapture", ex);

                tcs.TrySetException(ex);

            }



            return await tcs.Task;

        }

        

        public override Task Close() {

            // The null check covers a Close that runs before Show has created the token source.
            _cts?.Cancel();

            return base.Close();

        }



        private async Task Wait()

        {

            await OnWait();

            // Cancellation is checked after each awaited step, so a Close during either step skips
            // the rest.
            if (_cts.Token.IsCancellationRequested)

            {

                return;

            }

            await _localCaptureStartMonitor.Monitor(AssetId, _cts.Token);

            if (_cts.Token.IsCancellationRequested)

            {

                return;

            }



            Accept();

        }

    }

}
