/*
 * Two choices for number input validation: override or prompt.
 */
namespace TelvaRia.App.Views.Shared;

public enum NumberInputValidationMode
{
    Override,
    Prompt
}
