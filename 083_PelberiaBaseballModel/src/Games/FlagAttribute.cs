/*
 * Defines a marker attribute with no members, usable only within this assembly.
 */
namespace Pelberia.Baseball.Model.Games
{
    class FlagAttribute : System.Attribute
    {
        public FlagAttribute()
        {
        }
    }
}
