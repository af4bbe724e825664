/*
 * Two entity kinds by which offline state entries are queried and deleted.
 */
namespace LanvaLix.Local
{
    public enum OfflineStateEntityType
    {
        Game,
        PracticeSession
    }
}
