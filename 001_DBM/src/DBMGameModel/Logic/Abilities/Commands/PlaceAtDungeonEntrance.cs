/*
 * Ability command that moves a hero into a boss's dungeon entrance queue. Execute first removes
 * the hero through the game board's RemoveHeroFromGame and then enqueues it on the boss's
 * EntranceQueue. There is no parameter and no undo.
 */
using System;

namespace DBMGameModel.Logic.Abilities.Commands
{
    public class PlaceAtDungeonEntrance : BaseCommand
    {
        [RequiredTarget]
        public Hero Target1;

        [RequiredTarget]
        public Boss Target2;

        public PlaceAtDungeonEntrance(AbilityUnit ability)
            : base(ability)
        {
        }

        public override bool SetTarget(ILogicCard target)
        {
            bool isSetted = false;
            // Hero is tested first, so a card that is a Hero never binds Target2. Each target
            // binds only its first match, and later matches return false.
            if (target is Hero)
            {
                if (Target1 == null)
                {
                    this.Target1 = target as Hero;
                    isSetted = true;
                }
            }
            else if (target is Boss && Target2 == null)
            {
                this.Target2 = target as Boss;
                isSetted = true;
            }

            return isSetted;
        }

        public override void Clear()
        {
            this.Target1 = null;
            this.Target2 = null;
        }
        public override void Undo(GameBoard gameboard)
        {
            throw new NotSupportedException();
        }
        public override void Execute(GameBoard gameboard)
        {

            gameboard.RemoveHeroFromGame(this.Target1, true);
            this.Target2.EntranceQueue.Enqueue(this.Target1);
        }


        public override string ToString()
        {
            return string.Format("Place [{0}] at the entrance of [{1}] dungeon",
                this.Target1.NameOrDefault(1),
                this.Target2.NameOrDefault(2));

        }
        public override void SetParameters(string[] parameters)
        {

        }
    }
}
