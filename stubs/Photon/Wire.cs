// Stand-in for the Photon realtime client (ExitGames.Client.Photon), written from the game's calls.
// The wire format shared by the client stand-in and the server stand-in (stubs/Servers links this file).
// Frame: int32 length, then kind (byte), code (byte), return code (int16), parameter count (int32) and
// each parameter as key (byte) + tagged value. Values keep their CLR types; enums travel as their underlying type.
namespace PhotonWire
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;

    internal class WireMessage
    {
        public const byte Operation = 1, Response = 2, Event = 3;

        public byte Kind;
        public byte Code;
        public short ReturnCode;
        public Dictionary<byte, object> Parameters = new Dictionary<byte, object>();

        public WireMessage(byte kind, byte code)
        {
            this.Kind = kind;
            this.Code = code;
        }
    }

    // Operation, event, parameter, property and error codes used between client and server.
    internal static class Codes
    {
        // operations
        public const byte OpJoin = 255, OpLeave = 254, OpRaiseEvent = 253, OpSetProperties = 252;
        public const byte OpAuthenticate = 230, OpJoinLobby = 229, OpCreateGame = 227, OpJoinGame = 226;

        // events
        public const byte EvJoin = 255, EvLeave = 254, EvPropertiesChanged = 253, EvGameList = 230, EvGameListUpdate = 229;

        // parameters
        public const byte RoomName = 255, ActorNr = 254, TargetActorNr = 253, Properties = 251, PlayerProperties = 249,
            GameProperties = 248, Data = 245, Code = 244, AppId = 224, GameList = 222, AppVersion = 220,
            CheckUserOnJoin = 232, MasterClientId = 203;

        // well-known room properties (byte keys), the rest are the custom ones (string keys)
        public const byte MaxPlayers = 255, IsVisible = 254, IsOpen = 253, PlayerCount = 252, Removed = 251, PropsListedInLobby = 250;

        // well-known actor property
        public const byte PlayerName = 255;

        // return codes
        public const short Ok = 0, GameIdAlreadyExists = 32766, GameClosed = 32764, GameFull = 32765, GameDoesNotExist = 32758, UserAlreadyJoined = 32746;
    }

    internal static class Wire
    {
        private const byte TNull = 0, TBool = 1, TByte = 2, TShort = 3, TInt = 4, TLong = 5, TFloat = 6, TDouble = 7, TString = 8, THashtable = 9, TArray = 10, TObject = 11;

        private static readonly Type[] Types = { null, typeof(bool), typeof(byte), typeof(short), typeof(int), typeof(long), typeof(float), typeof(double), typeof(string), typeof(Hashtable), typeof(Array), typeof(object) };

        public static void Write(Stream stream, WireMessage message)
        {
            var body = new MemoryStream();
            var writer = new BinaryWriter(body);
            writer.Write(message.Kind);
            writer.Write(message.Code);
            writer.Write(message.ReturnCode);
            writer.Write(message.Parameters.Count);
            foreach (var pair in message.Parameters)
            {
                writer.Write(pair.Key);
                WriteValue(writer, pair.Value);
            }

            writer.Flush();
            var frame = new byte[4 + body.Length];
            BitConverter.GetBytes((int)body.Length).CopyTo(frame, 0);
            body.ToArray().CopyTo(frame, 4);
            lock (stream)
            {
                stream.Write(frame, 0, frame.Length);
                stream.Flush();
            }
        }

        // Returns null at the end of the stream.
        public static WireMessage Read(Stream stream)
        {
            var head = ReadExactly(stream, 4);
            if (head == null)
            {
                return null;
            }

            var body = ReadExactly(stream, BitConverter.ToInt32(head, 0));
            if (body == null)
            {
                return null;
            }

            var reader = new BinaryReader(new MemoryStream(body));
            var message = new WireMessage(reader.ReadByte(), reader.ReadByte());
            message.ReturnCode = reader.ReadInt16();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                byte key = reader.ReadByte();
                message.Parameters[key] = ReadValue(reader);
            }

            return message;
        }

        private static byte[] ReadExactly(Stream stream, int length)
        {
            var buffer = new byte[length];
            int offset = 0;
            while (offset < length)
            {
                int read = stream.Read(buffer, offset, length - offset);
                if (read <= 0)
                {
                    return null;
                }

                offset += read;
            }

            return buffer;
        }

        private static byte TagOf(Type type)
        {
            if (type.IsEnum)
            {
                type = Enum.GetUnderlyingType(type);
            }

            if (type.IsArray)
            {
                return TArray;
            }

            if (typeof(Hashtable).IsAssignableFrom(type))
            {
                return THashtable;
            }

            int tag = Array.IndexOf(Types, type);
            if (tag <= 0 || tag == TArray)
            {
                throw new ArgumentException("Type not supported on the wire: " + type);
            }

            return (byte)tag;
        }

        private static void WriteValue(BinaryWriter writer, object value)
        {
            if (value == null)
            {
                writer.Write(TNull);
                return;
            }

            byte tag = TagOf(value.GetType());
            writer.Write(tag);
            WriteBody(writer, tag, value);
        }

        private static void WriteBody(BinaryWriter writer, byte tag, object value)
        {
            if (value is Enum)
            {
                value = Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()));
            }

            switch (tag)
            {
                case TBool: writer.Write((bool)value); break;
                case TByte: writer.Write((byte)value); break;
                case TShort: writer.Write((short)value); break;
                case TInt: writer.Write((int)value); break;
                case TLong: writer.Write((long)value); break;
                case TFloat: writer.Write((float)value); break;
                case TDouble: writer.Write((double)value); break;
                case TString: writer.Write((string)value); break;
                case TObject: WriteValue(writer, value); break;
                case THashtable:
                    var table = (Hashtable)value;
                    writer.Write(table.Count);
                    foreach (DictionaryEntry entry in table)
                    {
                        WriteValue(writer, entry.Key);
                        WriteValue(writer, entry.Value);
                    }

                    break;
                case TArray:
                    var array = (Array)value;
                    var elementType = array.GetType().GetElementType();
                    byte elementTag = elementType == typeof(object) ? TObject : TagOf(elementType);
                    writer.Write(elementTag);
                    writer.Write(array.Length);
                    foreach (var item in array)
                    {
                        WriteBody(writer, elementTag, item);
                    }

                    break;
            }
        }

        private static object ReadValue(BinaryReader reader)
        {
            return ReadBody(reader, reader.ReadByte());
        }

        private static object ReadBody(BinaryReader reader, byte tag)
        {
            switch (tag)
            {
                case TNull: return null;
                case TBool: return reader.ReadBoolean();
                case TByte: return reader.ReadByte();
                case TShort: return reader.ReadInt16();
                case TInt: return reader.ReadInt32();
                case TLong: return reader.ReadInt64();
                case TFloat: return reader.ReadSingle();
                case TDouble: return reader.ReadDouble();
                case TString: return reader.ReadString();
                case TObject: return ReadValue(reader);
                case THashtable:
                    var table = new Hashtable();
                    int count = reader.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        var key = ReadValue(reader);
                        table[key] = ReadValue(reader);
                    }

                    return table;
                case TArray:
                    byte elementTag = reader.ReadByte();
                    var array = Array.CreateInstance(Types[elementTag], reader.ReadInt32());
                    for (int i = 0; i < array.Length; i++)
                    {
                        array.SetValue(ReadBody(reader, elementTag), i);
                    }

                    return array;
                default:
                    throw new InvalidDataException("Unknown wire tag " + tag);
            }
        }
    }
}
