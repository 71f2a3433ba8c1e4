/*
 * Adds Number to a chosen room's counter on Execute and applies the negated amount on Undo.
 * Neither Execute nor Undo checks Target1, so a room must be targeted before either runs.
 */
namespace DBMGameModel.Logic.Abilities.Commands
{
    /// <summary>
    /// Increment the counter of the room [Target1]
    /// </summary>
    public class IncrementCounterRoom : BaseCommand
    {
        /// <summary>
        /// Target Choosen Room.
        /// </summary>
        [RequiredTarget]
        public Room Target1;

        /// <summary>
        /// Number.
        /// </summary>
        [RequiredParameter]
        public int Number;

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="ability"></param>
        public IncrementCounterRoom(AbilityUnit ability)
            : base(ability)
        {

        }

        public override void SetParameters(string[] parameters)
        {
            // int.Parse throws FormatException for non-numeric text, and indexing throws
            // IndexOutOfRangeException when no parameter is given.
            Number = int.Parse(parameters[0]);
        }

        public override bool SetTarget(ILogicCard target)
        {
            var isTargeted = false;
            // Keeps only the first room offered; returns false for anything else.
            if (target is Room && Target1 == null)
            {
                this.Target1 = target as Room;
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
            // Multiplying by -1 reverses Execute exactly: with Number 3, Execute adds 3 and Undo
            // adds -3.
            Target1.IncrementCounter(Number * -1);
        }

        public override void Execute(GameBoard gameboard)
        {
            Target1.IncrementCounter(Number);
        }

        public override string ToString()
        {
            return string.Format("Apply Increment {0} on Room {1} Counter", Number, LogicStrings.NameOrDefault(Target1));
        }
    }
}
