using DBMGameModel.Info;

namespace DBMGameModel.Logic
{
    public interface ILogicCard
    {
        int AlternativeArtId { get; }

        string CardNumber { get; }

        CardInfo.TreasureTypes[] Treasures { get; }

        ILogicCard ShallowCopy();

        string GetDescription(GameBoard gameboard);
    }
}
