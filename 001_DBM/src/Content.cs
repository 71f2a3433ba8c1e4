/*
 * Maps each content resource the program references to a compile-time string. Nested sealed
 * classes mirror the folders under Content, and each holds one public const per file whose value
 * is that file's relative path. Each spritesheet path is paired with a _TextureName struct whose
 * constants name the regions packed inside that sheet; those names carry no folder, so one is only
 * meaningful next to its sheet's path. There are no methods, fields or run-time state. Because
 * every value is a C# const, it is copied into every assembly that uses it at build time, so
 * changing a path here needs those assemblies rebuilt.
 */
namespace DBM
{
    /// <summary>
    /// Defines a set of persistent collections of objects that can be accessed using the content system of the game.
	/// </summary>
	public sealed class WaveContent
    {
        /// <summary>
		/// Provides constant strings for referencing resources of category: Assets.
		/// </summary>
		public sealed class Assets
        {
			/// <summary>
			/// Identifiers come from the file name with every dot and hyphen turned into an
			/// underscore, while the value keeps the real name: EXPANSIONS.spritesheet becomes
			/// EXPANSIONS_spritesheet. The texture names inside this sheet are in
			/// EXPANSIONS_spritesheet_TextureName, declared at the very end of Assets after all
			/// nested category classes, so declaration order says nothing about which struct
			/// belongs to which path.
			/// </summary>
			public const string EXPANSIONS_spritesheet = "Content/Assets/EXPANSIONS.spritesheet";
			
			/// <summary>
			/// Provides constant strings for referencing resources from category: Assets.Audio.
			/// </summary>
			public sealed class Audio
            {
				/// <summary>
				/// Provides constant strings for referencing resources from category: Assets.Audio.Sfx.
				/// </summary>
				public sealed class Sfx
                {
					/// <summary>
					/// Sound paths are grouped by file-name prefix. boss_female_ and boss_male_
					/// each carry the same four suffixes, death, hurt, intro and victory, so
					/// swapping the prefix selects the other variant of the same sound. If a .wav
					/// is renamed on disk, both the value and the identifier change here, and every
					/// use of the old identifier then stops compiling, which points to each call
					/// site.
					/// </summary>
					public const string boss_female_death_wav = "Content/Assets/Audio/Sfx/boss_female_death.wav";
					
					public const string boss_female_hurt_wav = "Content/Assets/Audio/Sfx/boss_female_hurt.wav";
					
					public const string boss_female_intro_wav = "Content/Assets/Audio/Sfx/boss_female_intro.wav";
					
					public const string boss_female_victory_wav = "Content/Assets/Audio/Sfx/boss_female_victory.wav";
					
					public const string boss_male_death_wav = "Content/Assets/Audio/Sfx/boss_male_death.wav";
					
					public const string boss_male_hurt_wav = "Content/Assets/Audio/Sfx/boss_male_hurt.wav";
					
					public const string boss_male_intro_wav = "Content/Assets/Audio/Sfx/boss_male_intro.wav";
					
					public const string boss_male_victory_wav = "Content/Assets/Audio/Sfx/boss_male_victory.wav";
					
					/// <summary>
					/// The char_hero_ set has five entries: it adds move to the four suffixes the
					/// boss sets use. No boss_ constant ends in _move, so a suffix list shared
					/// between hero and boss names would have an entry with no boss match.
					/// </summary>
					public const string char_hero_attack_wav = "Content/Assets/Audio/Sfx/char_hero_attack.wav";
					
					public const string char_hero_death_wav = "Content/Assets/Audio/Sfx/char_hero_death.wav";
					
					public const string char_hero_hurt_wav = "Content/Assets/Audio/Sfx/char_hero_hurt.wav";
					
					public const string char_hero_intro_wav = "Content/Assets/Audio/Sfx/char_hero_intro.wav";
					
					public const string char_hero_move_wav = "Content/Assets/Audio/Sfx/char_hero_move.wav";
					
					/// <summary>
					/// sfx_spelladd_wav has no underscore after "spell", while sfx_spell_buff_wav,
					/// sfx_spell_debuff_wav, sfx_spell_null_wav and sfx_spell_summon_wav do. The
					/// identifiers mirror the file names exactly, so the two spellings must not be
					/// normalised into one pattern.
					/// </summary>
					public const string sfx_activatecard_wav = "Content/Assets/Audio/Sfx/sfx_activatecard.wav";
					
					public const string sfx_multigameready_wav = "Content/Assets/Audio/Sfx/sfx_multigameready.wav";
					
					public const string sfx_room_fall_wav = "Content/Assets/Audio/Sfx/sfx_room_fall.wav";
					
					public const string sfx_room_magic_wav = "Content/Assets/Audio/Sfx/sfx_room_magic.wav";
					
					public const string sfx_room_monster_lrg_wav = "Content/Assets/Audio/Sfx/sfx_room_monster_lrg.wav";
					
					public const string sfx_room_monster_med_wav = "Content/Assets/Audio/Sfx/sfx_room_monster_med.wav";
					
					public const string sfx_room_physical_wav = "Content/Assets/Audio/Sfx/sfx_room_physical.wav";
					
					public const string sfx_room_undead_wav = "Content/Assets/Audio/Sfx/sfx_room_undead.wav";
					
					public const string sfx_sparklecard_wav = "Content/Assets/Audio/Sfx/sfx_sparklecard.wav";
					
					public const string sfx_spelladd_wav = "Content/Assets/Audio/Sfx/sfx_spelladd.wav";
					
					public const string sfx_spell_buff_wav = "Content/Assets/Audio/Sfx/sfx_spell_buff.wav";
					
					public const string sfx_spell_debuff_wav = "Content/Assets/Audio/Sfx/sfx_spell_debuff.wav";
					
					public const string sfx_spell_null_wav = "Content/Assets/Audio/Sfx/sfx_spell_null.wav";
					
					public const string sfx_spell_summon_wav = "Content/Assets/Audio/Sfx/sfx_spell_summon.wav";
					
					/// <summary>
					/// The sting_ entries are levelup, player_lose and player_win. Like every other
					/// value in this class, each begins with Content/Assets/Audio/Sfx/, so the
					/// folder prefix is repeated in full rather than joined at run time.
					/// </summary>
					public const string sting_levelup_wav = "Content/Assets/Audio/Sfx/sting_levelup.wav";
					
					public const string sting_player_lose_wav = "Content/Assets/Audio/Sfx/sting_player_lose.wav";
					
					public const string sting_player_win_wav = "Content/Assets/Audio/Sfx/sting_player_win.wav";
					
					/// <summary>
					/// The ui_ group has directional or state variants side by side:
					/// ui_card_slide_up_wav and ui_card_slide_down_wav next to
					/// ui_card_slide_general_wav, ui_shuffle_left_wav next to ui_shuffle_right_wav,
					/// and four ui_button_ sounds (finish, goback, select, subselect). ui_timer_wav
					/// is the last sound in the class.
					/// </summary>
					public const string ui_button_finish_wav = "Content/Assets/Audio/Sfx/ui_button_finish.wav";
					
					public const string ui_button_goback_wav = "Content/Assets/Audio/Sfx/ui_button_goback.wav";
					
					public const string ui_button_select_wav = "Content/Assets/Audio/Sfx/ui_button_select.wav";
					
					public const string ui_button_subselect_wav = "Content/Assets/Audio/Sfx/ui_button_subselect.wav";
					
					public const string ui_card_flip_wav = "Content/Assets/Audio/Sfx/ui_card_flip.wav";
					
					public const string ui_card_slide_down_wav = "Content/Assets/Audio/Sfx/ui_card_slide_down.wav";
					
					public const string ui_card_slide_general_wav = "Content/Assets/Audio/Sfx/ui_card_slide_general.wav";
					
					public const string ui_card_slide_up_wav = "Content/Assets/Audio/Sfx/ui_card_slide_up.wav";
					
					public const string ui_purchase_wav = "Content/Assets/Audio/Sfx/ui_purchase.wav";
					
					public const string ui_shuffle_left_wav = "Content/Assets/Audio/Sfx/ui_shuffle_left.wav";
					
					public const string ui_shuffle_right_wav = "Content/Assets/Audio/Sfx/ui_shuffle_right.wav";
					
					public const string ui_timer_wav = "Content/Assets/Audio/Sfx/ui_timer.wav";
					
				}
				
			}
			
			/// <summary>
			/// Provides constant strings for referencing resources from category: Assets.CardDecks.
			/// </summary>
			public sealed class CardDecks
            {
				/// <summary>
				/// Provides constant strings for referencing resources from category: Assets.CardDecks.BaseDeck.
				/// </summary>
				public sealed class BaseDeck
                {
					/// <summary>
					/// Each deck folder under CardDecks holds the same pair of JSON files, exposed
					/// as ai_info_json and data_json in BaseDeck, HiddenHeros, PlayerChoice,
					/// PowerUp and ToolsHeroKind alike. The deck classes share no base type or
					/// interface, and const members cannot be reached polymorphically, so choosing
					/// a deck at run time means naming the deck class explicitly in code.
					/// </summary>
					public const string ai_info_json = "Content/Assets/CardDecks/BaseDeck/ai_info.json";
					
					public const string data_json = "Content/Assets/CardDecks/BaseDeck/data.json";
					
					/// <summary>
					/// Provides constant strings for referencing resources from category: Assets.CardDecks.BaseDeck.Assets.
					/// </summary>
					public sealed class Assets
                    {
						/// <summary>
						/// Inside BaseDeck this inner class is also named Assets, so code placed
						/// within it that writes Assets.X binds to this inner class, not to
						/// WaveContent.Assets. Reaching the outer categories from here needs a
						/// qualified name such as WaveContent.Assets.Common. The file name
						/// back_boss-bma013.spritesheet contains a hyphen, which is not legal in a
						/// C# identifier and so becomes an underscore.
						/// </summary>
						public const string back_boss_bma013_spritesheet = "Content/Assets/CardDecks/BaseDeck/Assets/back_boss-bma013.spritesheet";
						
						/// <summary>
						/// The range in a sheet's file name gives its first and last ids.
						/// bma014-bma029.spritesheet holds bma014 through bma029, but some numbers
						/// have only an a and a b texture (bma017a and bma017b) instead of a plain
						/// one.
						/// </summary>
						public const string bma014_bma029_spritesheet = "Content/Assets/CardDecks/BaseDeck/Assets/bma014-bma029.spritesheet";
						
						public const string bma030_bma047_spritesheet = "Content/Assets/CardDecks/BaseDeck/Assets/bma030-bma047.spritesheet";
						
						public const string bma048_bma066_spritesheet = "Content/Assets/CardDecks/BaseDeck/Assets/bma048-bma066.spritesheet";
						
						public const string bma067_bma086_spritesheet = "Content/Assets/CardDecks/BaseDeck/Assets/bma067-bma086.spritesheet";
						
						public const string bma087_bma096_spritesheet = "Content/Assets/CardDecks/BaseDeck/Assets/bma087-bma096.spritesheet";
						
						/// <summary>
						/// boss_profile and the two dungeonbg sheets cover the same eight ids,
						/// bma001 to bma008. The dungeonbg sheets split them four and four
						/// (bma001_bma004 and bma005_bma008), while boss_profile holds all eight in
						/// a single sheet.
						/// </summary>
						public const string boss_profile_spritesheet = "Content/Assets/CardDecks/BaseDeck/Assets/boss_profile.spritesheet";
						
						public const string dungeonbg_bma001_bma004_spritesheet = "Content/Assets/CardDecks/BaseDeck/Assets/dungeonbg_bma001_bma004.spritesheet";
						
						public const string dungeonbg_bma005_bma008_spritesheet = "Content/Assets/CardDecks/BaseDeck/Assets/dungeonbg_bma005_bma008.spritesheet";
						
						/// <summary>
						/// hero_characters holds bma056_character through bma096_character. That is
						/// one name per id from bma056 to bma096, which spans the upper part of
						/// bma048_bma066 and all of bma067_bma086 and bma087_bma096.
						/// </summary>
						public const string hero_characters_spritesheet = "Content/Assets/CardDecks/BaseDeck/Assets/hero_characters.spritesheet";
						
						/// <summary>
						/// Each _TextureName struct only holds const strings. Its values are region
						/// names within the sheet whose identifier prefixes the struct name, and
						/// they carry no path or extension. This sheet mixes card-back textures
						/// (back_boss, back_epic_hero, back_ordinary_hero, back_room,
						/// back_room_legend, back_spell, back_spell_legend) with the first thirteen
						/// ids, bma001 to bma013.
						/// </summary>
						public struct back_boss_bma013_spritesheet_TextureName 
                        {
							public const string back_boss = "back_boss";
							
							public const string back_epic_hero = "back_epic_hero";
							
							public const string back_ordinary_hero = "back_ordinary_hero";
							
							public const string back_room = "back_room";
							
							public const string back_room_legend = "back_room_legend";
							
							public const string back_spell = "back_spell";
							
							public const string back_spell_legend = "back_spell_legend";
							
							/// <summary>
							/// The bare ids bma001 to bma008 also appear with suffixes (_character,
							/// _character_glow, _hr, _bg) and in an icon_..._profile form in the
							/// boss_profile and dungeonbg structs. One id string therefore links
							/// textures across three different sheets, and renaming it means
							/// changing it in all of them.
							/// </summary>
							public const string bma001 = "bma001";
							
							public const string bma002 = "bma002";
							
							public const string bma003 = "bma003";
							
							public const string bma004 = "bma004";
							
							public const string bma005 = "bma005";
							
							public const string bma006 = "bma006";
							
							public const string bma007 = "bma007";
							
							public const string bma008 = "bma008";
							
							public const string bma009 = "bma009";
							
							public const string bma010 = "bma010";
							
							public const string bma011 = "bma011";
							
							public const string bma012 = "bma012";
							
							public const string bma013 = "bma013";
						}
						
						/// <summary>
						/// Ids bma017, bma021, bma023 and bma029 exist only as their a and b
						/// variants in this sheet. A name built from the number alone, such as
						/// "bma0" + 17 giving "bma017", matches no constant here; it needs a or b
						/// appended.
						/// </summary>
						public struct bma014_bma029_spritesheet_TextureName 
                        {
							public const string bma014 = "bma014";
							
							public const string bma015 = "bma015";
							
							public const string bma016 = "bma016";
							
							public const string bma017a = "bma017a";
							
							public const string bma017b = "bma017b";
							
							public const string bma018 = "bma018";
							
							public const string bma019 = "bma019";
							
							public const string bma020 = "bma020";
							
							public const string bma021a = "bma021a";
							
							public const string bma021b = "bma021b";
							
							public const string bma022 = "bma022";
							
							public const string bma023a = "bma023a";
							
							public const string bma023b = "bma023b";
							
							public const string bma024 = "bma024";
							
							public const string bma025 = "bma025";
							
							public const string bma026 = "bma026";
							
							public const string bma027 = "bma027";
							
							public const string bma028 = "bma028";
							
							public const string bma029a = "bma029a";
							
							public const string bma029b = "bma029b";
						}
						
						/// <summary>
						/// Covers bma030 to bma047. bma040 and bma042 each exist only as a and b
						/// variants, and every other number has a single plain entry.
						/// </summary>
						public struct bma030_bma047_spritesheet_TextureName 
                        {
							public const string bma030 = "bma030";
							
							public const string bma031 = "bma031";
							
							public const string bma032 = "bma032";
							
							public const string bma033 = "bma033";
							
							public const string bma034 = "bma034";
							
							public const string bma035 = "bma035";
							
							public const string bma036 = "bma036";
							
							public const string bma037 = "bma037";
							
							public const string bma038 = "bma038";
							
							public const string bma039 = "bma039";
							
							public const string bma040a = "bma040a";
							
							public const string bma040b = "bma040b";
							
							public const string bma041 = "bma041";
							
							public const string bma042a = "bma042a";
							
							public const string bma042b = "bma042b";
							
							public const string bma043 = "bma043";
							
							public const string bma044 = "bma044";
							
							public const string bma045 = "bma045";
							
							public const string bma046 = "bma046";
							
							public const string bma047 = "bma047";
						}
						
						/// <summary>
						/// Covers bma048 to bma066, with bma053 present only as bma053a and
						/// bma053b. From bma056 onward, the same ids also have a _character name in
						/// hero_characters_spritesheet_TextureName.
						/// </summary>
						public struct bma048_bma066_spritesheet_TextureName 
                        {
							public const string bma048 = "bma048";
							
							public const string bma049 = "bma049";
							
							public const string bma050 = "bma050";
							
							public const string bma051 = "bma051";
							
							public const string bma052 = "bma052";
							
							public const string bma053a = "bma053a";
							
							public const string bma053b = "bma053b";
							
							public const string bma054 = "bma054";
							
							public const string bma055 = "bma055";
							
							public const string bma056 = "bma056";
							
							public const string bma057 = "bma057";
							
							public const string bma058 = "bma058";
							
							public const string bma059 = "bma059";
							
							public const string bma060 = "bma060";
							
							public const string bma061 = "bma061";
							
							public const string bma062 = "bma062";
							
							public const string bma063 = "bma063";
							
							public const string bma064 = "bma064";
							
							public const string bma065 = "bma065";
							
							public const string bma066 = "bma066";
						}
						
						/// <summary>
						/// Covers bma067 to bma086, with one plain entry for every id. Each of
						/// these ids also has a matching _character name in
						/// hero_characters_spritesheet_TextureName.
						/// </summary>
						public struct bma067_bma086_spritesheet_TextureName 
                        {
							public const string bma067 = "bma067";
							
							public const string bma068 = "bma068";
							
							public const string bma069 = "bma069";
							
							public const string bma070 = "bma070";
							
							public const string bma071 = "bma071";
							
							public const string bma072 = "bma072";
							
							public const string bma073 = "bma073";
							
							public const string bma074 = "bma074";
							
							public const string bma075 = "bma075";
							
							public const string bma076 = "bma076";
							
							public const string bma077 = "bma077";
							
							public const string bma078 = "bma078";
							
							public const string bma079 = "bma079";
							
							public const string bma080 = "bma080";
							
							public const string bma081 = "bma081";
							
							public const string bma082 = "bma082";
							
							public const string bma083 = "bma083";
							
							public const string bma084 = "bma084";
							
							public const string bma085 = "bma085";
							
							public const string bma086 = "bma086";
						}
						
						/// <summary>
						/// The last BaseDeck card sheet holds ten ids, bma087 to bma096, with no
						/// a/b variants. bma096 is also the last _character entry in
						/// hero_characters.
						/// </summary>
						public struct bma087_bma096_spritesheet_TextureName 
                        {
							public const string bma087 = "bma087";
							
							public const string bma088 = "bma088";
							
							public const string bma089 = "bma089";
							
							public const string bma090 = "bma090";
							
							public const string bma091 = "bma091";
							
							public const string bma092 = "bma092";
							
							public const string bma093 = "bma093";
							
							public const string bma094 = "bma094";
							
							public const string bma095 = "bma095";
							
							public const string bma096 = "bma096";
						}
						
						/// <summary>
						/// Four class backgrounds open this struct: bg_cleric_profile,
						/// bg_fighter_profile, bg_mage_profile and bg_thief_profile. They recur
						/// with identical values in the boss_profile structs of PlayerChoice and
						/// PowerUp, so the same string names a region in whichever of those three
						/// sheets is paired with it.
						/// </summary>
						public struct boss_profile_spritesheet_TextureName 
                        {
							public const string bg_cleric_profile = "bg_cleric_profile";
							
							public const string bg_fighter_profile = "bg_fighter_profile";
							
							public const string bg_mage_profile = "bg_mage_profile";
							
							public const string bg_thief_profile = "bg_thief_profile";
							
							/// <summary>
							/// For each id from bma001 to bma008 the struct has three consecutive
							/// entries, _character, _character_glow and _hr. For example, bma003
							/// yields bma003_character, bma003_character_glow and bma003_hr, plus
							/// icon_bma003_profile, which is listed after all the triples.
							/// </summary>
							public const string bma001_character = "bma001_character";
							
							public const string bma001_character_glow = "bma001_character_glow";
							
							public const string bma001_hr = "bma001_hr";
							
							public const string bma002_character = "bma002_character";
							
							public const string bma002_character_glow = "bma002_character_glow";
							
							public const string bma002_hr = "bma002_hr";
							
							public const string bma003_character = "bma003_character";
							
							public const string bma003_character_glow = "bma003_character_glow";
							
							public const string bma003_hr = "bma003_hr";
							
							public const string bma004_character = "bma004_character";
							
							public const string bma004_character_glow = "bma004_character_glow";
							
							public const string bma004_hr = "bma004_hr";
							
							public const string bma005_character = "bma005_character";
							
							public const string bma005_character_glow = "bma005_character_glow";
							
							public const string bma005_hr = "bma005_hr";
							
							public const string bma006_character = "bma006_character";
							
							public const string bma006_character_glow = "bma006_character_glow";
							
							public const string bma006_hr = "bma006_hr";
							
							public const string bma007_character = "bma007_character";
							
							public const string bma007_character_glow = "bma007_character_glow";
							
							public const string bma007_hr = "bma007_hr";
							
							public const string bma008_character = "bma008_character";
							
							public const string bma008_character_glow = "bma008_character_glow";
							
							public const string bma008_hr = "bma008_hr";
							
							/// <summary>
							/// The icon entries put the id in the middle (icon_ + id + _profile)
							/// rather than using a suffix like the entries above. Code that derives
							/// every profile name from an id therefore needs both patterns.
							/// </summary>
							public const string icon_bma001_profile = "icon_bma001_profile";
							
							public const string icon_bma002_profile = "icon_bma002_profile";
							
							public const string icon_bma003_profile = "icon_bma003_profile";
							
							public const string icon_bma004_profile = "icon_bma004_profile";
							
							public const string icon_bma005_profile = "icon_bma005_profile";
							
							public const string icon_bma006_profile = "icon_bma006_profile";
							
							public const string icon_bma007_profile = "icon_bma007_profile";
							
							public const string icon_bma008_profile = "icon_bma008_profile";
						}
						
						/// <summary>
						/// Background names are the id plus _bg. This struct has bma001_bg to
						/// bma004_bg, and dungeonbg_bma005_bma008 continues with the other four ids
						/// that have boss_profile entries.
						/// </summary>
						public struct dungeonbg_bma001_bma004_spritesheet_TextureName 
                        {
							public const string bma001_bg = "bma001_bg";
							
							public const string bma002_bg = "bma002_bg";
							
							public const string bma003_bg = "bma003_bg";
							
							public const string bma004_bg = "bma004_bg";
						}
						
						/// <summary>
						/// Holds bma005_bg to bma008_bg. Together with the previous struct, each id
						/// with a boss_profile entry in this deck has exactly one _bg name.
						/// </summary>
						public struct dungeonbg_bma005_bma008_spritesheet_TextureName 
                        {
							public const string bma005_bg = "bma005_bg";
							
							public const string bma006_bg = "bma006_bg";
							
							public const string bma007_bg = "bma007_bg";
							
							public const string bma008_bg = "bma008_bg";
						}
						
						/// <summary>
						/// The _character names run from bma056 to bma096 with no gaps and no a/b
						/// variants. Every split id in BaseDeck (bma017, bma021, bma023, bma029,
						/// bma040, bma042, bma053) lies below bma056, so none falls in this range.
						/// </summary>
						public struct hero_characters_spritesheet_TextureName 
                        {
							public const string bma056_character = "bma056_character";
							
							public const string bma057_character = "bma057_character";
							
							public const string bma058_character = "bma058_character";
							
							public const string bma059_character = "bma059_character";
							
							public const string bma060_character = "bma060_character";
							
							public const string bma061_character = "bma061_character";
							
							public const string bma062_character = "bma062_character";
							
							public const string bma063_character = "bma063_character";
							
							public const string bma064_character = "bma064_character";
							
							public const string bma065_character = "bma065_character";
							
							public const string bma066_character = "bma066_character";
							
							public const string bma067_character = "bma067_character";
							
							public const string bma068_character = "bma068_character";
							
							public const string bma069_character = "bma069_character";
							
							public const string bma070_character = "bma070_character";
							
							public const string bma071_character = "bma071_character";
							
							public const string bma072_character = "bma072_character";
							
							public const string bma073_character = "bma073_character";
							
							public const string bma074_character = "bma074_character";
							
							public const string bma075_character = "bma075_character";
							
							public const string bma076_character = "bma076_character";
							
							public const string bma077_character = "bma077_character";
							
							public const string bma078_character = "bma078_character";
							
							public const string bma079_character = "bma079_character";
							
							public const string bma080_character = "bma080_character";
							
							public const string bma081_character = "bma081_character";
							
							public const string bma082_character = "bma082_character";
							
							public const string bma083_character = "bma083_character";
							
							public const string bma084_character = "bma084_character";
							
							public const string bma085_character = "bma085_character";
							
							public const string bma086_character = "bma086_character";
							
							public const string bma087_character = "bma087_character";
							
							public const string bma088_character = "bma088_character";
							
							public const string bma089_character = "bma089_character";
							
							public const string bma090_character = "bma090_character";
							
							public const string bma091_character = "bma091_character";
							
							public const string bma092_character = "bma092_character";
							
							public const string bma093_character = "bma093_character";
							
							public const string bma094_character = "bma094_character";
							
							public const string bma095_character = "bma095_character";
							
							public const string bma096_character = "bma096_character";
						}
						
					}
					
				}
				
				/// <summary>
				/// Provides constant strings for referencing resources from category: Assets.CardDecks.HiddenHeros.
				/// </summary>
				public sealed class HiddenHeros
                {
					/// <summary>
					/// HiddenHeros uses the same numbers, 056 to 096, under the bmh prefix instead
					/// of bma. bmh056 and bma056 live in different sheets, and their name strings
					/// never collide.
					/// </summary>
					public const string ai_info_json = "Content/Assets/CardDecks/HiddenHeros/ai_info.json";
					
					public const string data_json = "Content/Assets/CardDecks/HiddenHeros/data.json";
					
					/// <summary>
					/// Provides constant strings for referencing resources from category: Assets.CardDecks.HiddenHeros.Assets.
					/// </summary>
					public sealed class Assets
                    {
						/// <summary>
						/// The Assets class holds four sheets. There are two card ranges of twenty
						/// ids each, a sheet whose range starts and ends at bmh096 and so holds one
						/// id, and hero_characters.
						/// </summary>
						public const string bmh056_bmh075_spritesheet = "Content/Assets/CardDecks/HiddenHeros/Assets/bmh056-bmh075.spritesheet";
						
						public const string bmh076_bmh095_spritesheet = "Content/Assets/CardDecks/HiddenHeros/Assets/bmh076-bmh095.spritesheet";
						
						public const string bmh096_bmh096_spritesheet = "Content/Assets/CardDecks/HiddenHeros/Assets/bmh096-bmh096.spritesheet";
						
						public const string hero_characters_spritesheet = "Content/Assets/CardDecks/HiddenHeros/Assets/hero_characters.spritesheet";
						
						/// <summary>
						/// Covers bmh056 to bmh075, twenty plain entries with no a/b variants.
						/// </summary>
						public struct bmh056_bmh075_spritesheet_TextureName 
                        {
							public const string bmh056 = "bmh056";
							
							public const string bmh057 = "bmh057";
							
							public const string bmh058 = "bmh058";
							
							public const string bmh059 = "bmh059";
							
							public const string bmh060 = "bmh060";
							
							public const string bmh061 = "bmh061";
							
							public const string bmh062 = "bmh062";
							
							public const string bmh063 = "bmh063";
							
							public const string bmh064 = "bmh064";
							
							public const string bmh065 = "bmh065";
							
							public const string bmh066 = "bmh066";
							
							public const string bmh067 = "bmh067";
							
							public const string bmh068 = "bmh068";
							
							public const string bmh069 = "bmh069";
							
							public const string bmh070 = "bmh070";
							
							public const string bmh071 = "bmh071";
							
							public const string bmh072 = "bmh072";
							
							public const string bmh073 = "bmh073";
							
							public const string bmh074 = "bmh074";
							
							public const string bmh075 = "bmh075";
						}
						
						/// <summary>
						/// Covers bmh076 to bmh095, again twenty plain entries; the single
						/// remaining id is in the next struct.
						/// </summary>
						public struct bmh076_bmh095_spritesheet_TextureName 
                        {
							public const string bmh076 = "bmh076";
							
							public const string bmh077 = "bmh077";
							
							public const string bmh078 = "bmh078";
							
							public const string bmh079 = "bmh079";
							
							public const string bmh080 = "bmh080";
							
							public const string bmh081 = "bmh081";
							
							public const string bmh082 = "bmh082";
							
							public const string bmh083 = "bmh083";
							
							public const string bmh084 = "bmh084";
							
							public const string bmh085 = "bmh085";
							
							public const string bmh086 = "bmh086";
							
							public const string bmh087 = "bmh087";
							
							public const string bmh088 = "bmh088";
							
							public const string bmh089 = "bmh089";
							
							public const string bmh090 = "bmh090";
							
							public const string bmh091 = "bmh091";
							
							public const string bmh092 = "bmh092";
							
							public const string bmh093 = "bmh093";
							
							public const string bmh094 = "bmh094";
							
							public const string bmh095 = "bmh095";
						}
						
						/// <summary>
						/// The sheet bmh096-bmh096 has the same first and last id, so this struct
						/// has exactly one member.
						/// </summary>
						public struct bmh096_bmh096_spritesheet_TextureName 
                        {
							public const string bmh096 = "bmh096";
						}
						
						/// <summary>
						/// This struct name also appears in BaseDeck.Assets, PlayerChoice.Assets
						/// and PowerUp.Assets; only the enclosing classes tell them apart. An
						/// unqualified reference resolves to the one in the nearest enclosing
						/// scope. Entries run from bmh056_character to bmh096_character, one for
						/// each id in the three card sheets above.
						/// </summary>
						public struct hero_characters_spritesheet_TextureName 
                        {
							public const string bmh056_character = "bmh056_character";
							
							public const string bmh057_character = "bmh057_character";
							
							public const string bmh058_character = "bmh058_character";
							
							public const string bmh059_character = "bmh059_character";
							
							public const string bmh060_character = "bmh060_character";
							
							public const string bmh061_character = "bmh061_character";
							
							public const string bmh062_character = "bmh062_character";
							
							public const string bmh063_character = "bmh063_character";
							
							public const string bmh064_character = "bmh064_character";
							
							public const string bmh065_character = "bmh065_character";
							
							public const string bmh066_character = "bmh066_character";
							
							public const string bmh067_character = "bmh067_character";
							
							public const string bmh068_character = "bmh068_character";
							
							public const string bmh069_character = "bmh069_character";
							
							public const string bmh070_character = "bmh070_character";
							
							public const string bmh071_character = "bmh071_character";
							
							public const string bmh072_character = "bmh072_character";
							
							public const string bmh073_character = "bmh073_character";
							
							public const string bmh074_character = "bmh074_character";
							
							public const string bmh075_character = "bmh075_character";
							
							public const string bmh076_character = "bmh076_character";
							
							public const string bmh077_character = "bmh077_character";
							
							public const string bmh078_character = "bmh078_character";
							
							public const string bmh079_character = "bmh079_character";
							
							public const string bmh080_character = "bmh080_character";
							
							public const string bmh081_character = "bmh081_character";
							
							public const string bmh082_character = "bmh082_character";
							
							public const string bmh083_character = "bmh083_character";
							
							public const string bmh084_character = "bmh084_character";
							
							public const string bmh085_character = "bmh085_character";
							
							public const string bmh086_character = "bmh086_character";
							
							public const string bmh087_character = "bmh087_character";
							
							public const string bmh088_character = "bmh088_character";
							
							public const string bmh089_character = "bmh089_character";
							
							public const string bmh090_character = "bmh090_character";
							
							public const string bmh091_character = "bmh091_character";
							
							public const string bmh092_character = "bmh092_character";
							
							public const string bmh093_character = "bmh093_character";
							
							public const string bmh094_character = "bmh094_character";
							
							public const string bmh095_character = "bmh095_character";
							
							public const string bmh096_character = "bmh096_character";
						}
						
					}
					
				}
				
				/// <summary>
				/// Provides constant strings for referencing resources from category: Assets.CardDecks.PlayerChoice.
				/// </summary>
				public sealed class PlayerChoice
                {
					/// <summary>
					/// PlayerChoice uses ksa ids. Its sheets follow the BaseDeck layout
					/// (boss_profile, two dungeonbg sheets, hero_characters and one card range),
					/// but with fewer ids.
					/// </summary>
					public const string ai_info_json = "Content/Assets/CardDecks/PlayerChoice/ai_info.json";
					
					public const string data_json = "Content/Assets/CardDecks/PlayerChoice/data.json";
					
					/// <summary>
					/// Provides constant strings for referencing resources from category: Assets.CardDecks.PlayerChoice.Assets.
					/// </summary>
					public sealed class Assets
                    {
						public const string boss_profile_spritesheet = "Content/Assets/CardDecks/PlayerChoice/Assets/boss_profile.spritesheet";
						
						/// <summary>
						/// The background sheets split seven ids four and three: ksa001 to ksa004,
						/// then ksa005 to ksa007. This matches the seven icon_ksa..._profile
						/// entries in boss_profile.
						/// </summary>
						public const string dungeonbg_ksa001_ksa004_spritesheet = "Content/Assets/CardDecks/PlayerChoice/Assets/dungeonbg_ksa001_ksa004.spritesheet";
						
						public const string dungeonbg_ksa005_ksa007_spritesheet = "Content/Assets/CardDecks/PlayerChoice/Assets/dungeonbg_ksa005_ksa007.spritesheet";
						
						public const string hero_characters_spritesheet = "Content/Assets/CardDecks/PlayerChoice/Assets/hero_characters.spritesheet";
						
						public const string ksa001_ksa017_spritesheet = "Content/Assets/CardDecks/PlayerChoice/Assets/ksa001-ksa017.spritesheet";
						
						/// <summary>
						/// Here the icon_ksa..._profile entries come first, right after the four
						/// class backgrounds, and the per-id triples follow. Each id still has the
						/// same set of four names, for example icon_ksa002_profile,
						/// ksa002_character, ksa002_character_glow and ksa002_hr.
						/// </summary>
						public struct boss_profile_spritesheet_TextureName 
                        {
							public const string bg_cleric_profile = "bg_cleric_profile";
							
							public const string bg_fighter_profile = "bg_fighter_profile";
							
							public const string bg_mage_profile = "bg_mage_profile";
							
							public const string bg_thief_profile = "bg_thief_profile";
							
							public const string icon_ksa001_profile = "icon_ksa001_profile";
							
							public const string icon_ksa002_profile = "icon_ksa002_profile";
							
							public const string icon_ksa003_profile = "icon_ksa003_profile";
							
							public const string icon_ksa004_profile = "icon_ksa004_profile";
							
							public const string icon_ksa005_profile = "icon_ksa005_profile";
							
							public const string icon_ksa006_profile = "icon_ksa006_profile";
							
							public const string icon_ksa007_profile = "icon_ksa007_profile";
							
							public const string ksa001_character = "ksa001_character";
							
							public const string ksa001_character_glow = "ksa001_character_glow";
							
							public const string ksa001_hr = "ksa001_hr";
							
							public const string ksa002_character = "ksa002_character";
							
							public const string ksa002_character_glow = "ksa002_character_glow";
							
							public const string ksa002_hr = "ksa002_hr";
							
							public const string ksa003_character = "ksa003_character";
							
							public const string ksa003_character_glow = "ksa003_character_glow";
							
							public const string ksa003_hr = "ksa003_hr";
							
							public const string ksa004_character = "ksa004_character";
							
							public const string ksa004_character_glow = "ksa004_character_glow";
							
							public const string ksa004_hr = "ksa004_hr";
							
							public const string ksa005_character = "ksa005_character";
							
							public const string ksa005_character_glow = "ksa005_character_glow";
							
							public const string ksa005_hr = "ksa005_hr";
							
							public const string ksa006_character = "ksa006_character";
							
							public const string ksa006_character_glow = "ksa006_character_glow";
							
							public const string ksa006_hr = "ksa006_hr";
							
							public const string ksa007_character = "ksa007_character";
							
							public const string ksa007_character_glow = "ksa007_character_glow";
							
							public const string ksa007_hr = "ksa007_hr";
						}
						
						public struct dungeonbg_ksa001_ksa004_spritesheet_TextureName 
                        {
							public const string ksa001_bg = "ksa001_bg";
							
							public const string ksa002_bg = "ksa002_bg";
							
							public const string ksa003_bg = "ksa003_bg";
							
							public const string ksa004_bg = "ksa004_bg";
						}
						
						public struct dungeonbg_ksa005_ksa007_spritesheet_TextureName 
                        {
							public const string ksa005_bg = "ksa005_bg";
							
							public const string ksa006_bg = "ksa006_bg";
							
							public const string ksa007_bg = "ksa007_bg";
						}
						
						/// <summary>
						/// Only three ids have a _character name here: ksa014, ksa016 and ksa017.
						/// Each is also a plain entry in ksa001_ksa017_spritesheet_TextureName.
						/// </summary>
						public struct hero_characters_spritesheet_TextureName 
                        {
							public const string ksa014_character = "ksa014_character";
							
							public const string ksa016_character = "ksa016_character";
							
							public const string ksa017_character = "ksa017_character";
						}
						
						/// <summary>
						/// The sheet's name gives the range ksa001 to ksa017, yet the struct lists
						/// eleven ids: ksa001 to ksa007, then ksa013, ksa014, ksa016 and ksa017.
						/// Walking every number from 1 to 17 and formatting a name produces strings
						/// such as ksa008 or ksa015 that match no constant here.
						/// </summary>
						public struct ksa001_ksa017_spritesheet_TextureName 
                        {
							public const string ksa001 = "ksa001";
							
							public const string ksa002 = "ksa002";
							
							public const string ksa003 = "ksa003";
							
							public const string ksa004 = "ksa004";
							
							public const string ksa005 = "ksa005";
							
							public const string ksa006 = "ksa006";
							
							public const string ksa007 = "ksa007";
							
							public const string ksa013 = "ksa013";
							
							public const string ksa014 = "ksa014";
							
							public const string ksa016 = "ksa016";
							
							public const string ksa017 = "ksa017";
						}
						
					}
					
				}
				
				/// <summary>
				/// Provides constant strings for referencing resources from category: Assets.CardDecks.PowerUp.
				/// </summary>
				public sealed class PowerUp
                {
					/// <summary>
					/// PowerUp repeats the deck layout with tpu ids. Only tpu001 to tpu003 have
					/// profile and background textures.
					/// </summary>
					public const string ai_info_json = "Content/Assets/CardDecks/PowerUp/ai_info.json";
					
					public const string data_json = "Content/Assets/CardDecks/PowerUp/data.json";
					
					/// <summary>
					/// Provides constant strings for referencing resources from category: Assets.CardDecks.PowerUp.Assets.
					/// </summary>
					public sealed class Assets
                    {
						public const string boss_profile_spritesheet = "Content/Assets/CardDecks/PowerUp/Assets/boss_profile.spritesheet";
						
						/// <summary>
						/// One background sheet covers all three profiled ids, tpu001 to tpu003,
						/// instead of two sheets as in BaseDeck and PlayerChoice.
						/// </summary>
						public const string dungeonbg_tpu001_tpu003_spritesheet = "Content/Assets/CardDecks/PowerUp/Assets/dungeonbg_tpu001_tpu003.spritesheet";
						
						public const string hero_characters_spritesheet = "Content/Assets/CardDecks/PowerUp/Assets/hero_characters.spritesheet";
						
						public const string tpu001_tpu014_spritesheet = "Content/Assets/CardDecks/PowerUp/Assets/tpu001-tpu014.spritesheet";
						
						/// <summary>
						/// As in PlayerChoice, icons come before the triples. The order is
						/// icon_tpu001_profile to icon_tpu003_profile, then tpu001_character,
						/// tpu001_character_glow, tpu001_hr, and the same three for tpu002 and
						/// tpu003.
						/// </summary>
						public struct boss_profile_spritesheet_TextureName 
                        {
							public const string bg_cleric_profile = "bg_cleric_profile";
							
							public const string bg_fighter_profile = "bg_fighter_profile";
							
							public const string bg_mage_profile = "bg_mage_profile";
							
							public const string bg_thief_profile = "bg_thief_profile";
							
							public const string icon_tpu001_profile = "icon_tpu001_profile";
							
							public const string icon_tpu002_profile = "icon_tpu002_profile";
							
							public const string icon_tpu003_profile = "icon_tpu003_profile";
							
							public const string tpu001_character = "tpu001_character";
							
							public const string tpu001_character_glow = "tpu001_character_glow";
							
							public const string tpu001_hr = "tpu001_hr";
							
							public const string tpu002_character = "tpu002_character";
							
							public const string tpu002_character_glow = "tpu002_character_glow";
							
							public const string tpu002_hr = "tpu002_hr";
							
							public const string tpu003_character = "tpu003_character";
							
							public const string tpu003_character_glow = "tpu003_character_glow";
							
							public const string tpu003_hr = "tpu003_hr";
						}
						
						public struct dungeonbg_tpu001_tpu003_spritesheet_TextureName 
                        {
							public const string tpu001_bg = "tpu001_bg";
							
							public const string tpu002_bg = "tpu002_bg";
							
							public const string tpu003_bg = "tpu003_bg";
						}
						
						/// <summary>
						/// Holds a single _character entry, tpu009_character, which matches the
						/// plain tpu009 entry in the card sheet.
						/// </summary>
						public struct hero_characters_spritesheet_TextureName 
                        {
							public const string tpu009_character = "tpu009_character";
						}
						
						/// <summary>
						/// Covers tpu001 to tpu014 with every number present. tpu012 appears only
						/// as tpu012a and tpu012b, so a name built from the number 12 alone has no
						/// match.
						/// </summary>
						public struct tpu001_tpu014_spritesheet_TextureName 
                        {
							public const string tpu001 = "tpu001";
							
							public const string tpu002 = "tpu002";
							
							public const string tpu003 = "tpu003";
							
							public const string tpu004 = "tpu004";
							
							public const string tpu005 = "tpu005";
							
							public const string tpu006 = "tpu006";
							
							public const string tpu007 = "tpu007";
							
							public const string tpu008 = "tpu008";
							
							public const string tpu009 = "tpu009";
							
							public const string tpu010 = "tpu010";
							
							public const string tpu011 = "tpu011";
							
							public const string tpu012a = "tpu012a";
							
							public const string tpu012b = "tpu012b";
							
							public const string tpu013 = "tpu013";
							
							public const string tpu014 = "tpu014";
						}
						
					}
					
				}
				
				/// <summary>
				/// Provides constant strings for referencing resources from category: Assets.CardDecks.ToolsHeroKind.
				/// </summary>
				public sealed class ToolsHeroKind
                {
					/// <summary>
					/// ToolsHeroKind has the deck JSON pair and two sheets. Both sheets hold card
					/// textures; the deck has no profile, background or _character textures.
					/// </summary>
					public const string ai_info_json = "Content/Assets/CardDecks/ToolsHeroKind/ai_info.json";
					
					public const string data_json = "Content/Assets/CardDecks/ToolsHeroKind/data.json";
					
					/// <summary>
					/// Provides constant strings for referencing resources from category: Assets.CardDecks.ToolsHeroKind.Assets.
					/// </summary>
					public sealed class Assets
                    {
						/// <summary>
						/// The file name back_item-thk019 starts its range with a card-back texture
						/// rather than an id. The struct confirms this: it holds back_item followed
						/// by thk001 to thk019.
						/// </summary>
						public const string back_item_thk019_spritesheet = "Content/Assets/CardDecks/ToolsHeroKind/Assets/back_item-thk019.spritesheet";
						
						public const string thk020_thk025_spritesheet = "Content/Assets/CardDecks/ToolsHeroKind/Assets/thk020-thk025.spritesheet";
						
						public struct back_item_thk019_spritesheet_TextureName 
                        {
							public const string back_item = "back_item";
							
							public const string thk001 = "thk001";
							
							public const string thk002 = "thk002";
							
							public const string thk003 = "thk003";
							
							public const string thk004 = "thk004";
							
							public const string thk005 = "thk005";
							
							public const string thk006 = "thk006";
							
							public const string thk007 = "thk007";
							
							public const string thk008 = "thk008";
							
							public const string thk009 = "thk009";
							
							public const string thk010 = "thk010";
							
							public const string thk011 = "thk011";
							
							public const string thk012 = "thk012";
							
							public const string thk013 = "thk013";
							
							public const string thk014 = "thk014";
							
							public const string thk015 = "thk015";
							
							public const string thk016 = "thk016";
							
							public const string thk017 = "thk017";
							
							public const string thk018 = "thk018";
							
							public const string thk019 = "thk019";
						}
						
						/// <summary>
						/// Covers thk020 to thk025, where thk025 exists only as thk025a and
						/// thk025b.
						/// </summary>
						public struct thk020_thk025_spritesheet_TextureName 
                        {
							public const string thk020 = "thk020";
							
							public const string thk021 = "thk021";
							
							public const string thk022 = "thk022";
							
							public const string thk023 = "thk023";
							
							public const string thk024 = "thk024";
							
							public const string thk025a = "thk025a";
							
							public const string thk025b = "thk025b";
						}
						
					}
					
				}
				
			}
			
			/// <summary>
			/// Provides constant strings for referencing resources from category: Assets.Common.
			/// </summary>
			public sealed class Common
            {
				/// <summary>
				/// Common holds resources outside any deck folder: five spritesheets, each with a
				/// _TextureName struct below, plus loose .png images. credits_json is the only JSON
				/// path here.
				/// </summary>
				public const string AVATAR_spritesheet = "Content/Assets/Common/AVATAR.spritesheet";
				
				public const string credits_json = "Content/Assets/Common/credits.json";
				
				/// <summary>
				/// The .png entries (gallery_bg, intro_bg, menu_bg, multiplayer_bg, particle_01)
				/// are single images. Unlike the spritesheet paths, they have no texture-name
				/// struct to pair with.
				/// </summary>
				public const string gallery_bg_png = "Content/Assets/Common/gallery_bg.png";
				
				public const string GRADIENTS_spritesheet = "Content/Assets/Common/GRADIENTS.spritesheet";
				
				public const string INGAME_spritesheet = "Content/Assets/Common/INGAME.spritesheet";
				
				public const string intro_bg_png = "Content/Assets/Common/intro_bg.png";
				
				public const string menu_bg_png = "Content/Assets/Common/menu_bg.png";
				
				public const string multiplayer_bg_png = "Content/Assets/Common/multiplayer_bg.png";
				
				public const string NAVIGATION_spritesheet = "Content/Assets/Common/NAVIGATION.spritesheet";
				
				public const string particle_01_png = "Content/Assets/Common/particle_01.png";
				
				public const string TUTORIAL_spritesheet = "Content/Assets/Common/TUTORIAL.spritesheet";
				
				/// <summary>
				/// Provides constant strings for referencing resources of type: Texture2D.
				/// </summary>
				public struct AVATAR_spritesheet_TextureName 
                {
					/// <summary>
					/// Twelve names start with avatar_ and seven with leg_avatar_. avatar_bg,
					/// avatar_bg_selected and avatar_none share the avatar_ prefix without naming a
					/// character, so filtering these constants by prefix also picks up those three.
					/// </summary>
					public const string avatar_anererak = "avatar_anererak";
					
					public const string avatar_bg = "avatar_bg";
					
					public const string avatar_bg_selected = "avatar_bg_selected";
					
					public const string avatar_cerebellus = "avatar_cerebellus";
					
					public const string avatar_cleopatra = "avatar_cleopatra";
					
					public const string avatar_croak = "avatar_croak";
					
					public const string avatar_draculord = "avatar_draculord";
					
					public const string avatar_gorgona = "avatar_gorgona";
					
					public const string avatar_none = "avatar_none";
					
					public const string avatar_robobo = "avatar_robobo";
					
					public const string avatar_seducia = "avatar_seducia";
					
					public const string avatar_xyzax = "avatar_xyzax";
					
					public const string leg_avatar_bravatia = "leg_avatar_bravatia";
					
					public const string leg_avatar_elicon = "leg_avatar_elicon";
					
					public const string leg_avatar_hellcow = "leg_avatar_hellcow";
					
					public const string leg_avatar_jarin = "leg_avatar_jarin";
					
					public const string leg_avatar_kawnee = "leg_avatar_kawnee";
					
					public const string leg_avatar_kirax = "leg_avatar_kirax";
					
					public const string leg_avatar_scythe = "leg_avatar_scythe";
				}
				
				/// <summary>
				/// The _legend suffix on boss_icon_legend and logo_small_legend pairs each with a
				/// plain name. logo_small is in this struct, while boss_icon is in INGAME and
				/// NAVIGATION, not here.
				/// </summary>
				public struct GRADIENTS_spritesheet_TextureName 
                {
					public const string bg_lu_shine_cuarto = "bg_lu_shine_cuarto";
					
					public const string bg_txt = "bg_txt";
					
					public const string boss_icon_legend = "boss_icon_legend";
					
					public const string candle = "candle";
					
					public const string health_room_icon_glow = "health_room_icon_glow";
					
					public const string icon_adventure_phase = "icon_adventure_phase";
					
					public const string icon_build_phase = "icon_build_phase";
					
					public const string logo_small = "logo_small";
					
					public const string logo_small_legend = "logo_small_legend";
					
					public const string monster_eyes = "monster_eyes";
					
					public const string sandclock_icon = "sandclock_icon";
					
					public const string torch = "torch";
					
					public const string winner_bg = "winner_bg";
					
					public const string winner_boss_shine = "winner_boss_shine";
					
					public const string winner_soul_shine = "winner_soul_shine";
				}
				
				/// <summary>
				/// INGAME is the largest struct. Most button images come as a base name plus
				/// _pressed, sometimes also with _pulse, _timer or _inactive. For example:
				/// halt_button, halt_button_pressed and halt_button_pulse; or my_rooms_bt,
				/// my_rooms_bt_inactive and my_rooms_bt_pressed. Changing a button's state image
				/// means swapping the suffix on the same base name.
				/// </summary>
				public struct INGAME_spritesheet_TextureName 
                {
					public const string action_bubble = "action_bubble";
					
					public const string action_bubble_effect = "action_bubble_effect";
					
					public const string adventure_phase = "adventure_phase";
					
					public const string bait_phase = "bait_phase";
					
					public const string bg_boss_detail = "bg_boss_detail";
					
					public const string bg_boss_profile_selected_red = "bg_boss_profile_selected_red";
					
					public const string bg_boss_profile_selected_yellow = "bg_boss_profile_selected_yellow";
					
					public const string bg_bottom = "bg_bottom";
					
					public const string bg_levelup_panel = "bg_levelup_panel";
					
					public const string bg_player_turn_panel = "bg_player_turn_panel";
					
					public const string bg_position_exp = "bg_position_exp";
					
					public const string bg_top = "bg_top";
					
					public const string bg_treasures_boss_profile = "bg_treasures_boss_profile";
					
					public const string bosses_tombstone = "bosses_tombstone";
					
					public const string boss_globe = "boss_globe";
					
					public const string boss_icon = "boss_icon";
					
					public const string bt_apply_effects = "bt_apply_effects";
					
					public const string bt_apply_effects_pressed = "bt_apply_effects_pressed";
					
					public const string bt_options = "bt_options";
					
					public const string bt_options_pressed = "bt_options_pressed";
					
					public const string build_phase = "build_phase";
					
					/// <summary>
					/// Most card-border entries have _scaled twins: green_glow, red, yellow and
					/// yellow_glow each appear plain and with _scaled. card_border_ability_glow and
					/// card_border_ability_pulse have no _scaled form.
					/// </summary>
					public const string card_border_ability_glow = "card_border_ability_glow";
					
					public const string card_border_ability_pulse = "card_border_ability_pulse";
					
					public const string card_border_green_glow = "card_border_green_glow";
					
					public const string card_border_green_glow_scaled = "card_border_green_glow_scaled";
					
					public const string card_border_red = "card_border_red";
					
					public const string card_border_red_scaled = "card_border_red_scaled";
					
					public const string card_border_yellow = "card_border_yellow";
					
					public const string card_border_yellow_glow = "card_border_yellow_glow";
					
					public const string card_border_yellow_glow_scaled = "card_border_yellow_glow_scaled";
					
					public const string card_border_yellow_scaled = "card_border_yellow_scaled";
					
					public const string card_gallery_top = "card_gallery_top";
					
					public const string card_shadow = "card_shadow";
					
					public const string card_slot = "card_slot";
					
					public const string challenger_panel_selected_red = "challenger_panel_selected_red";
					
					public const string challenger_panel_selected_yellow = "challenger_panel_selected_yellow";
					
					public const string continue_button = "continue_button";
					
					public const string continue_button_pressed = "continue_button_pressed";
					
					/// <summary>
					/// discard_pile has _bg and _legend companions. The _legend suffix also appears
					/// on names in GRADIENTS and NAVIGATION.
					/// </summary>
					public const string discard_pile = "discard_pile";
					
					public const string discard_pile_bg = "discard_pile_bg";
					
					public const string discard_pile_legend = "discard_pile_legend";
					
					public const string done_button_pulse = "done_button_pulse";
					
					public const string done_button_timer = "done_button_timer";
					
					public const string done_button_timer_pressed = "done_button_timer_pressed";
					
					public const string done_button_unlimited = "done_button_unlimited";
					
					public const string done_button_unlimited_pressed = "done_button_unlimited_pressed";
					
					public const string epic_heroes_in_town_top = "epic_heroes_in_town_top";
					
					public const string frozzen_card = "frozzen_card";
					
					public const string go = "go";
					
					public const string go_button = "go_button";
					
					public const string go_button_pressed = "go_button_pressed";
					
					public const string go_pressed = "go_pressed";
					
					public const string halt_button = "halt_button";
					
					public const string halt_button_pressed = "halt_button_pressed";
					
					public const string halt_button_pulse = "halt_button_pulse";
					
					public const string health_hero_buff_icon = "health_hero_buff_icon";
					
					public const string health_hero_icon = "health_hero_icon";
					
					public const string health_hero_trans_icon = "health_hero_trans_icon";
					
					public const string health_room_icon = "health_room_icon";
					
					public const string heroes_in_town_top = "heroes_in_town_top";
					
					public const string icon_death_profile = "icon_death_profile";
					
					/// <summary>
					/// Treasure icons cover four classes, cleric, fighter, mage and thief, each in
					/// a filled and an _empty form. The mp_ entries below repeat all eight under
					/// that prefix, so any of the sixteen names can be built from the optional mp_,
					/// then icon_treasure_, the class, and an optional _empty.
					/// </summary>
					public const string icon_treasure_cleric = "icon_treasure_cleric";
					
					public const string icon_treasure_cleric_empty = "icon_treasure_cleric_empty";
					
					public const string icon_treasure_fighter = "icon_treasure_fighter";
					
					public const string icon_treasure_fighter_empty = "icon_treasure_fighter_empty";
					
					public const string icon_treasure_mage = "icon_treasure_mage";
					
					public const string icon_treasure_mage_empty = "icon_treasure_mage_empty";
					
					public const string icon_treasure_thief = "icon_treasure_thief";
					
					public const string icon_treasure_thief_empty = "icon_treasure_thief_empty";
					
					public const string is_playing_bubble = "is_playing_bubble";
					
					public const string is_playing_bubble_effect = "is_playing_bubble_effect";
					
					public const string levelup_bt = "levelup_bt";
					
					public const string levelup_bt_pressed = "levelup_bt_pressed";
					
					public const string mp_icon_treasure_cleric = "mp_icon_treasure_cleric";
					
					public const string mp_icon_treasure_cleric_empty = "mp_icon_treasure_cleric_empty";
					
					public const string mp_icon_treasure_fighter = "mp_icon_treasure_fighter";
					
					public const string mp_icon_treasure_fighter_empty = "mp_icon_treasure_fighter_empty";
					
					public const string mp_icon_treasure_mage = "mp_icon_treasure_mage";
					
					public const string mp_icon_treasure_mage_empty = "mp_icon_treasure_mage_empty";
					
					public const string mp_icon_treasure_thief = "mp_icon_treasure_thief";
					
					public const string mp_icon_treasure_thief_empty = "mp_icon_treasure_thief_empty";
					
					public const string my_rooms_bt = "my_rooms_bt";
					
					public const string my_rooms_bt_inactive = "my_rooms_bt_inactive";
					
					public const string my_rooms_bt_pressed = "my_rooms_bt_pressed";
					
					public const string my_spells_bt = "my_spells_bt";
					
					public const string my_spells_bt_inactive = "my_spells_bt_inactive";
					
					public const string my_spells_bt_pressed = "my_spells_bt_pressed";
					
					public const string passall = "passall";
					
					public const string passall_pressed = "passall_pressed";
					
					public const string pass_button = "pass_button";
					
					public const string pass_button_pressed = "pass_button_pressed";
					
					public const string pass_button_timer = "pass_button_timer";
					
					public const string pass_button_timer_pressed = "pass_button_timer_pressed";
					
					/// <summary>
					/// play, go and passall follow the same base-plus-_pressed rule as the _button
					/// names, without the word button.
					/// </summary>
					public const string play = "play";
					
					public const string play_pressed = "play_pressed";
					
					public const string rooms_icon = "rooms_icon";
					
					public const string room_icon_advanced_monster = "room_icon_advanced_monster";
					
					public const string room_icon_advanced_trap = "room_icon_advanced_trap";
					
					public const string room_icon_monster = "room_icon_monster";
					
					public const string room_icon_trap = "room_icon_trap";
					
					/// <summary>
					/// souls_icon and wound_icon each have an _empty form. TUTORIAL has similar
					/// pairs (soul/soul_empty and wound/wound_empty), but the strings differ, so
					/// names from one struct do not resolve in the other sheet.
					/// </summary>
					public const string souls_icon = "souls_icon";
					
					public const string souls_icon_empty = "souls_icon_empty";
					
					public const string spells_icon = "spells_icon";
					
					public const string timebar_bg = "timebar_bg";
					
					public const string timebar_clock = "timebar_clock";
					
					public const string top_globe = "top_globe";
					
					public const string total_damage = "total_damage";
					
					public const string unknow_boss_character = "unknow_boss_character";
					
					public const string vertical_line = "vertical_line";
					
					public const string winner_txt = "winner_txt";
					
					public const string wound_icon = "wound_icon";
					
					public const string wound_icon_empty = "wound_icon_empty";
					
					/// <summary>
					/// Member order in these structs has no effect, since each constant is reached
					/// by name. A new name can therefore be added anywhere, as counter_icon is
					/// after wound_icon_empty.
					/// </summary>
					public const string counter_icon = "counter_icon";
				}
				
				/// <summary>
				/// NAVIGATION and INGAME both declare boss_icon with the same string value. Which
				/// image it names depends only on the sheet path used with it.
				/// </summary>
				public struct NAVIGATION_spritesheet_TextureName 
                {
					public const string back_bt = "back_bt";
					
					public const string back_bt_pressed = "back_bt_pressed";
					
					public const string bg_bt_multi = "bg_bt_multi";
					
					public const string bg_bt_multi_pressed = "bg_bt_multi_pressed";
					
					public const string bg_number = "bg_number";
					
					/// <summary>
					/// Selection states use _selected (big_button_selected) and press states use
					/// _pressed (button_pressed, ok_bt_pressed). The suffix has to match the kind
					/// of state, because no name here carries both.
					/// </summary>
					public const string big_button = "big_button";
					
					public const string big_button_selected = "big_button_selected";
					
					public const string bm_logo = "bm_logo";
					
					public const string bm_logo_legend = "bm_logo_legend";
					
					public const string boss_icon = "boss_icon";
					
					public const string boss_multi_icon = "boss_multi_icon";
					
					public const string button = "button";
					
					public const string button_pressed = "button_pressed";
					
					public const string inapp_icon = "inapp_icon";
					
					public const string intro_quit_btn = "intro_quit_btn";
					
					public const string intro_quit_btn_pressed = "intro_quit_btn_pressed";
					
					public const string intro_start_btn = "intro_start_btn";
					
					public const string intro_start_btn_pressed = "intro_start_btn_pressed";
					
					public const string ok_bt = "ok_bt";
					
					public const string ok_bt_pressed = "ok_bt_pressed";
					
					public const string options_bt = "options_bt";
					
					public const string options_bt_pressed = "options_bt_pressed";
					
					public const string options_icon = "options_icon";
					
					/// <summary>
					/// settings_bt has no _pressed twin. The settings_slider_ names (bar, button,
					/// separator) share their prefix with settings_slider_bg_png in NinePatch,
					/// which is a separate image file.
					/// </summary>
					public const string settings_bt = "settings_bt";
					
					public const string settings_slider_bar = "settings_slider_bar";
					
					public const string settings_slider_button = "settings_slider_button";
					
					public const string settings_slider_separator = "settings_slider_separator";
					
					public const string wave_logo_creditos = "wave_logo_creditos";
				}
				
				/// <summary>
				/// TUTORIAL's soul and wound names have _empty variants, and soul also has _glow.
				/// The txt_bg_ entries come in three sizes: large, long and medium.
				/// </summary>
				public struct TUTORIAL_spritesheet_TextureName 
                {
					public const string boss_tombstone = "boss_tombstone";
					
					public const string globe_bg_large = "globe_bg_large";
					
					public const string hand = "hand";
					
					public const string icon_cleric = "icon_cleric";
					
					public const string icon_fighter = "icon_fighter";
					
					public const string icon_mage = "icon_mage";
					
					public const string icon_thief = "icon_thief";
					
					public const string soul = "soul";
					
					public const string soul_empty = "soul_empty";
					
					public const string soul_glow = "soul_glow";
					
					public const string top = "top";
					
					public const string txt_bg_large = "txt_bg_large";
					
					public const string txt_bg_long = "txt_bg_long";
					
					public const string txt_bg_medium = "txt_bg_medium";
					
					public const string wound = "wound";
					
					public const string wound_empty = "wound_empty";
				}
				
			}
			
			/// <summary>
			/// Provides constant strings for referencing resources from category: Assets.Fonts.
			/// </summary>
			public sealed class Fonts
            {
				/// <summary>
				/// Font identifiers keep the upper-case TTF extension of their files.
				/// arcadepix2.TTF.wpk has two dots, so it becomes arcadepix2_TTF_wpk.
				/// </summary>
				public const string arcadepix_TTF = "Content/Assets/Fonts/arcadepix.TTF";
				
				/// <summary>
				/// arcadepix2 appears twice, as a .font file and as a .TTF.wpk file. The two
				/// constants point at distinct files that share a base name.
				/// </summary>
				public const string arcadepix2_font = "Content/Assets/Fonts/arcadepix2.font";
				
				public const string arcadepix2_TTF_wpk = "Content/Assets/Fonts/arcadepix2.TTF.wpk";
				
				public const string bookman_old_style_TTF = "Content/Assets/Fonts/bookman_old_style.TTF";
				
				public const string f04b03_TTF = "Content/Assets/Fonts/f04b03.TTF";
			}
			
			/// <summary>
			/// Provides constant strings for referencing resources from category: Assets.Loading.
			/// </summary>
			public sealed class Loading
            {
				/// <summary>
				/// Loading holds one loose image and one spritesheet of three textures: loading,
				/// and the on/off pair rupia_on and rupia_off.
				/// </summary>
				public const string loading_bg_png = "Content/Assets/Loading/loading_bg.png";
				
				public const string LOADING_SCREEN_spritesheet = "Content/Assets/Loading/LOADING_SCREEN.spritesheet";
				
				public struct LOADING_SCREEN_spritesheet_TextureName 
                {
					public const string loading = "loading";
					
					public const string rupia_off = "rupia_off";
					
					public const string rupia_on = "rupia_on";
				}
				
			}
			
			/// <summary>
			/// Provides constant strings for referencing resources from category: Assets.NinePatch.
			/// </summary>
			public sealed class NinePatch
            {
				/// <summary>
				/// NinePatch holds only plain .png images, with no texture-name structs. Several
				/// form pairs: code_area_act with code_area_inact, and progress_green with
				/// progress_yellow.
				/// </summary>
				public const string avatars_bg_png = "Content/Assets/NinePatch/avatars_bg.png";
				
				public const string bg_levelup_banner_png = "Content/Assets/NinePatch/bg_levelup_banner.png";
				
				public const string code_area_act_png = "Content/Assets/NinePatch/code_area_act.png";
				
				public const string code_area_inact_png = "Content/Assets/NinePatch/code_area_inact.png";
				
				public const string progress_green_png = "Content/Assets/NinePatch/progress_green.png";
				
				public const string progress_yellow_png = "Content/Assets/NinePatch/progress_yellow.png";
				
				public const string searching_bg_png = "Content/Assets/NinePatch/searching_bg.png";
				
				public const string settings_slider_bg_png = "Content/Assets/NinePatch/settings_slider_bg.png";
				
				public const string settings_text_bg_png = "Content/Assets/NinePatch/settings_text_bg.png";
			}
			
			/// <summary>
			/// Provides constant strings for referencing resources from category: Assets.Tutorial.
			/// </summary>
			public sealed class Tutorial
            {
				/// <summary>
				/// kingcroak is the only spritesheet in Tutorial; the three mascara_ .png entries
				/// are single images.
				/// </summary>
				public const string kingcroak_spritesheet = "Content/Assets/Tutorial/kingcroak.spritesheet";
				
				public const string mascara_00_png = "Content/Assets/Tutorial/mascara_00.png";
				
				public const string mascara_01_png = "Content/Assets/Tutorial/mascara_01.png";
				
				public const string mascara_black_png = "Content/Assets/Tutorial/mascara_black.png";
				
				public struct kingcroak_spritesheet_TextureName 
                {
					/// <summary>
					/// Frame numbers step by three from 01 to 13, then by two to 15, then by three
					/// again to 24. A fixed step added to the last number does not produce every
					/// name, so use the listed constants.
					/// </summary>
					public const string frame_01 = "frame_01";
					
					public const string frame_04 = "frame_04";
					
					public const string frame_07 = "frame_07";
					
					public const string frame_10 = "frame_10";
					
					public const string frame_13 = "frame_13";
					
					public const string frame_15 = "frame_15";
					
					public const string frame_18 = "frame_18";
					
					public const string frame_21 = "frame_21";
					
					public const string frame_24 = "frame_24";
				}
				
			}
			
			/// <summary>
			/// Provides constant strings for referencing resources from category: Assets.TutorialTHK.
			/// </summary>
			public sealed class TutorialTHK
            {
				/// <summary>
				/// The four .bin files are numbered 01 to 04. Each has its own constant, and the
				/// file prefix tohk differs from the folder name TutorialTHK.
				/// </summary>
				public const string tohk_tutorial_01_bin = "Content/Assets/TutorialTHK/tohk_tutorial_01.bin";
				
				public const string tohk_tutorial_02_bin = "Content/Assets/TutorialTHK/tohk_tutorial_02.bin";
				
				public const string tohk_tutorial_03_bin = "Content/Assets/TutorialTHK/tohk_tutorial_03.bin";
				
				public const string tohk_tutorial_04_bin = "Content/Assets/TutorialTHK/tohk_tutorial_04.bin";
				
			}
			
			/// <summary>
			/// Provides constant strings for referencing resources from category: Assets.TutorialTPU.
			/// </summary>
			public sealed class TutorialTPU
            {
				/// <summary>
				/// Three files, pup_tutorial_01_bin to pup_tutorial_03_bin. Here too the file
				/// prefix differs from the folder name.
				/// </summary>
				public const string pup_tutorial_01_bin = "Content/Assets/TutorialTPU/pup_tutorial_01.bin";
				
				public const string pup_tutorial_02_bin = "Content/Assets/TutorialTPU/pup_tutorial_02.bin";
				
				public const string pup_tutorial_03_bin = "Content/Assets/TutorialTPU/pup_tutorial_03.bin";
				
			}
			
			/// <summary>
			/// Holds the texture names for EXPANSIONS_spritesheet, whose path is declared first in
			/// Assets. Deck art uses two unrelated patterns: five _front names (full_game,
			/// hidden_heroes, power_up_pack, the_players_choice, tools_of_hero) and six
			/// short-prefix _cover_unlocked names. Neither pattern can be derived from the other,
			/// and the counts differ.
			/// </summary>
			public struct EXPANSIONS_spritesheet_TextureName 
            {
				public const string bg_expansion = "bg_expansion";
				
				public const string bg_expansion_selected = "bg_expansion_selected";
				
				public const string blocked_band = "blocked_band";
				
				/// <summary>
				/// The _band names (blocked_band, buy_now_band, coming_soon_band) and the left,
				/// center and right panel names carry no deck prefix.
				/// </summary>
				public const string buy_now_band = "buy_now_band";
				
				public const string center_panel = "center_panel";
				
				public const string close_panel = "close_panel";
				
				public const string close_panel_pressed = "close_panel_pressed";
				
				public const string coming_soon_band = "coming_soon_band";
				
				public const string fg_cover_unlocked = "fg_cover_unlocked";
				
				public const string full_game_front = "full_game_front";
				
				public const string hh_cover_unlocked = "hh_cover_unlocked";
				
				public const string hidden_heroes_front = "hidden_heroes_front";
				
				public const string left_panel = "left_panel";
				
				public const string le_cover_unlocked = "le_cover_unlocked";
				
				public const string pc_cover_unlocked = "pc_cover_unlocked";
				
				public const string power_up_pack_front = "power_up_pack_front";
				
				public const string pp_cover_unlocked = "pp_cover_unlocked";
				
				public const string right_panel = "right_panel";
				
				public const string the_players_choice_front = "the_players_choice_front";
				
				public const string thk_cover_unlocked = "thk_cover_unlocked";
				
				public const string tools_of_hero_front = "tools_of_hero_front";
			}
			
		}
		
		/// <summary>
		/// Provides constant strings for referencing resources from category: Scenes.
		/// </summary>
		public sealed class Scenes
        {
			/// <summary>
			/// Scenes sits beside Assets rather than inside it. Button1.spritesheet has no
			/// _TextureName struct, so no texture names for that sheet are listed here.
			/// </summary>
			public const string Button1_spritesheet = "Content/Scenes/Button1.spritesheet";
		}
	}
}
