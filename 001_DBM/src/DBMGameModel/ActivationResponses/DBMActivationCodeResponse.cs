/*
 * Activation response whose constructor tags it with ResponseType VALIDATECODE, so code holding
 * the base type can tell it apart; its six boolean properties carry the flags returned for the
 * code.
 */
namespace DBMGameModel.ActivationResponses
{
    public class DBMActivationCodeResponse : DBMActivationResponse
    {
        public bool LegendaryEdition { get; set; }

        public bool FullGame { get; set; }

        public bool HiddenHeroes { get; set; }

        public bool PlayerChoice { get; set; }

        public bool PowerUpPack { get; set; }

        public bool ToolsHeroKind { get; set; }

        public DBMActivationCodeResponse()
        {
            this.ResponseType = ActivationResponseType.VALIDATECODE;
        }
    }
}
