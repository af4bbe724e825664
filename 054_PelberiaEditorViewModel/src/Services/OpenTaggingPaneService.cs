/*
 * Opens the tagging pane by getting the control panel view model from the container and running
 * its tag command with the given parameters.
 */
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.ViewModel.Media;
using System.Windows.Input;

namespace Pelberia.Editor.ViewModel.Services
{
    public class OpenTaggingPaneService : IOpenTaggingPaneService
    {
        private readonly IDependencyInjectionContainer _dependencyInjectionContainer;

        public OpenTaggingPaneService(IDependencyInjectionContainer dependencyInjectionContainer)
        {
            _dependencyInjectionContainer = dependencyInjectionContainer;
        }

        public void OpenTaggingPane(OpenTaggingParameters parameters)
        {
            // If the container does not return a ControlPanelViewModel, the request is dropped
            // with no error.
            if (_dependencyInjectionContainer.GetService(typeof(ControlPanelViewModel)) is not ControlPanelViewModel vm)
            {
                return;
            }

            vm.TagCommand.Execute(parameters);
        }
    }
}
