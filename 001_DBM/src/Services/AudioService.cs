/*
 * Wraps the engine's music and sound players: one sound bank for effects, a repeating music track,
 * reference-counted looping effects, and a short dip in music volume while a sting plays.
 * Initialize must run first, then LoadAllSounds fills the shared sounds array that every play call
 * indexes by the enum's numeric value. Looping effects are tracked in two dictionaries keyed by
 * SfxLoop that are added and removed together. Update drives the fade that PlayWithMusicFade
 * starts, so the service must be updated each frame for the music volume to recover.
 */
using static DBM.Resources.Audio;
using System;
using System.Collections.Generic;
using WaveEngine.Adapter;
using WaveEngine.Common;
using WaveEngine.Common.Math;
using WaveEngine.Extensions.Resources;
using WaveEngine.Framework.Services;
using WaveEngine.Framework.Sound;

namespace DBM.Services
{
    /// <summary>
    /// Service that encapsulate a sound player and a music player.
    /// </summary>
    public class AudioService : UpdatableService
    {
        #region Fields

        /// <summary>
        /// Length in seconds of the ramp back to full music volume after a sting; it is also the
        /// divisor in Update's interpolation.
        /// </summary>
        private const float MUSIC_FADEIN_SECONDS = 2f;

        private float musicVolume = 0.5f;
        private float soundVolume = 1f;
        
        private bool muteSFX = false;

        /// <summary>
        /// One slot per effect across Sfx, SfxSting and SfxLoop, indexed by Convert.ToInt32 of the
        /// enum value; every slot is null until LoadAllSounds runs.
        /// </summary>
        private SoundInfo[] sounds;
        private SoundBank soundsBank;
        private Music? currentMusic;

        /// <summary>
        /// The single running instance for each active loop; its keys match
        /// playLoopedSoundRequests. A value can be null when the player returned no instance.
        /// </summary>
        private Dictionary<SfxLoop, SoundInstance> uniqueLoopedSounds;
        /// <summary>
        /// Number of outstanding PlayLoopSound calls per loop; StopLoopSound stops the sound only
        /// when this count reaches zero.
        /// </summary>
        private Dictionary<SfxLoop, int> playLoopedSoundRequests;

        private MusicPlayer musicPlayer;
        private SoundPlayer soundPlayer;

        /// <summary>
        /// Remaining fade time, where zero means no fade is running. PlayWithMusicFade sets it and
        /// Update counts it down.
        /// </summary>
        private TimeSpan musicFadeTimer;
        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Gets or sets the volume music.
        /// </summary>
        /// <value>The volume music.</value>
        public float MusicVolume
        {
            get
            {
                return musicVolume;
            }

            set
            {
                musicVolume = value;
                // Applied to the player at once; a fade in progress uses the new value as its
                // target from the next Update.
                SetMusicVolume(value);
            }
        }

        /// <summary>
        /// Gets or sets the volume sound.
        /// </summary>
        /// <value>The volume sound.</value>
        public float SoundVolume
        {
            get
            {
                return soundVolume;
            }

            set
            {
                // Read only when a sound starts or when MuteSFX is set, so changing it leaves
                // sounds that are already playing at their old volume.
                soundVolume = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="AudioService"/> is muted music.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if muted music; otherwise, <c>false</c>.
        /// </value>
        public bool MuteMusic
        {
            get
            {
                return this.musicPlayer.IsMuted;
            }

            set
            {
                this.musicPlayer.IsMuted = value;
            }
        }

        public bool MuteSFX
        {
            get
            {
                return muteSFX;
            }

            set
            {
                muteSFX = value;

                // Loops are the only effects kept by reference, so they are the only ones muted or
                // unmuted in place; one-shot effects already playing are not changed.
                foreach(SoundInstance loopSound in uniqueLoopedSounds.Values)
                {
                    loopSound.Volume = muteSFX? 0f : this.SoundVolume;
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Initializes this instance.
        /// </summary>
        protected override void Initialize()
        {
            this.musicPlayer = WaveServices.MusicPlayer;
            this.soundPlayer = WaveServices.SoundPlayer;

            this.soundsBank = new SoundBank();
            // Caps simultaneous effects from this bank at 10.
            this.soundsBank.MaxConcurrentSounds = 10;

            this.soundPlayer.RegisterSoundBank(this.soundsBank);

            // The array is sized as the sum of the three enum lengths, so their numeric values
            // must be distinct across the three enums and fall below that total. With 5, 2 and 3
            // members, the values must cover 0 to 9 without overlap, or Load overwrites a slot or
            // indexes out of range.
            int soundCount = Enum.GetValues(typeof(Sfx)).Length + 
                              Enum.GetValues(typeof(SfxSting)).Length + 
                              Enum.GetValues(typeof(SfxLoop)).Length;            

            this.sounds = new SoundInfo[soundCount];
            
            this.uniqueLoopedSounds = new Dictionary<SfxLoop, SoundInstance>();
            this.playLoopedSoundRequests = new Dictionary<SfxLoop, int>();
        }

        private void Load(Enum sound, ref SoundInfo[] array)
        {
            // Uses the same index rule as InternalPlaySound, so each sound is stored in and played
            // from the same slot.
            int position = Convert.ToInt32(sound);
            SoundInfo info = new SoundInfo(ResourceManager.GetResourcePath(sound));
            array[position] = info;
            this.soundsBank.Add(array[position]);
        }

        /// <summary>
        /// Loads all sounds.
        /// </summary>
        public void LoadAllSounds()
        {
            foreach (Sfx sound in Enum.GetValues(typeof(Sfx)))
            {
                this.Load(sound, ref this.sounds);
            }

            foreach (SfxSting sound in Enum.GetValues(typeof(SfxSting)))
            {
                this.Load(sound, ref this.sounds);
            }
            
            foreach (SfxLoop sound in Enum.GetValues(typeof(SfxLoop)))
            {
                this.Load(sound, ref this.sounds);
            }
        }

        /// <summary>
        /// Calls for a loop that is not active are ignored. Two PlayLoopSound calls followed by one
        /// Stop leave the count at 1 and the sound playing; a second Stop stops it and removes both
        /// dictionary entries.
        /// </summary>
        public void StopLoopSound(SfxLoop sound)
        {
            if (playLoopedSoundRequests.ContainsKey(sound))
            {
                int requests = playLoopedSoundRequests[sound];
                requests = Math.Max(0, requests - 1);

                playLoopedSoundRequests[sound] = requests;

                if (requests == 0)
                {
                    SoundInstance loopSound = uniqueLoopedSounds[sound];
                    if (loopSound != null)
                    {
                        loopSound.Stop();
                    }
                    uniqueLoopedSounds.Remove(sound);
                    playLoopedSoundRequests.Remove(sound);
                }
            }
        }

        /// <summary>
        /// Plays a specific sound.
        /// </summary>
        /// <param name="sound">The sound.</param>
        /// <param name="loop">if set to <c>true</c> [loop].</param>
        public void Play(Sfx sound, bool loop = false)
        {
            if (!muteSFX) { 
                this.InternalPlaySound(sound, loop);
            }
        }

        public void PlayWithMusicFade(SfxSting sound)
        {
            if (!muteSFX)
            {
                // Music dips only when both music and effects are audible. A MusicVolume of 0.5
                // drops to 0.25 at once, and Update brings it back over two seconds. A second
                // sting during a fade restarts the timer.
                if (!this.MuteMusic && this.MusicVolume > 0 && !this.MuteSFX && this.SoundVolume > 0)
                {
                    SetMusicVolume(this.MusicVolume * 0.5f);
                    this.musicFadeTimer = TimeSpan.FromSeconds(MUSIC_FADEIN_SECONDS);
                }

                this.InternalPlaySound(sound, false);
            }
        }

        /// <summary>
        /// Only the first request starts a sound; later ones only raise the count. The entry starts
        /// at 0 so that the shared increment below makes it 1. Muting does not stop a loop from
        /// starting; InternalPlaySound starts it at volume 0.
        /// </summary>
        public void PlayLoopSound(SfxLoop sound)
        {
            if (!playLoopedSoundRequests.ContainsKey(sound))
            {
                SoundInstance loopingSound = this.InternalPlaySound(sound, true);
                uniqueLoopedSounds.Add(sound, loopingSound);
                playLoopedSoundRequests.Add(sound, 0);
            }

            int requests = playLoopedSoundRequests[sound];
            playLoopedSoundRequests[sound] = ++requests;
        }

        private SoundInstance InternalPlaySound( Enum sound, bool loop )
        {
            int position = Convert.ToInt32(sound);
            // Needs LoadAllSounds to have filled the slot. The player's result may be null; it is
            // passed on to callers unchanged.
            var result = this.soundPlayer.Play(this.sounds[position], 1f, loop);
            if (result != null)
            {
                result.Volume = muteSFX ? 0f : this.SoundVolume;
            }
            return result;
        }

        /// <summary>
        /// Plays the specified music.
        /// </summary>
        /// <param name="music">The music.</param>
        public void Play(Music music)
        {
            this.musicPlayer.IsRepeat = true;

            // The track restarts only when a different one is requested, so asking for the current
            // track leaves it playing; volume and repeat are still reset.
            if (!currentMusic.HasValue || currentMusic != music)
            {
                currentMusic = music;
                MusicInfo info = new MusicInfo(ResourceManager.GetResourcePath(music));
                this.musicPlayer.Play(info);
            }

            // This overwrites any lowered volume from a fade in progress; Update then continues
            // the ramp on its next tick.
            this.musicPlayer.Volume = this.MusicVolume;
            this.musicPlayer.IsRepeat = true;
        }
        #endregion

        /// <summary>
        /// Terminates this instance.
        /// </summary>
        protected override void Terminate()
        {
            this.sounds = null;
            this.musicPlayer.Stop();
            this.soundPlayer.StopAllSounds();
        }



        /// <summary>
        /// Update of the service.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public override void Update(TimeSpan gameTime)
        {
            // gameTime is treated as the time elapsed since the previous update.
            if (musicFadeTimer.TotalSeconds > 0)
            {
                musicFadeTimer -= gameTime;
                // When the timer runs out, the volume snaps to the full MusicVolume and updating
                // stops, so the ramp ends exactly on its target.
                if (musicFadeTimer.TotalSeconds <= 0)
                {
                    musicFadeTimer = TimeSpan.Zero;
                    SetMusicVolume(this.MusicVolume);
                    return;
                }
                // With 0.5 s left, the interpolator is 1 - 0.5/2 = 0.75, so a MusicVolume of 0.5
                // gives Lerp(0.25, 0.5, 0.75) = 0.4375.
                float interpolator = (float)(1 - musicFadeTimer.TotalSeconds / MUSIC_FADEIN_SECONDS);
                SetMusicVolume(MathHelper.Lerp(this.MusicVolume * 0.5f, this.MusicVolume, interpolator));
            }
        }

        /// <summary>
        /// Sets the music volume.
        /// </summary>
        /// <param name="value">The value.</param>
        private void SetMusicVolume(float value)
        {
            this.musicPlayer.Volume = value;
        }
    }
}
