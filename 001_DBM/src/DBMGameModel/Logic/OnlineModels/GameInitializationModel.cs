/*
 * Message with what both sides need to start the same game: the players chosen per key, the random
 * seed and the expansion decks.
 */
using System.Collections.Generic;
using System.Linq;
using DBMGameModel.Info;

namespace DBMGameModel.Logic.OnlineModels
{
    public class GameInitializationModel : MessageBaseModel
    {
        public Dictionary<string, string> SelectedPlayers;
        public int RandomSeed;
        public List<GameDecks> Expansions;
        public override string ToString()
        {
            var deckStrings = string.Join(",", Expansions);
            // Each player prints as key:value. Both Expansions and SelectedPlayers must be
            // non-null here, because string.Join and Select throw on null.
            var playerStrings = string.Join(",", SelectedPlayers.Select(p => { return string.Format("{0}:{1}", p.Key, p.Value); }));

            return string.Format("RandomSeed: {0}, Expansions: {{{1}}} SelectedPlayers: {{{2}}}", RandomSeed, deckStrings, playerStrings);
        }
    }
}
