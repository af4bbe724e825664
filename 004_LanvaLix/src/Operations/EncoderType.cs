/*
 * Identifies the kind of encoder by explicit number; zero means Unknown.
 */
namespace LanvaLix.Operations
{
    public enum EncoderType
    {
        Unknown = 0,
        Avermedia = 1,
        MineTech = 2,
        ElGato = 3
    }
}
