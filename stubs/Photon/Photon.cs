// Stand-in for the Photon realtime client (ExitGames.Client.Photon), written from the game's calls.
namespace ExitGames.Client.Photon
{
    using System.Collections.Generic;

    public enum ConnectionProtocol
    {
        /// <summary>
        /// Only Udp is defined, unlike the real enum, which also has Tcp and WebSocket.
        /// </summary>
        Udp,
    }

    public enum StatusCode
    {
        Connect,
        Disconnect,
        TimeoutDisconnect,
        DisconnectByServer,
        DisconnectByServerUserLimit,
        DisconnectByServerLogic,
        ExceptionOnConnect,
        Exception,
        ExceptionOnReceive,
    }

    public class EventData
    {
        public byte Code;
        public Dictionary<byte, object> Parameters;

        internal EventData(byte code, Dictionary<byte, object> parameters)
        {
            this.Code = code;
            this.Parameters = parameters;
        }

        public object this[byte key]
        {
            get
            {
                object value;
                this.Parameters.TryGetValue(key, out value);
                return value;
            }
        }
    }

    public class OperationResponse
    {
        internal byte OperationCode;
        internal short ReturnCode;
        internal Dictionary<byte, object> Parameters;

        internal OperationResponse(byte operationCode, short returnCode, Dictionary<byte, object> parameters)
        {
            this.OperationCode = operationCode;
            this.ReturnCode = returnCode;
            this.Parameters = parameters;
        }

        internal object this[byte key]
        {
            get
            {
                object value;
                this.Parameters.TryGetValue(key, out value);
                return value;
            }
        }
    }
}

namespace ExitGames.Client.Photon.Lite
{
    public static class LiteEventCode
    {
        public const byte Join = 255;
        public const byte Leave = 254;
    }

    public enum ReceiverGroup : byte
    {
        Others = 0,
    }
}
