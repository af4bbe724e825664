using System.Threading.Tasks;
using BelvoTo.InternalBackend;
using TMPro;
using UnityEngine;

namespace BelvoTo.ContentSystem.Viewers
{
    /// <summary>
    /// The built-in text viewer (a note the wrist menu spawns): a flat panel showing its file's text, with nothing
    /// to download.
    /// </summary>
    public class TextViewer : ContentViewerBase
    {
        [SerializeField] private TMP_Text _text;

        public override Task<(bool, SynergyHttpError)> LoadContentAsync()
        {
            if (_text != null)
            {
                _text.text = _fileInfo?.Payload ?? "";
            }
            return Task.FromResult((true, (SynergyHttpError)null));
        }
    }
}
