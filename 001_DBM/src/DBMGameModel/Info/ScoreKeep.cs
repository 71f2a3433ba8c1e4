namespace DBMGameModel.Info
{
    /// <summary>
    /// The type of point that exists in the game.
    /// </summary>
    public enum ScoreKeep
    {
        /// <summary>
        /// An invalid score type. Used as a null object.
        /// </summary>
        None,

        /// <summary>
        /// Souls are valuable... do not lose them
        /// </summary>
        Soul,

        /// <summary>
        /// Wounds are bad... get rid of them
        /// </summary>
        Wound
    }
}
