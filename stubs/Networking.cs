// Stand-in for UNET (UnityEngine.Networking) as an in-process loopback: writers and readers
// really pack bytes, a client copy's command reaches the server copy with the same netId, and
// each frame dirty server copies are serialized into their client copies.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine.Networking
{
    [AttributeUsage(AttributeTargets.Field)] public class SyncVarAttribute : Attribute { public string hook; }
    [AttributeUsage(AttributeTargets.Method)] public class CommandAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ClientAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ClientCallbackAttribute : Attribute { }

    public struct NetworkInstanceId
    {
        public uint Value;
        public NetworkInstanceId(uint value) { Value = value; }
        public override string ToString() => Value.ToString();
    }

    public static class NetworkServer
    {
        public static bool active;
        public static bool localClientActive;
    }

    public static class NetworkClient
    {
        public static bool active;
    }

    public static class NetworkCRC
    {
        /// <summary>
        /// Empty here; UNET's records the script's name and channel count so client and server
        /// scripts can be checked against each other.
        /// </summary>
        public static void RegisterBehaviour(string name, int channel) { }
    }

    public class NetworkIdentity : MonoBehaviour
    {
        public NetworkInstanceId netId;
        public bool isServer, isClient, isLocalPlayer;

        /// <summary>
        /// The host marks this copy. A client copy that is not the server gets the server copy's
        /// full state; a local player's behaviours get OnStartLocalPlayer.
        /// </summary>
        public void Spawn(uint id, bool server, bool client, bool localPlayer)
        {
            netId = new NetworkInstanceId(id);
            isServer = server;
            isClient = client;
            isLocalPlayer = localPlayer;
            NetworkIdentity source = NetworkLoopback.ServerCopy(netId);
            if (client && !server && source != null)
            {
                var mine = GetComponents<NetworkBehaviour>();
                var theirs = source.GetComponents<NetworkBehaviour>();
                for (int i = 0; i < mine.Length; i++)
                {
                    NetworkWriter w = new NetworkWriter();
                    theirs[i].OnSerialize(w, true);
                    mine[i].OnDeserialize(new NetworkReader(w.ToArray()), true);
                }
            }
            if (localPlayer)
                foreach (NetworkBehaviour b in GetComponents<NetworkBehaviour>()) b.OnStartLocalPlayer();
        }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public delegate void CmdDelegate(NetworkBehaviour obj, NetworkReader reader);

        public uint syncVarDirtyBits { get; private set; }
        protected bool syncVarHookGuard;

        NetworkIdentity Identity => GetComponent<NetworkIdentity>();
        public bool isServer => Identity.isServer;
        public bool isClient => Identity.isClient;
        public bool isLocalPlayer => Identity.isLocalPlayer;

        protected void SetSyncVar<T>(T value, ref T fieldValue, uint dirtyBit)
        {
            if (Equals(value, fieldValue)) return;
            fieldValue = value;
            syncVarDirtyBits |= dirtyBit;
        }

        public void ClearAllDirtyBits() => syncVarDirtyBits = 0;

        protected static void RegisterCommandDelegate(Type invokeClass, int cmdHash, CmdDelegate func) =>
            NetworkLoopback.Commands[cmdHash] = (invokeClass, func);

        /// <summary>
        /// channelId and cmdName are ignored, and the command runs on the server copy at once with
        /// no authority check; UNET sends it over that channel and sends nothing for an object the
        /// client has no authority over.
        /// </summary>
        protected void SendCommandInternal(NetworkWriter writer, int channelId, string cmdName) =>
            NetworkLoopback.Deliver(writer.ToArray());

        public virtual bool OnSerialize(NetworkWriter writer, bool initialState) => false;
        public virtual void OnDeserialize(NetworkReader reader, bool initialState) { }
        public virtual void OnStartLocalPlayer() { }
    }

    public class NetworkAnimator : NetworkBehaviour
    {
        public Animator animator;
        readonly HashSet<int> autoSend = new HashSet<int>();

        /// <summary>
        /// Only records the index; nothing is sent, while UNET keeps the chosen animator parameters
        /// in sync on other clients.
        /// </summary>
        public void SetParameterAutoSend(int index, bool value)
        {
            if (value) autoSend.Add(index); else autoSend.Remove(index);
        }
    }

    internal static class NetworkLoopback
    {
        public static readonly Dictionary<int, (Type type, NetworkBehaviour.CmdDelegate invoke)> Commands = new Dictionary<int, (Type, NetworkBehaviour.CmdDelegate)>();

        static NetworkLoopback() => PlayerLoop.FrameEnded += Sync;

        static IEnumerable<NetworkIdentity> Identities() =>
            Scene.Objects.ToArray().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<NetworkIdentity>()).Where(i => i != null);

        public static NetworkIdentity ServerCopy(NetworkInstanceId id) => Identities().FirstOrDefault(i => i.isServer && i.netId.Value == id.Value);

        /// <summary>Reads the command's header and hands it to the server copy with that netId.</summary>
        public static void Deliver(byte[] message)
        {
            NetworkReader reader = new NetworkReader(message);
            reader.ReadInt16();
            reader.ReadInt16();
            int cmdHash = (int)reader.ReadPackedUInt32();
            NetworkIdentity target = ServerCopy(reader.ReadNetworkId());
            if (target == null || !Commands.TryGetValue(cmdHash, out var cmd)) { Debug.LogError("Command " + cmdHash + " found no server copy."); return; }
            NetworkBehaviour behaviour = target.GetComponents<NetworkBehaviour>().First(b => cmd.type.IsInstanceOfType(b));
            cmd.invoke(behaviour, reader);
        }

        /// <summary>
        /// Runs at every frame end, while UNET sends a script's changes at its send interval, a
        /// tenth of a second by default.
        /// </summary>
        static void Sync()
        {
            foreach (NetworkIdentity server in Identities().Where(i => i.isServer).ToArray())
            {
                NetworkBehaviour[] behaviours = server.GetComponents<NetworkBehaviour>();
                for (int n = 0; n < behaviours.Length; n++)
                {
                    if (behaviours[n].syncVarDirtyBits == 0) continue;
                    NetworkWriter w = new NetworkWriter();
                    behaviours[n].OnSerialize(w, false);
                    behaviours[n].ClearAllDirtyBits();
                    foreach (NetworkIdentity client in Identities().Where(i => i.isClient && !i.isServer && i.netId.Value == server.netId.Value))
                        client.GetComponents<NetworkBehaviour>()[n].OnDeserialize(new NetworkReader(w.ToArray()), false);
                }
            }
        }
    }

    public class NetworkWriter
    {
        readonly MemoryStream stream = new MemoryStream();
        readonly BinaryWriter writer;

        public NetworkWriter() { writer = new BinaryWriter(stream); }

        public void Write(short value) => writer.Write(value);
        public void Write(float value) => writer.Write(value);
        public void Write(NetworkInstanceId value) => WritePackedUInt32(value.Value);
        public void Write(Vector3 value) { writer.Write(value.x); writer.Write(value.y); writer.Write(value.z); }

        public void Write(string value)
        {
            // Null goes out as an empty string, as in UNET, but UNET also throws for a string over
            // 32 KB, which is not checked here.
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
            writer.Write((ushort)bytes.Length);
            writer.Write(bytes);
        }

        /// <summary>Seven bits a byte, the high bit set while more follow.</summary>
        public void WritePackedUInt32(uint value)
        {
            // UNET packs differently, with values up to 240 in one byte, so these bytes differ
            // from UNET's and only this stub's reader reads them.
            do
            {
                byte b = (byte)(value & 0x7F);
                value >>= 7;
                writer.Write(value != 0 ? (byte)(b | 0x80) : b);
            } while (value != 0);
        }

        public byte[] ToArray() { writer.Flush(); return stream.ToArray(); }
    }

    public class NetworkReader
    {
        readonly BinaryReader reader;

        public NetworkReader(byte[] buffer) { reader = new BinaryReader(new MemoryStream(buffer)); }

        public short ReadInt16() => reader.ReadInt16();
        public NetworkInstanceId ReadNetworkId() => new NetworkInstanceId(ReadPackedUInt32());
        public Vector3 ReadVector3() => new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
        public string ReadString() => Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadUInt16()));

        public uint ReadPackedUInt32()
        {
            uint value = 0;
            for (int shift = 0; ; shift += 7)
            {
                byte b = reader.ReadByte();
                value |= (uint)(b & 0x7F) << shift;
                if ((b & 0x80) == 0) return value;
            }
        }
    }
}
