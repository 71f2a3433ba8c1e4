/*
 * Abstract base for rules that choose a hero to receive an attachment. It keeps the owner card for
 * subclasses. GetUnAttachedHeroes yields the heroes in the board's town queue that have no item,
 * in queue order, as a deferred query.
 */
using System.Collections.Generic;
using System.Linq;
namespace DBMGameModel.Logic.Abilities.LuredConditions
{
    public abstract class BaseAttachCondition
    {
        protected LogicCardBase cardOwner;

        public BaseAttachCondition(LogicCardBase cardOwner)
        {
            this.cardOwner = cardOwner;
        }

        public abstract override string ToString();

        public abstract Hero GetHero(GameBoard gameboard);

        protected virtual System.Collections.Generic.IEnumerable<Hero> GetUnAttachedHeroes(GameBoard gameboard)
        {
            return from h in gameboard.HeroesInTownQueue
                   where !h.HasItem
                   select h;
        }
    }
}
