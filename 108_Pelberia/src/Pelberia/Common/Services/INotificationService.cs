/*
 * Declares two cancellable asynchronous message dialogs, differing in how buttons are chosen.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Common.Services
{
    public interface INotificationService
    {
        /// <summary>
        /// Uses a fixed MessageButtons set, OK by default, and returns a nullable bool.
        /// </summary>
        Task<bool?> ShowMessage(string text, string caption = "", MessageButtons buttons = MessageButtons.OK, MessageIcon icon = MessageIcon.None,
            IReadOnlyList<string> buttonCaptions = null, IReadOnlyList<string> buttonToolTips = null, CancellationToken cancellation = default);

        /// <summary>
        /// Takes button captions directly and returns a nullable int.
        /// </summary>
        Task<int?> ShowMessage(string text, string caption, MessageIcon icon, IReadOnlyList<string> buttonCaptions, IReadOnlyList<string> buttonToolTips = null, CancellationToken cancellation = default);
    }
}
