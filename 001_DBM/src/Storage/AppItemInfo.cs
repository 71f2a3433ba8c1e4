/*
 * Holds the display and unlock data for one listed item: identity, image, detail texts, unlock
 * state and wins needed, owning deck, availability flags and release order. It has only
 * auto-properties, with no logic or validation.
 */
using static DBM.Resources.Atlas;
using System.Collections.Generic;
using DBMGameModel.Info;

namespace DBM.Storage
{
    public class AppItemInfo
    {
        #region Properties

        public string ID { get; set; }

        public string Name { get; set; }

        public Expansions Image { get; set; }

        public IEnumerable<string> Details { get; set; }

        public IEnumerable<string> DetailsExpanded { get; set; }

        public bool IsUnlocked { get; set; }

        public string Info { get; set; }

        public int WinsToUnlock { get; set; }

        public GameDecks Deck { get; set; }

        public bool IsFullVersionOnly { get; set; }

        public bool IsCommingSoon { get; set; }

        public int ReleaseOrder { get; set; }

        #endregion Properties
    }
}
