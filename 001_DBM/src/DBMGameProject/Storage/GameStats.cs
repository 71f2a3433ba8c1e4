/*
 * Player statistics and tutorial flags, with a version check that decides whether the tutorial is
 * forced to play again.
 */
using System;
using DBM.Storage;

namespace DBMGameProject.Storage
{
    public class GameStats
    {
        public int OnlineWins { get; set; }
        public int OnlineDefeats { get; set; }
        public int SPWins { get; set; }
        public string UserName { get; set; }
        public int Avatar { get; set; }
        public bool IsFirstGameplay { get; set; }
        public bool TPUTutorialShown { get; set; }
        public bool THKTutorialShown { get; set; }
        public bool IsBacker { get; set; }
        public string CurrentVersion { get; set; }

        public int TotalWins()
        {
            return OnlineWins + SPWins;
        }

        public void SaveToDisk()
        {
            StorageHelper.SafeStorageWrite<GameStats>(this);
        }

        /// <summary>
        /// The stored CurrentVersion ("0.0" when null) is compared with lastTutorialVersion; for
        /// example 1.4 &lt; 1.5 sets IsFirstGameplay. CurrentVersion then becomes currentVersion,
        /// in memory only until SaveToDisk runs.
        /// </summary>
        public void CheckForcePlayTutorial(string currentVersion, string lastTutorialVersion)
        {
            Version atualVersion = new Version(CurrentVersion ?? "0.0");
            // A null or malformed lastTutorialVersion makes the Version constructor throw.
            Version tutorialVersion = new Version(lastTutorialVersion);
            if (atualVersion < tutorialVersion)
            {
                this.IsFirstGameplay = true;
            }
            this.CurrentVersion = currentVersion;
        }
    }
}
