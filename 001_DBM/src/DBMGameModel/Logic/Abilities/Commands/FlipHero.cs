/*
 * Ability command that toggles a hero card between its owner's souls and wounds. Execute looks up
 * the owner and records in movedToWounds whether the hero was a soul, then moves it to the other
 * pile. Undo reads that flag to choose the reverse move. The command takes no parameters, and
 * Clear resets the flag.
 */
namespace DBMGameModel.Logic.Abilities.Commands
{
    public class FlipHero : BaseCommand
    {
        [RequiredTarget]
        public Hero Target1;

        /// <summary>
        /// True when the last Execute moved the hero from souls to wounds. It is false otherwise
        /// and after Clear.
        /// </summary>
        private bool movedToWounds;

        public FlipHero(AbilityUnit ability)
            : base(ability)
        {
        }

        public override bool SetTarget(ILogicCard target)
        {
            bool isSetted = false;
            if (target is Hero && Target1 == null)
            {
                this.Target1 = target as Hero;
                isSetted = true;
            }
            return isSetted;
        }

        public override void Clear()
        {
            this.Target1 = null;
            this.movedToWounds = false;
        }
        public override void Undo(GameBoard gameboard)
        {
            var owner = gameboard.GetOwnerPlayer(this.Target1);
            // If the hero was moved to wounds and is still a wound, it goes back to souls. In
            // every other case, including a hero that has since left the wounds, Undo adds it as a
            // wound and removes it from souls.
            if (this.movedToWounds && owner.ContainsWound(this.Target1))
            {
                owner.RemoveWound(this.Target1);
                owner.AddSoul(this.Target1);
            }
            else
            {
                owner.AddWound(this.Target1);
                owner.RemoveSouls(this.Target1);
            }
        }
        public override void Execute(GameBoard gameboard)
        {

            var owner = gameboard.GetOwnerPlayer(this.Target1);
            this.movedToWounds = owner.ContainsSoul(this.Target1);
            if (this.movedToWounds)
            {
                owner.AddWound(this.Target1);
                owner.RemoveSouls(this.Target1);
            }
            else
            {
                owner.RemoveWound(this.Target1);
                owner.AddSoul(this.Target1);
            }
        }


        public override string ToString()
        {

            return string.Format("Flip [{0}]",
                this.Target1.NameOrDefault());

        }

        public override void SetParameters(string[] parameters)
        {
        }
    }
}
