/*
 * Declares a player document whose Name, FirstName and LastName are separately settable strings.
 */
namespace Pelberia.Baseball.DataContracts.Sport
{
    public interface IPlayer : IDocument
    {
        string Name { get; set; }
        string FirstName { get; set; }
        string LastName { get; set; }
    }
} //Player
