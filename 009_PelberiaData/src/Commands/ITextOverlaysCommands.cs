/*
 * Declares write operations on text overlays: create one or many, update one and delete by id. It
 * also declares adding an image overlay entity.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelberia.Data.Entities;
using Pelberia.Data.Queries;

namespace Pelberia.Data.Commands;

public interface ITextOverlaysCommands
{
    Task Create(TextOverlayState textOverlay);

    Task Create(IEnumerable<TextOverlayState> textOverlays);

    Task Update(TextOverlayState textOverlay);

    Task Delete(string id);

    Task AddImage(ImageOverlayEntity imageOverlay);
}
