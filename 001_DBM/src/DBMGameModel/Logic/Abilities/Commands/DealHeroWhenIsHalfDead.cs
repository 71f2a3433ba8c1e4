/*
 * Adds flat damage from the room that owns this ability to the hero currently active on the board,
 * when that hero is below half life. Only GetPassiveDamage carries the effect; the multiplier is
 * always 1, and Execute and Undo are empty.
 */
using DBMGameModel.Info;
using DBMGameModel.Logic.Abilities.Commands.Interfaces;
using System;
using System.Linq;

namespace DBMGameModel.Logic.Abilities.Commands
{    
    /// <summary>
    /// Realiza un daño de [Number] al héroe activo si entra a la habitación mientras su vida está por debajo de la mitad.
    /// </summary>
    public class DealHeroWhenIsHalfDead : BaseCommand, IPassiveDamageCommand
    {
        /// <summary>
        /// Target Choosen HERO.
        /// </summary>
        [RequiredTarget]
        public Hero Target1;

        [RequiredParameter]
        public int Number;


        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="ability"></param>
        public DealHeroWhenIsHalfDead(AbilityUnit ability)
            : base(ability)
        {
        }

        public override void Execute(GameBoard gameboard)
        {
            
        }

        public override string ToString()
        {
            return String.Format("Deal [{0}] to [{1}] if is half dead", Number, LogicStrings.NameOrDefault(Target1));
        }

        public int GetPassiveDamage(GameBoard gameboard, Room room)
        {
            var res = 0;
            // Uses gameboard.ActiveHero, not Target1, so the stored target does not decide who is
            // hit.
            var hero = gameboard.ActiveHero;
            var boss = gameboard.GetOwnerPlayer(room);
            var heroes = DBM.AI.AIHelper.Instance.DungeonIterator(boss, hero);

            // Returns Number only when all four conditions hold: the active hero exists, this
            // ability's owner is the queried room, a slot returned by DungeonIterator for the
            // owning boss and hero has that room on top, and HalfLife is true. For example, Number
            // 2 with all four met yields 2; failing any one yields 0.
            if (hero != null && (Ability.AbilityOwner as Room) == room && heroes.FirstOrDefault(s => s.TopRoom == room) != null && hero.HalfLife)
            {
                res = this.Number;
            }

            return res;
        }

        public int GetPassiveMultiPlier(GameBoard gameboard, Room room)
        {
            return 1;
        }

        public override void Undo(GameBoard gameboard)
        {
        }

        public override void Clear()
        {
            Target1 = null;
        }

        public override void SetParameters(string[] parameters)
        {
            Number = int.Parse(parameters[0]);
        }


        public override bool SetTarget(ILogicCard target)
        {
            var isTargeted = false;
            if (target is Hero && Target1 == null)
            {
                this.Target1 = target as Hero;
                isTargeted = true;
            }
            return isTargeted;
        }
    }
}
