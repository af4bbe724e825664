/*
 * Processes or refreshes one clip, or processes a whole edit, for a named sport.
 */
using Pelberia.Data;

namespace Pelberia.Editor.Services.Sports
{
    public interface ISportsContentAdapter
    {
        string Sport { get; }

        void Process(CustomerClipState clip);

        void Refresh(CustomerClipState clip);

        void Process(CustomerEditState edit);
    }
}
