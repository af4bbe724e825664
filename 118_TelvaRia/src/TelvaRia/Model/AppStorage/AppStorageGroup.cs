/*
 * Mutable group record whose ParentGroupId links it to another group's Id.
 */
namespace TelvaRia.Model.AppStorage;

public class AppStorageGroup
{
    public string Id { get; set; }

    public string ParentGroupId { get; set; }

    public string Name { get; set; }
}
