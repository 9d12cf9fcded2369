/*
 * Keeps one instance, reached through a static field, that plays named sounds for the game. In
 * Awake, each Sound gets its own AudioSource on this object and is indexed by name. Play and Stop
 * calls look up the name and return silently when it is missing. Overloads that take a PlayerInfo
 * skip clientOnly sounds for players whose isClient is false. Sounds not marked persistent are
 * stopped on every active-scene change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Set in the inspector; each entry's name becomes its lookup key in soundsDictionary.
    /// </summary>
    public Sound[] sounds;
    /// <summary>
    /// Built only in Awake, and only when sounds is set; every lookup below assumes it exists.
    /// </summary>
    private Dictionary<string, Sound> soundsDictionary;

    /// <summary>
    /// Set by the first instance to wake; later copies never replace it.
    /// </summary>
    public static AudioManager instance;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // A duplicate removes only this component and returns, so it neither persists nor adds
            // AudioSources.
            Destroy(this);
            return;
        }

        // Keeps this object and the AudioSources added to it alive across scene loads.
        DontDestroyOnLoad(gameObject);

        if (sounds != null)
        {
            soundsDictionary = new Dictionary<string, Sound>(sounds.Length);
            foreach (var sound in sounds)
            {
                sound.source = gameObject.AddComponent<AudioSource>();
                ConfigSource(sound.source, sound);
                // Dictionary.Add throws on a repeated key, so every Sound needs a distinct name.
                soundsDictionary.Add(sound.name, sound);
            }
        }
    }

    private void Start()
    {
        // Only the surviving instance reaches this, because a duplicate removes itself in Awake;
        // OnDestroy unhooks the handler.
        SceneManager.activeSceneChanged += MuteNonPersistent;
    }

    public void PlayMenuTheme()
    {
        if (!soundsDictionary.TryGetValue("MenuMusic", out Sound sound))
        {
            return;
        }
        // Skips an already playing theme, so calling this on every return to the menu does not
        // restart the music.
        if (!sound.source.isPlaying)
        {
            ConfigSource(sound.source, sound);
            sound.source.Play();
        }
    }

    public void StopMenuTheme()
    {
        if (!soundsDictionary.TryGetValue("MenuMusic", out Sound sound))
        {
            return;
        }
        sound.source.Stop();
    }

    private void OnDestroy()
    {
        SceneManager.activeSceneChanged -= MuteNonPersistent;
    }

    private void MuteNonPersistent(Scene prev, Scene next)
    {
        // Stops only each Sound's own source; sources handed in by callers through the Play
        // overloads are not touched.
        for (int i = 0; i < sounds.Length; i++)
        {
            if (!sounds[i].persistent)
            {
                sounds[i].source.Stop();
            }
        }
    }

    /// <summary>
    /// Copies clip, volume, pitch and loop from the Sound; other source settings such as position
    /// or spatial blend stay as they were.
    /// </summary>
    private void ConfigSource(AudioSource source, Sound sound)
    {
        source.clip = sound.GetClip();
        source.volume = sound.volume;
        source.pitch = sound.pitch;
        source.loop = sound.loop;
    }

    // Generic Play function (2D, not affected by distance)
    public void Play(string name)
    {
        if (!soundsDictionary.TryGetValue(name, out Sound sound))
        {
            return;
        }
        ConfigSource(sound.source, sound);
        sound.source.Play();
    }

    // Random pitch between a range of pitch
    public void PlayRandomPitch(string name, float minPitch, float maxPitch)
    {
        if (!soundsDictionary.TryGetValue(name, out Sound sound))
        {
            return;
        }
        ConfigSource(sound.source, sound);
        // Replaces the pitch that ConfigSource set. Random.Range with floats can return either
        // bound, so passing 1.2 and 1.2 gives a fixed pitch of 1.2.
        sound.source.pitch = UnityEngine.Random.Range(minPitch, maxPitch);
        sound.source.Play();
    }

    // Play function with 2D or 3D distance sound calculation option
    public void Play(string name, AudioSource source)
    {
        if (!soundsDictionary.TryGetValue(name, out Sound sound))
        {
            return;
        }
        // The caller's source gets this Sound's clip, and its own spatial settings decide whether
        // it sounds 2D or 3D.
        ConfigSource(source, sound);
        source.Play();
    }
    
    public void Play(string name, PlayerInfo player)
    {
        if (!soundsDictionary.TryGetValue(name, out Sound sound))
        {
            return;
        }
        // A clientOnly sound stays silent for a player whose isClient is false.
        if (sound.clientOnly && !player.isClient)
        {
            return;
        }
        ConfigSource(sound.source, sound);
        sound.source.Play();
    }

    public void Stop(string name)
    {
        if (!soundsDictionary.TryGetValue(name, out Sound sound))
        {
            return;
        }
        sound.source.Stop();
    }

    public void Stop(string name, PlayerInfo player)
    {
        if (!soundsDictionary.TryGetValue(name, out Sound sound))
        {
            return;
        }
        if (sound.clientOnly && !player.isClient)
        {
            return;
        }
        sound.source.Stop();
    }

    public void Play(string name, AudioSource source, PlayerInfo player)
    {
        if (!soundsDictionary.TryGetValue(name, out Sound sound))
        {
            return;
        }
        if (sound.clientOnly && !player.isClient)
        {
            return;
        }
        ConfigSource(source, sound);
        if (sound.nonClientDucking && !player.isClient)
        {
            // Applied after ConfigSource, so it halves the configured value: 0.8 becomes 0.4. The
            // next configure of this source restores it.
            source.volume *= 0.5f;
        }
        source.Play();
    }
}
