using DBMGameModel.Info;

using DBMGameModel.Logic.Abilities;
using DBMGameModel.Logic.Abilities.LuredConditions;
using DBM.Services.Log;

namespace DBMGameModel.Logic
{
    /// <summary>
    /// Item class
    /// </summary>
    public class Item : LogicCardBase
    {
        /// <summary>
        /// Ability used when the item is owned by a hero.
        /// </summary>
        public Ability HeroAbility;

        /// <summary>
        /// Gets the attach condition.
        /// </summary>
        /// <value>
        /// The attach condition.
        /// </value>
        public BaseAttachCondition AttachCondition { get; private set; }

        /// <summary>
        /// Captured once at construction so that ResetItem can restore Description later.
        /// </summary>
        private string cardDescription; //saved default card description
        private string descriptionReward; //description of card in Reward configuration
        private string descriptionPowerUp; //description of card in PowerUp configuration

        /// <summary>
        /// Item Constructor
        /// </summary>
        /// <param name="itemInfo">The item information.</param>
        /// <param name="uniqueID">The unique identifier.</param>
        public Item(ItemInfo itemInfo, int uniqueID = -1, int alternativeArtId = 0)
            : base(itemInfo, uniqueID, alternativeArtId)
        {
            Ability = new Ability(itemInfo.BossAbility, this);
            HeroAbility = new Ability(itemInfo.HeroAbility, this);

            // AttachCondition stays null when the item info defines none.
            if (itemInfo.AttachCondition != null)
                AttachCondition = AbilityFactory.Instance.CreateAttachCondition(itemInfo.AttachCondition.TypeName, this);

            cardDescription = itemInfo.Description;
            descriptionReward = itemInfo.Reward;
            descriptionPowerUp = itemInfo.PowerUp;
        }

        /// <summary>
        /// Gets the ability.
        /// </summary>
        /// <returns>Boss or hero ability. It depends from owner.</returns>
        public Ability GetAbility(LogicCardBase owner)
        {
            Ability abilityObj = null;
            // An owner that is neither a Boss nor a Hero gets null.
            if (owner is Boss)
            {
                abilityObj = Ability;
            }
            else if (owner is Hero)
            {
                abilityObj = HeroAbility;
            }

            return abilityObj;
        }

        /// <summary>
        /// Gets the card description.
        /// </summary>
        public override string GetDescription(GameBoard gameboard)
        {
            // Shows the reward text while no hero holds the item, and the power-up text once a
            // hero does.
            if (gameboard.GetOwnerHero(this) == null)
                return descriptionReward;
            return descriptionPowerUp;
        }

        /// <summary>
        /// Resets the card to default values.
        /// </summary>
        public void ResetItem()
        {
            // Only Description is reset. Abilities and the attach condition are left as they are.
            Description = cardDescription;
        }
    }
}
