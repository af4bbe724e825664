/*
 * Drives the camera-angle data filter page. Navigating to the page records the current filter
 * mode, so Apply turns on when the filter is valid and either the model has changed or the mode
 * now differs from the recorded one. The nested record turns a camera angle into its display name.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Linq;
using ReactiveUI;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Resources.Core;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters
{
    public sealed class CameraAngleFilterViewModel : DataFilterViewModelBase
    {
        private CameraAngleFilter.CameraAngleFilterMode _initialFilterMode;

        public CameraAngleFilterViewModel(IDataFilterStateProvider stateProvider)
            : base(stateProvider)
        {
        }

        /// <summary>
        /// Raised through RaiseAndSetIfChanged so the WhenAnyValue in
        /// CreateCanApplyFilterObservable sees each new recorded mode.
        /// </summary>
        private CameraAngleFilter.CameraAngleFilterMode InitialFilterMode
        {
            get => _initialFilterMode;
            set => this.RaiseAndSetIfChanged(ref _initialFilterMode, value);
        }

        internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.CameraAngle;

        protected override IObservable<bool> CreateCanApplyFilterObservable()
        {
            // Apply needs a valid filter plus a change. For example, if the mode was Or on arrival
            // and the user picks And with nothing else changed, IsChanged is false but the modes
            // differ, so Apply is enabled.
            return this.WhenAnyValue(
                vm => vm.Filter.IsValid,
                vm => vm.Model.IsChanged,
                vm => vm.InitialFilterMode,
                vm => vm.Model.CameraAngleFilter.FilterMode)
                .Select(values => values.Item1 && (values.Item2 || values.Item3 != values.Item4));
        }

        /// <summary>
        /// Reset stays enabled while any selection exists or the mode is anything but the default Or.
        /// </summary>
        protected override IObservable<bool> CreateCanResetFilterObservable()
        {
            return this.WhenAnyValue(vm => vm.Filter.IsEmpty, vm => vm.Model.CameraAngleFilter.FilterMode)
                .Select(values => !values.Item1 || values.Item2 != CameraAngleFilter.CameraAngleFilterMode.Or);
        }

        internal override void OnNavigated(DataFilterMenuItem menuItem)
        {
            // Recorded on each arrival, so a mode switch counts as a change only relative to what
            // was in effect when the page opened.
            InitialFilterMode = Model.CameraAngleFilter.FilterMode;
            base.OnNavigated(menuItem);
        }

        /// <summary>
        /// One camera angle of the filter's check boxes, named as <see cref="AngleNames"/> names it.
        /// </summary>
        public readonly record struct CameraAngleFilterItem(VideoCameraAngle Angle)
        {
            /// <summary>
            /// Reads the static property on AngleNames whose name matches the enum value. If no
            /// such property exists or it holds no string, the enum name itself is shown.
            /// </summary>
            public string FacetName() => typeof(AngleNames).GetProperty(Angle.ToString())?.GetValue(null) as string ?? Angle.ToString();
        }
    }
}
