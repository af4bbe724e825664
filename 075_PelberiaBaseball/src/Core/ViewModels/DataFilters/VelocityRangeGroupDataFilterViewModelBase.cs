/*
 * Base for velocity range-group filters that tracks the current velocity unit. When the unit
 * changes, it updates MeasureVelocity and then recomputes the filter state, so values shown in the
 * old unit are refreshed. Unlike the single-range base, this reaction is a fixed lambda rather
 * than a virtual method.
 */
namespace Pelberia.Baseball.Core.ViewModels.DataFilters
{
    using System;

    using ReactiveUI;

    using Services;

    using Pelberia.Baseball.Model;

    using ILocalizationStateProvider = Services.StateProvider.Localization.ILocalizationStateProvider;

    public abstract class VelocityRangeGroupDataFilterViewModelBase
        : RangeGroupDataFilterViewModelBase<double>
    {
        private readonly ILocalizationService _localizationService;
        private MeasureVelocity _measureVelocity;

        protected VelocityRangeGroupDataFilterViewModelBase(
            IDataFilterStateProvider stateProvider,
            ILocalizationStateProvider localizationStateProvider,
            ILocalizationService localizationService)
            : base(stateProvider)
        {
            if (localizationStateProvider is null)
                throw new ArgumentNullException(nameof(localizationStateProvider));

            if (localizationService is null)
                throw new ArgumentNullException(nameof(localizationService));

            this._localizationService = localizationService;
            this._measureVelocity = localizationService.MeasureVelocity;

            localizationStateProvider.CurrentMeasureVelocityChanged
                .Listen(
                    this,
                    () =>
                    {
                        // Order matters: the unit is updated before UpdateFilterState, so the
                        // state is computed with the new unit.
                        this.MeasureVelocity = localizationService.MeasureVelocity;
                        this.UpdateFilterState();
                    })
                .DisposeWith(this);
        }

        public MeasureVelocity MeasureVelocity
        {
            get => this._measureVelocity;
            private set => this.RaiseAndSetIfChanged(ref this._measureVelocity, value);
        }

        /// <summary>
        /// Resyncs the field without raising PropertyChanged and without calling UpdateFilterState.
        /// </summary>
        protected override void OnModelChanged()
        {
            base.OnModelChanged();

            this._measureVelocity = this._localizationService.MeasureVelocity;
        }
    }
}
