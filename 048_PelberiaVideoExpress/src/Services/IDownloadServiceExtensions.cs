/*
 * Shorthand overloads for IDownloadService.Cancel. One wraps a single job ID in a one-element
 * array, and the other passes null to the array overload.
 */
using Pelberia.VideoExpress.Model;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Model.Models;

namespace Pelberia.VideoExpress.Services
{
    public static class IDownloadServiceExtensions
    {
        public static void Cancel(this IDownloadService s, int downloadJobID)
        {
            s.Cancel(new [] { downloadJobID });
        }

        public static void Cancel(this IDownloadService s)
        {
            s.Cancel(null);
        }
    }
}
