/*
 * Converts a velocity range facet's values between their stored form and the user's current
 * velocity unit. It also keeps the facet model's unit in step with the localization settings. The
 * unit is pushed into the model once at construction and again on every change notification, until
 * this view model is disposed.
 */
namespace Pelberia.Baseball.Core.ViewModels.DataFilters
{
    using System;

    using Services;

    using Pelberia.Baseball.Model.DataFilters;

    using ILocalizationStateProvider = Services.StateProvider.Localization.ILocalizationStateProvider;

    public sealed class VelocityFacetViewModel
        : DoubleRangeFacetViewModel
    {
        private readonly ILocalizationService _localization;

        public VelocityFacetViewModel(
            ILocalizationService localization,
            ILocalizationStateProvider localizationStateProvider,
            RangeFilterFacet<double> model)
            : base(model)
        {
            ArgumentNullException.ThrowIfNull(localization);
            ArgumentNullException.ThrowIfNull(localizationStateProvider);

            this._localization = localization;

            this.UpdateModelVelocityUnit();

            localizationStateProvider.CurrentMeasureVelocityChanged
                .Listen(this, this.UpdateModelVelocityUnit)
                .DisposeWith(this);
        }

        /// <summary>
        /// Stored value to the current display unit.
        /// </summary>
        protected override double LocalizeValue(double value)
            => this._localization.GetVelocityInCurrentUnit(value, false, 0);

        /// <summary>
        /// Reverse of LocalizeValue, used when a value entered in the display unit goes back into
        /// the model.
        /// </summary>
        protected override double LocalizeValueBack(double value)
            => _localization.LocalizeVelocityReverse(value);

        /// <summary>
        /// Only models that are VelocityRangeFilterFacet carry a unit; other facet types are left
        /// untouched.
        /// </summary>
        private void UpdateModelVelocityUnit()
        {
            if (Model is VelocityRangeFilterFacet velocityRange)
                velocityRange.CurrentMeasureVelocity = _localization.MeasureVelocity;
        }
    }
}
