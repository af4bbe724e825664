/*
 * Core sports content: names its sport, lists tag-based property names, extends from a host, and
 * refreshes.
 */
using Pelberia.Editor.Model;

namespace Pelberia.Editor.Services.Sport
{
    public interface ISportsContent : IPlaylistViewColumnSelectorSource
    {
        string Sport { get; }

        string[] TagBasedPropertyNames { get; }

        void Extend(ISportsContentHost dataHost);

        void Refresh();
    }
}
