using TelvaRia.App.Services.Printing;

namespace TelvaRia.App.Extensions;

public static class PrintGridBuilderExtensions
{
    /// <summary>
    /// Lets a conditional step stay inside a fluent builder chain; the callback runs only when the
    /// condition is true.
    /// </summary>
    public static PrintGridBuilder<T> When<T>(
        this PrintGridBuilder<T> builder,
        bool condition,
        Func<PrintGridBuilder<T>, PrintGridBuilder<T>> callback) 
    {
        return condition ? callback(builder) : builder;
    }
}
