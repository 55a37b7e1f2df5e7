// Stand-in for Unity's UNET (UnityEngine.Networking, .Match, .Types) and the legacy networking names src still uses.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;

namespace UnityEngine
{
	public enum NetworkDisconnection { LostConnection = 11, Disconnected = 19 }

	public enum NetworkConnectionError
	{
		NoError = 0,
		ConnectionFailed = 15,
		TooManyConnectedPlayers = 18,
		InvalidPassword = 23
	}

	public enum MasterServerEvent
	{
		RegistrationFailedGameName = 0,
		RegistrationFailedGameType = 1,
		RegistrationFailedNoServer = 2,
		RegistrationSucceeded = 3,
		HostListReceived = 4
	}

	// The legacy networking is never started by this game; only its clock and a few calls remain.
	public static class Network
	{
		public static bool isServer;
		public static double time { get { return Time.realtimeSinceStartup; } }
		public static void Disconnect() { }
	}

	public static class MasterServer
	{
		public static void UnregisterHost() { }
	}
}

namespace UnityEngine.Networking.Types
{
	public enum NetworkID : ulong { Invalid = ulong.MaxValue }
	public enum NodeID : ushort { Invalid = 0 }
	public enum SourceID : ulong { Invalid = ulong.MaxValue }
	public enum AppID : ulong { Invalid = ulong.MaxValue }
}

namespace UnityEngine.Networking.Match
{
	public class MatchInfo
	{
		public string address;
		public int port;
		public NetworkID networkId = NetworkID.Invalid;
		public NodeID nodeId = NodeID.Invalid;
	}

	public class MatchInfoSnapshot
	{
		public string name;
		public NetworkID networkId = NetworkID.Invalid;
	}

	public class NetworkMatch : MonoBehaviour
	{
		public delegate void BasicResponseDelegate(bool success, string extendedInfo);
		public delegate void DataResponseDelegate<T>(bool success, string extendedInfo, T responseData);

		public Coroutine CreateMatch(string matchName, uint matchSize, bool matchAdvertise, string matchPassword, string publicClientAddress, string privateClientAddress, int eloScoreForMatch, int requestDomain, DataResponseDelegate<MatchInfo> callback)
		{
			return null;
		}

		public Coroutine ListMatches(int startPageNumber, int resultPageSize, string matchNameFilter, bool filterOutPrivateMatchesFromResults, int eloScoreTarget, int requestDomain, DataResponseDelegate<List<MatchInfoSnapshot>> callback)
		{
			return null;
		}

		public Coroutine JoinMatch(NetworkID netId, string matchPassword, string publicClientAddress, string privateClientAddress, int eloScoreForClient, int requestDomain, DataResponseDelegate<MatchInfo> callback)
		{
			return null;
		}

		public Coroutine DestroyMatch(NetworkID netId, int requestDomain, BasicResponseDelegate callback)
		{
			return null;
		}
	}
}

namespace UnityEngine.Networking
{
	[AttributeUsage(AttributeTargets.Method)]
	public class CommandAttribute : Attribute
	{
		public int channel = 0;
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class ClientRpcAttribute : Attribute
	{
		public int channel = 0;
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class ClientAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Method)]
	public class ServerAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public class SyncVarAttribute : Attribute
	{
		public string hook;
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class NetworkSettingsAttribute : Attribute
	{
		public int channel = 0;
		public float sendInterval = 0.1f;
	}

	public class MsgType
	{
		public const short ObjectDestroy = 1;
		public const short Rpc = 2;
		public const short ObjectSpawn = 3;
		public const short Owner = 4;
		public const short Command = 5;
		public const short LocalClientAuthority = 15;
		public const short Connect = 32;
		public const short Disconnect = 33;
		public const short Ready = 35;
		public const short AddPlayer = 37;
		public const short Scene = 39;
		public const short Highest = 47;
	}

	public struct NetworkInstanceId
	{
		uint value;

		public NetworkInstanceId(uint value) { this.value = value; }

		public static readonly NetworkInstanceId Invalid = new NetworkInstanceId(uint.MaxValue);

		public uint Value { get { return value; } }
		public bool IsEmpty() { return value == 0; }

		public override bool Equals(object obj) { return obj is NetworkInstanceId && ((NetworkInstanceId)obj).value == value; }
		public override int GetHashCode() { return (int)value; }
		public override string ToString() { return value.ToString(); }
		public static bool operator ==(NetworkInstanceId a, NetworkInstanceId b) { return a.value == b.value; }
		public static bool operator !=(NetworkInstanceId a, NetworkInstanceId b) { return a.value != b.value; }
	}

	// Little-endian bytes; strings as a ushort byte count and UTF-8; a message starts with a ushort body length and a short msgType.
	public class NetworkWriter
	{
		byte[] buffer = new byte[64];
		int position;

		public short Position { get { return (short)position; } }

		public byte[] ToArray()
		{
			byte[] bytes = new byte[position];
			Array.Copy(buffer, bytes, position);
			return bytes;
		}

		public void StartMessage(short msgType)
		{
			position = 0;
			Write((short)0);
			Write(msgType);
		}

		public void FinishMessage()
		{
			int size = position - 4;
			buffer[0] = (byte)size;
			buffer[1] = (byte)(size >> 8);
		}

		public void Write(byte value)
		{
			if (position == buffer.Length) Array.Resize(ref buffer, buffer.Length * 2);
			buffer[position++] = value;
		}

		public void Write(bool value) { Write((byte)(value ? 1 : 0)); }
		public void Write(short value) { Write((ushort)value); }

		public void Write(ushort value)
		{
			Write((byte)value);
			Write((byte)(value >> 8));
		}

		public void Write(int value) { Write((uint)value); }

		public void Write(uint value)
		{
			Write((byte)value);
			Write((byte)(value >> 8));
			Write((byte)(value >> 16));
			Write((byte)(value >> 24));
		}

		public void Write(float value) { Write((uint)BitConverter.SingleToInt32Bits(value)); }

		public void Write(double value)
		{
			ulong bits = (ulong)BitConverter.DoubleToInt64Bits(value);
			Write((uint)bits);
			Write((uint)(bits >> 32));
		}

		public void Write(string value)
		{
			if (value == null)
			{
				Write((ushort)0);
				return;
			}
			byte[] bytes = Encoding.UTF8.GetBytes(value);
			if (bytes.Length >= 32768) throw new IndexOutOfRangeException("Serialize(string) too long: " + value.Length);
			Write((ushort)bytes.Length);
			foreach (byte b in bytes) Write(b);
		}

		public void Write(Vector3 value)
		{
			Write(value.x);
			Write(value.y);
			Write(value.z);
		}

		public void Write(Quaternion value)
		{
			Write(value.x);
			Write(value.y);
			Write(value.z);
			Write(value.w);
		}

		public void Write(NetworkInstanceId value) { WritePackedUInt32(value.Value); }

		public void Write(GameObject value)
		{
			NetworkIdentity id = value == null ? null : value.GetComponent<NetworkIdentity>();
			if (value != null && id == null) Debug.LogWarning("NetworkWriter " + value + " has no NetworkIdentity");
			WritePackedUInt32(id == null ? 0 : id.netId.Value);
		}

		// UNET's varint: one byte up to 240, then 2, 3, 4 or 5 bytes.
		public void WritePackedUInt32(uint value)
		{
			if (value <= 240)
			{
				Write((byte)value);
			}
			else if (value <= 2287)
			{
				Write((byte)((value - 240) / 256 + 241));
				Write((byte)((value - 240) % 256));
			}
			else if (value <= 67823)
			{
				Write((byte)249);
				Write((byte)((value - 2288) / 256));
				Write((byte)((value - 2288) % 256));
			}
			else if (value <= 16777215)
			{
				Write((byte)250);
				Write((byte)value);
				Write((byte)(value >> 8));
				Write((byte)(value >> 16));
			}
			else
			{
				Write((byte)251);
				Write(value);
			}
		}
	}

	public class NetworkReader
	{
		byte[] buffer;
		int position;

		public NetworkReader() : this(new byte[0]) { }
		public NetworkReader(byte[] buffer) { this.buffer = buffer; }
		public NetworkReader(NetworkWriter writer) : this(writer.ToArray()) { }

		public uint Position { get { return (uint)position; } }
		public int Length { get { return buffer.Length; } }

		public byte ReadByte()
		{
			if (position >= buffer.Length) throw new IndexOutOfRangeException("NetworkReader:ReadByte out of range at " + position + " of " + buffer.Length);
			return buffer[position++];
		}

		public bool ReadBoolean() { return ReadByte() == 1; }
		public short ReadInt16() { return (short)ReadUInt16(); }
		public ushort ReadUInt16() { return (ushort)(ReadByte() | ReadByte() << 8); }
		public int ReadInt32() { return (int)ReadUInt32(); }
		public uint ReadUInt32() { return (uint)(ReadByte() | ReadByte() << 8 | ReadByte() << 16 | ReadByte() << 24); }
		public float ReadSingle() { return BitConverter.Int32BitsToSingle(ReadInt32()); }

		public double ReadDouble()
		{
			ulong low = ReadUInt32();
			ulong high = ReadUInt32();
			return BitConverter.Int64BitsToDouble((long)(low | high << 32));
		}

		public string ReadString()
		{
			int count = ReadUInt16();
			if (count == 0) return "";
			if (position + count > buffer.Length) throw new IndexOutOfRangeException("ReadString out of range: " + count);
			string value = Encoding.UTF8.GetString(buffer, position, count);
			position += count;
			return value;
		}

		public Vector3 ReadVector3() { return new Vector3(ReadSingle(), ReadSingle(), ReadSingle()); }
		public Quaternion ReadQuaternion() { return new Quaternion(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle()); }
		public NetworkInstanceId ReadNetworkId() { return new NetworkInstanceId(ReadPackedUInt32()); }

		public GameObject ReadGameObject()
		{
			NetworkIdentity id;
			NetworkIdentity.spawned.TryGetValue(ReadPackedUInt32(), out id);
			return id == null ? null : id.gameObject;
		}

		public uint ReadPackedUInt32()
		{
			byte a0 = ReadByte();
			if (a0 <= 240) return a0;
			byte a1 = ReadByte();
			if (a0 <= 248) return 240 + 256 * (uint)(a0 - 241) + a1;
			byte a2 = ReadByte();
			if (a0 == 249) return 2288 + 256 * (uint)a1 + a2;
			byte a3 = ReadByte();
			if (a0 == 250) return (uint)(a1 | a2 << 8 | a3 << 16);
			return (uint)(a1 | a2 << 8 | a3 << 16 | ReadByte() << 24);
		}

		public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
		{
			TMsg msg = new TMsg();
			msg.Deserialize(this);
			return msg;
		}
	}

	public abstract class MessageBase
	{
		public virtual void Serialize(NetworkWriter writer) { }
		public virtual void Deserialize(NetworkReader reader) { }
	}

	public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

	public class NetworkMessage
	{
		public short msgType;
		public NetworkConnection conn;
		public NetworkReader reader;

		public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new() { return reader.ReadMessage<TMsg>(); }
	}

	public class PlayerController
	{
		public short playerControllerId = -1;
		public GameObject gameObject;
	}

	// The transport subclasses this and overrides SendBytes and Disconnect.
	public class NetworkConnection
	{
		public int connectionId = -1;
		public bool isReady;
		public List<PlayerController> playerControllers = new List<PlayerController>();

		public virtual void Disconnect() { isReady = false; }

		public bool Send(short msgType, MessageBase msg)
		{
			NetworkWriter writer = new NetworkWriter();
			writer.StartMessage(msgType);
			msg.Serialize(writer);
			writer.FinishMessage();
			return SendWriter(writer, 0);
		}

		internal bool SendWriter(NetworkWriter writer, int channelId) { return SendBytes(writer.ToArray(), channelId); }
		internal virtual bool SendBytes(byte[] bytes, int channelId) { return false; }
	}

	public class ConnectionConfig
	{
		public byte NetworkDropThreshold = 5;
		public ushort PacketSize = 1440;
	}

	public static class NetworkCRC
	{
		internal static Dictionary<string, int> scripts = new Dictionary<string, int>();
		public static bool scriptCRCCheck = true;

		public static void RegisterBehaviour(string name, int channel) { scripts[name] = channel; }
	}

	public static class NetworkServer
	{
		public static bool active;
		internal static List<NetworkConnection> connections = new List<NetworkConnection>();
		internal static Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
		static uint nextNetId = 1;

		public static void RegisterHandler(short msgType, NetworkMessageDelegate handler) { handlers[msgType] = handler; }

		public static void SendToClient(int connectionId, short msgType, MessageBase msg)
		{
			if (connectionId >= 0 && connectionId < connections.Count && connections[connectionId] != null)
			{
				connections[connectionId].Send(msgType, msg);
				return;
			}
			Debug.LogError("Failed to send message to connection ID '" + connectionId + ", not found in connection list");
		}

		internal static void SendWriterToReady(GameObject contextObj, NetworkWriter writer, int channelId)
		{
			foreach (NetworkConnection conn in connections)
				if (conn != null && conn.isReady) conn.SendWriter(writer, channelId);
		}

		public static void Spawn(GameObject obj)
		{
			NetworkIdentity id = obj.GetComponent<NetworkIdentity>();
			if (id == null)
			{
				Debug.LogError("SpawnObject " + obj + " has no NetworkIdentity. Please add a NetworkIdentity to " + obj);
				return;
			}
			if (id.netId.IsEmpty()) id.id = new NetworkInstanceId(nextNetId++);
			id.serverFlag = true;
			NetworkIdentity.spawned[id.netId.Value] = id;
		}

		public static void Destroy(GameObject obj)
		{
			NetworkIdentity id = obj.GetComponent<NetworkIdentity>();
			if (id != null) NetworkIdentity.spawned.Remove(id.netId.Value);
			Object.Destroy(obj);
		}

		public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
		{
			NetworkIdentity id = player.GetComponent<NetworkIdentity>();
			if (id == null)
			{
				Debug.Log("AddPlayer: playerGameObject has no NetworkIdentity. Please add a NetworkIdentity to " + player);
				return false;
			}
			PlayerController pc = new PlayerController();
			pc.playerControllerId = playerControllerId;
			pc.gameObject = player;
			conn.playerControllers.Add(pc);
			conn.isReady = true;
			id.connectionToClient = conn;
			Spawn(player);
			return true;
		}

		public static void DestroyPlayersForConnection(NetworkConnection conn)
		{
			foreach (PlayerController pc in conn.playerControllers)
				if (pc.gameObject != null) Destroy(pc.gameObject);
			conn.playerControllers.Clear();
		}

		public static void Shutdown()
		{
			active = false;
			connections.Clear();
			handlers.Clear();
		}
	}

	public class NetworkClient
	{
		public static List<NetworkClient> allClients = new List<NetworkClient>();
		public static bool active;
		public NetworkConnection connection;
		internal Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();

		public NetworkClient() { allClients.Add(this); }

		public void RegisterHandler(short msgType, NetworkMessageDelegate handler) { handlers[msgType] = handler; }

		public bool Send(short msgType, MessageBase msg)
		{
			if (connection == null)
			{
				Debug.LogError("NetworkClient Send with no connection");
				return false;
			}
			return connection.Send(msgType, msg);
		}

		internal void Disconnect()
		{
			if (connection == null) return;
			if (ClientScene.readyConnection == connection)
			{
				ClientScene.readyConnection = null;
				ClientScene.ready = false;
			}
			connection.Disconnect();
			connection = null;
		}

		internal void Shutdown()
		{
			allClients.Remove(this);
			if (allClients.Count == 0) active = false;
		}
	}

	public static class ClientScene
	{
		internal static NetworkConnection readyConnection;
		internal static bool ready;

		public static bool Ready(NetworkConnection conn)
		{
			if (ready)
			{
				Debug.LogError("A connection has already been set as ready. There can only be one.");
				return false;
			}
			if (conn == null)
			{
				Debug.LogError("Ready() called with invalid connection object: conn=null");
				return false;
			}
			NetworkWriter writer = new NetworkWriter();
			writer.StartMessage(MsgType.Ready);
			writer.FinishMessage();
			conn.SendWriter(writer, 0);
			ready = true;
			readyConnection = conn;
			conn.isReady = true;
			return true;
		}

		public static bool AddPlayer(NetworkConnection readyConn, short playerControllerId)
		{
			if (readyConn == null) readyConn = readyConnection;
			if (readyConn == null)
			{
				Debug.LogError("Must call AddPlayer() with a connection the first time to become ready.");
				return false;
			}
			NetworkWriter writer = new NetworkWriter();
			writer.StartMessage(MsgType.AddPlayer);
			writer.Write(playerControllerId);
			writer.FinishMessage();
			readyConn.SendWriter(writer, 0);
			return true;
		}
	}

	public sealed class NetworkIdentity : MonoBehaviour
	{
		internal static Dictionary<uint, NetworkIdentity> spawned = new Dictionary<uint, NetworkIdentity>();
		internal NetworkInstanceId id;
		internal bool serverFlag;
		internal bool clientFlag;
		internal bool localPlayerFlag;
		internal bool authorityFlag;
		internal NetworkConnection clientAuthorityOwner;

		public NetworkInstanceId netId { get { return id; } }
		public bool isServer { get { return serverFlag && NetworkServer.active; } }
		public bool isClient { get { return clientFlag; } }
		public bool isLocalPlayer { get { return localPlayerFlag; } }
		public bool hasAuthority { get { return authorityFlag; } }
		public NetworkConnection connectionToClient { get; internal set; }

		public bool AssignClientAuthority(NetworkConnection conn)
		{
			if (!isServer)
			{
				Debug.LogError("AssignClientAuthority can only be call on the server for spawned objects.");
				return false;
			}
			clientAuthorityOwner = conn;
			return true;
		}

		public bool RemoveClientAuthority(NetworkConnection conn)
		{
			if (!isServer || clientAuthorityOwner != conn)
			{
				Debug.LogError("RemoveClientAuthority for " + gameObject + " refused.");
				return false;
			}
			clientAuthorityOwner = null;
			return true;
		}
	}

	[RequireComponent(typeof(NetworkIdentity))]
	public class NetworkBehaviour : MonoBehaviour
	{
		public delegate void CmdDelegate(NetworkBehaviour obj, NetworkReader reader);

		// One table for commands and RPCs, by hash, with the class each was registered for.
		internal static Dictionary<int, CmdDelegate> invokers = new Dictionary<int, CmdDelegate>();
		internal static Dictionary<int, Type> invokerClasses = new Dictionary<int, Type>();

		uint dirtyBits;

		NetworkIdentity view { get { return GetComponent<NetworkIdentity>(); } }

		public bool isServer { get { return view != null && view.isServer; } }
		public bool isClient { get { return view != null && view.isClient; } }
		public bool isLocalPlayer { get { return view != null && view.isLocalPlayer; } }
		public bool hasAuthority { get { return view != null && view.hasAuthority; } }
		public NetworkInstanceId netId { get { return view == null ? new NetworkInstanceId(0) : view.netId; } }
		public NetworkConnection connectionToClient { get { return view == null ? null : view.connectionToClient; } }
		protected uint syncVarDirtyBits { get { return dirtyBits; } }

		public void SetDirtyBit(uint dirtyBit) { dirtyBits |= dirtyBit; }

		protected static void RegisterCommandDelegate(Type invokeClass, int cmdHash, CmdDelegate func) { Register(invokeClass, cmdHash, func); }
		protected static void RegisterRpcDelegate(Type invokeClass, int rpcHash, CmdDelegate func) { Register(invokeClass, rpcHash, func); }

		static void Register(Type invokeClass, int hash, CmdDelegate func)
		{
			if (invokers.ContainsKey(hash)) return;
			invokers[hash] = func;
			invokerClasses[hash] = invokeClass;
		}

		// Runs the delegate registered for hash on target's behaviour of the registered class; the reader is past the netId.
		internal static bool InvokeHandler(int hash, GameObject target, NetworkReader reader)
		{
			CmdDelegate func;
			if (!invokers.TryGetValue(hash, out func)) return false;
			NetworkBehaviour behaviour = target.GetComponent(invokerClasses[hash]) as NetworkBehaviour;
			if (behaviour == null) return false;
			func(behaviour, reader);
			return true;
		}

		protected void SendCommandInternal(NetworkWriter writer, int channelId, string cmdName)
		{
			if (!isLocalPlayer && !hasAuthority)
			{
				Debug.LogWarning("Trying to send command for object without authority.");
				return;
			}
			if (ClientScene.readyConnection == null)
			{
				Debug.LogError("Send command attempted with no client running.");
				return;
			}
			writer.FinishMessage();
			ClientScene.readyConnection.SendWriter(writer, channelId);
		}

		protected void SendRPCInternal(NetworkWriter writer, int channelId, string rpcName)
		{
			if (!isServer)
			{
				Debug.LogWarning("ClientRpc call on un-spawned object");
				return;
			}
			writer.FinishMessage();
			NetworkServer.SendWriterToReady(gameObject, writer, channelId);
		}

		public virtual void OnStartServer() { }
		public virtual void OnStartClient() { }
		public virtual void OnStartLocalPlayer() { }
		public virtual void OnStartAuthority() { }
		public virtual void OnStopAuthority() { }

		public virtual bool OnSerialize(NetworkWriter writer, bool initialState)
		{
			if (!initialState) writer.WritePackedUInt32(0);
			return false;
		}

		public virtual void OnDeserialize(NetworkReader reader, bool initialState)
		{
			if (!initialState) reader.ReadPackedUInt32();
		}
	}

	public class NetworkManager : MonoBehaviour
	{
		public static NetworkManager singleton;

		public GameObject playerPrefab;
		public string onlineScene;
		public bool isNetworkActive;
		public NetworkClient client;
		public NetworkMatch matchMaker;
		public MatchInfo matchInfo;
		public ConnectionConfig connectionConfig = new ConnectionConfig();

		public void StartMatchMaker() { matchMaker = gameObject.AddComponent<NetworkMatch>(); }

		public void StopMatchMaker()
		{
			if (matchMaker != null) Destroy(matchMaker);
			matchMaker = null;
		}

		// The transport starts the server and the local client here.
		internal void StartHost(MatchInfo info)
		{
			singleton = this;
			matchInfo = info;
		}

		// The transport connects to the match's address here.
		internal void StartClient(MatchInfo info)
		{
			singleton = this;
			matchInfo = info;
		}

		public void StopHost()
		{
			StopServer();
			StopClient();
		}

		void StopServer()
		{
			if (!NetworkServer.active) return;
			OnStopServer();
			NetworkServer.Shutdown();
			StopMatchMaker();
			isNetworkActive = false;
		}

		public void StopClient()
		{
			OnStopClient();
			if (client != null)
			{
				client.Disconnect();
				client.Shutdown();
				client = null;
			}
			StopMatchMaker();
			isNetworkActive = false;
		}

		// The transport loads the scene on the server and tells the clients.
		public void ServerChangeScene(string newSceneName) { }

		public virtual void OnMatchCreate(bool success, string extendedInfo, MatchInfo matchInfo)
		{
			if (success) StartHost(matchInfo);
		}

		public virtual void OnMatchJoined(bool success, string extendedInfo, MatchInfo matchInfo)
		{
			if (success) StartClient(matchInfo);
		}

		public virtual void OnStartServer() { }
		public virtual void OnStopServer() { }
		public virtual void OnStartClient(NetworkClient client) { }
		public virtual void OnStopClient() { }
		public virtual void OnServerConnect(NetworkConnection conn) { }
		public virtual void OnServerReady(NetworkConnection conn) { conn.isReady = true; }
		public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId) { }
		public virtual void OnServerSceneChanged(string sceneName) { }
		public virtual void OnClientConnect(NetworkConnection conn) { }
		public virtual void OnClientSceneChanged(NetworkConnection conn) { }
	}
}
