using System.Collections.Generic;
using UnityEngine;

namespace Drakkar
{
    /// <summary>A sound as set in the inspector: its clip, whether it loops, and its kind. True when it has a clip.</summary>
    [System.Serializable]
    public class SoundFX
    {
        public enum TYPE { MUSIC, SOUND, AMBIENCE }

        public AudioClip Clip;
        public bool Loop;
        public TYPE Type = TYPE.SOUND;

        public static implicit operator bool(SoundFX sound)
        {
            return !ReferenceEquals(sound, null) && sound.Clip != null;
        }
    }

    /// <summary>
    /// Plays sounds through numbered channels, one AudioSource each on the owner (a channel past the
    /// count given is added when first used). PlaySound puts a sound on a channel in place of what
    /// played there; AddSound plays it once over it. A channel sounds at its own volume (SetVolume)
    /// times the volume of its sound's type (SetTypeVolume, shared by every manager).
    /// </summary>
    public class AudioManager
    {
        private class Channel
        {
            public AudioSource Source;
            public float Volume = 1f;
            public SoundFX.TYPE Type = SoundFX.TYPE.SOUND;

            public void Apply()
            {
                Source.volume = Volume * typeVolume[(int)Type];
            }
        }

        private static readonly float[] typeVolume = { 1f, 1f, 1f };
        private static readonly List<AudioManager> managers = new List<AudioManager>();

        private readonly GameObject owner;
        private readonly List<Channel> channels = new List<Channel>();

        public AudioManager(GameObject owner, int channels = 1)
        {
            this.owner = owner;
            Get(channels - 1);
            managers.Add(this);
        }

        public void PlaySound(SoundFX sound, int channel = 0)
        {
            if (!sound) return;
            Channel c = Set(channel, sound);
            c.Source.clip = sound.Clip;
            c.Source.loop = sound.Loop;
            c.Source.Play();
        }

        public void AddSound(SoundFX sound, int channel = 0)
        {
            if (!sound) return;
            Set(channel, sound).Source.PlayOneShot(sound.Clip);
        }

        /// <summary>Plays one of the sounds, picked at random; nothing when there are none.</summary>
        public void PlayRandomSound(SoundFX[] sounds, int channel = 0)
        {
            if (sounds == null || sounds.Length == 0) return;
            PlaySound(sounds[Random.Range(0, sounds.Length)], channel);
        }

        public void SetVolume(int channel, float volume)
        {
            Channel c = Get(channel);
            c.Volume = volume;
            c.Apply();
        }

        public void StopSound(int channel)
        {
            Get(channel).Source.Stop();
        }

        /// <summary>Sets the volume of every sound of a type, playing or to come, in every manager.</summary>
        public static void SetTypeVolume(SoundFX.TYPE type, float volume)
        {
            typeVolume[(int)type] = volume;
            managers.RemoveAll(m => m.owner == null);
            foreach (AudioManager m in managers)
            {
                foreach (Channel c in m.channels) c.Apply();
            }
        }

        private Channel Set(int channel, SoundFX sound)
        {
            Channel c = Get(channel);
            c.Type = sound.Type;
            c.Apply();
            return c;
        }

        private Channel Get(int channel)
        {
            while (channels.Count <= channel)
            {
                Channel c = new Channel { Source = owner.AddComponent<AudioSource>() };
                c.Apply();
                channels.Add(c);
            }
            return channels[channel];
        }
    }
}
