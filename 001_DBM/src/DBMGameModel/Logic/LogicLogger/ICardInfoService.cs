/*
 * Looks up card info by card number, typed as a CardInfo subtype.
 */
using DBMGameModel.Info;

namespace DBMGameModel.Logic.LogicLogger
{
    public interface ICardInfoService
    {
        T GetCardInfo<T>(string cardNumber)
            where T : CardInfo;
    }
}
