/*
 * Holds two fixed id strings named for baseball and softball.
 */
namespace Pelberia.Baseball.Model
{
    public static class Constants
    {
        public const string BaseballId = "570aaedc46c5d11de0f8c0bd";

        public const string SoftballId = "5e1fac20b57e1521c892accb";
    }
}
