/*
 * An attribute with two flags: IsCached defaults to true and AllowDispose to false.
 */
namespace TelvaRia.Core.ViewModels;

public class CacheableViewModelAttribute : Attribute
{
    public bool IsCached { get; set; } = true;
    public bool AllowDispose { get; set; }
}
