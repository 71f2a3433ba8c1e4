/*
 * Raises a room's effect against one epic hero. The command stores a hero target and an integer
 * Multiplier and adds no flat damage. It returns Multiplier from GetPassiveMultiPlier only when
 * the queried room is the room that owns this ability and AIHelper's DungeonIterator, called for
 * the owning boss and the hero, returns a slot with that room on top.
 */
using System;
using System.Linq;
using DBMGameModel.Info;
using DBMGameModel.Logic.Abilities.Commands.Interfaces;

namespace DBMGameModel.Logic.Abilities.Commands
{
    /// <summary>
    /// Si el raider objetivo es epico, entonces se aplica el efecto de la habitación dos veces
    /// </summary>
    public class CloneRoomDamage : BaseCommand, IPassiveDamageCommand
    {
        /// <summary>
        /// Target Choosen HERO.
        /// </summary>
        [RequiredTarget]
        public Hero Target1;

        /// <summary>
        /// Value returned in place of the neutral multiplier 1 when every condition holds, e.g. 2
        /// instead of 1.
        /// </summary>
        [RequiredParameter]
        public int Multiplier;

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="ability"></param>
        public CloneRoomDamage(AbilityUnit ability)
            : base(ability)
        {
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

        public override void Execute(GameBoard gameboard)
        {

        }

        public override string ToString()
        {
            return String.Format("Room Deals Damage Again to [{0}] ", LogicStrings.NameOrDefault(Target1));
        }

        public override void Undo(GameBoard gameboard)
        {
            
        }

        public override void Clear()
        {
            this.Target1 = null;
        }

        public override void SetParameters(string[] parameters)
        {
            Multiplier = int.Parse(parameters[0]);
        }

        public int GetPassiveDamage(GameBoard gameboard, Room room)
        {
            return 0;
        }

        public int GetPassiveMultiPlier(GameBoard gameboard, Room room)
        {
            int multi = 1;
            
            var boss = gameboard.GetOwnerPlayer(room);
            var heroes = DBM.AI.AIHelper.Instance.DungeonIterator(boss, Target1);

            // All three checks must pass: Ability.AbilityOwner cast to Room must be this same
            // room, Target1 must be Epic, and some returned slot must have this room on top. If
            // any check fails, the multiplier stays 1.
            if ((Ability.AbilityOwner as Room) == room && Target1.HeroType == Info.HeroInfo.HeroTypes.Epic && heroes.FirstOrDefault(s => s.TopRoom == room) != null)
            {
                multi = Multiplier;
            }

            return multi;
        }
    }
}
