/*
 * Base class for services that export PDFs. ExecuteWithExceptionHandling runs an export action
 * through the message box service's file-error handling. It supplies one message for a file that
 * cannot be written and one for a general failure, and returns the Task<bool> that the service
 * produces. GetPdfDocumentMetadata builds fixed document metadata stamped with the local current
 * time.
 */
using Avalonia;
using Pelberia.Common;
using TelvaRia.Core.Extensions;
using Pelberia.Pdf;

namespace TelvaRia.App.Services.Printing;

public abstract class PdfGenerationServiceBase
{
    private readonly IMessageBoxService _messageBoxService;

    public PdfGenerationServiceBase(IMessageBoxService messageBoxService)
    {
        _messageBoxService = messageBoxService;
    }

    protected Task<bool> ExecuteWithExceptionHandling(Action action)
    {
        return _messageBoxService.ExecuteAndHandleFileErrors(action,
            "Pdf could not be saved. The file may be read-only or another application may be using it.",
            "Failed to export to Pdf.");
    }

    protected static PdfDocumentMetadata GetPdfDocumentMetadata()
    {
        // The clock is read once, so Creation and Modified hold the same value.
        var dateTimeCreation = DateTime.Now;

        var metadata = new PdfDocumentMetadata
        {
            Author = "Northwind Analytics",
            Creation = dateTimeCreation,
            Creator = "Northwind Analytics",
            Keywords = "Northwind Analytics, Basketball",
            Modified = dateTimeCreation,
            Producer = "Northwind Analytics",
            Subject = "Basketball Report PDF",
            Title = "Basketball Report"
        };

        return metadata;
    }
}
