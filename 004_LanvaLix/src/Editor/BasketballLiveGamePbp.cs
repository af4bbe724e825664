/*
 * One live-clip play-by-play entry with two player references and a description, built on
 * DocumentRef.
 */
using Newtonsoft.Json;

namespace LanvaLix.Editor
{
    public class BasketballLiveGamePbp : DocumentRef
    {
        public BasicMonikerRef PrimaryPlayer { get; set; }
        public BasicMonikerRef SecondaryPlayer { get; set; }
        public string Description { get; set; }
    }
}
