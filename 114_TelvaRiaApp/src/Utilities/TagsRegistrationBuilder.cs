/*
 * Queues tag view model registrations and then adds them to the app's LightInject container. Each
 * entry records a view model type. It may also record a facets service, given as a type or as a
 * factory, plus a filter model type and that model's registration key. Register then registers
 * every view model as a concrete type, and for entries that are not view-model-only it adds an
 * IFilterFacetsService and an IDataFilter under the model key. Entries are processed in the order
 * they were added.
 */
using LightInject;
using TelvaRia.Core.ViewModels.Tags;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.Extensions;
using Pelberia.Common;

namespace TelvaRia.App.Utilities
{
    public class TagRegistrationEntry
    {
        public TagRegistrationEntry(Type viewModelType)
            :
            this(viewModelType, (Type?)null, null, null)
        {
            // Set after the chained constructor runs, because that constructor leaves this flag
            // false.
            ViewModelOnly = true;
        }

        public TagRegistrationEntry(
            Type viewModelType,
            Type? facetsServiceType,
            Type? modelType,
            string? modelKey)
        {
            ViewModelType = viewModelType;
            FacetsServiceType = facetsServiceType;
            ModelType = modelType;
            ModelKey = modelKey;
        }

        public TagRegistrationEntry(
            Type viewModelType,
            Func<IFilterFacetsService> facetsServiceFactory,
            Type? modelType,
            string? modelKey)
        {
            ViewModelType = viewModelType;
            FacetsServiceFactory = facetsServiceFactory;
            ModelType = modelType;
            ModelKey = modelKey;
        }

        public bool ViewModelOnly { get; }

        public Type ViewModelType { get; }

        public Type? FacetsServiceType { get; }

        public Func<IFilterFacetsService>? FacetsServiceFactory { get; }

        public Type? ModelType { get; }

        public string? ModelKey { get; }
    }

    public class TagsRegistrationBuilder
    {
        private readonly AppContainer _appContainer;
        private readonly List<TagRegistrationEntry> _registrationTypes = new();

        public TagsRegistrationBuilder(AppContainer appContainer)
        {
            _appContainer = appContainer;
        }

        public void Register()
        {
            foreach (var registration in _registrationTypes)
            {
                // Every entry registers its view model, including those that carry no filter.
                _appContainer.Container.Register(registration.ViewModelType);

                // View-model-only entries have no key, model or facets service, so they stop here.
                if (registration.ViewModelOnly)
                {
                    continue;
                }

                if (registration.FacetsServiceType is not null)
                {
                    _appContainer.Container.Register(typeof(IFilterFacetsService),
                            registration.FacetsServiceType,
                            registration.ModelKey);
                }
                else
                {
                    // The service type is inferred as IFilterFacetsService from the factory's
                    // return type, and the factory is called each time the container builds that
                    // service.
                    _appContainer.Container.Register(_ => registration.FacetsServiceFactory!.Invoke(), registration.ModelKey);
                }

                // ModelType is set whenever ViewModelOnly is false, because both filter overloads
                // of AddViewModel pass typeof(TFilterModel).
                _appContainer.Container.Register(typeof(IDataFilter), registration.ModelType!, registration.ModelKey);
            }
        }

        public TagsRegistrationBuilder AddViewModel<TTagsViewModel, TFilterFacetsService, TFilterModel>()
            where TTagsViewModel : ViewModelBase, ITagsViewModel<TFilterModel>
            where TFilterModel : IDataFilter
        {
            // The key links the facets service registration to the filter registration for the
            // same model.
            var modelKey = typeof(TFilterModel).GetFilterRegistrationKey();
            var entry = new TagRegistrationEntry(typeof(TTagsViewModel), typeof(TFilterFacetsService), typeof(TFilterModel), modelKey);
            _registrationTypes.Add(entry);

            return this;
        }

        public TagsRegistrationBuilder AddViewModel<TTagsViewModel, TFilterModel>(
            Func<IFilterFacetsService> facetsServiceFactory)
            where TTagsViewModel : ViewModelBase, ITagsViewModel<TFilterModel>
            where TFilterModel : IDataFilter
        {
            var modelKey = typeof(TFilterModel).GetFilterRegistrationKey();
            var entry = new TagRegistrationEntry(typeof(TTagsViewModel), facetsServiceFactory, typeof(TFilterModel), modelKey);
            _registrationTypes.Add(entry);

            return this;
        }

        /// <summary>
        /// Registers only the view model, for tags that have no filter model or facets service.
        /// </summary>
        public TagsRegistrationBuilder AddViewModel<TTagsViewModel>()
            where TTagsViewModel : ViewModelBase
        {
            var entry = new TagRegistrationEntry(typeof(TTagsViewModel));

            _registrationTypes.Add(entry);

            return this;
        }
    }
}
