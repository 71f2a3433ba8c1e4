/*
 * Names the music and sound-effect files under the audio directory. Music is loaded as mp3 through
 * ResouceFile, and the three effect enums are WAV assets sharing the Sfx folder.
 */
using WaveEngine.Extensions.Resources;

namespace DBM.Resources
{
	/// <summary>
	/// Audio.
	/// </summary>
	public class Audio
	{
		/// <summary>
		/// Both paths extend Directories.Audio, giving "Content/Assets/Audio/Music/" and
		/// "Content/Assets/Audio/Sfx/".
		/// </summary>
		private const string MUSIC = Directories.Audio + @"Music/";
		private const string SFX = Directories.Audio + @"Sfx/";

		[ResouceFile(Path = Audio.MUSIC, Format = "mp3")]
		public enum Music
		{			
			music_dungeon_v3,
			music_main,
		}

		/// <summary>
		/// Sfx.
		/// </summary>
		[WAVAsset(Path = Audio.SFX)]
		public enum Sfx
		{
            /// <summary>
            /// Numbering starts at 4 and runs without gaps to 41, while SfxSting takes 1 to 3, so
            /// the two enums share no value.
            /// </summary>
            boss_female_death = 4,
            boss_female_hurt = 5,
            boss_female_intro = 6,
            boss_female_victory = 7,
            boss_male_death = 8,
            boss_male_hurt = 9,
            boss_male_intro = 10,
            boss_male_victory = 11,
            char_hero_attack = 12,
            char_hero_death = 13,
            char_hero_hurt = 14,
            char_hero_intro = 15,
            char_hero_move = 16,
            sfx_activatecard = 17,
            sfx_multigameready = 18,
            sfx_room_fall = 19,
            sfx_room_magic = 20,
            sfx_room_monster_lrg = 21,
            sfx_room_monster_med = 22,
            sfx_room_physical = 23,
            sfx_room_undead = 24,
            sfx_spelladd = 25,
            sfx_spell_buff = 26,
            sfx_spell_debuff = 27,
            sfx_spell_null = 28,
            sfx_spell_summon = 29,
            ui_button_finish = 30,
            ui_button_goback = 31,
            ui_button_select = 32,
            ui_button_subselect = 33,
            ui_card_flip = 34,
            ui_card_slide_down = 35,
            ui_card_slide_general = 36,
            ui_card_slide_up = 37,
            ui_purchase = 38,
            ui_shuffle_left = 39,
            ui_shuffle_right = 40,
            ui_timer = 41,
		}

        [WAVAsset(Path = Audio.SFX)]
        public enum SfxLoop
        {
            /// <summary>
            /// Its only member takes the implicit value 0, which neither Sfx nor SfxSting uses.
            /// </summary>
            sfx_sparklecard,
        }

        [WAVAsset(Path = Audio.SFX)]
        public enum SfxSting
        {
            sting_levelup = 1,
            sting_player_lose = 2,
            sting_player_win = 3
        }
	}

}
