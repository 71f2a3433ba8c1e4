/*
 * Deals a random amount to every hero in a boss's entrance queue who is not yet inside a dungeon
 * slot. Execute rolls once, stores the roll, and passes its negation to Deal and AddBuff for each
 * such hero. Undo passes the stored roll with the opposite sign. ToString shows the last roll.
 */
using System.Linq;

namespace DBMGameModel.Logic.Abilities.Commands
{
    /// <summary>
    /// Deal Rnd to the dungeon entrance
    /// </summary>
    public class DealRndToDungeonEntrance : BaseCommand
    {
        [RequiredTarget]
        public Boss Target1;

        [RequiredParameter]
        public int Max;

        [RequiredParameter]
        public int Min;

        int damageToDeal;

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="ability"></param>
        public DealRndToDungeonEntrance(AbilityUnit ability)
            : base(ability)
        {

        }

        public override void SetParameters(string[] parameters)
        {
            // Order is Max first, then Min.
            Max = int.Parse(parameters[0]);
            Min = int.Parse(parameters[1]);
        }

        public override bool SetTarget(ILogicCard target)
        {
            var isTargeted = false;
            if (target is Boss && Target1 == null)
            {
                Target1 = target as Boss;
                isTargeted = true;
            }
            return isTargeted;
        }

        public override void Clear()
        {
            Target1 = null;
        }

        public override void Undo(GameBoard gameboard)
        {
            // Re-selects heroes with the same filter at the time Undo runs, so it reverses Execute
            // for the heroes that still match.
            foreach (var item in Target1.EntranceQueue.Where(hero => hero.InsideDungeonSlot == null))
            {
                item.Deal(damageToDeal);
                item.AddBuff(damageToDeal);
            }
        }

        public override void Execute(GameBoard gameboard)
        {
            // One roll is shared by every affected hero, so all of them take the same amount.
            damageToDeal = RandomProvider.NextRandom(Min, Max);
            foreach (var hero in Target1.EntranceQueue.Where(hero => hero.InsideDungeonSlot == null))
            {
                hero.Deal(-damageToDeal);
                hero.AddBuff(-damageToDeal);
            }
        }

        public override string ToString()
        {
            return string.Format("Deal Rnd [{0}] to boss [{1}] queue", damageToDeal, LogicStrings.NameOrDefault(Target1));
        }
    }
}
