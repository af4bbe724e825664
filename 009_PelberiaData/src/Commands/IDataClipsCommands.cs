/*
 * Declares the write operations on customer clips: creating one or many, creating an image slide
 * from a name and a stream, batch update, deletion by id, reordering within an edit and setting
 * the flagged state.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Pelberia.Data.Queries;

namespace Pelberia.Data.Commands;

public interface IDataClipsCommands
{
    Task Create(CustomerClipState clip);

    Task Create(IEnumerable<CustomerClipState> clips);

    Task CreateImageSlide(CustomerClipState clip, string fullName, Stream imageData);

    Task Update(IEnumerable<CustomerClipState> clips);

    Task Delete(IEnumerable<string> clipIds);

    Task Reorder(string editId, IDictionary<string, uint> clipsOrder);

    Task SetIsFlagged(IEnumerable<CustomerClipState> clips, bool isFlagged);
}
