/*
 * Adds the two asset-based editor requests on top of the base service. Each builds a query string
 * from the given values, has UriConstructor form an absolute URI for the configured scheme and
 * action, and hands its text to the URL opener. The returned task is the opener's.
 */
using Pelberia.Client.Communication.Interfaces;
using System.Threading.Tasks;
using Pelberia.Client.Communication.Model;
using LanvaLix.Editor;
using Pelberia.Client.Communication.Services;
using System.Collections.Specialized;

namespace Pelberia.Client.Communication.Services
{
    public abstract class EditorCommunicationExtendedServiceBase : EditorCommunicationServiceBase, IEditorCommunicationExtendedService
    {
        /// <summary>
        /// A null serializer is passed through, and the base constructor replaces it with its
        /// default processor.
        /// </summary>
        public EditorCommunicationExtendedServiceBase(IOpenUrlService openUrlExecutor, ICommServiceDataSerializer dataSerializer, string uriScheme = Constants.UriScheme) : base(openUrlExecutor, dataSerializer, uriScheme: uriScheme) { }

        /// <summary>
        /// autoPlay is written as "True" or "False" through bool.ToString; a null
        /// expectedAppDataFolder is still assigned to its key.
        /// </summary>
        public Task SendCreateTeamSourceEdit(string assetId, string title, string sportId, string recordingSource, bool autoPlay, string expectedAppDataFolder = null)
        {
            var parameters = new NameValueCollection();
            parameters[Constants.QueryParameters.AssetId] = assetId;
            parameters[Constants.QueryParameters.AssetTitle] = title;
            parameters[Constants.QueryParameters.RecordingSource] = recordingSource;
            parameters[Constants.QueryParameters.AssetSportId] = sportId;
            parameters[Constants.QueryParameters.AssetAutoPlay] = autoPlay.ToString();
            parameters[Constants.QueryParameters.ExpectedAppDataFolder] = expectedAppDataFolder;
            var result = UriConstructor.ConstructAbsoluteUri(UriScheme, Constants.Actions.CreateTeamSourceEdit, parameters);
            return OpenUrlExecutor.OpenUrl(result.ToString());
        }

        /// <summary>
        /// Sends only the edit id, asset id, title and expected folder; no sport, recording source
        /// or autoplay flag.
        /// </summary>
        public Task SendAppendAssetToEdit(string editId, string assetId, string title, string expectedAppDataFolder = null)
        {
            var parameters = new NameValueCollection();
            parameters[Constants.QueryParameters.EditId] = editId;
            parameters[Constants.QueryParameters.AssetId] = assetId;
            parameters[Constants.QueryParameters.AssetTitle] = title;
            parameters[Constants.QueryParameters.ExpectedAppDataFolder] = expectedAppDataFolder;
            var result = UriConstructor.ConstructAbsoluteUri(UriScheme, Constants.Actions.AppendAssetToEdit, parameters);
            return OpenUrlExecutor.OpenUrl(result.ToString());
        }
    }
}
