/*
 * Folds any number of values, in order, into one hash via System.HashCode; changing the order
 * changes the result.
 */
namespace Pelberia;

public static class HashCodeGenerator
{
    // Generate hash code combining multiple values
    public static int CombineMany(params object[] values)
    {
        var hashcode = new HashCode();
        foreach (var value in values)
        {
            hashcode.Add(value);
        }

        return hashcode.ToHashCode();
    }
}
