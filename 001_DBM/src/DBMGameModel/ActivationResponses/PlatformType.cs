namespace DBMGameModel.ActivationResponses
{
    /// <summary>
    /// Enum that contains the set of possible platform
    /// </summary>
    public enum PlatformType
    {
        /// <summary>
        /// INVALID is 0, so an unset PlatformType reads as invalid, not ANY.
        /// </summary>
        INVALID, //If the platform doen't match any of the following definitions
        ANY, //any category and should be universal
        PC, //MacOS, Linux or Windows
        IOS, //Apple devices
        ANDROID,
        KINDLE //Same as android but with a different catalog of expansions
    }
}
