/*
 * Extension methods that register feature-specific services on AppContainer and return the same
 * container so the calls can be chained. RegisterPdfComponents initialises the PDF platform first.
 * It then registers the PDF factory, the document builders, the generation services for tag
 * reports, leaderboards and multigame exports, their grid data and page builders, and the two
 * print views. RegisterModalsService registers the modals service and exposes it under a second,
 * internal interface.
 */
using Avalonia;
using Avalonia.Platform;
using TelvaRia.App.Services.Printing;
using TelvaRia.App.Views;
using TelvaRia.Core.Services;
using TelvaRia.Core.Services.Modals;
using TelvaRia.Core.Services.Printing;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels.DataPanel.Games;
using TelvaRia.Core.ViewModels.Leaderboards;
using TelvaRia.Core.ViewModels.Printing;
using TelvaRia.Core.ViewModels.Printing.Multigame;
using Pelberia.Pdf;
using Splat;

namespace TelvaRia.App.Utilities
{
    /*
     * Feature Registration Methods
     * These methods are responsible for registering services specific to a particular feature.
     */
    public static class FeatureRegistrationExtension
    {
        /// <summary>
        /// Within the chain, IPdfControlsFactory gets no implementation of its own: its factory
        /// resolves IMultigamePdfControlsFactory, so both interfaces are served by
        /// MultigamePdfControlsFactory. The two PDF grid data factories are registered per row view
        /// model type, one for tag report lines and one for leaderboard rows. The three
        /// IPdfGenerationService registrations are told apart only by their argument type.
        /// </summary>
        public static AppContainer RegisterPdfComponents(this AppContainer container) {
            PdfPlatform.Register();

            // The PDF factory comes from the Splat locator when the service is resolved, which is
            // after PdfPlatform.Register.
            container
                .RegisterService(_ => Locator.Current.GetService<IPdfFactory>())
                .RegisterService<IPdfRenderingService, PdfRenderingService>()
                .RegisterService<IPdfDocumentBuilder, PdfDocumentBuilder>()
                .RegisterService<IMultigamePdfDocumentBuilder, MultigamePdfDocumentBuilder>()
                .RegisterConstructorDependency<PdfDocumentSettings>()
                .RegisterService<IPdfGridDataFactory<TagReportLineViewModel>, PdfReportGridDataFactory>()
                .RegisterService<IPdfGenerationService<TagReportPdfArgs>, ReportPdfGenerationService>()
                .RegisterService<IPdfGenerationService<LeaderboardsPdfArgs>, LeaderboardsPdfGenerationService>()
                .RegisterService<ITaggingPdfPageBuilder, TaggingPdfPageBuilder>()
                .RegisterService<ITagsPdfBuildersFactory, TagsPdfBuildersFactory>()
                .RegisterService<IPdfGenerationService<MultigamePdfArgs>, MultigamePdfGenerationService>()
                .RegisterService<IPdfGridDataFactory<LeaderboardsRowViewModel>, PdfLeaderboardsGridDataFactory>()
                .RegisterService<IMultigamePdfBuildersFactory, MultigamePdfBuildersFactory>()
                .RegisterService<IMultigamePdfPageBuilder, MultigamePdfPageBuilder>()
                .RegisterService<IMultigamePdfPageContentFactory, MultigamePdfPageContentFactory>()
                .RegisterService<IMultigamePdfControlsFactory, MultigamePdfControlsFactory>()
                .RegisterService<IPdfControlsFactory>(c => c.GetInstance<IMultigamePdfControlsFactory>())
                .RegisterService<IMultigamePlayersPdfGridDataFactory, MultigamePlayersPdfGridDataFactory>()
                .RegisterService<IMultigameShotsPdfGridDataFactory, MultigameShotsPdfGridDataFactory>()
                .RegisterViewFor<PrintTagReportsViewModel, PrintTagReportsView>()
                .RegisterViewFor<PrintMultigameViewModel, PrintMultigameView>();

            return container;
        }

        public static AppContainer RegisterModalsService(this AppContainer container)
        {
            // IAppModalsServiceInternal resolves by casting the object that IAppModalsService
            // yields, so both interfaces share that one object. The cast throws
            // InvalidCastException when the resolved object does not implement the internal
            // interface.
            container
                .RegisterSingleton<IAppModalsService, AppModalsService>()
                .RegisterService<IAppModalsServiceInternal>(f => (IAppModalsServiceInternal)f.GetInstance<IAppModalsService>());

            return container;
        }
    }

}
