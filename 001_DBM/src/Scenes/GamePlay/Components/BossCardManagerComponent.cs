/*
 * Keeps a separate card set for each boss and swaps which set is attached to the owner entity.
 * SwitchToBoss stores the current cards under the old boss and detaches them. It then loads the
 * new boss's cards into the inherited visible and logic lists and attaches them as children.
 */
namespace DBM.Scenes.GamePlay.Components
{
    using DBMGameModel.Logic;
    using System.Collections.Generic;
    using System.Linq;
    using Common.Entities;
    using Factories;
    using WaveEngine.Framework;

    public class BossCardManagerComponent : CardManagerComponent
    {
        /// <summary>
        /// Card sets keyed by boss; a boss gets an empty list the first time it is selected.
        /// </summary>
        private Dictionary<Boss, IEnumerable<CardEntity>> cardsByBoss;

        public Boss SelectedBoss { get; private set; }

        public BossCardManagerComponent()
        {
            this.cardsByBoss = new Dictionary<Boss, IEnumerable<CardEntity>>();
        }

        public void SwitchToBoss(Boss boss)
        {
            // Selecting the boss that is already selected does nothing, so its cards are not
            // detached and reattached.
            if (this.SelectedBoss != boss)
            {
                if (!this.cardsByBoss.ContainsKey(boss))
                {
                    this.cardsByBoss.Add(boss, new List<CardEntity>());
                }

                if (this.SelectedBoss != null)
                {
                    this.cardsByBoss[this.SelectedBoss] = this.Cards;

                    foreach (CardEntity card in this.Cards)
                    {
                        this.Owner.DetachChild(card.Entity.Name);
                    }
                }

                this.SelectedBoss = boss;
                this.visibleCards = this.cardsByBoss[this.SelectedBoss].ToList();
                // Logic cards are taken with an as-cast, so a card whose logic card is not a
                // LogicCardBase gives a null entry.
                this.logicCards = this.visibleCards.Select(card => card.Attributes.LogicCard as LogicCardBase).ToList();
                
                foreach (CardEntity card in this.cardsByBoss[this.SelectedBoss])
                {
                    this.Owner.AddChild(card.Entity);
                }
            }
        }
    }
}
