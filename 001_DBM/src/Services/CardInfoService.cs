/*
 * Loads every deck's card definitions and optional AI hints from JSON content files once, when the
 * service initializes, and then answers card lookups from in-memory dictionaries. Initialize walks
 * the deck enum and reads data.json and then ai_info.json for each deck. LoadCardDeck fills three
 * shared indexes: card number to info, card number to deck, and deck to folder path. Query methods
 * only read these indexes, so they work only after Initialize has run. Deck queries filter by
 * deck, card type and an exclusion list, and drop any card that another selected card names in
 * ReplacesCardNumber.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WaveEngine.Common;
using WaveEngine.Framework.Services;
using DBMGameModel.Logic;
using DBMGameModel.Info;
using System.IO;
using Newtonsoft.Json;
using DBM.Services.Log;
using Newtonsoft.Json.Serialization;
using DBMGameModel;

namespace DBM.Services
{
    /// <summary>
    /// Game logic resolves card numbers through this service by way of the ICardInfoService
    /// interface it implements.
    /// </summary>
    public class CardInfoService : Service, DBMGameModel.Logic.LogicLogger.ICardInfoService
    {
        /// <summary>
        /// Folder of each loaded deck, ending in a slash. A deck has an entry only if its data.json
        /// existed, and that is what GetCardInfoFromDeck and GetCardDeckPath check.
        /// </summary>
        Dictionary<GameDecks, string> cardDecksPaths;
        /// <summary>
        /// Card number to owning deck. The dictionary is shared by all decks, so a card number can
        /// belong to only one deck.
        /// </summary>
        Dictionary<string, GameDecks> cardDeckNamesDictionary;
        /// <summary>
        /// Card number to its info object, holding bosses, rooms, spells, heroes and items side by
        /// side under the CardInfo base type.
        /// </summary>
        Dictionary<string, CardInfo> infoCardsDictionary;
        /// <summary>
        /// The AI indexes are keyed by card number like the card index, but they are filled only
        /// from ai_info.json files and record no deck.
        /// </summary>
        Dictionary<string, AIRoomInfo> infoAIRoomsDictionary;
        Dictionary<string, AISpellInfo> infoAISpellsDictionary;
        Dictionary<string, AIItemInfo> infoAIItemsDictionary;

        /// <summary>
        /// A live view over the loaded AI item entries, reflecting the dictionary rather than a
        /// copy of it.
        /// </summary>
        public IEnumerable<AIItemInfo> AIItems { get { return infoAIItemsDictionary.Values; } } 

        /// <summary>
        /// A deck's ai_info.json is read only when its data.json exists. A missing data.json is
        /// logged, and the deck stays out of cardDecksPaths, so later queries for that deck throw.
        /// </summary>
        protected override void Initialize()
        {
            cardDecksPaths = new Dictionary<GameDecks, string>();
            cardDeckNamesDictionary = new Dictionary<string, GameDecks>();
            infoCardsDictionary = new Dictionary<string, CardInfo>();
            infoAIRoomsDictionary = new Dictionary<string, AIRoomInfo>();
            infoAISpellsDictionary = new Dictionary<string, AISpellInfo>();
            infoAIItemsDictionary = new Dictionary<string, AIItemInfo>();

            foreach (GameDecks deck in this.GetAvailableDecks())
            {
                var deckName = deck.ToString();
                // For a deck named BaseDeck this gives
                // Content/Assets/CardDecks/BaseDeck/data.json, and the next line builds the
                // matching ai_info.json path in the same folder.
                string jsonPath = string.Format("{0}{1}/data.json", "Content/Assets/CardDecks/", 
                                                          deckName);
                string aiInfojsonPath = string.Format("{0}{1}/ai_info.json", "Content/Assets/CardDecks/", 
                                                                             deckName);

                if (WaveServices.Storage.ExistsContentFile(jsonPath))
                {
                    LoadCardDeck(deck, jsonPath);

					if (WaveServices.Storage.ExistsContentFile (aiInfojsonPath)) {
						LoadAICardDeck (aiInfojsonPath);					
					}
                }
                else
                {
                    LogService.Instance.LogError(LogCategory.UI, string.Format("Content files for {0} deck not found!", deckName));
                }
            }
        }

        /// <summary>
        /// Returns all GameDecks values except the enum's default value, which is never loaded as a
        /// deck.
        /// </summary>
        public IEnumerable<GameDecks> GetAvailableDecks()
        {
            return Enum.GetValues(typeof(GameDecks)).Cast<GameDecks>().Except(new[] { default(GameDecks) });
        }

        /// <summary>
        /// Deserializes one deck file and registers every card it lists under its card number.
        /// Dictionary.Add throws on a card number already registered by this deck or an earlier
        /// one, so numbers must be unique across all decks, and such a throw escapes Initialize.
        /// </summary>
        private void LoadCardDeck(GameDecks deck, string jsonPath)
        {
            CardDeckInfo cardDeck;
            using (Stream file = WaveServices.Storage.OpenContentFile(jsonPath))
            using (StreamReader sr = new StreamReader(file, Encoding.UTF8))
            using (JsonTextReader reader = new JsonTextReader(sr))
            {
                JsonSerializerSettings settings = new JsonSerializerSettings
                { 
                    ContractResolver = new InternalJsonContractResolver()
                };
                var ser = JsonSerializer.CreateDefault(settings);
                cardDeck = ser.Deserialize<CardDeckInfo>(reader);
            }

            // Stores the folder with forward slashes and a trailing slash, e.g.
            // Content/Assets/CardDecks/BaseDeck/, because GetDirectoryName can return backslash
            // separators.
            cardDecksPaths.Add(deck, Path.GetDirectoryName(jsonPath).Replace("\\", "/") + "/");

            // Each card list is optional in the JSON. A list that is absent deserializes as null
            // and is skipped.
            if (cardDeck.BossCards != null)
            {
                foreach (BossInfo card in cardDeck.BossCards)
                {
                    cardDeckNamesDictionary.Add(card.CardNumber, deck);
                    infoCardsDictionary.Add(card.CardNumber, card);
                }
            }

            if (cardDeck.RoomCards != null)
            {
                foreach (RoomInfo card in cardDeck.RoomCards)
                {
                    cardDeckNamesDictionary.Add(card.CardNumber, deck);
                    infoCardsDictionary.Add(card.CardNumber, card);
                }
            }

            if (cardDeck.SpellCards != null)
            {
                foreach (SpellInfo card in cardDeck.SpellCards)
                {
                    cardDeckNamesDictionary.Add(card.CardNumber, deck);
                    infoCardsDictionary.Add(card.CardNumber, card);
                }
            }

            if (cardDeck.HeroCards != null)
            {
                foreach (HeroInfo card in cardDeck.HeroCards)
                {
                    cardDeckNamesDictionary.Add(card.CardNumber, deck);
                    infoCardsDictionary.Add(card.CardNumber, card);
                }
            }

            if (cardDeck.ItemCards != null)
            {
                foreach (ItemInfo card in cardDeck.ItemCards)
                {
                    cardDeckNamesDictionary.Add(card.CardNumber, deck);
                    infoCardsDictionary.Add(card.CardNumber, card);
                }
            }
        }

        /// <summary>
        /// Reads a deck's AI hints into the three AI indexes. As in LoadCardDeck, a repeated card
        /// number makes Add throw, and null lists are skipped.
        /// </summary>
        private void LoadAICardDeck(string jsonPath)
        {
            AICardDeckInfo cardDeck;
            using (Stream file = WaveServices.Storage.OpenContentFile(jsonPath))
            using (StreamReader sr = new StreamReader(file, Encoding.UTF8))
            using (JsonTextReader reader = new JsonTextReader(sr))
            {
                JsonSerializerSettings settings = new JsonSerializerSettings
                { 
                    ContractResolver = new InternalJsonContractResolver()
                };
                var ser = JsonSerializer.CreateDefault(settings);
                cardDeck = ser.Deserialize<AICardDeckInfo>(reader);
            }

            if (cardDeck.RoomCards != null)
            {
                foreach (AIRoomInfo card in cardDeck.RoomCards)
                {
                    infoAIRoomsDictionary.Add(card.CardNumber, card);
                }
            }

            if (cardDeck.SpellCards != null)
            {
                foreach (AISpellInfo card in cardDeck.SpellCards)
                {
                    infoAISpellsDictionary.Add(card.CardNumber, card);
                }
            }

            if (cardDeck.ItemCards != null)
            {
                foreach (AIItemInfo card in cardDeck.ItemCards)
                {
                    infoAIItemsDictionary.Add(card.CardNumber, card);
                }
            }
        }

        /// <summary>
        /// Returns the bosses from the given decks and always leaves out excluded cards.
        /// </summary>
        public IEnumerable<BossInfo> GetBosses(IEnumerable<GameDecks> decks)
        {
            var selected = GetCardInfoFromDeck<BossInfo>(decks, false);
            return selected;
        }

        public IEnumerable<CardInfo> GetCardInfoFromDeck(IEnumerable<GameDecks> decks, bool includeExcludedCards=false)
        {
            var selected = GetCardInfoFromDeck<CardInfo>(decks, includeExcludedCards);
            return selected;
        }

        /// <summary>
        /// Card numbers that deck queries leave out unless includeExcludedCards is true.
        /// </summary>
        List<string> notInGameCards = new List<string>();

        /// <summary>
        /// Builds the card list for the given decks in three passes. First it gathers each deck's
        /// card numbers from cardDeckNamesDictionary, then keeps the infos of type T whose number
        /// was gathered, then removes cards that a selected card replaces. An unloaded deck throws
        /// before anything is returned. The result is a deferred LINQ query over
        /// infoCardsDictionary, so it follows that dictionary's order, not the order of the decks.
        /// </summary>
        public IEnumerable<T> GetCardInfoFromDeck<T>(IEnumerable<GameDecks> decks, bool includeExcludedCards=false) where T : CardInfo 
        {
            var deckCardNumbers = new List<string>();

            foreach (var deck in decks)
            {
                // Decks whose data.json was missing never got a path entry, so this check rejects
                // them.
                if (!cardDecksPaths.ContainsKey(deck))
                {
                    throw new InvalidOperationException("Card Deck not found");
                }

                deckCardNumbers.AddRange(cardDeckNamesDictionary.Where(pair => pair.Value == deck).Select(pair => pair.Key));

                if (!includeExcludedCards)
                {
                    // Except also removes duplicate numbers. It runs after each deck and filters
                    // the whole list gathered so far.
                    deckCardNumbers = deckCardNumbers.Except(notInGameCards).ToList();
                }
            }

            var selected = infoCardsDictionary.Where(k => k.Value is T && deckCardNumbers.Contains(k.Key)).Select(k => k.Value);

            // Replacement is resolved only among the selected cards. If card X with
            // ReplacesCardNumber B and card B are both selected, B is dropped and X is kept. If
            // B's deck was not requested, nothing changes.
            var cardNumberToReplace = selected.Where(card => card.ReplacesCardNumber != null).Select(card => card.ReplacesCardNumber).ToList();
            if (cardNumberToReplace.Count > 0)
            {
                selected = selected.Where(card => !cardNumberToReplace.Contains(card.CardNumber));
            }

            // Every remaining value passed the is T test, so this cast cannot fail.
            return selected.Cast<T>();
        }

        /// <summary>
        /// Looks the card up by the logic card's number and casts it. A wrong T throws
        /// InvalidCastException, and an unknown number throws InvalidOperationException.
        /// </summary>
        public T GetCardInfo<T>(ILogicCard logicCard) where T : CardInfo
        {
            return (T)GetCardInfo(logicCard);
        }

        public CardInfo GetCardInfo(ILogicCard logicCard)
        {
            return GetCardInfo(logicCard.CardNumber);
        }

        public T GetCardInfo<T>(string cardNumber) where T : CardInfo
        {
            return (T)GetCardInfo(cardNumber);
        }

        /// <summary>
        /// Resolves each number in order. The first unknown number throws, and no partial list is
        /// returned.
        /// </summary>
        public IEnumerable<T> GetCardInfo<T>(params string[] cardNumbers) where T : CardInfo
        {
            var cardInfos = new List<T>();
            foreach (var cn in cardNumbers)
            {
                cardInfos.Add(GetCardInfo<T>(cn));
            }
            return cardInfos;
        }

        /// <summary>
        /// Every lookup by number, from each overload above, ends here.
        /// </summary>
        public CardInfo GetCardInfo(string cardNumber)
        {
            if (!infoCardsDictionary.ContainsKey(cardNumber))
            {
                throw new InvalidOperationException("CardNumber not found");
            }

            return infoCardsDictionary[cardNumber];
        }

        /// <summary>
        /// Returns the deck that registered the card, and throws for numbers that no loaded
        /// data.json listed.
        /// </summary>
        public GameDecks GetCardDeck(string cardNumber)
        {
            if (!cardDeckNamesDictionary.ContainsKey(cardNumber))
            {
                throw new InvalidOperationException("CardNumber not found");
            }

            return cardDeckNamesDictionary[cardNumber];
        }

        /// <summary>
        /// Returns the folder form stored by LoadCardDeck, with a trailing slash, ready to have
        /// file names appended.
        /// </summary>
        public string GetCardDeckPath(GameDecks cardDeckName)
        {
            if (!cardDecksPaths.ContainsKey(cardDeckName))
            {
                throw new InvalidOperationException("Card deck name not found");
            }

            return cardDecksPaths[cardDeckName];
        }

        /// <summary>
        /// The AI lookups throw when a card has no entry, which includes every card of a deck
        /// without an ai_info.json.
        /// </summary>
        public AISpellInfo GetAISpellInfo(ILogicCard logicCard)
        {
            AISpellInfo aiSpellInfo;

            if (!infoAISpellsDictionary.TryGetValue(logicCard.CardNumber, out aiSpellInfo))
            {
                throw new InvalidOperationException(string.Format("CardNumber \"{0}\" not found", logicCard.CardNumber));
            }

            return aiSpellInfo;
        }

        public AIRoomInfo GetAIRoomInfo(ILogicCard logicCard)
        {
            AIRoomInfo aiRoomInfo;

            if (!infoAIRoomsDictionary.TryGetValue(logicCard.CardNumber, out aiRoomInfo))
            {
                throw new InvalidOperationException(string.Format("CardNumber \"{0}\" not found", logicCard.CardNumber));
            }

            return aiRoomInfo;
        }

        public AIItemInfo GetAIItemInfo(ILogicCard logicCard)
        {
            AIItemInfo aiItemInfo;

            if (!infoAIItemsDictionary.TryGetValue(logicCard.CardNumber, out aiItemInfo))
            {
                throw new InvalidOperationException(string.Format("CardNumber \"{0}\" not found", logicCard.CardNumber));
            }

            return aiItemInfo;
        }

        protected override void Terminate()
        {
        }
    }
}
