/*
 * Base for dialog view models shown as separate windows. Position loading and saving go to the
 * dialog service's window position repository. Each call passes this window's persistence mode, a
 * shared storage prefix and a per-type name. The default mode None leaves
 * IsPersistingPositionEnabled false. The view listens for front-of-stack requests through an
 * event, and button clicks are recorded as telemetry activities.
 */
using System;
using System.Diagnostics;
using Pelberia.Client.Telemetry;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Model.Configuration;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Telemetry;

namespace Pelberia.Editor.ViewModel.Dialogs
{
    public abstract class WindowViewModel : DialogViewModel
    {
        public static readonly string PersistencePrefix = global::Pelberia.Editor.Model.Constants.Storage.ConfigurationWindowsPosition;

        public int MinHeight { get; set; }
        public int MinWidth { get; set; }
        public virtual void OnLoaded()
        {
        }

        public override bool UseKeyWhitelist => false;

        /// <summary>
        /// The default is the runtime type's full name, so every subclass gets its own stored
        /// position.
        /// </summary>
        public virtual string WindowPersistenceName => GetType().ToString();

        public virtual WindowPersistenceMode PersistenceMode => WindowPersistenceMode.None;

        /// <summary>
        /// Subclasses turn persistence on by overriding PersistenceMode with something other than
        /// None.
        /// </summary>
        public bool IsPersistingPositionEnabled => PersistenceMode != WindowPersistenceMode.None;

        public event Action BringWindowToFrontRequested;
        
        protected WindowViewModel(InfrastructureBroker infrastructureBroker, AppBroker appBroker) : base(infrastructureBroker, appBroker)
        {
        }

        public virtual WindowPositionInfo LoadPosition(string screensInfo)
        {
            return DialogService.WindowPositionRepository.LoadPosition(screensInfo, PersistenceMode, PersistencePrefix, WindowPersistenceName);
        }

        public virtual bool SavePosition(WindowPositionInfo config, string screensInfo)
        {
            return DialogService.WindowPositionRepository.SavePosition(config, screensInfo, PersistenceMode, PersistencePrefix, WindowPersistenceName);
        }

        public void BringToFrontRequest()
        {
            // Nothing happens when no view is subscribed.
            BringWindowToFrontRequested?.Invoke();
        }

        public void TraceButtonClicked(string name)
        {
            // The activity may be null, and the null-conditional calls below allow for that;
            // disposal at method end stops the activity.
            using var activity = OpenTelemetryClient.Instance.StartActivity(Keys.Activities.App.ButtonClicked);
            activity?.SetTag(Keys.Properties.Description, name);
            activity?.SetStatus(ActivityStatusCode.Ok);
        }
    }
}
