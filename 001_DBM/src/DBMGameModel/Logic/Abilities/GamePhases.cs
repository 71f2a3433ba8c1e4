namespace DBMGameModel.Logic.Abilities
{
    /// <summary>
    /// Game phase states.
    /// </summary>
    public enum GamePhases
    {
        /// <summary>
        /// Adventure face
        /// </summary>
        Adventure,

        /// <summary>
        /// Build phase
        /// </summary>
        Build
    }
}
