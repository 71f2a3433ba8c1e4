/*
 * Deals a random amount to one hero. Execute rolls once, stores the roll in damageToDeal, and
 * passes its negation to the hero's Deal and AddBuff. Undo passes the stored value back with the
 * opposite sign, so it must run after Execute on the same instance, with Target1 still set.
 */
namespace DBMGameModel.Logic.Abilities.Commands
{
    /// <summary>
    /// Deal Rnd to the hero [Target1]
    /// </summary>
    public class DealRndToHero : BaseCommand
    {
        [RequiredTarget]
        public Hero Target1;

        [RequiredParameter]
        public int Max;

        [RequiredParameter]
        public int Min;

        int damageToDeal;

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="ability"></param>
        public DealRndToHero(AbilityUnit ability)
            : base(ability)
        {

        }

        public override void SetParameters(string[] parameters)
        {
            // The first parameter is Max and the second is Min.
            Max = int.Parse(parameters[0]);
            Min = int.Parse(parameters[1]);
        }

        public override bool SetTarget(ILogicCard target)
        {
            var isTargeted = false;
            if (target is Hero && Target1 == null)
            {
                Target1 = target as Hero;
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
            // Uses the stored roll rather than rolling again, so the exact amount from Execute is
            // reversed.
            Target1.Deal(damageToDeal);
            Target1.AddBuff(damageToDeal);
        }

        public override void Execute(GameBoard gameboard)
        {
            damageToDeal = RandomProvider.NextRandom(Min, Max);
            Target1.Deal(-damageToDeal);
            Target1.AddBuff(-damageToDeal);
        }

        public override string ToString()
        {
            return string.Format("Deal Rnd [{0}] to [{1}] health", damageToDeal, LogicStrings.NameOrDefault(Target1));
        }
    }
}
