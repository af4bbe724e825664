/*
 * Holds a zoom value that two commands change in fixed steps, each enabled according to the value
 * and its upper bound.
 */
using System.Reactive;
using System.Reactive.Linq;
using System.Windows.Input;
using ReactiveUI;
using Pelberia.Common;

namespace Pelberia.Baseball.Core.ViewModels
{
    public sealed class ZoomViewModel : ViewModelBase
    {
        private const int ZoomStep = 10;
        private readonly ReactiveCommand<Unit> _decreaseZoomCommand;
        private readonly ReactiveCommand<Unit> _increaseZoomCommand;
        /// <summary>
        /// Starting at 50 with steps of 10, five increases reach MaxZoom of 100 and five decreases
        /// reach 0, where the matching command becomes disabled.
        /// </summary>
        private double _zoom = 50;

        internal ZoomViewModel()
        {
            // Decrease is enabled while Zoom is above 0, and increase while it is below MaxZoom;
            // both are checked again on every change.
            _decreaseZoomCommand = ReactiveCommandFactory.Create(
                this.WhenAnyValue(vm => vm.Zoom)
                    .Select(value => value > 0),
                () => { Zoom -= ZoomStep; });
            _increaseZoomCommand = ReactiveCommandFactory.Create(
                this.WhenAnyValue(vm => vm.Zoom, vm => vm.MaxZoom)
                    .Select(values => values.Item1 < values.Item2),
                () => { Zoom += ZoomStep; });
        }

        public double Zoom
        {
            get => _zoom;
            set => this.RaiseAndSetIfChanged(ref _zoom, value);
        }

        public double MaxZoom => 100;
        public ICommand DecreaseZoomCommand => _decreaseZoomCommand;
        public ICommand IncreaseZoomCommand => _increaseZoomCommand;
    }
}
