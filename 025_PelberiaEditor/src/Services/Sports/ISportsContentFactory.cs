/*
 * Two factories return a sports content adapter or context, looked up by sport name or as a
 * default.
 */
using Pelberia.Editor.Services.Sport;

namespace Pelberia.Editor.Services.Sports
{
    public interface ISportsContentAdapterFactory
    {
        ISportsContentAdapter GetDefault();
        ISportsContentAdapter GetBySport(string sport);
    }

    public interface ISportsContentContextFactory
    {
        ISportsContentContext GetDefault();
        ISportsContentContext GetBySport(string sport);
    }
}
