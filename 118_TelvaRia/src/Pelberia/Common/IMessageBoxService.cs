/*
 * Declares an asynchronous message box whose task yields a nullable bool.
 */
namespace Pelberia.Common
{
    using System.Threading.Tasks;
    using Common.Services;

    public interface IMessageBoxService
    {
        Task< bool? > ShowMessage(string caption, string text, MessageButtons buttons = MessageButtons.OK);
        /// <summary>
        /// Each custom button is a caption paired with its nullable bool value, passed inline as a
        /// params array.
        /// </summary>
        Task<bool?> ShowCustomMessage(string caption, string text, params (string Caption, bool? Value)[] buttons);
    }

}
