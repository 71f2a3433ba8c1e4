/*
 * Message switching a slow-down mode on or off. ToString prints the flag as True or False.
 */
namespace DBMGameModel.Logic.OnlineModels
{
    public class SlowDownModel : MessageBaseModel
    {
        public bool IsSlowDownActive;

        public override string ToString()
        {
            return string.Format("SlowDown active: {0}", IsSlowDownActive);
        }
    }
}
