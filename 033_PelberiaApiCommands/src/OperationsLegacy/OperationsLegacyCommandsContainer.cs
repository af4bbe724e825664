/*
 * Collects the legacy operations command objects for viewing file uploads, upload jobs, web data
 * import, basketball auto-ingest and game utilities into one IOperationsLegacyCommandsContainer.
 * The Basketball namespace is imported as well as OperationsLegacy, so types from either resolve
 * without qualification. Each property is get-only and set once by the constructor.
 */
using Pelberia.Api.Commands.Basketball;
using Pelberia.Api.Commands.OperationsLegacy;

namespace Pelberia.Api.Commands.OperationsLegacy
{
    /// <summary>
    /// <include file='../Commands.Common/client-docs.xml' path='docs/container[@name="OperationsLegacyCommandsContainer"]/*'/>
    /// </summary>
    public class OperationsLegacyCommandsContainer : IOperationsLegacyCommandsContainer
    {
        /// <inheritdoc/>
        public IViewFileUploadCommands ViewFileUploadCommands { get; }

        /// <inheritdoc/>
        public IUploadJobsCommands UploadJobsCommands { get; }

        /// <inheritdoc/>
        public IWebDataImporterCommands WebDataImporterCommands { get; }

        /// <inheritdoc/>
        public IBasketballAutoIngestCommands BasketballAutoIngestCommands { get; }

        /// <summary>
        /// The constructor sets GameUtilsCommands like the other members.
        /// </summary>
        public IGameUtilsCommands GameUtilsCommands { get; }

        /// <summary>
        /// Five arguments, stored in declaration order with no null checks.
        /// </summary>
        public OperationsLegacyCommandsContainer(IViewFileUploadCommands viewFileUploadCommands,
            IUploadJobsCommands uploadJobsCommands,
            IWebDataImporterCommands webDataImporterCommands,
            IBasketballAutoIngestCommands basketballAutoIngestCommands,
            IGameUtilsCommands gameUtilsCommands)
        {
            ViewFileUploadCommands = viewFileUploadCommands;
            UploadJobsCommands = uploadJobsCommands;
            WebDataImporterCommands = webDataImporterCommands;
            BasketballAutoIngestCommands = basketballAutoIngestCommands;
            GameUtilsCommands = gameUtilsCommands;
        }
    }
}
