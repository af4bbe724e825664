/*
 * Progress states of game video, from Unknown (0) up to Done (3).
 */
namespace Pelberia.Video.Express.Models
{
    public enum GameVideoStatus
    {
        Unknown,
        Scheduled,
        InProgress,
        Done,
    }
}
