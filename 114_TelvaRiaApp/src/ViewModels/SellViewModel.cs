/*
 * Backs the sell dialog. When the model is assigned, it works out whether selling is allowed and
 * which day-option fields show. When defaults load, it sets the watermark state, maps the
 * configuration into the model and checks the network for dynamic pricing. EditCommand waits for
 * an external watermark helper to connect over a named pipe and then reloads the watermark image,
 * and a 30-second timer kills the helper if it never connects. Saving maps the model back into the
 * configuration, saves it and switches to the sales view.
 */
namespace TelvaRia.App.ViewModels;

using global::Avalonia.Reactive;
using global::Avalonia.Threading;
using TelvaRia.Core;
using Pelberia.Common;
using System.IO;
using System.IO.Pipes;
using System.Reactive;

public class SellViewModel : DialogViewModelBaseOf<SellViewModel, SellModel>
{
	/// <summary>
	/// Holds the 30-second cleanup timer started by OnEdit. It is disposed on connection, on Cancel
	/// and on Dispose.
	/// </summary>
	private IDisposable? _cleanUpListener;
    private readonly IFilesService _files;

    public SellViewModel(BasketballApplicationBase application, IFilesService files) : base(application)
	{
        _files = files;

		EditCommand = ReactiveCommand.CreateFromTask(OnEdit, OnEditCanExecute());

		SaveCommand = ReactiveCommand.CreateFromTask(Accept, IsValid());

		CancelCommand = ReactiveCommand.Create(Cancel);

		// Passing false skips the initial value, so this runs only when Model is assigned later.
		this.WhenPropertyChanged(x => x.Model, false).Subscribe(propertyValue =>
        {
            if (propertyValue.Value != null)
            {
                var downloadCount = Application.Storage.NetworkList.Count(x => x.NetworkType == NetworkType.Download);
                var networkCount = Application.Storage.NetworkList.Count();
                // This is the share of networks that are downloads; for example, 3 of 4 gives
                // 0.75. With no networks, 0/0.0 is NaN, which fails the comparison and leaves
                // CanSell false.
                var totalDownloadCount = downloadCount / (double)networkCount;

                Model.CanSell = totalDownloadCount >= Constants.CLIENT_VOD_SWITCH_LIST_THRESHOLD;

                switch (propertyValue.Value.DayOptionSelection.DisplayMember)
                {
                    case DayOptionType.OnlyOnSpecificDays:
                        var settleInDown = propertyValue.Value.SettleInDown;
                        if (propertyValue.Value.ShowSettleInDown != settleInDown)
                            Model.ShowSettleInDown = settleInDown;
                        // DayOption is 1 only for specific days; every other selection sets 0.
                        Model.DayOption = 1;
                        break;
                    case DayOptionType.OnlyOnSpecificDaysAtOnePrice:
                        var displayFlatRateUntil = propertyValue.Value.DisplayFlatRateUntil;
                        if (propertyValue.Value.ShowOnlyOnSpecificDaysAtOnePrice != displayFlatRateUntil)
                            Model.ShowOnlyOnSpecificDaysAtOnePrice = displayFlatRateUntil;
                        Model.DayOption = 0;
                        break;
                    default:
                        Model.ShowSettleInDown = false;
                        Model.ShowOnlyOnSpecificDaysAtOnePrice = false;
                        Model.DayOption = 0;
                        break;
                }
            }
        }).DisposeWith(Garbage);
	}

    public ReactiveCommand<Unit, Unit> EditCommand { get; }

    protected override void OnLoadConfigurationDefaults()
    {
        var source = _files.EvaluateWatermark();

        if (!string.IsNullOrEmpty(source))
        {
            var path = Path.Combine(Configuration.GetTargetPath(), Application.Storage.Games.Current().Filename);

            // With RemoveAfterUpload the source path itself is checked. Otherwise a file of the
            // same name inside the current game's folder under the target path is checked.
            var watermarkPath = Application.System.Options.RemoveAfterUpload ? source : Path.Combine(path, Path.GetFileName(source));

            if (Configuration.Watermark)
            {
                Model.WatermarkEnabled = Configuration.Watermark;
                Model.ShowEditWatermark = true;
            }
            else
            {
                // Without the configuration flag, an existing saved file still lets the user edit,
                // but with the watermark off.
                if (File.Exists(watermarkPath))
                {
                    Model.WatermarkEnabled = false;
                    Model.ShowEditWatermark = true;
                    Model.WatermarkSavedEnabled = true;
                }
                else
                {
                    Model.WatermarkEnabled = false;
                    Model.ShowEditWatermark = false;
                    Model.WatermarkSavedEnabled = false;
                }
            }

            // The jpg is copied into the game folder, overwriting any existing one, only when the
            // target folder has a jpg watermark and no png.
            if (!File.Exists(string.Concat(Configuration.GetTargetPath(), "\\Watermark.png")) && File.Exists(string.Concat(Configuration.GetTargetPath(), "\\Watermark.jpg")))
                File.Copy(string.Concat(Configuration.GetTargetPath(), "\\Watermark.jpg"), string.Concat(path, "\\Watermark.jpg"), true);
        }

        Model.Mapping = MappingHelper.Map<AppConfiguration, SellModel>(Configuration, Application);

        var isConnected = false;
        // The check runs on the thread pool and Wait blocks until it ends, so isConnected is final
        // before it is read. When offline, DynamicPricing keeps its mapped value.
        var result = Task.Run(async () => isConnected = await ConnectionHelper.CheckConnectionToNetwork(Constants.PRODUCTION_SERVICE_ENDPOINT));
        result.Wait();

        if (isConnected)
            Model.DynamicPricing = Application.Account.HasValue && Application.Account.Value.SaleStatus != (int)SaleStatus.Disable;

        if (Model.WatermarkImage == null)
            Model.WatermarkImage = _files.GetWatermark();

        // WhenAnyValue emits the current value at once, so IsInjectorEnabled overrides the
        // WatermarkEnabled set above, and it does so again on each later change.
        Garbage.Add(
            Application.System.Files.WhenAnyValue(x => x.IsInjectorEnabled).Subscribe(p =>
            {
                Model.WatermarkEnabled = p;
                Model.OnCommandChange();
            })
        ); 
    }

    /// <summary>
    /// Re-evaluated only when WatermarkEnabled changes; a change to EnableWatermark alone does not
    /// update the command.
    /// </summary>
    private IObservable<bool> OnEditCanExecute() => this.WhenPropertyChanged(x => x.Model.WatermarkEnabled).Select(x => x.Value && Model.EnableWatermark);

    private async Task OnEdit()
    {
		try
		{
			// If no helper connects within 30 seconds, the helper is killed on the UI thread and
			// the wait for the connection is cancelled.
			_cleanUpListener?.Dispose();
			_cleanUpListener = Observable.Timer(TimeSpan.FromSeconds(30))
										.ObserveOn(RxApp.MainThreadScheduler)
										.Subscribe(_ => CloseTransferHelper());

			// Accepts one inbound connection on a pipe named after the machine. The connection is
			// only awaited and no data is read.
			using var pipe = new NamedPipeServerStream($"{Environment.MachineName}-Watermark", PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);

			using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(30));
			await pipe.WaitForConnectionAsync(timeout.Token);
			// Disposed so the timer cannot fire and kill the helper later.
			_cleanUpListener?.Dispose();
			_cleanUpListener = null;

			var path = Path.Combine(Configuration.WatermarkDirectory, Application.Storage.Games.Current().Filename, "Watermark.png");

			// If no image is read from the helper's Watermark.png, the current image stays.
			Model.WatermarkImage = _files.GetWatermark(path, false) ?? Model.WatermarkImage;

			Model.OnCommandChange();
			Model.OnRefresh();
		}
		catch (IOException ex)
        {
			ex.LogError();
        }
		catch (OperationCanceledException)
        {
        }
		finally
        {
            // Runs after success, timeout and I/O failure alike, so the helper is killed whenever
            // editing ends.
            ConnectionHelper.KillWatermarkHelper();
        }
    }

	/// <summary>
	/// Maps the model into the configuration before saving, so dialog edits reach the configuration
	/// only here.
	/// </summary>
	public override Task Accept()
    {
        Model.Mapping = MappingHelper.Map<SellModel, AppConfiguration>(Model, Configuration);

		Configuration.Save();

		ChangeCurrentView<SalesViewModel>();

        return Task.CompletedTask;
	}

	public override void Cancel()
	{
		_cleanUpListener?.Dispose();

		base.Cancel();
	}

    public override void Dispose()
    {
        _cleanUpListener?.Dispose();
        _cleanUpListener = null;

        base.Dispose();
    }

	private void CloseTransferHelper() => ConnectionHelper.KillWatermarkHelper();
}
