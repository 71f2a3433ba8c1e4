namespace DBMGameProject.Storage
{
    /// <summary>
    /// Different dificulty options
    /// </summary>
    public enum DificultyEnum
    {
        /// <summary>
        /// Easy is 0, so an unset difficulty reads as Easy, not Normal.
        /// </summary>
        Easy,
        Normal,
        Hard
    }
}
