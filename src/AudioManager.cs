/*
 * Plays named sounds from a persistent singleton. Awake gives each Sound its own AudioSource on
 * this object, routed to one mixer group. Play then looks a Sound up by name and randomises its
 * volume and pitch before playing it.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : MonoBehaviour
{
    public static AudioManager inst;
    public AudioMixerGroup mixerGroup;
    public Sound[] sounds;

    void Awake()
    {
        if (inst != null)
        {
            Destroy(gameObject);
        }
        else
        {
            inst = this;
            DontDestroyOnLoad(gameObject);
        }

        foreach (Sound s in sounds)
        {
            s.source              = gameObject.AddComponent<AudioSource>();
            s.source.clip         = s.clip;
            s.source.loop         = s.loop;
            s.source.outputAudioMixerGroup = mixerGroup;
        }
    }

    public void Play(string sound, float pitch = 0)
    {
        Sound s = Array.Find(sounds, item => item.name == sound);

        if (s == null)
        {
            Debug.LogWarning("Sound: " + sound + " not found!");
            return;
        }

        // Variance is a fraction split evenly around the base: with volume 0.8 and variance 0.2,
        // the result lies between 0.72 and 0.88.
        s.source.volume = s.volume * (1f + UnityEngine.Random.Range(-s.volumeVariance / 2f, s.volumeVariance / 2f));
        // A pitch of 0, the default, means a random pitch around the Sound's own; any other value
        // is used as given.
        if (pitch == 0)
        {
            s.source.pitch = s.pitch * (1f + UnityEngine.Random.Range(-s.pitchVariance / 2f, s.pitchVariance / 2f));
        }
        else
        {
            s.source.pitch = pitch;
        }

        s.source.Play();
    }
    
    public void SwitchMute(bool mute)
    {
        AudioListener.pause = mute;
    }
}
