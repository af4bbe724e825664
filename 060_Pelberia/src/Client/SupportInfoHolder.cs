/*
 * Holds support contact details as public string constants.
 */
namespace Pelberia.Client;

public static class SupportInfoHolder
{
    public const string Telephone = "1-800-555-0100";
    public const string Email = "support@vendor.example";
}
