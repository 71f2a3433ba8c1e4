/*
 * Turns cards, bosses and heroes into a spritesheet path plus a texture name inside that sheet,
 * and picks effect sounds for bosses, spells and rooms. LoadHeavyAssets loads every common and
 * per-deck spritesheet into the global asset pool and records each deck's file list in
 * filenamesFromDeck. FindPackedTexture searches those lists by reading each file name as a range
 * of texture names, which is how front cards, back cards and dungeon backgrounds find their sheet;
 * those lookups need LoadHeavyAssets to have run first. The other boss and hero lookups use fixed
 * sheet names and need only CardInfoService.
 */
using System;
using System.Collections.Generic;
using WaveEngine.Common;
using DBMGameModel.Logic;
using WaveEngine.Framework.Services;
using static DBM.Resources.Atlas;
using System.Text.RegularExpressions;
using DBMGameModel.Info;
using WaveEngine.Framework.Graphics;
using WaveEngine.Components;
using DBMGameProject.Storage;
using static DBM.Resources.Audio;
using DBM.Services.Log;

namespace DBM.Services
{
    /// <summary>
    /// Wave service which handles the assets for the cards.
    /// </summary>
    public class CardAssetService : Service
    {
        /// <summary>
        /// Event that is triggered when the progress of loading the assets.
        /// </summary>
        public event EventHandler<float> InProgressPercent;

        /// <summary>
        /// Reference to the Global WaveService CardInfoService.
        /// </summary>
        private CardInfoService cardInfoService;

        /// <summary>
        /// Contains a dictionary with assets information per card id.
        /// </summary>
        private Dictionary<GameDecks, string[]> filenamesFromDeck;

        #region System

        /// <summary>
        /// Initialize method.
        /// </summary>
        protected override void Initialize()
        {
            // Taken from the global services, so CardInfoService must be registered before this
            // service initializes.
            this.cardInfoService = WaveServices.GetService<CardInfoService>();

            // Filled once per available deck by LoadHeavyAssets; a lookup for a deck that was
            // never listed throws KeyNotFoundException.
            this.filenamesFromDeck = new Dictionary<GameDecks, string[]>();
        }

        /// <summary>
        /// Load the heavy assets of the cards.
        /// </summary>
        public void LoadHeavyAssets()
        {
			LogService.Instance.LogInfo (LogCategory.UI, "Assets load START");

			List<string> assets = new List<string>
			{
				"Content/Assets/Common/NAVIGATION.spritesheet.wpk",
				"Content/Assets/Common/INGAME.spritesheet.wpk",
                "Content/Assets/Common/GRADIENTS.spritesheet.wpk",
			};

            // Every file in each available deck's Assets folder is added to the list of loads.
            foreach (GameDecks deckId in this.cardInfoService.GetAvailableDecks())
            {
                string folderPath = this.cardInfoService.GetCardDeckPath(deckId) + "Assets/";
                string[] filenames = WaveServices.Storage.GetContentFileNames(folderPath);

                // Dictionary.Add throws on an existing key, so LoadHeavyAssets can run only once
                // per service instance.
                this.filenamesFromDeck.Add(deckId, filenames);

                foreach (string filename in filenames)
                {
                    assets.Add(folderPath + filename);
                }
            }

			// Loads run one after another on the calling thread, and every file is loaded as a
			// SpriteSheet.
			for (int i = 0; i < assets.Count; i++)
            {
				WaveServices.Assets.Global.LoadAsset<SpriteSheet>(assets[i]);
                if (this.InProgressPercent != null)
				{
					// Progress is reported from the index of the asset just loaded, so with 4
					// assets subscribers receive 0, 25, 50 and 75.
					this.InProgressPercent(this, (float)i / (float)assets.Count * 100.0f);
				}
			}

			LogService.Instance.LogInfo (LogCategory.UI, "Assets load END");
		}

        /// <summary>
        /// Terminates this instance.
        /// </summary>
        protected override void Terminate()
        {
        }
        #endregion

        /// <summary>
        /// Implementation of String.Format but in reverse, positional arguments only.
        /// </summary>
        /// <param name="template">A template for the search. EG: "{0}-{1}"</param>
        /// <param name="str">The source string. EG: "bo-di"</param>
        /// <returns></returns>
        private List<string> ReverseStringFormat(string template, string str)
        {
            // Each numbered placeholder becomes a lazy capture group, and the pattern is anchored
            // to the whole string. Template "{0}-{1}" with "bo-di" gives ^(.*?)-(.*?)$ and returns
            // ["bo", "di"]. Group 0, the whole match, is skipped.
            string pattern = "^" + Regex.Replace(template, @"\{[0-9]+\}", "(.*?)") + "$";
            Regex r = new Regex(pattern);
            Match m = r.Match(str);
            List<string> ret = new List<string>();
            for (int i = 1; i < m.Groups.Count; i++)
                ret.Add(m.Groups[i].Value);
            return ret;
        }

        /// <summary>
        /// Searchs for a texture in the filenames array.
        /// </summary>
        /// <param name="deck">Deck ID where to find the texture.</param>
        /// <param name="textureName">The name of the texture inside the spritesheet.</param>
        /// <param name="formatString">The format for the spritesheet file name.</param>
        /// <returns></returns>
        private string FindPackedTexture(GameDecks deck, string textureName, string formatString = "{0}-{1}")
        {
            string result = null;

            // Files are checked in the order storage listed them, and the first whose range
            // contains the name wins.
            foreach (string filename in this.filenamesFromDeck[deck])
            {
                // The file name is read as a range. With "{0}-{1}", the file "a-m.spritesheet.wpk"
                // yields "a" and "m", and any texture name that sorts between them, both ends
                // included, belongs to that sheet.
                List<string> rs = ReverseStringFormat(formatString + ".spritesheet.wpk", filename);
                // Files that do not split into two parts, such as fixed-name sheets, are skipped.
                if (rs.Count >= 2)
                {
                    // String.CompareTo is a culture-sensitive comparison, checked against both
                    // bounds inclusively.
                    if (textureName.CompareTo(rs[0]) >= 0 && textureName.CompareTo(rs[1]) <= 0)
                    {
                        result = filename;
                        break;
                    }
                }
            }

            if (result == null)
            {
                // Callers get an exception, not null, when no sheet covers the name.
                throw new NotImplementedException("Texture not found");
            }

            return result;
        }

        /// <summary>
        /// Gets the boss dungeon animated background.
        /// </summary>
        /// <param name="boss">The boss.</param>
        /// <returns></returns>
        public TextureAtlasInfo GetBossDungeonBackgroundAsset(Boss boss)
        {
            var deck = this.cardInfoService.GetCardDeck(boss.CardNumber);
            var folderPath = this.cardInfoService.GetCardDeckPath(deck) + "Assets/";
            // The sheet is found by the lowercased card number, while the texture inside it
            // carries an added "_bg" suffix.
            var textureName = boss.CardNumber.ToLower();
            var filename = FindPackedTexture(deck, textureName, "dungeonbg_{0}_{1}");
            return new TextureAtlasInfo
            {
                TexturePath = folderPath + filename,
                TextureName = textureName + "_bg",
                IsGlobalAsset = true
            };
        }

        /// <summary>
        /// Gets the boss profile background asset.
        /// </summary>
        /// <param name="boss">The boss.</param>
        /// <returns></returns>
        public TextureAtlasInfo GetBossProfileBackgroundAsset(Boss boss)
        {
            var deck = this.cardInfoService.GetCardDeck(boss.CardNumber);
            var folderPath = this.cardInfoService.GetCardDeckPath(deck) + "Assets/";
            // Only the first treasure picks the background, so Boss.Treasures must hold at least
            // one entry; its lowercased name fills bg_{0}_profile.
            var textureName = boss.Treasures[0].ToString().ToLowerInvariant();
            return new TextureAtlasInfo
            {
                TexturePath = folderPath + "boss_profile.spritesheet.wpk",
                TextureName = string.Format("bg_{0}_profile", textureName),
                IsGlobalAsset = true
            };
        }

        /// <summary>
        /// The character, glow, high-resolution and icon lookups all use the fixed boss_profile
        /// sheet in the boss's deck folder and differ only in the texture name pattern.
        /// </summary>
        public TextureAtlasInfo GetBossCharacterAsset(Boss boss)
        {
            var deck = this.cardInfoService.GetCardDeck(boss.CardNumber);
            var folderPath = this.cardInfoService.GetCardDeckPath(deck) + "Assets/";
            return new TextureAtlasInfo
            {
                TexturePath = folderPath + "boss_profile.spritesheet.wpk",
                TextureName = string.Format("{0}_character", boss.CardNumber.ToLowerInvariant()),
                IsGlobalAsset = true
            };
        }

        public TextureAtlasInfo GetBossCharacterGlowAsset(Boss boss)
        {
            var deck = this.cardInfoService.GetCardDeck(boss.CardNumber);
            var folderPath = this.cardInfoService.GetCardDeckPath(deck) + "Assets/";
            return new TextureAtlasInfo
            {
                TexturePath = folderPath + "boss_profile.spritesheet.wpk",
                TextureName = string.Format("{0}_character_glow", boss.CardNumber.ToLowerInvariant()),
                IsGlobalAsset = true
            };
        }

        public TextureAtlasInfo GetBossCharacterHRAsset(Boss boss)
        {
            var deck = this.cardInfoService.GetCardDeck(boss.CardNumber);
            var folderPath = this.cardInfoService.GetCardDeckPath(deck) + "Assets/";
            return new TextureAtlasInfo
            {
                TexturePath = folderPath + "boss_profile.spritesheet.wpk",
                TextureName = string.Format("{0}_hr", boss.CardNumber.ToLowerInvariant()),
                IsGlobalAsset = true
            };
        }

        public TextureAtlasInfo GetBossIconAsset(Boss boss)
        {
            var deck = this.cardInfoService.GetCardDeck(boss.CardNumber);
            var folderPath = this.cardInfoService.GetCardDeckPath(deck) + "Assets/";
            return new TextureAtlasInfo
            {
                TexturePath = folderPath + "boss_profile.spritesheet.wpk",
                TextureName = string.Format("icon_{0}_profile", boss.CardNumber.ToLowerInvariant()),
                IsGlobalAsset = true
            };
        }

        /// <summary>
        /// Hero portraits come from the fixed hero_characters sheet in the hero's deck folder.
        /// </summary>
        public TextureAtlasInfo GetHeroIconAsset(Hero hero)
        {
            var deck = this.cardInfoService.GetCardDeck(hero.CardNumber);
            var folderPath = this.cardInfoService.GetCardDeckPath(deck) + "Assets/";
            return new TextureAtlasInfo
            {
                TexturePath = folderPath + "hero_characters.spritesheet.wpk",
                TextureName = string.Format("{0}_character", hero.CardNumber.ToLowerInvariant()),
                IsGlobalAsset = true
            };
        }

        public TextureAtlasInfo GetFrontCardAsset(ILogicCard logicCard)
        {
            var deck = this.cardInfoService.GetCardDeck(logicCard.CardNumber);
            var folderPath = this.cardInfoService.GetCardDeckPath(deck) + "Assets/";
            var textureName = logicCard.CardNumber.ToLowerInvariant();
            // The sheet is found from the base card number, before any alternative-art suffix is
            // added.
            var filename = FindPackedTexture(deck, textureName);

            if (logicCard.AlternativeArtId > 0)
            {
                // AlternativeArtId 1 appends 'a', 2 appends 'b', and so on; a value of 0 or less
                // keeps the base name.
                textureName += (char)('a' + logicCard.AlternativeArtId - 1);
            }

            return new TextureAtlasInfo
            {
                TexturePath = folderPath + filename,                
                TextureName = textureName,
                IsGlobalAsset = true
            };
        }

        public TextureAtlasInfo GetBackCardAsset(ILogicCard logicCard)
        {
            GameStats gameStats                 = Catalog.GetItem<GameStats>();
            GameSettings gameSettings           = Catalog.GetItem<GameSettings>();

            // Legendary backs need both the backer flag and the legendary setting.
            bool isLegendBackNeeded             = (gameStats.IsBacker && gameSettings.LegendaryEnabled );

            // Items take their backs from the ToolsHeroKind deck and every other card from
            // BaseDeck, whatever deck the card itself belongs to.
            GameDecks deck = (logicCard is Item) ? GameDecks.ToolsHeroKind : GameDecks.BaseDeck;
            
            var folderPath = this.cardInfoService.GetCardDeckPath(deck) + "Assets/";
            // Uses the runtime type name, so a Spell becomes "spell" and a Room becomes "room".
            var textureName = logicCard.GetType().Name.ToLowerInvariant();

            if (logicCard is Hero)
            {
                // A Hero whose HeroType name is X gives "x_hero"; heroes never get a legendary
                // back.
                string heroType = ((Hero)logicCard).HeroType.ToString().ToLowerInvariant();
                textureName = string.Format("{0}_{1}", heroType, textureName);
            }
            else if( isLegendBackNeeded ) //Only applied when GameStatus IsBacker and legendary backs are activated. Otherwise use the default back.
            {
                // Only spells and rooms have legendary backs, giving final names such as
                // "back_room_legend".
                if( logicCard is Spell ||
                    logicCard is Room )
                {
                    textureName = string.Format("{0}_legend", textureName );
                }
            }

            // The prefix is applied last, so every back texture name starts with "back_".
            textureName = string.Format("back_{0}", textureName);
            string filename = FindPackedTexture(deck, textureName);


            return new TextureAtlasInfo
            {
                TexturePath = folderPath + filename,
                TextureName = textureName,
                IsGlobalAsset = true
            };
        }

        /// <summary>
        /// Each boss sound lookup defaults to the female variant; a null boss logs an error and
        /// still returns that default instead of throwing.
        /// </summary>
        public Sfx GetBossIntroSound(Boss boss)
        {
            Sfx sound = Sfx.boss_female_intro;

            if (boss == null)
            {
                LogService.Instance.LogError(LogCategory.UI, "Received a null boss in CardAssetService.GetBossIntroSound()");
            }
            else if (boss.IsMale)
            {
                sound = Sfx.boss_male_intro;
            }

            return sound;
        }

        public Sfx GetBossHurtSound(Boss boss)
        {
            Sfx sound = Sfx.boss_female_hurt;

            if (boss == null)
            {
                LogService.Instance.LogError(LogCategory.UI, "Received a null boss in CardAssetService.GetBossHurtSound()");
            }
            else if (boss.IsMale)
            {
                sound = Sfx.boss_male_hurt;
            }

            return sound;
        }

        public Sfx GetBossDeathSound(Boss boss)
        {
            Sfx sound = Sfx.boss_female_death;

            if (boss == null)
            {
                LogService.Instance.LogError(LogCategory.UI, "Received a null boss in CardAssetService.GetBossDeathSound()");
            }
            else if (boss.IsMale)
            {
                sound = Sfx.boss_male_death;
            }

            return sound;
        }

        public Sfx GetBossVictorySound(Boss boss)
        {
            Sfx sound = Sfx.boss_female_victory;

            if (boss == null)
            {
                LogService.Instance.LogError(LogCategory.UI, "Received a null boss in CardAssetService.GetBossVictorySound()");
            }
            else if (boss.IsMale)
            {
                sound = Sfx.boss_male_victory;
            }

            return sound;
        }

        /// <summary>
        /// A null spell, or any category not listed below, falls back to the summon sound.
        /// </summary>
        public Sfx GetSpellSound(Spell spell)
        {
            Sfx sound = Sfx.sfx_spell_summon;

            if (spell == null)
            {
                LogService.Instance.LogError(LogCategory.UI, "Received a null spell in CardAssetService.GetSpellSound()");
            }
            else if (spell.SpellCategory == SpellCategory.SummonToDungeon)
            {
                sound = Sfx.sfx_spell_summon;
            }
            else if (spell.SpellCategory == SpellCategory.NullAction)
            {
                sound = Sfx.sfx_spell_null;
            }
            else if (spell.SpellCategory == SpellCategory.BullAction)
            {
                sound = Sfx.sfx_spell_buff;
            }
            else if (spell.SpellCategory == SpellCategory.DebuffDamage)
            {
                sound = Sfx.sfx_spell_debuff;
            }

            return sound;
        }

        /// <summary>
        /// A null room, or any category not listed below, falls back to the physical room sound.
        /// </summary>
        public Sfx GetRoomSound(Room room)
        {
            Sfx sound = Sfx.sfx_room_physical;

            if (room == null)
            {
                LogService.Instance.LogError(LogCategory.UI, "Received a null room in CardAssetService.GetRoomSound()");
            }
            else if (room.RoomCategory == RoomCategory.FallingDamage)
            {
                sound = Sfx.sfx_room_fall;
            }
            else if (room.RoomCategory == RoomCategory.MediumMonsterDamage)
            {
                sound = Sfx.sfx_room_monster_med;
            }
            else if (room.RoomCategory == RoomCategory.UndeadDamage)
            {
                sound = Sfx.sfx_room_undead;
            }
            else if (room.RoomCategory == RoomCategory.GeneralPhysicalDamage)
            {
                sound = Sfx.sfx_room_physical;
            }
            else if (room.RoomCategory == RoomCategory.BigMonsterDamage)
            {
                sound = Sfx.sfx_room_monster_lrg;
            }
            else if (room.RoomCategory == RoomCategory.GeneralMagicDamage)
            {
                sound = Sfx.sfx_room_magic;
            }

            return sound;
        }
    }

    /// <summary>
    /// Result of every texture lookup here: the sheet path, the texture name within that sheet, and
    /// a flag this service always sets to true.
    /// </summary>
    public class TextureAtlasInfo
    {
        public string TexturePath;
        public string TextureName;
        public bool IsGlobalAsset;
    }
}
