/*
 * Sends edits to the editor by building a URI for the OpenEdit action, either from an edit id or
 * from a serialized edit and its clips, and passing its text to the injected URL opener. The
 * serializer, opener and scheme are fixed at construction. Subclasses supply the install check.
 */
using Pelberia.Client.Communication.Interfaces;
using System;
using System.Threading.Tasks;
using Pelberia.Client.Communication.Model;
using LanvaLix.Editor;
using System.Collections.Generic;
using Pelberia.Client.Communication.Services;
using System.Collections.Specialized;

namespace Pelberia.Client.Communication.Services
{
    public abstract class EditorCommunicationServiceBase : IEditorCommunicationService
    {
        private readonly ICommServiceDataSerializer _dataSerializer;

        protected string UriScheme { get; private set; }
        protected IOpenUrlService OpenUrlExecutor { get; private set; }

        /// <summary>
        /// The opener is required and throws ArgumentNullException when missing; a missing
        /// serializer falls back to a new EditorCommServiceDataProcessor.
        /// </summary>
        public EditorCommunicationServiceBase(IOpenUrlService openUrlExecutor, ICommServiceDataSerializer dataSerializer = null, string uriScheme = Constants.UriScheme)
        {
            _dataSerializer = dataSerializer ?? new EditorCommServiceDataProcessor();
            OpenUrlExecutor = openUrlExecutor ?? throw new ArgumentNullException(nameof(openUrlExecutor));
            UriScheme = uriScheme;
        }

        /// <summary>
        /// Only the edit id goes into the query string, so the editor must already know that edit.
        /// </summary>
        public Task SendEditAsync(string editId)
        {
            var parameters = new NameValueCollection();
            parameters[Constants.QueryParameters.EditId] = editId;
            var result = UriConstructor.ConstructAbsoluteUri(UriScheme, Constants.Actions.OpenEdit, parameters);
            return OpenUrlExecutor.OpenUrl(result.ToString());
        }
        /// <summary>
        /// Serializes first, so a failure in serialization is thrown here, before any URL is
        /// opened.
        /// </summary>
        public Task SendEditAsync(LanvaLix.Editor.CustomerEdit edit, IEnumerable<LanvaLix.Editor.CustomerClip> clips = null)
        {
            var file = _dataSerializer.Serialize(edit, clips);
            var parameters = new NameValueCollection();
            parameters[Constants.QueryParameters.File] = file;
            var result = UriConstructor.ConstructAbsoluteUri(UriScheme, Constants.Actions.OpenEdit, parameters);
            return OpenUrlExecutor.OpenUrl(result.ToString());
        }

        /// <summary>
        /// Each concrete service decides how installation is detected.
        /// </summary>
        public abstract bool IsApplicationInstalled();
    }
}
