/*
 * Sends text overlay create, batch create, update, delete and image upload commands through a
 * client built per call with a token from the injected factory. When service-generated ids are
 * relied on, the ids the service returns are copied back onto the local data objects. Create,
 * Update and AddImage check their responses with ThrowIfFailedWhile; Delete does not.
 */
using Pelberia.Data.Commands;
using Pelberia.Data.Composition;
using Pelberia.Data.Entities;
using Pelberia.Client;
using LanvaLix;
using LanvaLix.Editor;

namespace Pelberia.Data.Web.Commands
{
    public class WebTextOverlaysCommands : ITextOverlaysCommands
    {
        private readonly Func<CancellationToken, ISynergyClient> _clientFactory;
        private readonly bool _relyOnServiceGeneratedIds;
        private readonly Func<CancellationToken, CancellationToken> _ctsFactory;

        public WebTextOverlaysCommands(Func<CancellationToken, ISynergyClient> clientFactory,
            bool relyOnServiceGeneratedIds,
            Func<CancellationToken, CancellationToken> ctsFactory)
        {
            _clientFactory = clientFactory;
            _relyOnServiceGeneratedIds = relyOnServiceGeneratedIds;
            _ctsFactory = ctsFactory;
        }

        public async Task Create(TextOverlayState textOverlay)
        {
            var cts = _ctsFactory(CancellationToken.None);
            var response = await _clientFactory(cts).Editor.TextOverlays.Create(textOverlay.Data, cts);
            response.ThrowIfFailedWhile("adding text overlay");

            if (_relyOnServiceGeneratedIds)
            {
                // The entity's id is overwritten with the one the service returned.
                textOverlay.Data.Id = response.Result;
            }
        }

        public async Task Create(IEnumerable<TextOverlayState> textOverlays)
        {
            // Null or empty input returns before any request is made.
            if (textOverlays == null || !textOverlays.Any())
            {
                return;
            }

            // The list holds the states' own Data objects, so the ids set below show up on the
            // states too.
            var newTextOverlays = textOverlays.Select(c => c.Data).ToList();

            var cts = _ctsFactory(CancellationToken.None);
            var response = await _clientFactory(cts).Editor.TextOverlays.Create(newTextOverlays, cts);
            response.ThrowIfFailedWhile("creating text overlays");

            if (_relyOnServiceGeneratedIds)
            {
                var generatedIds = response.Result.ToList();
                // Ids are assigned by position only when the service returned at least one per
                // overlay. For example, 3 overlays and 3 ids pair indexes 0 to 2, but 3 overlays
                // and 2 ids leave every id unchanged.
                if (newTextOverlays.Count <= generatedIds.Count)
                {
                    for (int i = 0; i < newTextOverlays.Count; ++i)
                    {
                        newTextOverlays[i].Id = generatedIds[i];
                    }
                }
            }
        }

        public async Task Update(TextOverlayState textOverlay)
        {
            var cts = _ctsFactory(CancellationToken.None);
            var response = await _clientFactory(cts).Editor.TextOverlays.Update(textOverlay.Data, cts);
            response.ThrowIfFailedWhile("updating text overlay");
        }
        
        public async Task Delete(string id)
        {
            var cts = _ctsFactory(CancellationToken.None);
             // The delete result is not checked.
             await _clientFactory(cts).Editor.TextOverlays.Delete(id, cts);
        }

        public async Task AddImage(ImageOverlayEntity imageOverlay)
        {
            // Wraps the image bytes in a memory stream without copying them.
            var Stream = new MemoryStream(imageOverlay.Data);

            Guid? overlayGuid = null;
            // An OverlayId that is null or not a GUID sends no overlay id, so "abc" gives null; a
            // valid GUID string is sent parsed.
            if (Guid.TryParse(imageOverlay.OverlayId ?? string.Empty, out var guid))
            {
                overlayGuid = guid;
            }

            var cts = _ctsFactory(CancellationToken.None);
            // Only the file-name part of FileName is sent, so "dir/img.png" sends "img.png".
            var response = await _clientFactory(cts).Editor.TextOverlays.AddImage(Path.GetFileName(imageOverlay.FileName),
                Stream, overlayGuid, cts);

            response.ThrowIfFailedWhile("adding image to text overlay");
            if (_relyOnServiceGeneratedIds)
            {
                // The value the service returns replaces OverlayId.
                imageOverlay.OverlayId = response.Result;
            }
        }
    }
}
