using UnityEngine;

/// <summary>
/// Plays sounds and music on the AudioSource a caller passes in.
/// </summary>
public class MusicAndSound
{
    private static MusicAndSound instance;

    public static MusicAndSound Instance()
    {
        if (instance == null)
        {
            instance = new MusicAndSound();
        }
        return instance;
    }

    /// <summary>
    /// A one-shot, so several sounds on one source overlap. A missing source or clip plays nothing.
    /// </summary>
    public void PlaySound(AudioSource source, AudioClip clip)
    {
        if (source == null || clip == null)
        {
            return;
        }
        source.PlayOneShot(clip);
    }

    /// <summary>
    /// Replaces the source's clip and starts it.
    /// </summary>
    public void PlayMusic(AudioSource source, AudioClip clip, bool loop)
    {
        if (source == null)
        {
            return;
        }
        source.clip = clip;
        source.loop = loop;
        source.Play();
    }
}
