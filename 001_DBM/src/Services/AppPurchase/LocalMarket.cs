/*
 * Keeps the in-memory catalogue of purchasable and unlockable items, built once in the
 * constructor, alongside the persistent purchase record held by ILocalStorage. UpdateUnlocks
 * derives each item's IsUnlocked flag from that record and from win counts, and
 * UnlockAndPurchaseItem sets it one item at a time. The read-only properties are lazy LINQ queries
 * over the same item objects. They reflect later flag changes each time they are enumerated, and
 * callers can change items through them. GetSimulatedProducts supplies fixed store products for
 * simulation mode.
 */
using static DBM.Resources.Atlas;
using DBM.Storage;
using DBMGameModel;
using DBMGameModel.Info;
using System.Collections.Generic;
using System.Linq;
using WaveEngine.Common.Guide;
using WaveEngine.Framework.Services;
using DBMGameProject.Storage;

namespace DBM.Services.AppPurchase
{
    public class LocalMarket
    {
        /// <summary>
        /// A single list created in the constructor; every view below filters this same list.
        /// </summary>
        private List<AppItemInfo> items;
        private ILocalStorage localStorage;

        /// <summary>
        /// Only AppStoreInfo entries, sorted by ReleaseOrder: Full Game (0), The Player Choice (2),
        /// Power-Up Pack (3), Tools of Hero Kind (4). Hidden Heroes is a plain AppItemInfo and
        /// never appears here.
        /// </summary>
        public IEnumerable<AppStoreInfo> StoreItems
        {
            get
            {
                return items.Where(i => i is AppStoreInfo).OrderBy(i => i.ReleaseOrder).Cast<AppStoreInfo>();
            }
        }

        /// <summary>
        /// Returns the list itself rather than a copy, so items found through it are the live
        /// objects.
        /// </summary>
        public IEnumerable<AppItemInfo> AllItems
        {
            get
            {
                return items;
            }
        }

        /// <summary>
        /// In the built-in list only Hidden Heroes qualifies, with a threshold of 40.
        /// </summary>
        public IEnumerable<AppItemInfo> WinsToUnlockItems
        {
            get { return items.Where(i => i.WinsToUnlock > 0); }
        }

        /// <summary>
        /// Sorted by ReleaseOrder, so Hidden Heroes (1) comes before The Player Choice (2),
        /// Power-Up Pack (3) and Tools of Hero Kind (4).
        /// </summary>
        public IEnumerable<AppItemInfo> Expansions
        {
            get
            {
                return items.Where(i => i.Deck != GameDecks.None).OrderBy(i => i.ReleaseOrder);
            }
        }

        public IEnumerable<AppItemInfo> FullVersionOnly
        {
            get
            {
                return items.Where(i => i.IsFullVersionOnly);
            }
        }

        /// <summary>
        /// Decks of unlocked items only, in list order rather than release order.
        /// </summary>
        public IEnumerable<GameDecks> AvailableExpansions
        {
            get
            {
                return items.Where(i => i.Deck != GameDecks.None && i.IsUnlocked).Select(d => d.Deck);
            }
        }

        /// <summary>
        /// True once any full-version-only item is unlocked; in the built-in list that is Full Game
        /// alone.
        /// </summary>
        public bool IsFullGameUnlocked
        {
            get { return items.Count(i => i.IsFullVersionOnly && i.IsUnlocked) > 0;
            }
        }

        public IEnumerable<string> PurchasedItems
        {
            get
            {
                return localStorage.GetPurchasedID();
            }
        }

        /// <summary>
        /// Item flags are set later, by UpdateUnlocks or UnlockAndPurchaseItem.
        /// </summary>
        public LocalMarket(ILocalStorage localStorageService)
        {
            this.localStorage = localStorageService;
            items = GetAllItemList();
        }

        /// <summary>
        /// Reads the persistent record in storage, not the in-memory IsUnlocked flag.
        /// </summary>
        public bool IsLocalPurchased(string id)
        {
            return localStorage.IsPurchased(id);
        }

        public void Purchase(string id)
        {
            this.localStorage.Purchase(id);
        }

        /// <summary>
        /// Makes two passes over the same items: first every locally purchased item, then every
        /// item whose win threshold is met. Either way the flag becomes the opposite of
        /// IsCommingSoon, so a coming-soon item is set locked even when purchased. Items that match
        /// neither pass keep their current flag. Example: 40 wins unlocks Hidden Heroes (threshold
        /// 40) without a purchase record; 39 wins leave it as it was.
        /// </summary>
        public void UpdateUnlocks(int currentWins)
        {
            foreach (var item in AllItems)
            {
                if (IsLocalPurchased(item.ID))
                {
                    item.IsUnlocked = !item.IsCommingSoon;
                }
            }

            foreach (var item in WinsToUnlockItems)
            {
                if (currentWins >= item.WinsToUnlock)
                {
                    item.IsUnlocked = !item.IsCommingSoon;
                }
            }
        }

        /// <summary>
        /// Records the purchase if storage lacks it, then sets the catalogue item's flag. The
        /// record is saved at once unless autosave is false, which lets callers record several
        /// items and call SaveChanges once. Returns true for a new record or for any ID found in
        /// the catalogue, so a known ID always gives true even when already owned. Only an unknown
        /// ID that is already recorded gives false.
        /// </summary>
        public bool UnlockAndPurchaseItem(string id, bool autosave = true)
        {
            var purchasedNow = false;

            if (!IsLocalPurchased(id))
            {
                Purchase(id);
                if (autosave)
                {
                    SaveChanges();
                }

                purchasedNow = true;
            }

            var item = AllItems.FirstOrDefault(i => i.ID == id);
            if (item != null)
            {
                purchasedNow = true;
                item.IsUnlocked = !item.IsCommingSoon;
            }

            return purchasedNow;
        }

        /// <summary>
        /// Persists the storage's purchase record; UnlockAndPurchaseItem calls this unless autosave
        /// is false.
        /// </summary>
        public void SaveChanges()
        {
            localStorage.SaveChanges();
        }

        /// <summary>
        /// Builds a fresh list of new item objects on each call. ReleaseOrder drives the sorting in
        /// StoreItems and Expansions. Each Details entry holds a figure and a label separated by a
        /// semicolon. Hidden Heroes is the only plain AppItemInfo and the only item with a win
        /// threshold.
        /// </summary>
        public List<AppItemInfo> GetAllItemList()
        {
            return new List<AppItemInfo>
            {
                new AppStoreInfo
                {
                    Name = "Full Game",
                    ID = PurchaseId.MARKETFG,
                    Image = DBM.Resources.Atlas.Expansions.full_game_front,
                    Info = "Become a boss, build a dungeon, and destroy puny heroes! By purchasing the base game of Boss Monster you will unlock all bosses and online multiplayer game modes.",
                    Details = new List<string>
                    {
                        "; FULL GAME"
                    },
                    DetailsExpanded = new List<string>
                    {
                        "This purchase is required to be able to use all other expansions."
                    },
                    IsFullVersionOnly = true,
                    ReleaseOrder = 0
                },
                new AppStoreInfo
                 {
                     Name = "Power-Up Pack",
                     ID = PurchaseId.MARKETPU,
                     Deck = GameDecks.PowerUp,
                     Image = DBM.Resources.Atlas.Expansions.power_up_pack_front,
                     Info = "Second digital mini-expansion of 12 cards, includes new room and boss cards specifically designed for digital play.",
                     Details = new List<string>
                     {
                         "14; NEW CARDS",
                         "8; NEW ROOMS", 
                         "3; NEW BOSSES"
                     },
                     DetailsExpanded = new List<string>
                     {
                         "Ramp up your dungeon's slaying power with new random effects and morphing card values!"
                     },
                     ReleaseOrder = 3
                 },
                new AppStoreInfo
                 {
                     Name = "Tools of Hero Kind",
                     ID = PurchaseId.MARKETTHK,
                     Deck = GameDecks.ToolsHeroKind,
                     Image = DBM.Resources.Atlas.Expansions.tools_of_hero_front,
                     Info = "If you have grown accustomed to Heroes as puny resources to be gathered and slain, get ready for the adventurers to strike back!",
                     Details = new List<string>
                     {
                         "20; NEW ITEMS",
                         "4; NEW ROOMS",
                         "2; NEW SPELLS"
                     },
                     DetailsExpanded = new List<string>
                     {
                         "This mini-expansion introduces new Item cards that make Heroes more formidable. But if you can defeat these heavily-armed Heroes, you can claim their Items to gain new offensive abilities!"
                     },
                     ReleaseOrder = 4
                 },
                new AppStoreInfo
                 {
                     Name = "The Player Choice",
                     ID = PurchaseId.MARKETTPC,
                     Image = DBM.Resources.Atlas.Expansions.the_players_choice_front,
                     Info = "An 11-card digital mini-expansion that includes seven new Bosses, three challenging Epic Heroes, and a game-changing Spell.",
                     Deck = GameDecks.PlayerChoice,
                     Details = new List<string>
                     {
                         "7; NEW BOSSES",
                         "3; NEW HEROS",
                         "1; NEW SPELL"
                     },
                     DetailsExpanded = new List<string>
                     {
                         "These hard-to-find cards were only printed once, so we're bringing them back in digital form for your enjoyment!"
                     },                     
                     ReleaseOrder = 2
                 },
                new AppItemInfo
                {
                    Name = "Hidden Heroes",
                    ID = PurchaseId.MARKETHH,
                    Image = DBM.Resources.Atlas.Expansions.hidden_heroes_front,
                    Info = "For years a quiet group of mysterious heroes has labored in the shadows of Arcadia's dungeons. They've taken the quests others wouldn't take, slain the most terrifying monsters, braved the most gruesome traps. These Hidden Heroes have done Arcadia's dirty work, and now their time has finally come.",
                    Details = new List<string>
                    {
                        "40; NEW HEROES"
                    },
                    DetailsExpanded = new List<string>
                    {
                        "An unlockable set of alternate Heroes defined by 40 backers of Digital Boss Monster Kickstarter campaign."
                    },
                    Deck = GameDecks.HiddenHeros,
                    WinsToUnlock = 40,
                    ReleaseOrder = 1
                },
            };
        }

        /// <summary>
        /// Fixed, unpurchased products for the store's simulation mode, one for each AppStoreInfo
        /// entry; SetSimulated in AppPurchaseService passes them to InAppPurchase.
        /// </summary>
        public List<Product> GetSimulatedProducts()
        {
            return new List<Product>
            {
                new Product
                {
                    ID = PurchaseId.MARKETFG,
                    Name = "FULL GAME",
                    Description = "FG Description",
                    FormattedPrice = "$6.00",
                    Purchased = false,
                },
                
                new Product
                {
                    ID = PurchaseId.MARKETPU,
                    Name = "Power Up Pack",
                    Description = "PU Description",
                    FormattedPrice = "$25.00",
                    Purchased = false,
                },

                new Product
                {
                    ID = PurchaseId.MARKETTHK,
                    Name = "Tools Of Hero Kind",
                    Description = "PU Description",
                    FormattedPrice = "$25.00",
                    Purchased = false,
                },

                new Product
                {
                    ID = PurchaseId.MARKETTPC,
                    Name = "The Player Choice",
                    Description = "PU Description",
                    FormattedPrice ="$1.99",
                    Purchased = false
                },

            };
        }
    }
}
