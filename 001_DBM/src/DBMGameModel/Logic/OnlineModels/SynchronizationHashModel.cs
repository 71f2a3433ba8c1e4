namespace DBMGameModel.Logic.OnlineModels
{
    /// <summary>
    /// Carries the gameboard hash used to check synchronization.
    /// </summary>
    public class SynchronizationHashModel : MessageBaseModel
    {
        /// <summary>
        /// There is no ToString override, so logs show only the type name, not the hash.
        /// </summary>
        public string GameboardHash;
    }
}
