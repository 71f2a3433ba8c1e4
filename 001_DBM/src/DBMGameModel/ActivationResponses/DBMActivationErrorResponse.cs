/*
 * Error variant of an activation response; the constructor tags it as ERRORCODE, and four
 * independent flags describe the failure.
 */
namespace DBMGameModel.ActivationResponses
{
    public class DBMActivationErrorResponse : DBMActivationResponse
    {
        public bool CodeNotFound { get; set; }

        public bool CodeAlreadyUsed { get; set; }

        public bool UnknownError { get; set; }

        public bool InvalidPlatform { get; set; }

        public DBMActivationErrorResponse()
        {
            this.ResponseType = ActivationResponseType.ERRORCODE;
        }
    }
}
