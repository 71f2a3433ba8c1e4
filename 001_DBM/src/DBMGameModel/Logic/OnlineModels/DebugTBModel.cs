/*
 * Message carrying a card number as text, which ToString prints for logs.
 */
namespace DBMGameModel.Logic.OnlineModels
{
    public class DebugTBModel : MessageBaseModel
    {
        public string CardNumber;

        public override string ToString()
        {
            return string.Format("CardNumber: {0}", CardNumber);
        }
    }
}
