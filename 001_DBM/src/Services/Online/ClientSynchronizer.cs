/*
 * Runs a two-stage multiplayer checkpoint over the shared online service. In the first stage every
 * in-game player must report reaching the current sync iteration, either as a local send or a
 * network message. Reports that arrive early are kept and matched once the stage starts. When no
 * player is left pending, the client gathers a gameboard hash from each client in the room and
 * compares each one with its own. OnErrorOccurred is raised if at least half of them, rounded up,
 * differ; otherwise the iteration counter advances. Callers must finish one point before calling
 * StartSynchronizationPoint again.
 */
using DBM.Services.Log;
using DBM.Services.PlayerInteraction;
using DBMGameModel.Logic;
using DBMGameModel.Logic.OnlineModels;
using System;
using System.Collections.Generic;
using System.Linq;
using WaveEngine.Framework.Services;

namespace DBM.Services.Online
{
    public class ClientSynchronizer : IDisposable
    {
        /// <summary>
        /// Starts at 0 and only advances when a hash round passes, so it is left unchanged after a
        /// failed round. Outgoing points carry it and incoming points are filtered by it.
        /// </summary>
        private int currentSyncInteration;

        /// <summary>
        /// Players that still owe a sync point for the current iteration, filled from the
        /// prioritized player list at each start.
        /// </summary>
        private List<Boss> pendingSynchronizationPointModels;
        /// <summary>
        /// Latest point per player; may hold points for the current or a later iteration that
        /// arrived before the local start, and stale ones are purged at the next start.
        /// </summary>
        private Dictionary<Boss, SynchronizationPointModel> receivedSynchronizationPointModels;
        /// <summary>
        /// Client ids expected to report a hash in the active round; non-empty only while the hash
        /// stage runs.
        /// </summary>
        private List<string> pendingSynchronizationHashModels;
        /// <summary>
        /// Hashes received so far, including this client's own; network hashes are added even
        /// before the stage starts and then wait here.
        /// </summary>
        private List<SynchronizationHashModel> receivedSynchronizationHashModels;
        private OnlineService onlineService;
        private GameBoard gameboard;

        public event EventHandler OnErrorOccurred;

        /// <summary>
        /// True while either stage is still outstanding.
        /// </summary>
        public bool IsAwaintingSychronizationPoint
        {
            get { return this.pendingSynchronizationPointModels.Any() || this.pendingSynchronizationHashModels.Any(); }
        }

        /// <summary>
        /// Subscribes to the online service events; Dispose must be called to detach them, or the
        /// service keeps calling into this instance.
        /// </summary>
        public ClientSynchronizer(GameBoard gameboard)
        {
            this.gameboard = gameboard;

            this.pendingSynchronizationPointModels = new List<Boss>();
            this.receivedSynchronizationPointModels = new Dictionary<Boss, SynchronizationPointModel>();
            this.pendingSynchronizationHashModels = new List<string>();
            this.receivedSynchronizationHashModels = new List<SynchronizationHashModel>();

            this.onlineService = WaveServices.GetService<OnlineService>();
            this.onlineService.OnSynchronizationPoint += OnlineService_OnSynchronizationPoint;
            this.onlineService.OnSynchronizationHash += OnlineService_OnSynchronizationHash;
        }

        public void Dispose()
        {
            this.onlineService.OnSynchronizationPoint -= OnlineService_OnSynchronizationPoint;
            this.onlineService.OnSynchronizationHash -= OnlineService_OnSynchronizationHash;
        }

        public bool IsAwaitingSyncMessage(Boss player)
        {
            return this.pendingSynchronizationPointModels.Contains(player);
        }

        /// <summary>
        /// Check if this player belong to a synchronization process
        /// </summary>
        /// <param name="player"></param>
        /// <returns></returns>
        public bool IsSyncPointUnlocked(Boss player)
        {
            var currentClientId = this.onlineService.CurrentPlayer.Id;
            
            // Returns true when the player still owes a point, or when no hash round is running;
            // during a hash round, players who already reported are held back.
            return this.IsAwaitingSyncMessage(player) || !this.pendingSynchronizationHashModels.Any();
        }

        /// <summary>
        /// remove this player as participator in actual sync point
        /// </summary>
        /// <param name="bossPlayer"></param>
        public void RemovePlayerFromSynchronization(Boss bossPlayer, string clientId)
        {
            // Drops the player from both stages, then re-evaluates the hash round, because the
            // removal can make the received count equal the pending count.
            this.pendingSynchronizationPointModels.Remove(bossPlayer);
            this.receivedSynchronizationPointModels.Remove(bossPlayer);
            this.pendingSynchronizationHashModels.Remove(clientId);
            this.receivedSynchronizationHashModels.RemoveAll(msg => msg.PhotonClientOwnerId == clientId);

            CheckSynchronizationHashState();
        }

        public void StartSynchronizationPoint()
        {
            // Only the point stage is guarded here; a hash round left over is checked when the
            // hash stage starts.
            if (this.pendingSynchronizationPointModels.Any())
            {
                throw new InvalidOperationException("A previous Synchronization Point must be resolved before a new Synchronization Point can be started.");
            }

            LogService.Instance.LogInfo(LogCategory.Multiplayer, string.Format("Synchronization Point {0} started. Phase: {1}", currentSyncInteration, gameboard.CurrentGamePhase));

            // Walks the dictionary backward by index and drops points from older iterations.
            // Example: at iteration 3, a point tagged 2 is removed and one tagged 3 is kept for
            // matching.
            for (int i = this.receivedSynchronizationPointModels.Count - 1; i >= 0; i--)
            {
                var element = this.receivedSynchronizationPointModels.ElementAt(i);
                var boss = element.Key;
                if (element.Value.SyncInteration < this.currentSyncInteration)
                {
                    this.receivedSynchronizationPointModels.Remove(boss);
                }
            }

            // A copy, so removing reporters never touches the gameboard's own list.
            this.pendingSynchronizationPointModels = new List<Boss>(this.gameboard.InGamePlayersPriorized);
            // Matches points that arrived early; if all players already reported, the hash stage
            // starts right here.
            CheckSynchronizationPointState();
        }

        public void SendSynchronizationPoint(Boss byBoss)
        {
            var synchronizationPointMsg = new SynchronizationPointModel
            {
                ByBoss = byBoss.UniqueID,
                SyncInteration = this.currentSyncInteration,
            };

            this.onlineService.SendSynchronizationPoint(synchronizationPointMsg);

            // The local player is one of the pending players, so its own point is recorded as
            // received too.
            this.receivedSynchronizationPointModels[byBoss] = synchronizationPointMsg;
            CheckSynchronizationPointState();
        }

        private void CheckSynchronizationPointState()
        {
            // Iterates a snapshot because matched entries are removed inside the loop. Only points
            // for the current iteration from still-pending players count. The one that empties the
            // pending list opens the hash round and sends this client's hash.
            foreach (var item in this.receivedSynchronizationPointModels.ToList())
            {
                var boss = item.Key;
                var syncInteration = item.Value.SyncInteration;
                if (this.currentSyncInteration == syncInteration && pendingSynchronizationPointModels.Contains(boss))
                {
                    LogService.Instance.LogInfo(LogCategory.Multiplayer, string.Format("{0} removed from pending Synchronization Point list", boss));
                    this.pendingSynchronizationPointModels.Remove(boss);
                    this.receivedSynchronizationPointModels.Remove(boss);

                    if (!this.pendingSynchronizationPointModels.Any())
                    {
                        this.StartSynchronizationHash();
                        this.SendSynchronizationHash();
                    }
                }
            }
        }

        private void CheckSynchronizationHashState()
        {
            // Evaluates only once a round is active and as many hashes have arrived as clients are
            // expected. Early hashes received before the round began are included in that count.
            if (this.pendingSynchronizationHashModels.Any() && this.receivedSynchronizationHashModels.Count == this.pendingSynchronizationHashModels.Count)
            {
                int invalidHashCounter = 0;

                foreach (var hashItem in this.receivedSynchronizationHashModels)
                {
                    var remoteClient = hashItem.PhotonClientOwnerId;
                    var remoteHash = hashItem.GameboardHash;
                    var localHash = this.gameboard.GetHashString();

                    if (this.pendingSynchronizationHashModels.Contains(remoteClient))
                    {
                        string texto = string.Format("RemoteClient: {0} \t RemoteHash: {1}", remoteClient, remoteHash);

                        if (localHash != remoteHash)
                        {
                            invalidHashCounter++;
                            LogService.Instance.LogError(LogCategory.Multiplayer, "Invalid gameboard hash string detected! " + texto);
                        }
                        else
                        {
                            LogService.Instance.LogInfo(LogCategory.Multiplayer, "Valid gameboard hash! " + texto);
                        }
                    }
                }

                // Failure threshold is half the clients rounded up: 3 clients give ceil(1.5) = 2,
                // so two mismatches fail; 4 clients also need 2; a single client needs 1, which
                // its own matching hash never supplies.
                var clientHalfAmount = System.Math.Ceiling(this.pendingSynchronizationHashModels.Count / 2f);

                if (invalidHashCounter >= clientHalfAmount)
                {
                    this.RaiseErrorOccurred();
                }
                else
                {
                    LogService.Instance.LogInfo(LogCategory.Multiplayer, "Synchronization {0} hash ends!", this.currentSyncInteration);

                    this.currentSyncInteration++;
                }

                // Both lists are cleared on success and on failure, so a new hash round can start
                // later.
                this.pendingSynchronizationHashModels.Clear();
                this.receivedSynchronizationHashModels.Clear();
            }
        }

        private void RaiseErrorOccurred()
        {
            if (this.OnErrorOccurred != null)
            {
                this.OnErrorOccurred(this, EventArgs.Empty);
            }
        }
        

        private void StartSynchronizationHash()
        {
            // Guards against overlapping hash rounds; the pending list is cleared only when a
            // round is evaluated.
            if (this.pendingSynchronizationHashModels.Any())
            {
                throw new InvalidOperationException("A previous Synchronization Hash must be resolved before a new Synchronization Hash can be started.");
            }

            LogService.Instance.LogInfo(LogCategory.Multiplayer, string.Format("Synchronization Hash started. Phase: {0}, LocalHash: {1}", gameboard.CurrentGamePhase, gameboard.GetHashString()));

            IEnumerable<string> players = this.onlineService.GetPlayersInRoom().Select(p => p.Id);
            // Expects a hash from every client id currently in the room, this client's included.
            this.pendingSynchronizationHashModels.AddRange(players);

            // Re-runs the point check; with the pending point list already empty it matches
            // nothing and cannot re-enter this method.
            this.CheckSynchronizationPointState();
        }

        private void SendSynchronizationHash()
        {
            var hashModel = new SynchronizationHashModel
            {
                PhotonClientOwnerId = onlineService.CurrentPlayer.Id,
                GameboardHash = this.gameboard.GetHashString(),
            };

            onlineService.SendSynchronizationHash(hashModel);
            // The own hash is added locally because the round counts this client among the
            // expected senders.
            this.receivedSynchronizationHashModels.Add(hashModel);
            this.CheckSynchronizationHashState();
        }

        private void OnlineService_OnSynchronizationPoint(object sender, SynchronizationPointModel message)
        {
            // Points for past iterations are ignored; points for later ones are stored until that
            // iteration starts. Points from a player who is not alive are also dropped.
            if (message.SyncInteration >= this.currentSyncInteration)
            {
                var playerWhoStartSync = this.gameboard.Players.FirstOrDefault(boss => boss.UniqueID == message.ByBoss);
                if (playerWhoStartSync.IsAlive)
                {
                    LogService.Instance.LogInfo(LogCategory.Multiplayer, "SynchronizationPoint received from " + playerWhoStartSync);
                    this.receivedSynchronizationPointModels[playerWhoStartSync] = message;
                    this.CheckSynchronizationPointState();
                }
            }
        }

        private void OnlineService_OnSynchronizationHash(object sender, SynchronizationHashModel message)
        {
            // Hashes are accepted without any iteration check and are evaluated as soon as the
            // counts line up.
            this.receivedSynchronizationHashModels.Add(message);
            this.CheckSynchronizationHashState();
        }
    }
}
