namespace DBMGameModel.ActivationResponses
{
    /// <summary>
    /// Enum that contains the set of possible activation responses
    /// </summary>
    public enum ActivationResponseType
    {
        /// <summary>
        /// INVALID is 0, so an unset response reads as invalid.
        /// </summary>
        INVALID, //Generic code for invalid codes
        ERRORCODE, //Certain product have been activated or reinstalled too many times
        VALIDATECODE //Valid code
    }
}
