/*
 * Extends the common notification service with a message dialog that takes rich text, a caption,
 * an icon and custom button captions, returning a nullable integer.
 */
using Pelberia.Common.Services;
using Pelberia.VideoExpress.Text;
using System.Threading.Tasks;

namespace Pelberia.VideoExpress.Services
{
    public interface INotificationServiceEx : INotificationService
    {
        Task<int?> ShowCustomMessage(RichText text, string caption, MessageIcon icon, string[] buttonCaptions);
    }
}
