// ReSharper disable once CheckNamespace
namespace Pelberia.Editor
{
    using Pelberia.Client;
    using Pelberia.Client.Controls.Tagging.Hierarchy;
    using Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;
    using Pelberia.Client.Controls.TextOverlay.ViewModels;
    using Pelberia.Data;
    using Pelberia.Data.Queries;
    using Pelberia.Editor.Infrastructure.Composition;
    using Pelberia.Editor.Services.Interfaces;
    using Pelberia.Editor.Services.Sports;
    using Pelberia.Editor.Services.TextOverlay;
    using Pelberia.Editor.ViewModel;
    using Pelberia.Editor.ViewModel.Interfaces;
    using Pelberia.Editor.ViewModel.Services.Configuration;
    using Pelberia.Editor.ViewModel.Services.HotKeys;
    using Pelberia.Editor.ViewModel.Services.Reporting;
    using Pelberia.Editor.ViewModel.Services.Tagging;
    using Pelberia.Editor.ViewModel.Tools;
    using Pelberia.Editor.ViewModel.ViewModel.Panels.ShotChart.Adapters;
    using Pelberia.Editor.Infrastructure.Services.Media.Local;

    /// <summary>
    /// Container setup for view model internal interventions; callers run it on their container
    /// during composition.
    /// </summary>
    public static class ViewModelDependencyInjectionExtensions
    {
        /// <summary>
        /// An extension on IDependencyInjectionContainer, so it is called as
        /// container.RegisterViewModelInternalInterventions().
        /// </summary>
        public static void RegisterViewModelInternalInterventions(this IDependencyInjectionContainer container)
        {
            // Maps IInternalIntervention to ResetDefaultHotkeysInternalIntervention through the
            // container's singleton registration, so resolving the interface yields that type.
            container.RegisterSingleton<IInternalIntervention, ResetDefaultHotkeysInternalIntervention>();
        }
    }
}
