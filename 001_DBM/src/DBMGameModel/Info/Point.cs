namespace DBMGameModel.Info
{
    /// <summary>
    /// Represents a position
    /// </summary>
    public struct Point
    {
        /// <summary>
        /// Gets or sets x position
        /// </summary>
        public int X;

        /// <summary>
        /// Gets or sets y position
        /// </summary>
        public int Y;
    }
}
