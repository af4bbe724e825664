/*
 * Builds SimpleValuesFacetsService instances, each bound to one method of the simple values
 * provider. Every call resolves the provider from the Splat resolver and returns a new service, so
 * nothing is cached here.
 */
using Splat;
using TelvaRia.Model.Services;
using TelvaRia.Data.Services.Facets;

namespace TelvaRia.Data.Services.Facets {

    public class SimpleValuesFacetsServiceFactory {

        private readonly IReadonlyDependencyResolver _dependencyResolver;

        public SimpleValuesFacetsServiceFactory(IReadonlyDependencyResolver dependencyResolver) {
            _dependencyResolver = dependencyResolver;
        }

        public IFilterFacetsService GetDefenseFacetsService() {
            return GetFacetsService(dp => dp.GetDefenseItems());
        }

        public IFilterFacetsService GetDoubleTrapFacetsService() {
            return GetFacetsService(dp => dp.GetDoubleTrapItems());
        }

        public IFilterFacetsService GetOutOfBoundsTypesFacetsService() {
            return GetFacetsService(dp => dp.GetOutOfBoundsTypes());
        }

        public IFilterFacetsService GetShotDistancesFacetsService() {
            return GetFacetsService(dp => dp.GetShotDistances());
        }

        public IFilterFacetsService GetShotResultsFacetsService() {
            return GetFacetsService(dp => dp.GetShotResults());
        }

        public IFilterFacetsService GetShotTypesFacetsService() {
            return GetFacetsService(dp => dp.GetShotTypes());
        }

        private IFilterFacetsService GetFacetsService(Func<ISimpleValuesDataProvider, IEnumerable<object>> facetsSourceFactory) {
            // A new service is returned on every call, with the provider resolved again each time.
            return new SimpleValuesFacetsService(GetFromContainer<ISimpleValuesDataProvider>(), facetsSourceFactory);
        }

        private T GetFromContainer<T>() {
            // The ! only silences the nullable warning; it adds no check at run time.
            return (T)_dependencyResolver.GetService(typeof(T))!;
        }

    }

}
