namespace DBMGameModel.Logic.OnlineModels
{
    /// <summary>
    /// Base class of the messages exchanged in online games.
    /// </summary>
    public abstract class MessageBaseModel
    {
        /// <summary>
        /// Empty if not from a player
        /// This information filled by OnlineManager
        /// </summary>
        public string PhotonClientOwnerId;
        /// <summary>
        /// Holds the boss UniqueID. The constructors of BuildRoomModel and PlayCardAbilityModel set
        /// it.
        /// </summary>
        public int ByBoss;

        public override string ToString()
        {
            // The default log text is the runtime type name. Subclasses without an override, such
            // as SpellBattleReadyModel, print only that name.
            return GetType().Name;
        }
    }
}
