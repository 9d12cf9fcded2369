using UnityEngine;

/// <summary>
/// One sound configured in AudioManager, played through its own source.
/// </summary>
[System.Serializable]
public class Sound
{
    public string name;
    public AudioClip[] clips;
    [Range(0f, 1f)]
    public float volume = 1f;
    public float pitch = 1f;
    public bool loop;
    [Tooltip("Keeps playing when the active scene changes")]
    public bool persistent;
    [Tooltip("Only played for the racer of this client")]
    public bool clientOnly;
    [Tooltip("Played at half volume for other racers")]
    public bool nonClientDucking;

    [HideInInspector]
    public AudioSource source;

    /// <summary>
    /// One of the clips, picked at random; null when there are none.
    /// </summary>
    public AudioClip GetClip()
    {
        if (clips == null || clips.Length == 0)
        {
            return null;
        }
        return clips[Random.Range(0, clips.Length)];
    }
}
