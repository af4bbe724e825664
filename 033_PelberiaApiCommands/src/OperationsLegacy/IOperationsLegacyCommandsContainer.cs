/*
 * Groups the legacy operations command interfaces behind get-only properties: file view, upload
 * jobs, web data import, basketball auto-ingest and game utilities.
 */
namespace Pelberia.Api.Commands.OperationsLegacy
{
    /// <summary>
    /// None of the properties has a setter; callers only read the instances the implementation
    /// supplies.
    /// </summary>
    public interface IOperationsLegacyCommandsContainer
    {
        IViewFileUploadCommands ViewFileUploadCommands { get; }

        IUploadJobsCommands UploadJobsCommands { get; }

        IWebDataImporterCommands WebDataImporterCommands { get; }

        IBasketballAutoIngestCommands BasketballAutoIngestCommands { get; }

        IGameUtilsCommands GameUtilsCommands { get; }
    }
}
