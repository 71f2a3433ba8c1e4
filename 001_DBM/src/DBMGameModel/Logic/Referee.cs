/*
 * Picks the winner among the board's players, leaving out anyone listed in PreviousDeadPlayers.
 * GetWinner branches on how many of the remaining players are alive and returns null while nobody
 * has won yet. Ties go to the ranking helpers, which score each player as Souls minus Wounds and
 * settle an equal top score by the lowest PlayerId.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DBMGameModel.Logic
{
    public class Referee
    {
        private GameBoard gameBoard;
        /// <summary>
        /// Players left out of every check in GetWinner, alive or not; the list starts empty.
        /// </summary>
        public List<Boss> PreviousDeadPlayers { get; set; }

        public Referee(GameBoard gameBoard)
        {
            this.gameBoard = gameBoard;
            this.PreviousDeadPlayers = new List<Boss>();
        }

        internal Boss GetWinner()
        {
            Boss winner = null;

            // Deferred query, so each Count() and First() below runs it again against the players'
            // current state.
            var alivePlayers = gameBoard.Players.Where(p => p.IsAlive && !PreviousDeadPlayers.Contains(p));

            // With nobody alive, every remaining player is ranked by score so that a winner is
            // still chosen.
            if (alivePlayers.Count() == 0)
            {
                winner = GetWinnerWhenThereAreVariousCandidates(gameBoard.Players.Where(p => !PreviousDeadPlayers.Contains(p)));
            }
            else if (alivePlayers.Count() == 1)
            {
                winner = alivePlayers.First();
            }
            else
            {
                // With two or more alive, only those at or above SOULS_TO_WIN qualify; if none do,
                // winner stays null and play continues.
                var alivePlayersWithSouls = alivePlayers.Where(p => p.Souls >= GameBoard.SOULS_TO_WIN);

                if (alivePlayersWithSouls.Count() == 1)
                {
                    winner = alivePlayersWithSouls.First();
                }
                else if (alivePlayersWithSouls.Count() > 1)
                {
                    winner = this.GetWinnerWhenSomePlayersAlive(alivePlayersWithSouls);
                }
            }

            return winner;
        }

        private Boss GetWinnerWhenSomePlayersAlive(IEnumerable<Boss> alivePlayers)
        {
            Boss winner = null;
            // Also requires Wounds below WOUNDS_TO_DIE; if exactly one player passes both tests
            // that player wins, otherwise every candidate passed in is ranked.
            var playersWhoAchievementDoomRequierement = alivePlayers.Where(p => p.Souls >= GameBoard.SOULS_TO_WIN && p.Wounds < GameBoard.WOUNDS_TO_DIE);
            if (playersWhoAchievementDoomRequierement.Count() == 1)
            {
                winner = playersWhoAchievementDoomRequierement.First();
            }
            else
            {
                winner = GetWinnerWhenThereAreVariousCandidates(alivePlayers);
            }

            return winner;
        }

        private Boss GetWinnerWhenThereAreVariousCandidates(IEnumerable<Boss> list)
        {
            Boss winner = null;

            // Score example: Souls 5 and Wounds 2 score 3, Souls 6 and Wounds 5 score 1, so the
            // first player is ordered ahead.
            var players = list.OrderByDescending(p => p.Souls - p.Wounds);

            // Only the top two are compared; a tie between them sends every player sharing that
            // top score to the PlayerId tiebreak.
            if (ThereisATieInPlayerCalification(players))
            {
                winner = GetLessExperiencePlayerToWin(players);
            }
            else
            {
                winner = players.First();
            }

            return winner;
        }

        private Boss GetLessExperiencePlayerToWin(IOrderedEnumerable<Boss> players)
        {
            var winnersCalification = players.ElementAt(0).Souls - players.ElementAt(0).Wounds;

            // Among the players tied at the top score, the smallest PlayerId wins; for example ids
            // 3 and 1, both scoring 3, give player 1.
            var lowerExpLoser = players.Where(p => p.Souls - p.Wounds == winnersCalification).OrderBy(p => p.PlayerId).First();

            return lowerExpLoser;
        }

        private bool ThereisATieInPlayerCalification(IOrderedEnumerable<Boss> players)
        {
            // Reads the first two positions of the ordering, so it expects at least two players.
            return players.ElementAt(0).Souls - players.ElementAt(0).Wounds == players.ElementAt(1).Souls - players.ElementAt(1).Wounds;
        }
    }
}
