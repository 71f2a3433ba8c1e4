/*
 * Reports which CardInfo.TreasureTypes a passive command adds as a buff.
 */
using DBMGameModel.Info;
using System.Collections.Generic;

namespace DBMGameModel.Logic.Abilities.Commands.Interfaces
{
    public interface IPassiveTreasureCommand
    {
        IEnumerable<CardInfo.TreasureTypes> TreasureBuff();
    }
}
