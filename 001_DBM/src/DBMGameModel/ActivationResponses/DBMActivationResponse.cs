/*
 * Base activation response carrying only a ResponseType tag that subclasses set.
 */
namespace DBMGameModel.ActivationResponses
{
    public class DBMActivationResponse
    {
        public ActivationResponseType ResponseType { get; set; }
    }
}
