/*
 * Decides, for an AI-controlled boss, whether a card ability is worth using right now and which
 * cards or players it should target. CalculateAbilityAndTargetValue dispatches on the owning
 * card's number to one check per card, and some cards share a check. Each check reads the board
 * through GameBoard and the AIHelper singleton: game phase, ordered opponents, the
 * HeroAfterDungeon projection, rooms ranked by wounds, and scores. It returns null to decline, or
 * a tuple of a score and an AbilitySelectedInformation whose target slots are filled with
 * SetSelectedTargets(unit, target, cards). The class holds no state of its own, and two further
 * public helpers compute standalone values for spells and for heroes to steal.
 */
namespace DBM.AI.Statistics
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Newtonsoft.Json;
	using WaveEngine.Framework.Services;
	using DBMGameModel;
	using DBMGameModel.Logic.Abilities;
	using DBMGameModel.Logic;
	using DBMGameModel.Info;


	/// <summary>
	/// Stateless static class. Every check is a pure decision over the passed board plus AIHelper
	/// calls, so callers may invoke checks in any order and as often as needed.
	/// </summary>
	public static class AbilityCalculator
	{
		/// <summary>
		/// Entry point: returns null when the card should not be used, otherwise a score and the
		/// filled selection. Most checks score 1.0; THK021, THK022 and THK023 return a heuristic
		/// value instead. During a spell battle only BMA043, THK020 and BMA025 are evaluated first.
		/// Any other card reaches the second switch only when ignoreSpellBattle is true, and
		/// otherwise falls through to the final null.
		/// </summary>
		public static Tuple<double, AbilitySelectedInformation> CalculateAbilityAndTargetValue(GameBoard gameState, Boss player, Ability ability, bool ignoreSpellBattle=false)
		{
			// Spell-battle responses take priority: a match here returns at once, even when
			// ignoreSpellBattle is true.
			if (gameState.IsSpellBattleActive)
			{
				switch (ability.AbilityOwner.CardNumber)
				{
					case "BMA043":
					case "THK020":
						return CheckBMA043(gameState, player, ability);
					case "BMA025":
						return CheckBMA025(gameState, player, ability);
				}
			}
			// Example: with a spell battle active, BMA040 and ignoreSpellBattle=false skip both
			// switches and return null; with ignoreSpellBattle=true the same card is evaluated by
			// CheckBMA040.
			if (!gameState.IsSpellBattleActive || ignoreSpellBattle)
			{
				switch (ability.AbilityOwner.CardNumber)
				{
					case "BMA040":
						return CheckBMA040(gameState, player, ability);
					case "BMA041":
					case "THK007":
						return CheckBMA041(gameState, player, ability);
					case "BMA042":
						return CheckBMA042(gameState, player, ability);
					case "BMA044":
						return CheckBMA044(gameState, player, ability);
					case "BMA045":
						return CheckBMA045(gameState, player, ability);
					case "BMA046":
					case "THK010":
						// BMA046 and THK010 consider the top wounded room of any kind, while
						// THK014 below passes true so that only rooms whose ability has at least
						// one AbilityUnit qualify.
						return CheckBMA046(gameState, player, ability, false);
					case "THK014":
						return CheckBMA046(gameState, player, ability, true);
					case "BMA047":
						return CheckBMA047(gameState, player, ability);
					case "BMA048":
						return CheckBMA048(gameState, player, ability);
					case "BMA049":
						return CheckBMA049(gameState, player, ability);
					case "BMA050":
						return CheckBMA050(gameState, player, ability);
					case "BMA051":
						return CheckBMA051(gameState, player, ability);
					case "BMA052":
						return CheckBMA052(gameState, player, ability);
					case "BMA053":
						return CheckBMA053(gameState, player, ability);
					case "BMA054":
						return CheckBMA054(gameState, player, ability);
					case "BMA055":
						return CheckBMA055(gameState, player, ability);
					case "BMA009":
						return CheckBMA009(gameState, player, ability);
					case "BMA024":
						return CheckBMA024(gameState, player, ability);
					case "BMA027":
						// BMA027 reuses the BMA042 decision, target slot included.
						return CheckBMA042(gameState, player, ability);
					case "BMA028":
						return CheckBMA028(gameState, player, ability);
					case "BMA030":
						return CheckBMA030(gameState, player, ability);
					case "BMA038":
						return CheckBMA038(gameState, player, ability);
					case "BMA039":
						return CheckBMA039(gameState, player, ability);
					case "BMA013":
						return CheckBMA013(gameState, player, ability);
					case "BMA032":
						return CheckBMA032(gameState, player, ability);
					case "KSA013":
						return CheckKSA013(gameState, player, ability);
					case "TPU012":
						return CheckTPU012(gameState, player, ability);
					case "TPU013":
						return CheckTPU013(gameState, player, ability);
					case "TPU001":
						return CheckTPU001(gameState, player, ability);
					case "TPU003":
						return CheckTPU003(gameState, player, ability);
					case "THK001":
						return CheckTHK001(gameState, player, ability);
					case "THK002":
						return CheckTHK002(gameState, player, ability);
					case "THK003":
						return CheckTHK003(gameState, player, ability);
					case "THK004":
						return CheckTHK004(gameState, player, ability);
					case "THK005":
						return CheckTHK005(gameState, player, ability);
					case "THK006":
						return CheckTHK006(gameState, player, ability);
					case "THK008":
						return CheckTHK008(gameState, player, ability);
					case "THK009":
						return CheckTHK009(gameState, player, ability);
					case "THK011":
						return CheckTHK011(gameState, player, ability);
					case "THK012":
						return CheckTHK012(gameState, player, ability);
					case "THK013":
						return CheckTHK013(gameState, player, ability);
					case "THK015":
						// THK015 and THK018 share one check that differs only in the room type the
						// target room must pass through Check: traps here, monsters for THK018.
						return CheckTHK015AndTHK018(gameState, player, ability, RoomTypes.Trap);
					case "THK016":
						return CheckTHK016(gameState, player, ability, RoomTypes.Trap);
					case "THK017":
						return CheckTHK017(gameState, player, ability);
					case "THK018":
						return CheckTHK015AndTHK018(gameState, player, ability, RoomTypes.Monster);
					case "THK019":
						return CheckTHK019(gameState, player, ability);
					case "THK021":
						return CheckTHK021(gameState, player, ability);
					case "THK022":
						return CheckTHK022(gameState, player, ability);
					case "THK023":
						return CheckTHK023(gameState, player, ability);
					case "THK024":
						return CheckTHK024(gameState, player, ability);
					case "THK025":
						return CheckTHK025(gameState, player, ability);
					// Card numbers not listed have no AI logic, and returning null means the AI
					// never chooses them.
					default:
						return null;
				}
                
			}
			return null;
		}


		/// <summary>
		/// Feeds the shared check with the player's active trap rooms; BMA047 uses monster rooms
		/// instead.
		/// </summary>
		private static Tuple<double, AbilitySelectedInformation> CheckBMA040(GameBoard gameState, Boss player, Ability ability)
		{
			return CheckBMA040And047( gameState, player, ability, AIHelper.Instance.GetActiveRoomsOfType(player, RoomInfo.RoomTypes.Trap));
		}



		/// <summary>
		/// Targets the active hero when it is still alive, belongs to a boss among
		/// GetOpponentsOrdered, and the second value of HeroAfterDungeon, computed for this player,
		/// is above -3. Like most checks, it declines in the Setup and Early phases.
		/// </summary>
		private static Tuple<double, AbilitySelectedInformation> CheckBMA041(GameBoard gameState, Boss player, Ability ability)
		{
			var gamePhase = AIHelper.Instance.GetGamePhase(gameState);
			if (gamePhase == GamePhase.Setup || gamePhase == GamePhase.Early)
				return null;

			var hero = gameState.ActiveHero;
			if (hero != null && hero.CurrentHealth > 0)
			{
				var ownerPlayer = gameState.GetOwnerPlayer(hero);
				var opponents = AIHelper.Instance.GetOpponentsOrdered(gameState, player).Select(p => p.Item1);
				// The ownerPlayer != player test comes first, so a hero owned by this player never
				// qualifies even if the opponent list contained it.
				if (ownerPlayer != player && opponents.Contains(ownerPlayer) && AIHelper.Instance.HeroAfterDungeon(gameState, player, hero).Item2 > -3)
				{
					var scs = new AbilitySelectedInformation(gameState, ability);
					scs.SetSelectedTargets(0, 0, new List<ILogicCard> { gameState.ActiveHero });
					return Tuple.Create(1.0, scs);
				}
			}

			return null;
		}

		/// <summary>
		/// Uses the room the player's own active hero is standing in. This happens only when
		/// HeroAfterDungeon's second value is positive or the hero heuristic exceeds 0.5, and when
		/// that room is the last entry of RoomsByWounds for this hero.
		/// </summary>
		private static Tuple<double, AbilitySelectedInformation> CheckBMA042(GameBoard gameState, Boss player, Ability ability)
		{
			var gamePhase = AIHelper.Instance.GetGamePhase(gameState);
			if (gamePhase == GamePhase.Setup || gamePhase == GamePhase.Early)
				return null;

			var hero = gameState.ActiveHero;
			if (hero != null && hero.CurrentRoom != null && gameState.GetOwnerPlayer(hero) == player)
			{
				var info = AIHelper.Instance.HeroAfterDungeon(gameState, player, hero);
				var heroValue = AIHelper.Instance.HeroHeuristic(gameState, player, hero, hero, false, AISpellTarget.Player);
				if (info.Item2 > 0 || heroValue > 0.5)
				{
					// LastOrDefault takes the final element of the ordering AIHelper returns, so
					// the current room must rank last, not first.
					if (AIHelper.Instance.RoomsByWounds(gameState, player, hero).LastOrDefault().Item1 == hero.CurrentRoom)
					{

						var scs = new AbilitySelectedInformation(gameState, ability);
						scs.SetSelectedTargets(0, 0, new List<ILogicCard> { hero.CurrentRoom });

						return Tuple.Create(1.0, scs);
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Spell-battle counter. Only spells in SpellBattleCards owned by other players are
		/// considered. The first pass picks the first such spell whose GetAgainstPlayers includes
		/// this player. The second pass picks a spell aimed at nobody when it is BMA040, BMA044,
		/// BMA047 or BMA053, or a KSA013 that is aimed at someone. If neither pass matches, it
		/// returns null.
		/// </summary>
		private static Tuple<double, AbilitySelectedInformation> CheckBMA043(GameBoard gameState, Boss player,  Ability ability)
		{
			var gamePhase = AIHelper.Instance.GetGamePhase(gameState);
			if (gamePhase == GamePhase.Setup || gamePhase == GamePhase.Early)
				return null;
			
			// spells is a deferred query, so both loops below re-run the filter and cast against
			// the current SpellBattleCards.
			var spells = gameState.SpellBattleCards.Where(card => card is Spell).Where(spell => gameState.GetOwnerPlayer(spell) != player).Cast<Spell>();

			// The loop variable holds a spell despite its name; returning inside the loop makes it
			// pick the first matching spell.
			foreach (var opponent in from spell in spells where spell.Ability.GetAgainstPlayers(gameState).Contains(player) select spell)
			{
				var scs = new AbilitySelectedInformation(gameState, ability);
				scs.SetSelectedTargets(0, 0, new List<ILogicCard> { opponent });
				return Tuple.Create(1.0, scs);
			}

			foreach (var spell in spells)
			{
				if (!spell.Ability.GetAgainstPlayers(gameState).Any())
				{
					if (spell.CardNumber == "BMA040" || spell.CardNumber == "BMA044" || spell.CardNumber == "BMA047" || spell.CardNumber == "BMA053")
					{
						var scs = new AbilitySelectedInformation(gameState, ability);
						scs.SetSelectedTargets(0, 0, new List<ILogicCard> { spell });
						return Tuple.Create(1.0, scs);
					}
				}
				else if (spell.CardNumber == "KSA013")
				{
					var scs = new AbilitySelectedInformation(gameState, ability);
					scs.SetSelectedTargets(0, 0, new List<ILogicCard> { spell });
					return Tuple.Create(1.0, scs);
				}

			}

			return null;
		}

		/// <summary>
		/// Declines in Setup, Early and Mid. It targets the player's own active hero inside the
		/// dungeon when HeroAfterDungeon's second value is above zero and no larger than the
		/// player's DungeonSize. Example: DungeonSize 5 accepts values 1 through 5 and rejects 0 or
		/// 6.
		/// </summary>
		private static Tuple<double, AbilitySelectedInformation> CheckBMA044(GameBoard gameState, Boss player, Ability ability)
		{
			var gamePhase = AIHelper.Instance.GetGamePhase(gameState);
			if (gamePhase == GamePhase.Setup || gamePhase == GamePhase.Early || gamePhase == GamePhase.Mid)
				return null;

			var hero = gameState.ActiveHero;
			if (hero != null && hero.InsideDungeonSlot != null)
			{
				var ownerPlayer = gameState.GetOwnerPlayer(hero);
				if (ownerPlayer == player)
				{
					var remaingRooms = AIHelper.Instance.HeroAfterDungeon(gameState, player, hero).Item2;
					if (remaingRooms > 0 && remaingRooms <= player.DungeonSize)
					{
						var scs = new AbilitySelectedInformation(gameState, ability);
						scs.SetSelectedTargets(0, 0, new List<ILogicCard> { gameState.ActiveHero });

						return Tuple.Create(1.0, scs);

					}

				}
			}

			return null;
		}

		/// <summary>
		/// Two cases on the active hero inside a dungeon. If the hero is the player's own, it is
		/// targeted when HeroAfterDungeon's second value is positive and the hero stands in the
		/// first active room. If it belongs to a listed opponent, it is targeted when the same
		/// projection, computed from that opponent's side, is zero or below.
		/// </summary>
		private static Tuple<double, AbilitySelectedInformation> CheckBMA045(GameBoard gameState, Boss player, Ability ability)
		{
			var gamePhase = AIHelper.Instance.GetGamePhase(gameState);
			if (gamePhase == GamePhase.Setup || gamePhase == GamePhase.Early)
				return null;

			var hero = gameState.ActiveHero;
			if (hero != null && hero.InsideDungeonSlot != null)
			{
				var ownerPlayer = gameState.GetOwnerPlayer(hero);
				if (ownerPlayer == player)
				{
					var ownerRemaingRooms = AIHelper.Instance.HeroAfterDungeon(gameState, player, hero).Item2;
					if (ownerRemaingRooms > 0)
					{
						if (hero.CurrentRoom == player.DungeonActiveRooms.FirstOrDefault())
						{
							var scs = new AbilitySelectedInformation(gameState, ability);
							scs.SetSelectedTargets(0, 0, new List<ILogicCard> { gameState.ActiveHero });
							return Tuple.Create(1.0, scs);
						}
					}
				}
				else
				{
					var opponents = AIHelper.Instance.GetOpponentsOrdered(gameState, player).Select(p => p.Item1);
					if (opponents.Contains(ownerPlayer))
					{
						// The projection here is evaluated with the owning opponent as the boss,
						// not with this player.
						var opponentRemaingRooms = AIHelper.Instance.HeroAfterDungeon(gameState, ownerPlayer, hero).Item2;
						if (opponentRemaingRooms <= 0)
						{
							var scs = new AbilitySelectedInformation(gameState, ability);
							scs.SetSelectedTargets(0, 0, new List<ILogicCard> { gameState.ActiveHero });
							return Tuple.Create(1.0, scs);
						}
					}
				}
			}

			return null;
		}


		/// <summary>
		/// Walks opponents in GetOpponentsOrdered order and, for each, takes the first
		/// RoomsByWounds entry; with filterByAbilities it takes the first entry whose room ability
		/// has AbilityUnits. It counts that entry's heroes with a positive second value and
		/// compares the count with the opponent's positive GetScore entries. The first room whose
		/// count is strictly larger is targeted. Example: three positive entries in the room
		/// against one in the score gives 3 &gt; 1, so that room is chosen.
		/// </summary>
		private static Tuple<double, AbilitySelectedInformation> CheckBMA046(GameBoard gameState, Boss player, Ability ability, bool filterByAbilities)
		{
			var gamePhase = AIHelper.Instance.GetGamePhase(gameState);
			if (gamePhase == GamePhase.Setup || gamePhase == GamePhase.Early)
				return null;

			// Check opponents where we can harm them.
			foreach (var opponent in AIHelper.Instance.GetOpponentsOrdered(gameState, player).Select(p => p.Item1))
			{
				var scoreA = AIHelper.Instance.GetScore(gameState, opponent);
				var scoreB = AIHelper.Instance.RoomsByWounds(gameState, opponent);
				// Null when RoomsByWounds is empty, or when filtering finds no room with ability
				// units; that opponent is then skipped.
				var roomsOrderedByWounds = scoreB.FirstOrDefault();
				if (filterByAbilities)
					roomsOrderedByWounds = scoreB.FirstOrDefault(r => r.Item1.Ability.AbilityUnits.Count > 0);

				if (roomsOrderedByWounds != null)
				{
					var woundedHeroes = roomsOrderedByWounds.Item2.Count(h => h.Item2 > 0);
					var scoredHeroes = scoreA.Count(h => h.Item2 > 0);

					if (woundedHeroes > scoredHeroes)
					{
						var scs = new AbilitySelectedInformation(gameState, ability);
						scs.SetSelectedTargets(0, 0, new List<ILogicCard> { roomsOrderedByWounds.Item1 });

						return Tuple.Create(1.0, scs);
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Same shared check as BMA040, fed with the player's active monster rooms.
		/// </summary>
		private static Tuple<double, AbilitySelectedInformation> CheckBMA047(GameBoard gameState, Boss player, Ability ability)
		{
			return CheckBMA040And047(gameState, player, ability, AIHelper.Instance.GetActiveRoomsOfType(player, RoomInfo.RoomTypes.Monster));
		}

		/// <summary>
		/// Plays when this player's hand (rooms plus spells) is at least one card smaller than the
		/// opponents' average, and targets every player in InGamePlayersPriorized. The sum and the
		/// count are integers, so the average is truncated before being stored in the double.
		/// Example: opponents holding 5 and 6 cards give 11/2 = 5, so the player needs 4 cards or
		/// fewer.
		/// </summary>
		private static Tuple<double, AbilitySelectedInformation> CheckBMA048(GameBoard gameState, Boss player, Ability ability)
		{
			var gamePhase = AIHelper.Instance.GetGamePhase(gameState);
			if (gamePhase == GamePhase.Setup || gamePhase == GamePhase.Early)
				return null;

			var averageCards = 0.0;
			var opponents = gameState.GetOpponents(player);
			// Without opponents the average stays 0, and the test then needs a hand of -1 or
			// fewer, which a count cannot reach.
			if (opponents.Count() != 0)
				averageCards = opponents.Sum(p => p.RoomsInHand.Count + p.SpellsInHand.Count) / opponents.Count();

			if ((player.RoomsInHand.Count + player.SpellsInHand.Count) <= averageCards - 1)
			{
				var scs = new AbilitySelectedInformation(gameState, ability);
				scs.SetSelectedTargets(0, 0, gameState.InGamePlayersPriorized);

				return Tuple.Create(1.0, scs);
			}

			return null;
		}

		/// <summary>
		/// Plays when this player's DungeonSize is at least one above the opponents' average
		/// dungeon size, and targets all in-game players. Example: opponents at 4 and 6 average 5,
		/// so a dungeon of 6 or more qualifies.
		/// </summary>
		private static Tuple<double, AbilitySelectedInformation> CheckBMA049(GameBoard gameState, Boss player, Ability ability)
		{
			var gamePhase = AIHelper.Instance.GetGamePhase(gameState);
			if (gamePhase == GamePhase.Setup || gamePhase == GamePhase.Early)
				return null;

			var averageCards = 0.0;
			var opponents = gameState.GetOpponents(player);
			if (opponents.Count() != 0)
				averageCards = opponents.Sum(p => p.DungeonSize) / opponents.Count();

			if (player.DungeonSize >= averageCards + 1)
			{
				var scs = new AbilitySelectedInformation(gameState, ability);
				scs.SetSelectedTargets(0, 0, gameState.InGamePlayersPriorized);

				return Tuple.Create(1.0, scs);
			}

			return null;
		}

		/// <summary>
		/// Declines in Setup and Early or with fewer than two buildable rooms; otherwise it always
		/// targets the player itself.
		/// </summary>
		private static Tuple<double, AbilitySelectedInformation> CheckBMA050(GameBoard gameState, Boss player, Ability ability)
		{
			var gamePhase = AIHelper.Instance.GetGamePhase(gameState);
			if (gamePhase == GamePhase.Setup || gamePhase == GamePhase.Early)
				return null;

			if (AIHelper.Instance.GetBuildableRooms(gameState, player).Count() < 2)
				return null;

			var scs = new AbilitySelectedInformation(gameState, ability);
			scs.SetSelectedTargets(0, 0, new List<ILogicCard> { player });

			return Tuple.Create(1.0, scs);
		}


		/// <summary>
		/// Orders the town queue by HeroHeuristic for this player, highest first. It picks the
		/// first hero not already lured to this player whose HeroAfterDungeon second value is zero
		/// or below and whose heuristic is under 0.5. That hero fills slot (0,0) together with the
		/// player.
		/// </summary>
		private static Tuple<double, AbilitySelectedInformation> CheckBMA051(GameBoard gameState, Boss player, Ability ability)
		{
			// The ordering lambda and heroValue below call the same heuristic, so each chosen
			// hero's value is computed once for sorting and again in the test.
			Func<Hero, double> heroOrder = h => AIHelper.Instance.HeroHeuristic(gameState, player, h, player);
			foreach (var hero in gameState.HeroesInTownQueue.OrderByDescending(heroOrder))
			{
				if (hero.LuredCondition.GetBoss(gameState) != player)
				{
					var info = AIHelper.Instance.HeroAfterDungeon(gameState, player, hero);
					var heroValue = AIHelper.Instance.HeroHeuristic(gameState, player, hero, player);
					if (info.Item2 <= 0 && heroValue < 0.5)
					{
						var scs = new AbilitySelectedInformation(gameState, ability);
						scs.SetSelectedTargets(0, 0, new List<ILogicCard> { hero, player });
						return Tuple.Create(1.0, scs);
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Declines in Setup, Early and Mid. It plays when the player holds fewer spells than the
		/// opponents' truncated average spell count and owns at least one Ordinary hero among
		/// SoulsHeroes. That hero fills unit 0 target 0 and the player fills target 1.
		/// </summary>
		private static Tuple<double, AbilitySelectedInformation> CheckBMA052(GameBoard gameState, Boss player, Ability ability)
		{
			var gamePhase = AIHelper.Instance.GetGamePhase(gameState);
			if (gamePhase == GamePhase.Setup || gamePhase == GamePhase.Early || gamePhase == GamePhase.Mid)
				return null;

			var averageCards = 0.0;
			var opponents = gameState.GetOpponents(player);
			if (opponents.Count() != 0)
				averageCards = opponents.Sum(p => p.SpellsInHand.Count) / opponents.Count();

			if (player.SpellsInHand.Count < averageCards)
			{
				var souls = player.SoulsHeroes.Where(h => h.HeroType == HeroInfo.HeroTypes.Ordinary);
				if (souls.Any())
				{
					var scs = new AbilitySelectedInformation(gameState, ability);
					scs.SetSelectedTargets(0, 0, new List<ILogicCard> { souls.First() });
					scs.SetSelectedTargets(0, 1, new List<ILogicCard> { player });

					return Tuple.Create(1.0, scs);
				}
			}

			return null;
		}

		/// <summary>
		/// Declines in Setup, Early and Mid. It targets the player's own active hero when
		/// HeroAfterDungeon's second value is positive, the hero stands in the first active room,
		/// and CurrentHealth is greater than that value minus HealthInGame.
		/// </summary>
		private static Tuple<double, AbilitySelectedInformation> CheckBMA053(GameBoard gameState, Boss player, Ability ability)
		{
			var gamePhase = AIHelper.Instance.GetGamePhase(gameState);
			if (gamePhase == GamePhase.Setup || gamePhase == GamePhase.Early || gamePhase == GamePhase.Mid)
				return null;

			var hero = gameState.ActiveHero;
			if (hero != null && hero.InsideDungeonSlot != null && gameState.GetOwnerPlayer(hero) == player)
			{
				var info = AIHelper.Instance.HeroAfterDungeon(gameState, player, hero);
				if (info.Item2 > 0 && hero.CurrentRoom == player.DungeonActiveRooms.FirstOrDefault())
				{
					// Example: HealthInGame 6 and projection 2 give (6 - 2) * -1 = -4, so any
					// CurrentHealth above -4 passes.
					if (hero.CurrentHealth > (hero.HealthInGame - info.Item2) * -1)
					{
						var scs = new AbilitySelectedInformation(gameState, ability);
						scs.SetSelectedTargets(0, 0, new List<ILogicCard> { gameState.ActiveHero });
						scs.SetSelectedTargets(0, 1, new List<ILogicCard> { player });

						return Tuple.Create(1.0, scs);
					}
				}

			}

			return null;
		}

		/// <summary>
		/// Declines in Setup, Early and Mid. It targets the first ordered opponent whose GetScore
		/// list has any entry with a second value of zero or below. The parameter is the acting
		/// boss, and the loop variable named player is an opponent.
		/// </summary>
		private static Tuple<double, AbilitySelectedInformation> CheckBMA054(GameBoard gameState, Boss activePlayer, Ability ability)
		{
			var gamePhase = AIHelper.Instance.GetGamePhase(gameState);
			if (gamePhase == GamePhase.Setup || gamePhase == GamePhase.Early || gamePhase == GamePhase.Mid)
				return null;

			var opponents = AIHelper.Instance.GetOpponentsOrdered(gameState, activePlayer).Select(p => p.Item1);
			foreach (var player in opponents)
			{
				if (AIHelper.Instance.GetScore(gameState, player).Any(h => h.Item2 <= 0))
				{
					var scs = new AbilitySelectedInformation(gameState, ability);
					scs.SetSelectedTargets(0, 0, new List<ILogicCard> { player });

					return Tuple.Create(1.0, scs);

				}
			}

			return null;
		}

		/// <summary>
		/// Declines in Setup, Early and Mid. It visits opponents by Souls, highest first, and
		/// within each opponent its Epic soul heroes by InitialHealth, highest first. It targets
		/// the first hero whose InitialHealth minus DungeonDamage of that opponent is above -2.
		/// </summary>
		private static Tuple<double, AbilitySelectedInformation> CheckBMA055(GameBoard gameState, Boss player, Ability ability)
		{
			var gamePhase = AIHelper.Instance.GetGamePhase(gameState);
			if (gamePhase == GamePhase.Setup || gamePhase == GamePhase.Early || gamePhase == GamePhase.Mid)
				return null;

			var opponents = gameState.GetOpponents(player).OrderByDescending(p => p.Souls);
			foreach (var opponent in opponents)
			{
			foreach (var hero in opponent.SoulsHeroes.Where(h => h.HeroType == HeroInfo.HeroTypes.Epic).OrderByDescending(h => h.InitialHealth))
				{
					var damage = AIHelper.Instance.DungeonDamage(gameState, opponent);
					// Example: InitialHealth 8 passes against damage 9 (8 - 9 = -1) but fails
					// against damage 10 (-2 is not above -2).
					if (hero.InitialHealth - damage > -2)
					{
						var scs = new AbilitySelectedInformation(gameState, ability);
						scs.SetSelectedTargets(0, 0, new List<ILogicCard> { hero });

						return Tuple.Create(1.0, scs);

					}
				}
			}

			return null;
		}




		/// <summary>
		/// Needs a non-empty room or spell discard pile. In Mid this room must have a room below it
		/// (HasRoomBelow); in Late the dungeon must exceed 4 rooms; any other phase declines. It
		/// then chooses between the best buildable discard room that outvalues this room and a
		/// random discard spell, and puts this room in (0,0), the chosen card in (1,0) and the
		/// player in (1,1).
		/// </summary>
		private static Tuple<double, AbilitySelectedInformation> CheckBMA009(GameBoard gameState, Boss player, Ability ability)
		{
			var gamePhase = AIHelper.Instance.GetGamePhase(gameState);
			if (gamePhase == GamePhase.Setup || gamePhase == GamePhase.Early)
				return null;

			bool ok = false;
			// When both piles are empty, ok stays false and the method falls through to null.
			if ((gameState.DiscardPileRooms.Any() || gameState.DiscardPileSpells.Any()))
			{
				switch (gamePhase)
				{
					case GamePhase.Mid:
						if (AIHelper.Instance.HasRoomBelow(player, ability.AbilityOwner))
							ok = true;
						else
							return null;
						break;
					case GamePhase.Late:
						if (player.DungeonSize > 4)
							ok = true;
						else
							return null;
						break;
					default:
						return null;
				}
			}
			if (ok)
			{
				var thisRoom = (Room)ability.AbilityOwner;
				var roomValue = RoomCalculator.CalculateValue(gameState, player, thisRoom);
				// tempA is null unless some discard room is buildable and scores higher than this
				// room under RoomCalculator.
				var tempA = gameState.DiscardPileRooms.Where(r => player.CanBuildRoom(gameState, r, true)).Where(r => RoomCalculator.CalculateValue(gameState, player, r) > roomValue).OrderByDescending(r => RoomCalculator.CalculateValue(gameState, player, r)).FirstOrDefault();
				var tempB = RandomProvider.Shuffle(gameState.DiscardPileSpells, false).FirstOrDefault();
				ILogicCard target;

				// With exactly one candidate, that one is used. With two, a coin flip decides.
				// With none, the coin flip still runs but yields null, which the check below turns
				// into a decline.
				if (tempA != null && tempB == null)
					target = tempA;
				else if (tempA == null && tempB != null)
					target = tempB;
				else if (WaveServices.Random.NextBool())
					target = tempA;
				else
					target = tempB;

				if (target != null)
				{
					var scs = new AbilitySelectedInformation(gameState, ability);
					scs.SetSelectedTargets(0, 0, new List<ILogicCard> { ability.AbilityOwner });
					scs.SetSelectedTargets(1, 0, new List<ILogicCard> { target });
					scs.SetSelectedTargets(1, 1, new List<ILogicCard> { player });

					return Tuple.Create(1.0, scs);

				}
			}

			return null;
		}

		/// <summary>
		/// Outside the player's build turn, with at least one Monster room in hand and fewer than
		/// two spells, it puts the lowest-valued monster room in (0,0) and the player in (0,1).
		/// </summary>
		private static Tuple<double, AbilitySelectedInformation> CheckBMA024(GameBoard gameState, Boss player, Ability ability)
		{
			var gamePhase = AIHelper.Instance.GetGamePhase(gameState);
			if (gamePhase == GamePhase.Setup || gamePhase == GamePhase.Early)
				return null;

			// The second OrderBy replaces the first as the main key. Because LINQ ordering is
			// stable, buildability only breaks ties between equally valued rooms, and buildable
			// rooms come first because false sorts before true.
			var rooms = player.RoomsInHand.Where(r => r.RoomType == RoomInfo.RoomTypes.Monster).OrderBy(r => !player.CanBuildRoom(gameState, r, true)).OrderBy(r => RoomCalculator.CalculateValue(gameState, player, r));
			if (!gameState.IsPlayerBuildTurn(player) && rooms.Any() && player.SpellsInHand.Count < 2)
			{
				var scs = new AbilitySelectedInformation(gameState, ability);
				scs.SetSelectedTargets(0, 0, new List<ILogicCard> { rooms.First() });
				scs.SetSelectedTargets(0, 1, new List<ILogicCard> { player });

				return Tuple.Create(1.0, scs);

			}

			return null;
		}

		/// <summary>
		/// Declines in Setup, Early and Mid. It fires when the active hero stands in this card's
		/// room (boulderRamp) and HeroAfterDungeon's second value is 1 to 4. The target is the
		/// first RoomsByWounds room other than this one. It fires only if, ignoring the active
		/// hero, the player's positive score entries are at least as many as that room's positive
		/// entries. The room goes to (0,1) target 0 and the active hero to target 1.
		/// </summary>
		private static Tuple<double, AbilitySelectedInformation> CheckBMA028(GameBoard gameState, Boss player, Ability ability)
		{
			var gamePhase = AIHelper.Instance.GetGamePhase(gameState);
			if (gamePhase == GamePhase.Setup || gamePhase == GamePhase.Early || gamePhase == GamePhase.Mid)
				return null;

			var boulderRamp = ability.AbilityOwner as Room;
			var hero = gameState.ActiveHero;
			if (hero != null && hero.CurrentRoom == boulderRamp)
			{
				var info = AIHelper.Instance.HeroAfterDungeon(gameState, player, hero);
				if (info.Item2 > 0 && info.Item2 < 5)
				{
					var target = AIHelper.Instance.RoomsByWounds(gameState, player, hero).FirstOrDefault(r => r.Item1 != boulderRamp);
					var scoredHeroes = AIHelper.Instance.GetScore(gameState, player);
					if (target != null && target.Item1 != hero.CurrentRoom)
					{
						if (scoredHeroes.Where(h => h.Item1 != hero).Count(h => h.Item2 > 0) >= target.Item2.Where(h => h.Item1 != hero).Count(h => h.Item2 > 0))
						{
							var scs = new AbilitySelectedInformation(gameState, ability);
							scs.SetSelectedTargets(0, 0, new List<ILogicCard> { target.Item1 });
							scs.SetSelectedTargets(0, 1, new List<ILogicCard> { gameState.ActiveHero });
							return Tuple.Create(1.0, scs);
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Only during BuildPhase_a or BuildPhase_b, and only when BMA030Logic reports a gain; it
		/// then selects this room and the player.
		/// </summary>
		private static Tuple<double, AbilitySelectedInformation> CheckBMA030(GameBoard gameState, Boss player, Ability ability)
		{
			var gamePhase = AIHelper.Instance.GetGamePhase(gameState);
			if (gamePhase == GamePhase.Setup || gamePhase == GamePhase.Early)
				return null;

			if (gameState.CurrentGamePhase == GameBoard.GamePhases.BuildPhase_a ||
				gameState.CurrentGamePhase == GameBoard.GamePhases.BuildPhase_b)
			{
				if (BMA030Logic(gameState, player, ability.AbilityOwner as Room))
				{
					var scs = new AbilitySelectedInformation(gameState, ability);
					scs.SetSelectedTargets(0, 0, new List<ILogicCard> { ability.AbilityOwner });
					scs.SetSelectedTargets(0, 1, new List<ILogicCard> { player });

					return Tuple.Create(1.0, scs);
				}
			}

			return null;
		}

		/// <summary>
		/// Declines in Setup, Early and Mid. It targets the highest-Score opponent that holds at
		/// least one room it can build, with this card's room in slot (0,0).
		/// </summary>
		private static Tuple<double, AbilitySelectedInformation> CheckBMA038(GameBoard gameState, Boss player, Ability ability)
		{
			var gamePhase = AIHelper.Instance.GetGamePhase(gameState);
			if (gamePhase == GamePhase.Setup || gamePhase == GamePhase.Early || gamePhase == GamePhase.Mid)
				return null;

			var target = gameState.GetOpponents(player).
				Where(p => p.RoomsInHand.Where(r => p.CanBuildRoom(gameState, r, true)).Count() > 0).
				OrderByDescending(p => p.Score);

			if (target.Any())
			{
				var scs = new AbilitySelectedInformation(gameState, ability);
				scs.SetSelectedTargets(0, 0, new List<ILogicCard> { ability.AbilityOwner });
				scs.SetSelectedTargets(0, 1, new List<ILogicCard> { target.First() });

				return Tuple.Create(1.0, scs);
			}

			return null;
		}

		/// <summary>
		/// Declines in Setup and Early, and in Mid when this room has a room below it, which is the
		/// reverse of the BMA009 rule. Among opponents with souls, by Score highest first, it
		/// targets the first soul hero, by InitialHealth highest first, whose InitialHealth exceeds
		/// that opponent's DungeonDamage. Example: damage 6 skips a hero with 6 and takes one with
		/// 7.
		/// </summary>
		private static Tuple<double, AbilitySelectedInformation> CheckBMA039(GameBoard gameState, Boss player, Ability ability)
		{
			var gamePhase = AIHelper.Instance.GetGamePhase(gameState);
			if (gamePhase == GamePhase.Setup || gamePhase == GamePhase.Early)
				return null;

			if (gamePhase == GamePhase.Mid)
				if (AIHelper.Instance.HasRoomBelow(player, ability.AbilityOwner))
					return null;

			var target = gameState.GetOpponents(player).Where(p => p.Souls > 0).OrderByDescending(p => p.Score);
			if (target.Any())
			{
				foreach (var t in target)
				{
					var damage = AIHelper.Instance.DungeonDamage(gameState, t);
					foreach (var hero in t.SoulsHeroes.OrderByDescending(h => h.InitialHealth))
					{
						if (damage < hero.InitialHealth)
						{
							var scs = new AbilitySelectedInformation(gameState, ability);
							scs.SetSelectedTargets(0, 0, new List<ILogicCard> { ability.AbilityOwner });
							scs.SetSelectedTargets(0, 1, new List<ILogicCard> { hero });

							return Tuple.Create(1.0, scs);

						}
					}
				}
			}

			return null;
		}


		/// <summary>
		/// Declines in Setup, Early and Mid. For each ordered opponent, it ranks town heroes by
		/// HeroHeuristic from that opponent's side and picks the first hero not lured to that
		/// opponent whose projection against that opponent's dungeon is positive. The hero and the
		/// opponent fill slots 0 and 1.
		/// </summary>
		private static Tuple<double, AbilitySelectedInformation> CheckTPU013(GameBoard gameState, Boss player, Ability ability)
		{
			var gamePhase = AIHelper.Instance.GetGamePhase(gameState);
			if (gamePhase == GamePhase.Setup || gamePhase == GamePhase.Early || gamePhase == GamePhase.Mid)
				return null;

			foreach(var opponent in AIHelper.Instance.GetOpponentsOrdered(gameState, player).Select(p => p.Item1))
			{
				Func<Hero, double> heroOrder = h => AIHelper.Instance.HeroHeuristic(gameState, opponent, h, h);
				foreach(var hero in gameState.HeroesInTownQueue.OrderByDescending(heroOrder))
				{
					if (opponent != hero.LuredCondition.GetBoss(gameState) && AIHelper.Instance.HeroAfterDungeon(gameState, opponent, hero).Item2 > 0)
					{
						var scs = new AbilitySelectedInformation(gameState, ability);
						scs.SetSelectedTargets(0, 0, new List<ILogicCard> { hero });
						scs.SetSelectedTargets(0, 1, new List<ILogicCard> { opponent });
						return Tuple.Create(1.0, scs);
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Declines in Setup, Early and Mid. It needs the player's own active hero inside the
		/// dungeon with a HeroAfterDungeon second value of 1 to 6. Slot (0,0) gets the hero first.
		/// When another spell besides TPU012 is in hand and more than one score entry is positive,
		/// SetSelectedTargets(0,0) is called again with that spell and the player goes to (1,0).
		/// </summary>
		private static Tuple<double, AbilitySelectedInformation> CheckTPU012(GameBoard gameState, Boss player, Ability ability)
		{
			var gamePhase = AIHelper.Instance.GetGamePhase(gameState);
			if (gamePhase == GamePhase.Setup || gamePhase == GamePhase.Early || gamePhase == GamePhase.Mid)
				return null;

			var hero = gameState.ActiveHero;
			if (hero != null && hero.InsideDungeonSlot != null && gameState.GetOwnerPlayer(hero) == player)
			{
				var info = AIHelper.Instance.HeroAfterDungeon(gameState, player, hero);
				if(info.Item2 > 0 && info.Item2 < 7)
				{
					var scs = new AbilitySelectedInformation(gameState, ability);
					scs.SetSelectedTargets(0, 0, new List<ILogicCard> { gameState.ActiveHero });

					var otherSpells = player.SpellsInHand.Where(s => s.CardNumber != "TPU012").ToList();
					var scoredHeroes = AIHelper.Instance.GetScore(gameState, player);
					if (otherSpells.Count > 0)
					{
						if (scoredHeroes.Count(s => s.Item2 > 0) > 1)
						{
							scs.SetSelectedTargets(0, 0, new List<ILogicCard> { otherSpells.FirstOrDefault() });
							scs.SetSelectedTargets(1, 0, new List<ILogicCard> { player });
						}
					}
					return Tuple.Create(1.0, scs);
				}

			}

			return null;
		}

		/// <summary>
		/// No phase gate. When heroes were wounded this turn and the entrance queue is empty, it
		/// targets the wounded hero with the most Souls, with ties broken by higher InitialHealth.
		/// </summary>
		private static Tuple<double, AbilitySelectedInformation> CheckTHK019(GameBoard gameState, Boss player, Ability ability)
		{
			if (player.WoundsHeroesInThisTurn.Any() && !player.EntranceQueue.Any())
			{
				Hero h = player.WoundsHeroesInThisTurn.OrderByDescending(h2 => h2.Souls).ThenByDescending(h2 => h2.InitialHealth).FirstOrDefault();
				var scs = new AbilitySelectedInformation(gameState, ability);
				scs.SetSelectedTargets(0, 0, new List<ILogicCard> { h });

				return Tuple.Create(1.0, scs);
			}

			return null;
		}

		/// <summary>
		/// For each ordered opponent, it takes the first RoomsByWounds entry whose room passes
		/// Check(roomType). That room is targeted when its positive hero entries outnumber the
		/// opponent's positive score entries, which is the same comparison as CheckBMA046.
		/// </summary>
		private static Tuple<double, AbilitySelectedInformation> CheckTHK015AndTHK018(GameBoard gameState, Boss player, Ability ability, RoomTypes roomType)
		{
			var opponents = AIHelper.Instance.GetOpponentsOrdered(gameState, player).Select(p => p.Item1);
			foreach (var opponent in opponents)
			{
				var scoredHeroes = AIHelper.Instance.GetScore(gameState, opponent);
				var woundedHeroes = AIHelper.Instance.RoomsByWounds(gameState, opponent).FirstOrDefault(i => i.Item1.Check(roomType));
				if (woundedHeroes != null)
				{
					if (woundedHeroes.Item2.Count(h => h.Item2 > 0) > scoredHeroes.Count(h => h.Item2 > 0))
					{
						var scs = new AbilitySelectedInformation(gameState, ability);
						scs.SetSelectedTargets(0, 0, new List<ILogicCard> { woundedHeroes.Item1 });
						return Tuple.Create(1.0, scs);
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Gated on an active hero inside a dungeon that belongs to someone other than this player.
		/// It then runs the unfiltered BMA046-style room search over ordered opponents; the hero
		/// itself is not used as a target.
		/// </summary>
		private static Tuple<double, AbilitySelectedInformation> CheckTHK017(GameBoard gameState, Boss player, Ability ability)
		{
			var hero = gameState.ActiveHero;
			if (hero != null && hero.InsideDungeonSlot != null)
			{
				var opponents = AIHelper.Instance.GetOpponentsOrdered(gameState, player).Select(p => p.Item1);
				var ownerPlayer = gameState.GetOwnerPlayer(hero);
				if (ownerPlayer != player)
				{
					foreach (var opponent in opponents)
					{
						var scoredHeroes = AIHelper.Instance.GetScore(gameState, opponent);
						var woundedHeroes = AIHelper.Instance.RoomsByWounds(gameState, opponent).FirstOrDefault();
						if (woundedHeroes != null)
						{
							if (woundedHeroes.Item2.Count(h => h.Item2 > 0) > scoredHeroes.Count(h => h.Item2 > 0))
							{
								var scs = new AbilitySelectedInformation(gameState, ability);
								scs.SetSelectedTargets(0, 0, new List<ILogicCard> { woundedHeroes.Item1 });
								return Tuple.Create(1.0, scs);
							}
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Declines in Setup and Early. For the player's own hero in a room with a HeroAfterDungeon
		/// second value of 1 to 5, it targets the hero's current room when that room heads
		/// RoomsByWounds for the hero. Ignoring the hero, the player's positive score entries must
		/// also be at least as many as the room's.
		/// </summary>
		private static Tuple<double, AbilitySelectedInformation> CheckTHK016(GameBoard gameState, Boss player, Ability ability, RoomTypes roomTypes)
		{
			var gamePhase = AIHelper.Instance.GetGamePhase(gameState);
			if (gamePhase == GamePhase.Setup || gamePhase == GamePhase.Early)
				return null;

			var hero = gameState.ActiveHero;
			if (hero != null && hero.CurrentRoom != null && gameState.GetOwnerPlayer(hero) == player)
			{
				var info = AIHelper.Instance.HeroAfterDungeon(gameState, player, hero);
				if (info.Item2 > 0 && info.Item2 < 6)
				{
					var scoredHeroes = AIHelper.Instance.GetScore(gameState, player);
					var woundedHeroes = AIHelper.Instance.RoomsByWounds(gameState, player, hero).FirstOrDefault();
					if (woundedHeroes != null && woundedHeroes.Item1 == hero.CurrentRoom)
					{
						if (scoredHeroes.Where(h => h.Item1 != hero).Count(h => h.Item2 > 0) >= 
							woundedHeroes.Item2.Where(h => h.Item1 != hero).Count(h => h.Item2 > 0))
						{
							var scs = new AbilitySelectedInformation(gameState, ability);
							scs.SetSelectedTargets(0, 0, new List<ILogicCard> { hero.CurrentRoom });
							return Tuple.Create(1.0, scs);
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Picks the discard-pile room with more than one treasure and the highest Damage. It
		/// places the player in (0,0) and the room in (0,1), so the player comes first here.
		/// </summary>
		private static Tuple<double, AbilitySelectedInformation> CheckTHK013(GameBoard gameState, Boss player, Ability ability)
		{
			var discardPile = gameState.DiscardPileRooms.Where(r => r.Treasures.Count() > 1).OrderByDescending(r => r.Damage);
			if (discardPile.Any())
			{
				var targetRoom = discardPile.FirstOrDefault();

				var scs = new AbilitySelectedInformation(gameState, ability);
				scs.SetSelectedTargets(0, 0, new List<ILogicCard> { player });
				scs.SetSelectedTargets(0, 1, new List<ILogicCard> { targetRoom });
				return Tuple.Create(1.0, scs);
			}

			return null;
		}


		/// <summary>
		/// Unconditional: always targets the player itself with score 1.0.
		/// </summary>
		private static Tuple<double, AbilitySelectedInformation> CheckTHK012(GameBoard gameState, Boss player, Ability ability)
		{
			var scs = new AbilitySelectedInformation(gameState, ability);
			scs.SetSelectedTargets(0, 0, new List<ILogicCard> { player });
			return Tuple.Create(1.0, scs);
		}

		private static Tuple<double, AbilitySelectedInformation> CheckTHK011(GameBoard gameState, Boss player, Ability ability)
		{
			return null;
		}



		/// <summary>
		/// Targets the first ordered opponent that holds at least one spell.
		/// </summary>
		private static Tuple<double, AbilitySelectedInformation> CheckTHK009(GameBoard gameState, Boss player, Ability ability)
		{
			var opponents = AIHelper.Instance.GetOpponentsOrdered(gameState, player).Select(p => p.Item1);
			foreach (var opponent in opponents)
			{
				if (opponent.SpellsInHand.Count > 0)
				{
					var scs = new AbilitySelectedInformation(gameState, ability);
					scs.SetSelectedTargets(0, 0, new List<ILogicCard> { opponent });
					return Tuple.Create(1.0, scs);
				}
			}

			return null;
		}


		/// <summary>
		/// Targets the player's own active hero inside the dungeon when HalfLife is set and
		/// HeroAfterDungeon's second value is positive.
		/// </summary>
		private static Tuple<double, AbilitySelectedInformation> CheckTHK008(GameBoard gameState, Boss player, Ability ability)
		{
			var hero = gameState.ActiveHero;
			if (hero != null && hero.InsideDungeonSlot != null)
			{
				var ownerPlayer = gameState.GetOwnerPlayer(hero);
				if (ownerPlayer == player && hero.HalfLife && AIHelper.Instance.HeroAfterDungeon(gameState, player, hero).Item2 > 0)
				{
					var scs = new AbilitySelectedInformation(gameState, ability);
					scs.SetSelectedTargets(0, 0, new List<ILogicCard> { hero });
					return Tuple.Create(1.0, scs);
				}
			}

			return null;
		}

		/// <summary>
		/// For an active hero owned by a listed opponent, the projection is computed against that
		/// opponent. It fires when that value is negative and this player's monster room count
		/// added to it stays positive. Example: -2 with 3 monster rooms gives 1 and fires; with 2
		/// rooms it gives 0 and declines. The player and the hero fill slots 0 and 1.
		/// </summary>
		private static Tuple<double, AbilitySelectedInformation> CheckTHK006(GameBoard gameState, Boss player, Ability ability)
		{
			var hero = gameState.ActiveHero;
			if (hero != null && hero.InsideDungeonSlot != null)
			{
				var ownerPlayer = gameState.GetOwnerPlayer(hero);
				if (ownerPlayer != player)
				{
					var opponents = AIHelper.Instance.GetOpponentsOrdered(gameState, player).Select(p => p.Item1);
					if (opponents.Contains(ownerPlayer))
					{
						var heroInfo = AIHelper.Instance.HeroAfterDungeon(gameState, ownerPlayer, hero);
						var monsterRooms = player.DungeonActiveRooms.Count(r => r.Check(RoomTypes.Monster));
						if (heroInfo.Item2 < 0 && monsterRooms + heroInfo.Item2 > 0)
						{
							var scs = new AbilitySelectedInformation(gameState, ability);
							scs.SetSelectedTargets(0, 0, new List<ILogicCard> { player });
							scs.SetSelectedTargets(0, 1, new List<ILogicCard> { hero });

							return Tuple.Create(1.0, scs);
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Compares the number of positive score entries with the number whose value exceeds the
		/// player's monster room count, and fires if some positive entry is at or below that count.
		/// Example: entries 1, 3 and 5 with 2 monster rooms give 3 positive and 2 above, so it
		/// plays.
		/// </summary>
		private static Tuple<double, AbilitySelectedInformation> CheckTHK005(GameBoard gameState, Boss player, Ability ability)
		{
			var scoredHeroes = AIHelper.Instance.GetScore(gameState, player);
			var woundedHeroesCount = scoredHeroes.Count(h => h.Item2 > 0);
			if (woundedHeroesCount > 0)
			{
				var monsterRooms = player.DungeonActiveRooms.Count(r => r.Check(RoomTypes.Monster));
				var woundedHeroesInMonsterRoomsCount = scoredHeroes.Count(h => h.Item2 > monsterRooms);
				if (woundedHeroesCount > woundedHeroesInMonsterRoomsCount)
				{
					var scs = new AbilitySelectedInformation(gameState, ability);
					scs.SetSelectedTargets(0, 0, new List<ILogicCard> { player });
					return Tuple.Create(1.0, scs);
				}
			}

			return null;
		}

		/// <summary>
		/// Targets the first Ordinary hero in WoundsHeroes; the Any check guarantees FirstOrDefault
		/// finds one.
		/// </summary>
		private static Tuple<double, AbilitySelectedInformation> CheckTHK004(GameBoard gameState, Boss player, Ability ability)
		{
			if (player.WoundsHeroes.Any(s => s.HeroType == HeroInfo.HeroTypes.Ordinary))
			{
				var hero = player.WoundsHeroes.FirstOrDefault(s => s.HeroType == HeroInfo.HeroTypes.Ordinary);
				var scs = new AbilitySelectedInformation(gameState, ability);
				scs.SetSelectedTargets(0, 0, new List<ILogicCard> { hero });

				return Tuple.Create(1.0, scs);
			}

			return null;
		}

		/// <summary>
		/// Same opponent loop and comparison as CheckTHK015AndTHK018, except the candidate room
		/// must pass Check(RoomLevels.Advanced).
		/// </summary>
		private static Tuple<double, AbilitySelectedInformation> CheckTHK003(GameBoard gameState, Boss player, Ability ability)
		{
			var opponents = AIHelper.Instance.GetOpponentsOrdered(gameState, player).Select(p => p.Item1);
			foreach (var opponent in opponents)
			{
				var scoredHeroes = AIHelper.Instance.GetScore(gameState, opponent);
				var woundedHeroes = AIHelper.Instance.RoomsByWounds(gameState, opponent).FirstOrDefault(i => i.Item1.Check(RoomLevels.Advanced));
				if (woundedHeroes != null)
				{
					if (woundedHeroes.Item2.Count(h => h.Item2 > 0) > scoredHeroes.Count(h => h.Item2 > 0))
					{
						var scs = new AbilitySelectedInformation(gameState, ability);
						scs.SetSelectedTargets(0, 0, new List<ILogicCard> { woundedHeroes.Item1 });
						return Tuple.Create(1.0, scs);
					}
				}
			}

			return null;
		}

		/// <summary>
		/// The trigger is any ordered opponent holding a spell. The target set is not that opponent
		/// but every alive player except this one, taken from PlayersPriorized.
		/// </summary>
		private static Tuple<double, AbilitySelectedInformation> CheckTHK002(GameBoard gameState, Boss player, Ability ability)
		{
			var opponents = AIHelper.Instance.GetOpponentsOrdered(gameState, player).Select(p => p.Item1);
			foreach (var opponent in opponents)
			{
				if (opponent.SpellsInHand.Any())
				{
					var scs = new AbilitySelectedInformation(gameState, ability);
					scs.SetSelectedTargets(0, 0, gameState.PlayersPriorized.Where(p => p.IsAlive && p != player));
					return Tuple.Create(1.0, scs);
				}
			}

			return null;
		}

		/// <summary>
		/// Fires only when BossHeuristic for this player is exactly 0, and targets the player.
		/// </summary>
		private static Tuple<double, AbilitySelectedInformation> CheckTHK001(GameBoard gameState, Boss player, Ability ability)
		{
			if (AIHelper.Instance.BossHeuristic(gameState, player) == 0)
			{
				var scs = new AbilitySelectedInformation(gameState, ability);
				scs.SetSelectedTargets(0, 0, new List<ILogicCard> { player });
				return Tuple.Create(1.0, scs);
			}

			return null;
		}

		/// <summary>
		/// Pools all of this player's items with each ordered opponent's active item and takes the
		/// first ItemHeuristic entry. If that entry is the player's own active item, it switches to
		/// the first entry owned by someone else, and declines if there is none.
		/// </summary>
		private static Tuple<double, AbilitySelectedInformation> CheckTHK025(GameBoard gameState, Boss player, Ability ability)
		{
			var items = new List<Item>();
			items.AddRange(player.AllItems);
			foreach (var opponent in AIHelper.Instance.GetOpponentsOrdered(gameState, player).Select(p => p.Item1))
			{
				if (opponent.HasItem)
					items.Add(opponent.ActiveItem);
			}

			var itemsHeuristic = AIHelper.Instance.ItemHeuristic(items, player);
			if (itemsHeuristic.Any())
			{
				var activeItem = itemsHeuristic.FirstOrDefault();
				if (activeItem != null)
					if (player.ActiveItem == activeItem.Item1)
						activeItem = itemsHeuristic.FirstOrDefault(i => gameState.GetOwnerPlayer(i.Item1) != player);
				if (activeItem != null)
				{
					var scs = new AbilitySelectedInformation(gameState, ability);
					scs.SetSelectedTargets(0, 0, new List<ILogicCard> { activeItem.Item1 });

					return Tuple.Create(1.0, scs);
				}
			}

			return null;
		}

		/// <summary>
		/// When the active hero carries an item and is in a room, it ranks the hero against the
		/// entrance queue with HeroHeuristic. If this hero comes first, the hero's item goes to
		/// (0,0) and the player to (0,1).
		/// </summary>
		private static Tuple<double, AbilitySelectedInformation> CheckTHK024(GameBoard gameState, Boss player, Ability ability)
		{
			var hero = gameState.ActiveHero;
			if (hero != null && hero.HasItem && hero.CurrentRoom != null)
			{
				var bestHero = AIHelper.Instance.HeroHeuristic(gameState, player, hero, player.EntranceQueue).FirstOrDefault();
				if (bestHero != null && bestHero.Item1 == hero)
				{
					var scs = new AbilitySelectedInformation(gameState, ability);
					scs.SetSelectedTargets(0, 0, new List<ILogicCard> { hero.ActiveItem });
					scs.SetSelectedTargets(0, 1, new List<ILogicCard> { player });
					return Tuple.Create(1.0, scs);
				}

			}

			return null;
		}

		/// <summary>
		/// Fires only when ItemHeuristic on the player's active item exceeds 0.7, and returns that
		/// value as the score rather than 1.0.
		/// </summary>
		private static Tuple<double, AbilitySelectedInformation> CheckTHK023(GameBoard gameState, Boss player, Ability ability)
		{
			var value = AIHelper.Instance.ItemHeuristic(player.ActiveItem, player, true);
			if (value > 0.7)
			{
				var scs = new AbilitySelectedInformation(gameState, ability);
				scs.SetSelectedTargets(0, 0, new List<ILogicCard> { player.ActiveItem });
				scs.SetSelectedTargets(0, 1, new List<ILogicCard> { player});
				return Tuple.Create(value, scs);
			}
			return null;
		}
		
		/// <summary>
		/// Only in BuildPhase_a or BuildPhase_b. Among town heroes without an item, by
		/// CurrentHealth highest first, it picks the first lured by an ordered opponent other than
		/// this player whose projection against this player is positive. It pairs that hero with
		/// the first ItemHeuristic entry of PendingToAttachItems and scores with that entry's
		/// value.
		/// </summary>
		private static Tuple<double, AbilitySelectedInformation> CheckTHK022(GameBoard gameState, Boss player, Ability ability)
		{
			if (gameState.CurrentGamePhase != GameBoard.GamePhases.BuildPhase_a && gameState.CurrentGamePhase != GameBoard.GamePhases.BuildPhase_b)
				return null;

			var opponents = AIHelper.Instance.GetOpponentsOrdered(gameState, player).Select(p => p.Item1);
			foreach (var hero in gameState.HeroesInTownQueue.Where(h => !h.HasItem).OrderByDescending(h => h.CurrentHealth))
			{
				var luringPlayer = hero.LuredCondition.GetBoss(gameState);
				if (luringPlayer != null && luringPlayer != player && opponents.Contains(luringPlayer))
				{
					var info = AIHelper.Instance.HeroAfterDungeon(gameState, player, hero);
					if (info.Item2 > 0)
					{
						var bestItem = AIHelper.Instance.ItemHeuristic(gameState.PendingToAttachItems, player).FirstOrDefault();
						var scs = new AbilitySelectedInformation(gameState, ability);
						scs.SetSelectedTargets(0, 0, new List<ILogicCard> { hero });
						scs.SetSelectedTargets(0, 1, new List<ILogicCard> { bestItem.Item1 });
						return Tuple.Create(bestItem.Item2, scs);
					}
				}
			}

			return null;
		}


		/// <summary>
		/// Requires no item, not the player's build turn, more than two rooms in hand and at least
		/// one discarded item. Unit 1 gets the first ItemHeuristic entry of AllItems. Unit 0 gets
		/// two hand rooms, buildable first, then by Damage highest first. The score is the item's
		/// heuristic value.
		/// </summary>
		private static Tuple<double, AbilitySelectedInformation> CheckTHK021(GameBoard gameState, Boss player, Ability ability)
		{
			if (!player.HasItem && !gameState.IsPlayerBuildTurn(player) && player.RoomsInHand.Count > 2 && player.DiscardItems.Count > 0)
			{
				var item = AIHelper.Instance.ItemHeuristic(player.AllItems, player).FirstOrDefault();
				var buildRooms = player.RoomsInHand.OrderByDescending(r => player.CanBuildRoom(gameState, r, false)).ThenByDescending(r => r.Damage);
				if (buildRooms.Count() > 2)
				{
					var scs = new AbilitySelectedInformation(gameState, ability);
					scs.SetSelectedTargets(1, 0, new List<ILogicCard> { item.Item1 });
					scs.SetSelectedTargets(0, 0, buildRooms.Take(2));
					return Tuple.Create(item.Item2, scs);
				}
			}

			return null;
		}


		/// <summary>
		/// Outside the build turn, with 3 or more rooms in hand and a non-empty room discard, it
		/// swaps two hand rooms for the best buildable discard room. Discarded rooms go to (0,0),
		/// the picked room to (1,0) and the player to (1,1).
		/// </summary>
		private static Tuple<double, AbilitySelectedInformation> CheckBMA013(GameBoard gameState, Boss player, Ability ability)
		{
			if (!gameState.IsPlayerBuildTurn(player) && player.RoomsInHand.Count >= 3 && gameState.DiscardPileRooms.Count > 0)
			{
				bool ok = false;
				IEnumerable<Room> discard = null;
				var maxInDiscard = gameState.DiscardPileRooms.Where(r => player.CanBuildRoom(gameState, r, true)).OrderByDescending(r => RoomCalculator.CalculateValue(gameState, player, r)).FirstOrDefault();
				if (maxInDiscard == null)
					return null;
				var hand = player.RoomsInHand.Where(r => !player.CanBuildRoom(gameState, r, true));
				// With two or more unbuildable hand rooms, the two lowest-valued of them are
				// discarded without comparing values.
				if (hand.Count() >= 2)
				{
					discard = hand.OrderBy(r => RoomCalculator.CalculateValue(gameState, player, r)).Take(2);
					ok = true;
				}
				else
				{
					// Otherwise the whole hand is sorted by value, lowest first. If the best
					// discard outvalues the second-lowest hand room, the two lowest are discarded.
					// Example: hand values 2, 5 and 9 against a discard valued 6 give 6 > 5, so
					// the rooms valued 2 and 5 go.
					var ordered = player.RoomsInHand.OrderBy(r => RoomCalculator.CalculateValue(gameState, player, r));
					var max2InHand = ordered.Skip(1).Take(1).FirstOrDefault();
					if (RoomCalculator.CalculateValue(gameState, player, maxInDiscard) > RoomCalculator.CalculateValue(gameState, player, max2InHand))
					{
						ok = true;
						discard = ordered.Take(2);
					}
				}
				if (ok)
				{
					var scs = new AbilitySelectedInformation(gameState, ability);
					scs.SetSelectedTargets(0, 0, discard.ToList());
					scs.SetSelectedTargets(1, 0, new List<ILogicCard> { maxInDiscard });
					scs.SetSelectedTargets(1, 1, new List<ILogicCard> { player });
					return Tuple.Create(1.0, scs);
				}
			}

			return null;
		}

		/// <summary>
		/// Spell-battle response. It looks for pending transactions from other players whose owner
		/// is a Spell listing this player among its command targets. For the first such spell, it
		/// discards BMA048 if held, else BMA049, else a playable spell before an unplayable one.
		/// The own spell goes to (0,0) and the pending spell to (1,0).
		/// </summary>
		private static Tuple<double, AbilitySelectedInformation> CheckBMA025(GameBoard gameState, Boss player, Ability ability)
		{
			if (!player.SpellsInHand.Any())
				return null;

			var pendings = gameState.PendingAbilityTransactions.Where(t => t.AbilityOwner is Spell && t.FromPlayer != player).Select(t => t.AbilityOwner as Spell);
			foreach (var pending in pendings)
			{
				if (pending.Ability.GetCommandTargets().Contains(player))
				{
					var spellToDiscard = player.SpellsInHand.Where(s => s.CardNumber == "BMA048").FirstOrDefault();
					if(spellToDiscard == null)
						spellToDiscard = player.SpellsInHand.Where(s => s.CardNumber == "BMA049").FirstOrDefault();
					if (spellToDiscard == null)
						spellToDiscard = player.SpellsInHand.OrderBy(s => !player.CanPlayAbility(gameState, s)).FirstOrDefault();

					if (spellToDiscard != null)
					{
						var scs = new AbilitySelectedInformation(gameState, ability);
						scs.SetSelectedTargets(0, 0, new List<ILogicCard> { spellToDiscard });
						scs.SetSelectedTargets(1, 0, new List<ILogicCard> { pending });
						return Tuple.Create(1.0, scs);
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Declines in Setup, Early and Mid. It takes the first RoomsByWounds entry other than this
		/// room and counts its heroes whose value exceeds twice the size of RemoveFromDungeon for
		/// that room. It fires when the player's positive score entries outnumber them. Example:
		/// RemoveFromDungeon yielding 3 slots sets the bar at 6.
		/// </summary>
		private static Tuple<double, AbilitySelectedInformation> CheckBMA032(GameBoard gameState, Boss player, Ability ability)
		{
			var gamePhase = AIHelper.Instance.GetGamePhase(gameState);
			if (gamePhase == GamePhase.Setup || gamePhase == GamePhase.Early || gamePhase == GamePhase.Mid)
				return null;

			var myScore = AIHelper.Instance.GetScore(gameState, player).Count(s => s.Item2 > 0);
			var target = AIHelper.Instance.RoomsByWounds(gameState, player).Where(r => r.Item1 != ability.AbilityOwner as Room).FirstOrDefault();
			if (target == null)
				return null;
			var woundedHeroes = target.Item2.Count(h => h.Item2 > AIHelper.Instance.RemoveFromDungeon(player.DungeonBuildedSlots, target.Item1).Count() * 2);
			if (myScore > woundedHeroes)
			{
				var scs = new AbilitySelectedInformation(gameState, ability);
				scs.SetSelectedTargets(0, 0, new List<ILogicCard> { target.Item1 });
				scs.SetSelectedTargets(0, 1, new List<ILogicCard> { player });
				return Tuple.Create(1.0, scs);
			}
			return null;

		}

		/// <summary>
		/// Declines in Setup, Early and Mid; otherwise it always targets the player itself.
		/// </summary>
		private static Tuple<double, AbilitySelectedInformation> CheckKSA013(GameBoard gameState, Boss player, Ability ability)
		{
			var gamePhase = AIHelper.Instance.GetGamePhase(gameState);
			if (gamePhase == GamePhase.Setup || gamePhase == GamePhase.Early || gamePhase == GamePhase.Mid)
				return null;

			var scs = new AbilitySelectedInformation(gameState, ability);
			scs.SetSelectedTargets(0, 0, new List<ILogicCard> { player });

			return Tuple.Create(1.0, scs);
		}

		/// <summary>
		/// Only before the ability's effect is applied. It takes the lowest-Damage Advanced room in
		/// hand that CanBuildRoom rejects and pairs it with a random active dungeon room other than
		/// card TPU005. The hand room goes to (0,0) and the dungeon room to (1,0).
		/// </summary>
		private static Tuple<double, AbilitySelectedInformation> CheckTPU001(GameBoard gameState, Boss player, Ability ability)
		{
			if (!ability.IsEffectApplied && player.RoomsInHand.Any())
			{
				var build = player.RoomsInHand.Where(r => r.Check(RoomLevels.Advanced) && !player.CanBuildRoom(gameState, r, false)).OrderBy(r => r.Damage).FirstOrDefault();
				if (build != null)
				{
					var target = RandomProvider.Shuffle(player.DungeonActiveRooms.Where(r => r.CardNumber != "TPU005"), false).FirstOrDefault();

					var scs = new AbilitySelectedInformation(gameState, ability);
					scs.SetSelectedTargets(0, 0, new List<ILogicCard> { build });
					scs.SetSelectedTargets(1, 0, new List<ILogicCard> { target });
					return Tuple.Create(1.0, scs);
				}
			}
			return null;
		}

		/// <summary>
		/// Only before the effect is applied, for the player's own active hero with a projection of
		/// 1 to 6. Ignoring the hero, the player's positive score entries must be at least as many
		/// as those of the first RoomsByWounds room. The hero goes to (0,0) and that room to (1,0).
		/// </summary>
		private static Tuple<double, AbilitySelectedInformation> CheckTPU003(GameBoard gameState, Boss player, Ability ability)
		{
			var hero = gameState.ActiveHero;
			if (!ability.IsEffectApplied && hero != null && player == gameState.GetOwnerPlayer(hero))
			{
				var info = AIHelper.Instance.HeroAfterDungeon(gameState, player, hero);
				if (info.Item2 > 0 && info.Item2 < 7)
				{
					var scoredHeroes = AIHelper.Instance.GetScore(gameState, player).Where(h => h.Item1 != hero);
					var woundedHeroes = AIHelper.Instance.RoomsByWounds(gameState, player, hero).FirstOrDefault();
					if (woundedHeroes != null)
					{
						if (scoredHeroes.Count(h => h.Item2 > 0) >= woundedHeroes.Item2.Where(h => h.Item1 != hero).Count(h => h.Item2 > 0))
						{
							var scs = new AbilitySelectedInformation(gameState, ability);
							scs.SetSelectedTargets(0, 0, new List<ILogicCard> { hero });
							scs.SetSelectedTargets(1, 0, new List<ILogicCard> { woundedHeroes.Item1 });
							return Tuple.Create(1.0, scs);
						}
					}
				}
			}

			return null;
		}


		/// <summary>
		/// Shared by BMA040 and BMA047. For the player's own hero in a room with a HeroAfterDungeon
		/// second value of 1 to 3, it collects TopRoom of every slot DungeonIterator yields after
		/// the first. It targets the first candidate room that also appears there, keeping the
		/// order of rooms because Intersect preserves the first sequence's order.
		/// </summary>
		private static Tuple<double, AbilitySelectedInformation> CheckBMA040And047(GameBoard gameState, Boss player, Ability ability, IEnumerable<ILogicCard> rooms)
		{
			var gamePhase = AIHelper.Instance.GetGamePhase(gameState);
			if (gamePhase == GamePhase.Setup || gamePhase == GamePhase.Early)
				return null;

			var hero = gameState.ActiveHero;
			if (hero != null && hero.CurrentRoom != null && player == gameState.GetOwnerPlayer(hero))
			{
				var info = AIHelper.Instance.HeroAfterDungeon(gameState, player, hero);
				if (info.Item2 > 0 && info.Item2 < 4)
				{
					var usedRooms = AIHelper.Instance.DungeonIterator(player, hero).Skip(1).Select(s => s.TopRoom);
					var wantedRoom = rooms.Intersect(usedRooms).FirstOrDefault();
					if (wantedRoom != null)
					{
						var scs = new AbilitySelectedInformation(gameState, ability);
						scs.SetSelectedTargets(0, 0, new List<ILogicCard> { wantedRoom });
						return Tuple.Create(1.0, scs);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns true when building with the jackpotStash room would lower the player's positive
		/// score count. The current score uses lured heroes plus the entrance queue. The test score
		/// uses the entrance queue plus every town hero whose treasure match with this player's
		/// treasures is not beaten by another player, evaluated with jackpotStash.
		/// </summary>
		private static bool BMA030Logic(GameBoard gameState, Boss player, Room jackpotStash)
		{
			var playerTreasures = player.DungeonTreasures(null, jackpotStash).Union(player.DungeonTreasures(null, jackpotStash));
			var heroesWithTreasures = new List<Hero>(player.EntranceQueue);
			foreach (var hero in gameState.HeroesInTownQueue)
			{
				var treasures = AIHelper.Instance.Treasures(hero, playerTreasures);
				Boss ownerOfMyTreasures = null;
				foreach (var otherPlayer in gameState.Players)
				{
					// Any player with strictly more matching treasures disqualifies the hero; only
					// whether one was found matters, not which.
					if (AIHelper.Instance.Treasures(hero, otherPlayer.DungeonTreasures()).Count() > treasures.Count())
						ownerOfMyTreasures = otherPlayer;
				}

				if (ownerOfMyTreasures == null)
					heroesWithTreasures.Add(hero);
			}
			// The entrance queue is unioned in, so a hero that is both lured and queued counts
			// once.
			var herosInTown = AIHelper.Instance.HerosLured(gameState, player).Union(player.EntranceQueue).Union(player.EntranceQueue);
			var mySore = AIHelper.Instance.GetScore(gameState, player, herosInTown);
			var testScore = AIHelper.Instance.GetScore(gameState, player, heroesWithTreasures, jackpotStash);
			var count1 = mySore.Count(h => h.Item2 > 0);
			var count2 = testScore.Count(h => h.Item2 > 0);
			// Example: 3 positive entries now and 2 in the test give 2 < 3, so the caller plays
			// BMA030.
			return count2 < count1;
		}

		/// <summary>
		/// Fixed priority for spells. val starts at 6 and drops by one for each listed card passed
		/// before a match: KSA013 gives 6, BMA051 5, BMA043 4, BMA046 3 and BMA045 2. An unlisted
		/// spell reaches 1 and is then divided by a random integer from Next(1, 100).
		/// </summary>
		public static double CalculateSpellValue(Spell spell)
		{
			var order = new[] { "KSA013", "BMA051", "BMA043", "BMA046", "BMA045"};
			double val = order.Length + 1;
			foreach (var card in order)
			{
				if (spell.CardNumber == card)
					break;
				val--;
			}

			if (val == 1)
			{
				var random = WaveServices.Random.Next(1, 100);
				val = (double)val / (double)random;
			}
			return val;
		}
		/// <summary>
		/// Starts from a default of 1, but LINQ Intersect returns an empty sequence rather than
		/// null, so the result is InitialHealth minus 40. Example: a hero with InitialHealth 5
		/// yields -35.
		/// </summary>
		public static double CalculateHeroValuetoSteal(Hero hero, Boss boss)
		{
			int extra = 40;
			double valToSteal = 1d;
			var treasures = boss.DungeonTreasures().Intersect(hero.Treasures);
			if (treasures != null)
				valToSteal = hero.InitialHealth - extra;

			return valToSteal;
		}
	}

}
