/*
 * Wraps a Photon load-balancing client over UDP that exchanges the game's events as JSON inside
 * hashtables. The constructor starts a background loop that calls Service every 66 ms, so the
 * connection keeps being pumped even when the main thread stalls, and that loop disconnects once
 * IsSuspended has stayed set for more than MaxSuspendedTime; Dispose ends the loop.
 * SendInternalEvent stamps outgoing events with a rolling order index. OnEvent files incoming
 * events into PendingOrderedReceivedEvents, keyed by sender and index, or into
 * PendingUnorderedReceivedEvents, and other code drains them through these public fields.
 * Connection status changes are passed on through OnConnect, OnDisconnect and OnException.
 */
namespace DBM.Services.Online
{
    using DBM.Factories;
    using DBM.Services.Log;
    using DBMGameModel.Logic.OnlineModels;
    using DBMGameProject.Storage;
    using ExitGames.Client.Photon;
    using ExitGames.Client.Photon.LoadBalancing;
    using ExitGames.Client.Photon.Lite;
    using Newtonsoft.Json;
    using System;
    using System.Collections;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Hashtable = System.Collections.Hashtable;

    public class OnlineClient : LoadBalancingClient, IDisposable
    {
        /// <summary>
        /// Suspended time counted by adding the loop delay on each pass, not by measuring the
        /// clock; any pass where IsSuspended is false resets it to zero.
        /// </summary>
        private TimeSpan currentSuspendedTime;
        /// <summary>
        /// Set only by Dispose; the loop tests it at the top of each pass, so it stops after the
        /// pass in progress finishes.
        /// </summary>
        private bool isDisposed;

        /// <summary>
        /// Received events with no order index, kept in arrival order. OnEvent fills this from
        /// whichever thread calls Service, which is why a concurrent collection is used.
        /// </summary>
        public ConcurrentQueue<EventData> PendingUnorderedReceivedEvents;
        /// <summary>
        /// Received events that carry an order index, keyed by (actorNr - 1) *
        /// MAX_EVENT_ORDER_INDEX + index, so each sender owns its own block of 100 keys. A later
        /// event with the same key replaces the earlier one.
        /// </summary>
        public ConcurrentDictionary<int, EventData> PendingOrderedReceivedEvents;

        private const string APP_ID = "YOUR_PHOTON_APP_ID";
        private const int PHOTON_UPDATE_RATE = 15;

        /// <summary>
        /// Width of each sender's key block in PendingOrderedReceivedEvents and the modulus for
        /// NextEventOrderIndex, so order indices stay in 0..99.
        /// </summary>
        public const int MAX_EVENT_ORDER_INDEX = 100;

        public event EventHandler OnConnect;

        public event EventHandler OnDisconnect;

        public event EventHandler OnException;

        /// <summary>
        /// Order index for the next indexed event; it starts at 1, and after 99 it wraps to 0, not
        /// back to 1.
        /// </summary>
        public int NextEventOrderIndex = 1;

        public bool IsSuspended { get; set; }

        /// <summary>
        /// Built anew on every read; the background loop compares the suspended counter with it.
        /// </summary>
        public TimeSpan MaxSuspendedTime { get { return TimeSpan.FromSeconds(30); } }

        public OnlineClient() : base(ConnectionProtocol.Udp)
        {
            // SendInternalEvent copies this name into PhotonClientOwnerId on every content it
            // sends.
            this.PlayerName = StringFactory.RndWord(24, false);
            this.AppId = APP_ID;
            this.MasterServerAddress = "app-eu.exitgamescloud.com:5055";
            this.AppVersion = Game.CURRENT_PHOTON_VERSION;
            this.IsSuspended = false;

            this.currentSuspendedTime = TimeSpan.Zero;

            this.PendingUnorderedReceivedEvents = new ConcurrentQueue<EventData>();
            this.PendingOrderedReceivedEvents = new ConcurrentDictionary<int, EventData>();

            Task.Factory.StartNew(async () =>
            {
                while (!isDisposed)
                {
                    // Force service call since thread can suspend main thread operation
                    this.Service();
                    int milisecondsDelay = 66;
                    await Task.Delay(milisecondsDelay);

                    if (IsSuspended)
                    {
                        // At 66 ms per pass, the counter first exceeds 30 s after 455 suspended
                        // passes (455 × 66 = 30,030 ms), and the next suspended pass disconnects.
                        // Because only the delay is added, the real time elapsed is longer by the
                        // cost of each Service call.
                        if (currentSuspendedTime > MaxSuspendedTime)
                        {
                            this.Disconnect();
                            // Clearing the flag makes the next pass reset the counter, so a long
                            // suspension disconnects once rather than on every later pass.
                            IsSuspended = false;
                        }
                        else
                        {
                            currentSuspendedTime += TimeSpan.FromMilliseconds(milisecondsDelay);
                        }
                    }
                    else
                    {
                        currentSuspendedTime = TimeSpan.Zero;
                    }
                }
            }, TaskCreationOptions.LongRunning);
        }

        public void Dispose()
        {
            this.isDisposed = true;
        }

        /// <summary>
        /// Builds a hashtable with an optional order index and the JSON of eventContent, raises it
        /// reliably (the true argument) to receiverGroup, and then logs the attempt, but only while
        /// in a room with players. The order index is used up even when the raise fails, because
        /// callResult is only logged.
        /// </summary>
        public void SendInternalEvent(DBMEventCode DBMEventCode, MessageBaseModel eventContent = null, bool useEventOrderIndex = true, ReceiverGroup receiverGroup = ReceiverGroup.Others)
        {
            string eventContentJson = null;

            Hashtable eventHashContent = new Hashtable();
            if (useEventOrderIndex)
            {
                eventHashContent.Add((byte)DBMEventContentCode.EventOrderIndex, NextEventOrderIndex);
                // Advances with wrap-around: 98 becomes 99, then 0, then 1.
                NextEventOrderIndex = (NextEventOrderIndex + 1) % MAX_EVENT_ORDER_INDEX;
            }

            if (eventContent != null)
            {
                // Writes the sender's name into the caller's model before it is serialized, so the
                // caller sees this change.
                eventContent.PhotonClientOwnerId = this.PlayerName;
                eventContentJson = JsonConvert.SerializeObject(eventContent);
                eventHashContent.Add((byte)DBMEventContentCode.Content, eventContentJson);
            }

            RaiseEventOptions raiseEventOptions = RaiseEventOptions.Default;
            raiseEventOptions.Receivers = receiverGroup;

            bool callResult = this.loadBalancingPeer.OpRaiseEvent((byte)DBMEventCode, eventHashContent, true, raiseEventOptions);

            if (this.CurrentRoom != null && this.CurrentRoom.PlayerCount > 0)
            {
                // Looks up the local player's actor number. A default pair with a null Value means
                // no match, which switches the log to its error form with "?" in place of the
                // number.
                KeyValuePair<int, Player> sender = this.CurrentRoom.Players.FirstOrDefault(pair => pair.Value == this.LocalPlayer);
                string userSender = GetPlayerUsername(this.LocalPlayer);

                string finalMessageToLog = eventContent == null ? "empty" : eventContent.ToString();

                if (sender.Value != null)
                {
                    // When useEventOrderIndex is false the index key is missing, the Hashtable
                    // indexer returns null, and that slot of the message prints as empty.
                    LogService.Instance.LogInfo(LogCategory.Multiplayer, string.Format("Sending event {0} [{1}:{2}] {3} -> {4}. Result {5}", userSender, sender.Key, eventHashContent[(byte)DBMEventContentCode.EventOrderIndex], DBMEventCode, finalMessageToLog, callResult));
                }
                else
                {
                    LogService.Instance.LogError(LogCategory.Multiplayer, string.Format("Sending event {0} [?:{1}] {2} -> {3}. Result {4}", userSender, eventHashContent[(byte)DBMEventContentCode.EventOrderIndex], DBMEventCode, finalMessageToLog, callResult));
                }
            }
        }

        /// <summary>
        /// Prefers the USERNAME custom property and falls back to player.Name; a null player gives
        /// "UnknownPlayer". A USERNAME value that is not a string gives null because of the
        /// as-cast.
        /// </summary>
        public string GetPlayerUsername(Player player)
        {
            string userName = "UnknownPlayer";
            if (player != null)
            {
                if (player.CustomProperties != null && player.CustomProperties.ContainsKey(OnlineKeys.USERNAME))
                {
                    userName = player.CustomProperties[OnlineKeys.USERNAME] as string;
                }
                else
                {
                    userName = player.Name;
                }
            }

            return userName;
        }

        /// <summary>
        /// The base class handles the event first. Events whose Data is a hashtable holding an
        /// order index go into the ordered dictionary; every other event, including one whose
        /// payload is not a hashtable, goes into the unordered queue.
        /// </summary>
        public override void OnEvent(EventData photonEvent)
        {
            base.OnEvent(photonEvent);

            Hashtable eventHashContent = photonEvent[(byte)ParameterCode.Data] as Hashtable;
            if (eventHashContent != null && eventHashContent[(byte)DBMEventContentCode.EventOrderIndex] != null)
            {
                // Example: actor 3 sending index 7 gives (3 - 1) * 100 + 7 = 207, while actor 1
                // always falls in 0..99.
                int eventPriority = ((((int)photonEvent[(byte)ParameterCode.ActorNr]) - 1) * MAX_EVENT_ORDER_INDEX) + ((int)eventHashContent[(byte)DBMEventContentCode.EventOrderIndex]);
                this.PendingOrderedReceivedEvents.AddOrUpdate(eventPriority, photonEvent, (k, v) => photonEvent);
            }
            else
            {
                this.PendingUnorderedReceivedEvents.Enqueue(photonEvent);
            }
        }

        /// <summary>
        /// Only the status codes listed below raise events; any other code gets just the base
        /// handling. Handlers run on the thread that called Service, such as the background loop.
        /// </summary>
        public override void OnStatusChanged(StatusCode statusCode)
        {
            base.OnStatusChanged(statusCode);

            switch (statusCode)
            {
                case StatusCode.Connect:
                    LogService.Instance.LogInfo(LogCategory.Multiplayer, string.Format("Conected: Usr:{0}, appID:{1}, server:{2}, appVersion:{3}", this.PlayerName, this.AppId, this.MasterServerAddress, this.AppVersion));

                    if (this.OnConnect != null)
                    {
                        this.OnConnect(this, EventArgs.Empty);
                    }
                    break;
                case StatusCode.Disconnect:
                case StatusCode.TimeoutDisconnect:
                case StatusCode.DisconnectByServer:
                case StatusCode.DisconnectByServerUserLimit:
                case StatusCode.DisconnectByServerLogic:
                    LogService.Instance.LogInfo(LogCategory.Multiplayer, string.Format("Disconnected: Usr:{0}, appID:{1}, server:{2}, appVersion:{3}, statusCode:{4}", this.PlayerName, this.AppId, this.MasterServerAddress, this.AppVersion, statusCode));
                    if (this.OnDisconnect != null)
                    {
                        this.OnDisconnect(this, EventArgs.Empty);
                    }
                    break;
                case StatusCode.ExceptionOnConnect:
                case StatusCode.Exception:
                case StatusCode.ExceptionOnReceive:
                    // Exceptions are logged at info level, the same level as connects.
                    LogService.Instance.LogInfo(LogCategory.Multiplayer, string.Format("Exception ocurred: {0}", statusCode));
                    if (this.OnException != null)
                    {
                        this.OnException(this, EventArgs.Empty);
                    }
                    break;
            }
        }

        public override void OnOperationResponse(OperationResponse operationResponse)
        {
            base.OnOperationResponse(operationResponse);
        }
    }
}
