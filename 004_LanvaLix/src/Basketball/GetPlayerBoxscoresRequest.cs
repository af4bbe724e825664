/*
 * Request carrying the ids of the games whose player boxscores are asked for.
 */
namespace LanvaLix.Basketball
{
    public class GetPlayerBoxscoresRequest
    {
        public string[] GameIds { get; set; }
    }
}
