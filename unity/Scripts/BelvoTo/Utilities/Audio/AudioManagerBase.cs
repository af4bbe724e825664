using UnityEngine;

namespace BelvoTo.Utilities.Audio
{
    /// <summary>
    /// Plays the app's short sounds (UI and equipment sounds) where they happen: each on an audio source of its
    /// own at the given place, removed once the clip has played.
    /// </summary>
    public class AudioManagerBase : MonoBehaviour
    {
        /// <summary>Starts the clip at the transform's position; the returned source can still be adjusted (volume).</summary>
        public AudioSource PlayClip(AudioClip clip, Transform at)
        {
            var player = new GameObject("Sound " + (clip != null ? clip.name : ""));
            player.transform.SetParent(transform, false);
            if (at != null) player.transform.position = at.position;
            AudioSource source = player.AddComponent<AudioSource>();
            source.clip = clip;
            source.spatialBlend = 1f;
            source.Play();
            Destroy(player, clip != null ? clip.length : 0f);
            return source;
        }
    }
}
