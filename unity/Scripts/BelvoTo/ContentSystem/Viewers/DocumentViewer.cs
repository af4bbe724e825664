using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using BelvoTo.InternalBackend;
using TMPro;
using UnityEngine;

namespace BelvoTo.ContentSystem.Viewers
{
    /// <summary>
    /// A viewer of a document (PDF): it reads the document's pages and shows which page is open;
    /// the user turns its pages. The pages' pictures come from the platform's PDF renderer, which
    /// this app does not carry, so the page shows its number only.
    /// </summary>
    public class DocumentViewer : Base2DViewer
    {
        [SerializeField] private TMP_Text _pageText;

        public int PageCount { get; private set; }
        public int CurrentPage { get; private set; }

        public override async Task<(bool, SynergyHttpError)> LoadContentAsync()
        {
            var path = await GetLocalFilePath();
            if (path == null || !File.Exists(path))
            {
                return (false, new SynergyHttpError(System.Net.HttpStatusCode.NotFound, $"Could not find {_fileName}"));
            }
            var text = Encoding.Latin1.GetString(await File.ReadAllBytesAsync(path));
            if (!text.StartsWith("%PDF"))
            {
                return (false, new SynergyHttpError(System.Net.HttpStatusCode.UnsupportedMediaType, $"{_fileName} is not a PDF document"));
            }
            PageCount = Regex.Matches(text, @"/Type\s*/Page(?!s)").Count;
            CurrentPage = PageCount > 0 ? 1 : 0;
            ShowPage();
            return (true, null);
        }

        public void NextPage()
        {
            CurrentPage = Mathf.Min(PageCount, CurrentPage + 1);
            ShowPage();
        }

        public void PreviousPage()
        {
            CurrentPage = Mathf.Max(PageCount > 0 ? 1 : 0, CurrentPage - 1);
            ShowPage();
        }

        private void ShowPage()
        {
            if (_pageText != null)
            {
                _pageText.text = $"{_fileName}: page {CurrentPage} of {PageCount}";
            }
        }
    }
}
