using DBMGameModel.Logic.Abilities;
using DBMGameModel.Info;

namespace DBMGameModel.Logic
{
    /// <summary>
    /// Spell class
    /// </summary>
    public class Spell : LogicCardBase
    {
        /// <summary>
        /// Gets the type of the spell.
        /// </summary>
        /// <value>
        /// The type of the spell.
        /// </value>
        public SpellCategory SpellCategory { get; private set; }

        /// <summary>
        /// Gets or sets the string info for the logic logger.
        /// </summary>
        /// <value>
        /// The information string.
        /// </value>
        public string InfoString { get; set; }

        /// <summary>
        /// Spell constructor.
        /// uniqueID = -1 => get unique ID from BaseCard
        /// </summary>
        /// <param name="spellInfo">The spell information.</param>
        /// <param name="uniqueID">The unique identifier.</param>
        public Spell(SpellInfo spellInfo, int uniqueID = -1, int alternativeArtId = 0) : base(spellInfo, uniqueID, alternativeArtId)
        {
            SpellCategory = spellInfo.SpellCategory;
            // The ability is built from the spell info and bound to this spell as its owner.
            Ability = new Ability(spellInfo.Ability, this);
        }

        /// <summary>
        /// The ability is re-created for the copy so its owner is the copy. Without this, the copy
        /// would share the original's ability.
        /// </summary>
        public override ILogicCard ShallowCopy()
        {
            Spell shallowSpell = this.MemberwiseClone() as Spell;
            shallowSpell.Ability = Ability.ShallowCopy(shallowSpell);
            return shallowSpell;
        }
    }
}
