// Stand-in for the Photon realtime client (ExitGames.Client.Photon), written from the game's calls.
namespace ExitGames.Client.Photon.LoadBalancing
{
    using System;
    using System.Collections;
    using System.Collections.Concurrent;
    using System.Net.Sockets;
    using System.Threading;
    using PhotonWire;

    // The connection to the server stand-in: a loopback TCP stream of framed messages (see Wire.cs).
    // A reader thread queues what arrives; LoadBalancingClient.Service() hands it to the callbacks.
    public class LoadBalancingPeer
    {
        internal class Incoming
        {
            public int Generation;
            public WireMessage Message;
            public StatusCode? Status;
        }

        private class Awaited
        {
            public byte Code;
            public WireMessage Response;
            public ManualResetEventSlim Signal = new ManualResetEventSlim();
        }

        private readonly object gate = new object();
        private TcpClient tcp;
        private NetworkStream stream;
        private Awaited awaited;

        internal readonly ConcurrentQueue<Incoming> Queue = new ConcurrentQueue<Incoming>();

        // Bumped on every open and local close; what an older connection queued is dropped.
        internal int Generation { get; private set; }

        internal bool IsConnected { get { return this.stream != null; } }

        internal LoadBalancingPeer()
        {
        }

        /// <summary>
        /// sendReliable and raiseEventOptions are ignored here: the event goes over the one TCP
        /// stream either way, and no receiver group, caching option or target actors are sent with
        /// it.
        /// </summary>
        public bool OpRaiseEvent(byte eventCode, Hashtable customEventContent, bool sendReliable, RaiseEventOptions raiseEventOptions)
        {
            var operation = new WireMessage(WireMessage.Operation, Codes.OpRaiseEvent);
            operation.Parameters[Codes.Code] = eventCode;
            operation.Parameters[Codes.Data] = customEventContent;
            return this.Send(operation);
        }

        internal bool Open(string address)
        {
            int separator = address.LastIndexOf(':');
            var client = new TcpClient();
            client.NoDelay = true;
            int generation;
            lock (this.gate)
            {
                generation = ++this.Generation;
            }

            try
            {
                client.Connect(address.Substring(0, separator), int.Parse(address.Substring(separator + 1)));
            }
            catch (SocketException)
            {
                client.Dispose();
                this.Enqueue(generation, null, StatusCode.ExceptionOnConnect);
                this.Enqueue(generation, null, StatusCode.Disconnect);
                return false;
            }

            var openedStream = client.GetStream();
            lock (this.gate)
            {
                this.tcp = client;
                this.stream = openedStream;
            }

            this.Enqueue(generation, null, StatusCode.Connect);
            var reader = new Thread(() => this.ReadLoop(openedStream, generation));
            reader.IsBackground = true;
            reader.Start();
            return true;
        }

        internal void Close()
        {
            lock (this.gate)
            {
                this.Generation++;
                this.stream = null;
                if (this.tcp != null)
                {
                    this.tcp.Dispose();
                    this.tcp = null;
                }

                if (this.awaited != null)
                {
                    this.awaited.Signal.Set();
                }
            }
        }

        internal bool Send(WireMessage message)
        {
            var current = this.stream;
            if (current == null)
            {
                return false;
            }

            // The message is written to the socket at once, while a real Photon peer queues the
            // operation and sends it on a later Service() call.
            try
            {
                Wire.Write(current, message);
                return true;
            }
            catch (Exception exception) when (exception is System.IO.IOException || exception is ObjectDisposedException)
            {
                return false;
            }
        }

        // Sends an operation and blocks until its response has arrived (null if none came).
        internal WireMessage SendAndWait(WireMessage operation, TimeSpan timeout)
        {
            var waiting = new Awaited { Code = operation.Code };
            lock (this.gate)
            {
                this.awaited = waiting;
            }

            if (this.Send(operation))
            {
                waiting.Signal.Wait(timeout);
            }

            lock (this.gate)
            {
                this.awaited = null;
                return waiting.Response;
            }
        }

        private void ReadLoop(NetworkStream source, int generation)
        {
            try
            {
                WireMessage message;
                while ((message = Wire.Read(source)) != null)
                {
                    this.Enqueue(generation, message, null);
                    lock (this.gate)
                    {
                        if (message.Kind == WireMessage.Response && this.awaited != null && this.awaited.Code == message.Code && generation == this.Generation)
                        {
                            this.awaited.Response = message;
                            this.awaited.Signal.Set();
                        }
                    }
                }
            }
            catch (Exception exception) when (exception is System.IO.IOException || exception is ObjectDisposedException)
            {
            }

            lock (this.gate)
            {
                if (generation != this.Generation)
                {
                    return; // closed here, not by the server
                }

                this.stream = null;
                this.tcp.Dispose();
                this.tcp = null;
                if (this.awaited != null)
                {
                    this.awaited.Signal.Set();
                }
            }

            this.Enqueue(generation, null, StatusCode.DisconnectByServer);
        }

        internal void Enqueue(int generation, WireMessage message, StatusCode? status)
        {
            this.Queue.Enqueue(new Incoming { Generation = generation, Message = message, Status = status });
        }
    }
}
