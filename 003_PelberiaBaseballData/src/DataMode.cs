/*
 * Lists two data modes, Real and Fake.
 */
namespace Pelberia.Baseball.Data
{
    public enum DataMode
    {
        Real,
        Fake
    }
}
