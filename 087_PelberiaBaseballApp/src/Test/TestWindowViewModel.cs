/*
 * View model for a developer test window that opens other windows, forces a garbage collection,
 * and pushes two settings into the configuration provider resolved from AppContainer. UseRealData
 * chooses DataMode.Real or DataMode.Fake. SelectedSport is stored in a private DevConfig and,
 * through a WhenAnyValue subscription, sets IsBaseball on the shared configuration and refreshes
 * the main window title. The constructor wires every command handler and applies the initial state
 * for both settings.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using ReactiveUI;
using Pelberia.Baseball.Configuration;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Data;
using Pelberia.Common;

namespace Pelberia.Baseball.App.Test
{
    public sealed class TestWindowViewModel : ViewModelBase
    {
        private string _tt;
        public Control my;

        /// <summary>
        /// Holds the sport index for this window, separate from the shared configuration, and reads
        /// and writes it through the base Get and Set helpers.
        /// </summary>
        sealed class DevConfig : ConfigurationProviderBase
        {
            public override string CurrentAppVersion { get => AppVersion.Current.AsVersion.ToString(); }

            public int SportIndex { get => Get<int>(0); set => Set(value); }

            public DevConfig() : base("")
            {
            }
        }
        public string Version { get; }

        private readonly ReactiveCommand<object> _showMainWindowCommand = ReactiveCommandOld.Create();
        private readonly ReactiveCommand<object> _showBaseControlsWindowCommand = ReactiveCommandOld.Create();
        private readonly ReactiveCommand<object> _showHMGridTestCommand = ReactiveCommandOld.Create();
        private readonly ReactiveCommand<object> _testWebCommand = ReactiveCommandOld.Create();
        public ReactiveCommand<object> GCCollectCommand { get; } = ReactiveCommandOld.Create();

        private bool _useRealData = true;
        private readonly DevConfig _devConfig = new DevConfig();

        public TestWindowViewModel() : base()
        {
            Version = AppVersion.Current.ToVersionTitleFull;

            _showMainWindowCommand.Subscribe(v =>
            {
                new MainWindow().Show();
            });

            _showBaseControlsWindowCommand.Subscribe(v =>
            {
            });

            _showHMGridTestCommand.Subscribe(v =>
            {
                // The command parameter is compared as a string: "Pitch" opens HMGridTestWindow,
                // and any other value, null included, opens SprayHMGridTestWindow.
                if (v as string == "Pitch")
                    new Windows.HMGridTestWindow().Show();
                else
                    new SprayHMGridTestWindow().Show();
            });

            _testWebCommand.Subscribe(o =>
            {
                TestWebClient();
            });

            // Writes the initial UseRealData value (true, so DataMode.Real) into the shared
            // configuration, because the setter only does this when the value changes.
            OnUseRealDataChanged();

            GCCollectCommand.Subscribe(_ =>
            {
                // Collects first, then blocks until the finalizers queued by that collection have
                // run.
                GC.Collect();
                GC.WaitForPendingFinalizers();
            });

            // The self-assignment writes the stored index back to DevConfig and raises
            // PropertyChanged for SelectedSport.
            SelectedSport = SelectedSport;

            var config = AppContainer.Current.GetInstance<IConfigurationProvider>();
            // Index 1 sets IsBaseball to false, and any other index sets it to true; for example,
            // 0 sets it to true.
            this.WhenAnyValue(c => c.SelectedSport).Subscribe(v =>
            {
                config.IsBaseball = v != 1;
                // The main window can be null, so the title is updated only when one exists.
                var mainWindow = Application.Current.MainWindow();
                if (mainWindow != null)
                    mainWindow.Title = AppVersion.Current.ToVersionTitle;
            });
        }

        void TestPdf2()
        {
        }

        void TestPdf()
        {
        }

        async Task TestWebClient()
        {
            try
            {
                TestPdf();
                TestPdf2();
            }
            catch (Exception)
            {

            }
        }

        public string TestString
        {
            get => _tt; set
            {
                this.RaiseAndSetIfChanged(ref _tt, value);
            }
        }

        private void OnUseRealDataChanged()
        {
            var config = AppContainer.Current.GetInstance<IConfigurationProvider>();
            config.DataMode = UseRealData ? DataMode.Real : DataMode.Fake;
        }

        public ICommand ShowMainWindowCommand => _showMainWindowCommand;
        public ICommand ShowBaseControlsWindowCommand => _showBaseControlsWindowCommand;
        public ICommand ShowHMGridTestCommand => _showHMGridTestCommand;
        public ICommand TestWebCommand => _testWebCommand;

        public bool UseRealData
        {
            get => _useRealData;
            set
            {
                // Only a real change raises the notification and rewrites DataMode.
                if (_useRealData != value)
                {
                    _useRealData = value;
                    this.RaisePropertyChanged(nameof(UseRealData));
                    OnUseRealDataChanged();
                }
            }
        }

        public int SelectedSport
        {
            get => _devConfig.SportIndex;
            set
            {
                // There is no equality check, so every assignment raises PropertyChanged, even
                // when the value is unchanged.
                _devConfig.SportIndex = value;
                this.RaisePropertyChanged(nameof(SelectedSport));
            }
        }
    }
}
