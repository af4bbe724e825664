/*
 * Names the button sets a message can show; OK, value zero, is the default.
 */
namespace Pelberia.Common.Services
{
    public enum MessageButtons
    {
        OK,
        OKCancel,
        AbortRetryIgnore,
        YesNoCancel,
        YesNo,
        RetryCancel
    }
}
