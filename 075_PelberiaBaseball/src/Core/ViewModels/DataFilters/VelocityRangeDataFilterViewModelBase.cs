/*
 * Base for velocity range filters that exposes the current velocity unit as a bindable property.
 * The unit is read from the localization service at construction, again whenever the model
 * changes, and again on each unit-change notification.
 */
namespace Pelberia.Baseball.Core.ViewModels.DataFilters
{
    using System;

    using ReactiveUI;

    using Services;

    using Pelberia.Baseball.Model;

    using ILocalizationStateProvider = Services.StateProvider.Localization.ILocalizationStateProvider;

    public abstract class VelocityRangeDataFilterViewModelBase
        : RangeDataFilterViewModelBase<double>
    {
        private readonly ILocalizationService _localizationService;
        /// <summary>
        /// Mirrors the localization service's unit. It can be written without notification in
        /// OnModelChanged.
        /// </summary>
        private MeasureVelocity _measureVelocity;

        protected VelocityRangeDataFilterViewModelBase(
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
                .Listen(this, this.OnMeasureVelocityChanged)
                .DisposeWith(this);
        }

        public MeasureVelocity MeasureVelocity
        {
            get => this._measureVelocity;
            private set => this.RaiseAndSetIfChanged(ref this._measureVelocity, value);
        }

        /// <summary>
        /// Re-reads the unit straight into the field, so no PropertyChanged is raised for
        /// MeasureVelocity here.
        /// </summary>
        protected override void OnModelChanged()
        {
            base.OnModelChanged();

            this._measureVelocity = this._localizationService.MeasureVelocity;
        }

        /// <summary>
        /// Raises PropertyChanged only if the unit really differs. Overrides should call this to
        /// keep MeasureVelocity current.
        /// </summary>
        protected virtual void OnMeasureVelocityChanged()
        {
            this.MeasureVelocity = this._localizationService.MeasureVelocity;
        }
    }
}
