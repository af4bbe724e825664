/*
 * Per-sport context that sets up from an edit and its clips and enriches single clips.
 */
using Pelberia.Data;
using System.Collections.Generic;

namespace Pelberia.Editor.Services.Sport
{
    public interface ISportsContentContext
    {
        string Sport { get; }

        void Enrich(CustomerClipState clip);

        void Setup(CustomerEditState edit, IEnumerable<CustomerClipState> clips);
    }
}
