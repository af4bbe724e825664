using Pelberia.Data;
using Pelberia.Editor.Data.Model;
using System.Collections.Generic;
using Pelberia.Editor.Infrastructure.Extensions;

namespace Pelberia.Editor.Services.Sport
{
    /// <inheritdoc/>
    public abstract class SportsContentContextBase : ISportsContentContext
    {
        /// <inheritdoc/>
        public abstract string Sport { get; }

        /// <inheritdoc/>
        public abstract void Enrich(CustomerClipState clip);

        /// <inheritdoc/>
        public abstract void Setup(CustomerEditState edit, IEnumerable<CustomerClipState> clips);
    }
}
