/*
 * Describes an AI spell card whose Affects text is parsed into an AISpellTarget when assigned.
 */
using System;

namespace DBMGameModel.Info
{
    public class AISpellInfo
    {
        public string CardNumber { get; internal set; }

        /// <summary>
        /// Input only: reading gives an empty string, and the parsed value is kept in AIAffects.
        /// </summary>
        public string Affects
        {
            get { return string.Empty; }
            internal set
            {
                // Null or empty text, or any word other than All, Player or Enemy in any letter
                // case, throws ArgumentException naming the card and leaves AIAffects unchanged;
                // set CardNumber first so the message names the card.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentException("Empty target for AI spell " + this.CardNumber);
                }

                if (value.Equals("All", StringComparison.InvariantCultureIgnoreCase))
                {
                    this.AIAffects = AISpellTarget.All;
                    return;
                }

                if (value.Equals("Player", StringComparison.InvariantCultureIgnoreCase))
                {
                    this.AIAffects = AISpellTarget.Player;
                    return;
                }

                if (value.Equals("Enemy", StringComparison.InvariantCultureIgnoreCase))
                {
                    this.AIAffects = AISpellTarget.Enemy;
                    return;
                }

                throw new ArgumentException(string.Format("Invalid target \"{0}\" for AI spell \"{1}\"", value, this.CardNumber));
            }
        }

        public AISpellTarget AIAffects { get; private set; }
    }
}
