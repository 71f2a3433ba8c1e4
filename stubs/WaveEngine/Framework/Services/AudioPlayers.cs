// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using System;
using System.Collections.Generic;
using WaveEngine.Common;
using WaveEngine.Framework.Sound;

namespace WaveEngine.Framework.Services
{
    /// <summary>Plays music: accepts every call and keeps what it was told; plays nothing.</summary>
    public class MusicPlayer : Service
    {
        public bool IsMuted { get; set; }

        public bool IsRepeat { get; set; }

        public float Volume { get; set; }

        internal MusicInfo Current { get; private set; }

        public void Play(MusicInfo music)
        {
            this.Current = music;
        }

        public void Stop()
        {
            this.Current = null;
        }
    }

    /// <summary>Plays sounds: accepts every call and keeps what it was told; plays nothing.</summary>
    public class SoundPlayer : Service
    {
        private readonly List<SoundBank> banks = new List<SoundBank>();
        private readonly List<SoundInstance> playing = new List<SoundInstance>();

        public void RegisterSoundBank(SoundBank bank)
        {
            this.banks.Add(bank);
        }

        /// <summary>
        /// No registered bank is consulted and MaxConcurrentSounds limits nothing here, unlike the
        /// engine's sound banks, which cap the instances of their sounds.
        /// </summary>
        public SoundInstance Play(SoundInfo sound, float volume, bool loop)
        {
            var instance = new SoundInstance(sound, volume, loop);
            this.playing.RemoveAll(i => i.IsStopped);
            this.playing.Add(instance);
            return instance;
        }

        public void StopAllSounds()
        {
            foreach (SoundInstance instance in this.playing)
            {
                instance.Stop();
            }

            this.playing.Clear();
        }
    }
}

namespace WaveEngine.Framework.Sound
{
    public class SoundInfo
    {
        public SoundInfo(string path)
        {
            this.Path = path;
        }

        public string Path { get; private set; }
    }

    public class MusicInfo
    {
        public MusicInfo(string path)
        {
            this.Path = path;
        }

        public string Path { get; private set; }
    }

    public class SoundBank
    {
        private readonly List<SoundInfo> sounds = new List<SoundInfo>();

        public int MaxConcurrentSounds { get; set; }

        public void Add(SoundInfo sound)
        {
            this.sounds.Add(sound);
        }
    }

    /// <summary>A sound being "played" (silently) until stopped.</summary>
    public class SoundInstance
    {
        internal SoundInstance(SoundInfo sound, float volume, bool loop)
        {
            this.Sound = sound;
            this.Volume = volume;
            this.Loop = loop;
        }

        internal SoundInfo Sound { get; private set; }

        internal bool Loop { get; private set; }

        internal bool IsStopped { get; private set; }

        public float Volume { get; set; }

        public void Stop()
        {
            this.IsStopped = true;
        }
    }
}
