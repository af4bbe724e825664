using System.Threading.Tasks;
using BelvoTo.InternalBackend;
using TMPro;
using UnityEngine;

namespace BelvoTo.ContentSystem.Viewers
{
    /// <summary>A viewer of content kept as a JSON file (a procedure): it reads the file, unpacks it and shows its title.</summary>
    public class GenericJsonViewer : ContentViewerBase
    {
        [SerializeField] protected TMP_Text _text;

        protected string _json;

        public override async Task<(bool, SynergyHttpError)> LoadContentAsync()
        {
            string json = null;
            var path = await GetLocalFilePath();
            if (path != null && System.IO.File.Exists(path))
            {
                json = await System.IO.File.ReadAllTextAsync(path);
            }
            if (json == null)
            {
                return (false, new SynergyHttpError(System.Net.HttpStatusCode.NotFound, $"Could not read {_fileName}"));
            }
            await UnpackJson(json);
            return await ContentLoaded();
        }

        protected virtual Task UnpackJson(string jsonStr)
        {
            _json = jsonStr;
            return Task.CompletedTask;
        }

        /// <summary>The content is unpacked: the viewer shows its name.</summary>
        protected virtual Task<(bool, SynergyHttpError)> ContentLoaded()
        {
            if (_text != null)
            {
                _text.text = _fileName;
            }
            return Task.FromResult((true, (SynergyHttpError)null));
        }
    }
}
