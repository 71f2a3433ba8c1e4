using System;
using System.IO;
using System.Linq;
using DBM.Scenes.GamePlay;
using DBM.Scenes.MainMenu;
using DBM.Services.PlayerInteraction;
using WaveEngine.Framework.Services;
using Xunit;

namespace DBM.Tests.Online
{
    [Collection("Engine")]
    public class PassAndPlayTests
    {
        [Fact]
        public void UnpaidMultiplayerNeedsTheFullGameThenTwoHumansPlayPassAndPlayToTheEnd()
        {
            Environment.SetEnvironmentVariable("DBM_STORAGE_DIR", Path.Combine(Path.GetTempPath(), "dbm-pap-" + Guid.NewGuid().ToString("N")));
            var game = new GameInstance();
            try
            {
                game.Tap("MULTIPLAYER"); // unpaid
                game.WaitFor("FULL GAME NEEDED!");
                game.Run("key back", "wait 3");

                game.MarkFullGameBought();
                WaveServices.ScreenContextManager.Push(new ScreenContext(new MultiplayerScene())); // opened by nothing in the game
                game.Tap("PASS AND PLAY");
                game.Tap("ok_bt");
                game.WaitUntil(() => game.Current<GamePlayPaPScene>() != null, 30);
                var board = game.Board;
                Assert.Equal(2, board.GetPlayerInteractions<HumanPlayerInteraction>().Count());
                foreach (var human in board.GetPlayerInteractions<HumanPlayerInteraction>())
                {
                    human.AutoPlayMode = true; // both users play the game's own random moves
                }

                game.Speed = 1000;
                string winner = game.PlayToTheEnd(int.MaxValue, 3600);
                Assert.NotNull(board.Winner);
                Assert.Equal(board.Winner.UIName, winner); // the winner scene shows the board's winner
            }
            finally
            {
                game.Device.Close();
            }
        }
    }
}
