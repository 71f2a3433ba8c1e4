/*
 * Defines the card contract and a base card built from a CardInfo. The base card copies the
 * number, treasures and description from that info, orders cards by unique id, and produces bytes
 * for hashing. ShallowCopy clones the card and gives the clone an ability copy made for it.
 */
using DBMGameModel.Info;
using System;
using System.Collections.Generic;
using System.Text;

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

    /// <summary>
    /// A card of the game. Cards are ordered by their unique id, so piles sort the same way on every client.
    /// </summary>
    public abstract class LogicCardBase : ILogicCard, IComparable
    {
        public int UniqueID { get; private set; }

        public string CardNumber { get; private set; }

        public int AlternativeArtId { get; private set; }

        public CardInfo.TreasureTypes[] Treasures { get; private set; }

        public Abilities.Ability Ability { get; set; }

        public string Description { get; set; }

        protected LogicCardBase(CardInfo info, int uniqueID, int alternativeArtId = 0)
        {
            this.UniqueID = uniqueID;
            this.CardNumber = info.CardNumber;
            this.AlternativeArtId = alternativeArtId;
            // A null treasure list becomes an empty array, so Treasures is never null after
            // construction.
            this.Treasures = info.Treasures ?? new CardInfo.TreasureTypes[0];
            this.Description = info.Description;
        }

        public virtual ILogicCard ShallowCopy()
        {
            var cardCopy = this.MemberwiseClone() as LogicCardBase;
            // MemberwiseClone shares the Ability reference with the source, so it is replaced with
            // a copy bound to the clone. Ability must be set before copying.
            cardCopy.Ability = this.Ability.ShallowCopy(cardCopy);
            return cardCopy;
        }

        public virtual string GetDescription(GameBoard gameboard)
        {
            return this.Description;
        }

        public int CompareTo(object other)
        {
            // The cast is unchecked, so other must be a LogicCardBase. For example, ids 3 and 7
            // give a negative result.
            return this.UniqueID.CompareTo(((LogicCardBase)other).UniqueID);
        }

        internal virtual byte[] GetHashBytes()
        {
            // The id comes from BitConverter in machine byte order, followed by the UTF-8 card
            // number. For example, id 1 on a little-endian machine gives 01 00 00 00, then the
            // number's bytes.
            var bytes = new List<byte>(BitConverter.GetBytes(this.UniqueID));
            bytes.AddRange(Encoding.UTF8.GetBytes(this.CardNumber));
            return bytes.ToArray();
        }
    }
}
