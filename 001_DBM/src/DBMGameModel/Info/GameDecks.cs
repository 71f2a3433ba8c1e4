namespace DBMGameModel.Info
{
    /// <summary>
    /// None is 0, so an unset GameDecks is the null object; inserting members shifts every later
    /// numeric value.
    /// </summary>
    public enum GameDecks
    {
        /// <summary>
        /// Null object pattern
        /// </summary>
        None,

        /// <summary>
        /// The base game decks are the dungeon, hero and spell decks.
        /// </summary>
        BaseDeck,

        /// <summary>
        /// Expansion cards that augment or buff basic game activites, such as killing heros
        /// destroying rooms and casting spells.
        /// </summary>
        PowerUp, 

        /// <summary>
        /// Expansion cards that resolve player interaction in an entirely new way, not simple
        /// buf-ables like the powerup deck.
        /// </summary>
        PlayerChoice, 

        /// <summary>
        /// Hero kind. Instead of an Ordinary and an Epic hero to represent the balance of goodness 
        /// and badness in the tavern, there are a variety of "hero kind" that seance the next hero.
        /// </summary>
        ToolsHeroKind,

        /// <summary>
        /// Last member; appending new decks after it keeps existing numeric values unchanged.
        /// </summary>
        HiddenHeros
    }
}
