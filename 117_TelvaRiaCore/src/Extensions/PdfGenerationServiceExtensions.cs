/*
 * Times a PDF save and logs its duration together with the args' source and summary and the title.
 */
using System.Diagnostics;
using System.Reactive.Disposables;
using Serilog;
using TelvaRia.Core.Services.Printing;
using TelvaRia.Core.ViewModels.Printing;

namespace TelvaRia.Core.Extensions;

public static class PdfGenerationServiceExtensions
{
    public static async Task<bool> SaveToPdfWithLogging<TArgs>(this IPdfGenerationService<TArgs> generationService,
        string title, TArgs args, string path) where TArgs : IPdfArgs
    {
        // The using declaration disposes at method exit, after the awaited save. The timing
        // therefore covers the whole save and is logged even when SaveToPdf throws.
        using var _ = LogSaveToPdf(title, args);
        return await generationService.SaveToPdf(title, args, path);
    }

    private static IDisposable LogSaveToPdf<TArgs>(string title, TArgs args) where TArgs : IPdfArgs
    {
        var sw = new Stopwatch();
        sw.Start();

        return Disposable.Create(() =>
        {
            sw.Stop();
            Log.Information(
                "Saving PDF document, took {pdfSaveTimeMs} ms, source: {pdfSource}, summary: {pdfSummary}, title: {pdfTitle}.",
                sw.Elapsed.TotalMilliseconds, args.Source, args.Summary, title);
        });
    }
}
