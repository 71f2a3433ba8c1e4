/*
 * String keys for online data, store product IDs, and GameSettings, which holds user preferences,
 * derives a speed factor and pushes audio and screen options into engine services when
 * ApplySettings is called.
 */
using System;
using DBM.Interfaces;
using DBM.Services;
using DBM.Services.Online;
using DBM.Storage;
using WaveEngine.Framework.Services;

namespace DBMGameProject.Storage
{
    public class OnlineKeys
    {
        public OnlineKeys() { }

        /// <summary>
        /// Mutable static fields, so assigning one changes the key for every later use in the
        /// process.
        /// </summary>
        public static string ISBACKER = "IsBacker";
        public static string WINS = "Wins";
        public static string DEFEATS = "Defeats";
        public static string AVATAR = "Avatar";
        public static string USERNAME = "UserName";
        public static string APPID = "AppID";
        public static string SERVERADDRES = "ServerAddres";
        public static string APPVERSION = "AppVersion";
        public static string ISPRIVATE = "IsPrivate";
        public static string EXPANSIONS = "Expansions";
    }

    public class PurchaseId
    {
        public PurchaseId() { }

        public static string MARKETDBMKey = "YOUR_MARKET_LICENSE_KEY";


        public static string MARKETFG = "com.dbm.fullgame";
        public static string MARKETPU = "com.dbm.fullgame1";
        public static string MARKETHH = "com.dbm.fullgame2";
        public static string MARKETTHK = "com.dbm.fullgame3";
        public static string MARKETTPC = "com.dbm.fullgame4";
    }
    
    public class GameSettings
    {
        public DificultyEnum Difficulty { get; set; }
        /// <summary>
        /// Volumes start at 1f and are passed unchanged to AudioService by ApplySettings.
        /// </summary>
        public float MusicVolume { get; set; }
        public float SoundVolume { get; set; }
        public bool FullScreenMode { get; set; }
        public SpeedEnum GameSpeed { get; set; }
        public bool LegendaryEnabled { get; set; }

        [Obsolete]
        public int TotalWins  { get; set; }
        [Obsolete]
        public bool IsFirstGameplay { get; set; }
        [Obsolete]
        public bool IsBacker { get; set; }

        public GameSettings()
        {            
            Difficulty = DificultyEnum.Normal;
            GameSpeed = SpeedEnum.Normal;            
            MusicVolume = 1f;
            SoundVolume = 1f;
            FullScreenMode = true;
            LegendaryEnabled = true;            
        }

        /// <summary>
        /// While the online service reports InGame, the factor is 0.5 regardless of GameSpeed;
        /// otherwise Slow gives 1.5, Normal 1 and Fast 0.5, and any other enum value keeps the 1.0
        /// start.
        /// </summary>
        public float GetSpeed()
        {            
            var onlineService = WaveServices.GetService<OnlineService>();
            float speed= 1.0f;
            // A missing online service is treated as offline, so GameSpeed decides.
            if (onlineService != null && onlineService.ConnectionState == ConnectionStates.InGame)
            {
                speed = 0.5f;
                return speed;
            }

            switch (GameSpeed)
            {
                case SpeedEnum.Slow:
                    speed = 1.5f;
                    break;
                case SpeedEnum.Normal:
                    speed = 1f;
                    break;
                case SpeedEnum.Fast:
                    speed = 0.5f;
                    break;
            }
            return speed;
        }

        /// <summary>
        /// Copies the stored values into the audio and custom services; changing properties alone
        /// has no effect until this runs.
        /// </summary>
        public void ApplySettings()
        {
            AudioService audioService = WaveServices.GetService<AudioService>();
            audioService.MusicVolume = this.MusicVolume;
            audioService.SoundVolume = this.SoundVolume;

            CustomService customService = WaveServices.GetService<CustomService>();
            customService.IsFullScreenActive = this.FullScreenMode;
        }

        /// <summary>
        /// Settings are written only here; ApplySettings and the property setters do not persist.
        /// </summary>
        public void SaveChanges()
        {
            StorageHelper.SafeStorageWrite<GameSettings>(this);            
        }
    }
    
    [Obsolete]
    public class OnlineStorage
    {
        public OnlineStorage() { }

        [Obsolete]
        public string UserName { get; set; }
        [Obsolete]
        public int Avatar { get; set; }
        [Obsolete]
        public int Wins { get; set; }
        [Obsolete]
        public int Defeats { get; set; }
    }  
}
