// Stand-in for Unity's UNET (UnityEngine.Networking, .Match, .Types) with its transport and matchmaker on this machine, and the legacy networking names src still uses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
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

	// The matchmaker: each open match is a file, named by its networkId (the host's port), in the folder VOLLEY_MATCHES names.
	// Its host holds the file open while it runs; a file that no one holds is a match whose host has gone (quit or killed).
	public class NetworkMatch : MonoBehaviour
	{
		public delegate void BasicResponseDelegate(bool success, string extendedInfo);
		public delegate void DataResponseDelegate<T>(bool success, string extendedInfo, T responseData);

		static string Folder
		{
			get
			{
				string dir = Settings.Get("VOLLEY_MATCHES", Path.Combine(Path.GetTempPath(), "volley-matches"));
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		internal static string MatchFile(NetworkID netId) { return Path.Combine(Folder, (ulong)netId + ".match"); }

		internal static FileStream hosted;

		static MatchInfo Info(NetworkID netId) { return new MatchInfo { address = "127.0.0.1", port = (int)netId, networkId = netId }; }

		// Whether its host still holds the file; the file of a host that has gone is deleted.
		static bool Hosted(string file)
		{
			try
			{
				new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.None).Dispose();
			}
			catch (FileNotFoundException) { return false; }
			catch (IOException) { return true; }
			File.Delete(file);
			return false;
		}

		/// <summary>
		/// Unlike Unity's matchmaker, which answers later through its web service and returns a
		/// coroutine, this stub calls the callback before it returns and returns null. It also
		/// ignores the match size, the advertise flag, the password, both addresses, the Elo score
		/// and the request domain.
		/// </summary>
		public Coroutine CreateMatch(string matchName, uint matchSize, bool matchAdvertise, string matchPassword, string publicClientAddress, string privateClientAddress, int eloScoreForMatch, int requestDomain, DataResponseDelegate<MatchInfo> callback)
		{
			MatchInfo info = Info((NetworkID)NetworkManager.Port);
			hosted = new FileStream(MatchFile(info.networkId), FileMode.Create, FileAccess.Write, FileShare.Read);
			hosted.Write(Encoding.UTF8.GetBytes(matchName));
			hosted.Flush();
			callback(true, "", info);
			return null;
		}

		/// <summary>
		/// Unity's matchmaker applies paging, the name filter and the private-match filter. This
		/// stub ignores all three and lists every hosted match in the folder, ordered by file name.
		/// </summary>
		public Coroutine ListMatches(int startPageNumber, int resultPageSize, string matchNameFilter, bool filterOutPrivateMatchesFromResults, int eloScoreTarget, int requestDomain, DataResponseDelegate<List<MatchInfoSnapshot>> callback)
		{
			List<MatchInfoSnapshot> matches;
			try
			{
				matches = Directory.GetFiles(Folder, "*.match").Where(Hosted).OrderBy(f => f)
					.Select(f => new MatchInfoSnapshot { name = File.ReadAllText(f), networkId = (NetworkID)ulong.Parse(Path.GetFileNameWithoutExtension(f)) }).ToList();
			}
			catch (IOException e)
			{
				// A folder that can't be read fails the request, with no list.
				callback(false, e.Message, null);
				return null;
			}
			callback(true, "", matches);
			return null;
		}

		public Coroutine JoinMatch(NetworkID netId, string matchPassword, string publicClientAddress, string privateClientAddress, int eloScoreForClient, int requestDomain, DataResponseDelegate<MatchInfo> callback)
		{
			bool open = Hosted(MatchFile(netId));
			callback(open, open ? "" : "The match is gone", open ? Info(netId) : null);
			return null;
		}

		/// <summary>
		/// This stub deletes the file whoever asks and always reports success, unlike Unity's
		/// service.
		/// </summary>
		public Coroutine DestroyMatch(NetworkID netId, int requestDomain, BasicResponseDelegate callback)
		{
			File.Delete(MatchFile(netId));
			callback(true, "");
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

	public class MsgType
	{
		public const short ObjectDestroy = 1;
		public const short Rpc = 2;
		public const short ObjectSpawn = 3;
		public const short Command = 5;
		public const short LocalPlayerTransform = 6;
		public const short LocalClientAuthority = 15;
		public const short Ready = 35;
		public const short AddPlayer = 37;
		public const short Scene = 39;
	}

	/// <summary>
	/// Unlike Unity's NetworkInstanceId, this one defines no == or != operators. Two ids can be
	/// compared only through Equals or Value.
	/// </summary>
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
	}

	// Little-endian bytes; strings as a ushort byte count and UTF-8; a message starts with a ushort body length and a short msgType.
	public class NetworkWriter
	{
		byte[] buffer = new byte[64];
		int position;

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

		public NetworkReader(byte[] buffer) { this.buffer = buffer; }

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

	// A connection's bytes, over TCP on 127.0.0.1, or straight to its other end for the host's own client. What is sent
	// waits for the frame's poll; what comes is handed on whole message by whole message, to the server's side or the client's.
	internal class Link : NetworkConnection
	{
		internal Socket socket;
		internal Link peer;
		internal bool toServer;
		internal bool closed;
		byte[] outgoing = new byte[0];
		byte[] incoming = new byte[0];

		internal bool Local { get { return peer != null; } }

		internal override bool SendBytes(byte[] bytes, int channelId)
		{
			if (closed) return false;
			outgoing = outgoing.Concat(bytes).ToArray();
			return true;
		}

		public override void Disconnect()
		{
			base.Disconnect();
			closed = true;
			if (socket != null) socket.Close();
		}

		// False when the other end has gone.
		internal bool Poll()
		{
			if (closed) return true;
			if (Local)
			{
				peer.incoming = peer.incoming.Concat(outgoing).ToArray();
				outgoing = new byte[0];
			}
			else
			{
				SocketError error = SocketError.Success;
				if (outgoing.Length > 0)
					outgoing = outgoing.Skip(Math.Max(0, socket.Send(outgoing, 0, outgoing.Length, SocketFlags.None, out error))).ToArray();
				if (error != SocketError.Success && error != SocketError.WouldBlock) return false;
				if (socket.Poll(0, SelectMode.SelectRead))
				{
					byte[] bytes = new byte[Math.Max(1, socket.Available)];
					int count = socket.Receive(bytes, 0, bytes.Length, SocketFlags.None, out error);
					if (count <= 0) return false;
					incoming = incoming.Concat(bytes.Take(count)).ToArray();
				}
			}
			while (!closed && incoming.Length >= 4 && incoming.Length >= 4 + (incoming[0] | incoming[1] << 8))
			{
				int size = 4 + (incoming[0] | incoming[1] << 8);
				NetworkReader reader = new NetworkReader(incoming.Take(size).ToArray());
				incoming = incoming.Skip(size).ToArray();
				reader.ReadUInt16();
				short msgType = reader.ReadInt16();
				if (toServer) NetworkServer.Handle(this, msgType, reader); else ClientScene.Handle(this, msgType, reader);
			}
			return true;
		}
	}

	/// <summary>
	/// Neither field is read anywhere in this stub, unlike Unity, where the connection config
	/// shapes the transport.
	/// </summary>
	public class ConnectionConfig
	{
		public byte NetworkDropThreshold = 5;
		public ushort PacketSize = 1440;
	}

	public static class NetworkCRC
	{
		internal static Dictionary<string, int> scripts = new Dictionary<string, int>();

		public static void RegisterBehaviour(string name, int channel) { scripts[name] = channel; }
	}

	public static class NetworkServer
	{
		public static bool active;
		internal static List<NetworkConnection> connections = new List<NetworkConnection>();
		internal static Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
		internal static TcpListener listener;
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

		internal static void Accept()
		{
			Link conn = new Link { socket = listener.AcceptSocket(), toServer = true, connectionId = connections.Count };
			conn.socket.Blocking = false;
			conn.socket.NoDelay = true;
			connections.Add(conn);
			NetworkManager.singleton.OnServerConnect(conn);
		}

		internal static void Handle(Link conn, short msgType, NetworkReader reader)
		{
			NetworkMessageDelegate handler;
			// A command runs on whichever spawned object its netId names. Unity's server first
			// checks that the sending connection owns that object.
			if (msgType == MsgType.Command) ClientScene.Invoke(reader);
			else if (msgType == MsgType.Ready) NetworkManager.singleton.OnServerReady(conn);
			else if (msgType == MsgType.AddPlayer) NetworkManager.singleton.OnServerAddPlayer(conn, reader.ReadInt16());
			else if (msgType == MsgType.LocalPlayerTransform) ClientScene.Follow(reader);
			else if (handlers.TryGetValue(msgType, out handler)) handler(new NetworkMessage { msgType = msgType, conn = conn, reader = reader });
		}

		// The other processes make the object from the same registered prefab; the host's own client shares the server's.
		static void SendSpawn(NetworkConnection conn, NetworkIdentity id)
		{
			// The spawn message carries no OnSerialize payload, unlike Unity's, which sends each
			// behaviour's initial state.
			if (((Link)conn).Local) return;
			NetworkWriter writer = new NetworkWriter();
			writer.StartMessage(MsgType.ObjectSpawn);
			writer.Write(id.assetId);
			writer.Write(id.netId);
			writer.Write(id.transform.position);
			writer.Write(id.transform.rotation);
			writer.Write(id.connectionToClient == conn);
			writer.Write(id.connectionToClient == conn || id.clientAuthorityOwner == conn);
			writer.FinishMessage();
			conn.SendWriter(writer, 0);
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
			// The server holds the authority over what no client owns; a player's is its owner's.
			id.authorityFlag = id.connectionToClient == null || ((Link)id.connectionToClient).Local;
			id.localPlayerFlag = id.connectionToClient != null && id.authorityFlag;
			NetworkIdentity.spawned[id.netId.Value] = id;
			foreach (NetworkConnection conn in connections)
				if (conn != null && conn.isReady) SendSpawn(conn, id);
			foreach (NetworkBehaviour behaviour in obj.GetComponents<NetworkBehaviour>()) behaviour.OnStartServer();
			if (NetworkClient.active) id.StartClient();
		}

		public static void Destroy(GameObject obj)
		{
			NetworkIdentity id = obj.GetComponent<NetworkIdentity>();
			if (id != null && NetworkIdentity.spawned.Remove(id.netId.Value))
			{
				NetworkWriter writer = new NetworkWriter();
				writer.StartMessage(MsgType.ObjectDestroy);
				writer.Write(id.netId);
				writer.FinishMessage();
				SendWriterToReady(obj, writer, 0);
			}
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
			// A connection that becomes ready is shown what is already spawned.
			if (!conn.isReady)
				foreach (NetworkIdentity shown in NetworkIdentity.spawned.Values) SendSpawn(conn, shown);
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
			if (listener != null) listener.Stop();
			listener = null;
			foreach (NetworkConnection conn in connections)
				if (conn != null) conn.Disconnect();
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

		// A command's or an RPC's bytes: the hash and the netId, then what the game's own code wrote.
		internal static void Invoke(NetworkReader reader)
		{
			int hash = (int)reader.ReadPackedUInt32();
			NetworkIdentity id;
			if (NetworkIdentity.spawned.TryGetValue(reader.ReadPackedUInt32(), out id)) NetworkBehaviour.InvokeHandler(hash, id.gameObject, reader);
		}

		// A player that another process owns takes its owner's transform.
		internal static void Follow(NetworkReader reader)
		{
			NetworkIdentity id;
			if (!NetworkIdentity.spawned.TryGetValue(reader.ReadPackedUInt32(), out id) || id.isLocalPlayer) return;
			id.transform.position = reader.ReadVector3();
			id.transform.rotation = reader.ReadQuaternion();
		}

		internal static void Handle(Link conn, short msgType, NetworkReader reader)
		{
			NetworkIdentity id;
			NetworkMessageDelegate handler;
			if (msgType == MsgType.Rpc) Invoke(reader);
			else if (msgType == MsgType.LocalPlayerTransform) Follow(reader);
			else if (msgType == MsgType.ObjectSpawn)
			{
				string assetId = reader.ReadString();
				NetworkInstanceId netId = reader.ReadNetworkId();
				id = Object.Instantiate(Resources.prefabs[assetId], reader.ReadVector3(), reader.ReadQuaternion()).GetComponent<NetworkIdentity>();
				id.id = netId;
				id.localPlayerFlag = reader.ReadBoolean();
				id.authorityFlag = reader.ReadBoolean();
				NetworkIdentity.spawned[netId.Value] = id;
				id.StartClient();
			}
			else if (msgType == MsgType.ObjectDestroy)
			{
				if (NetworkIdentity.spawned.TryGetValue(reader.ReadPackedUInt32(), out id) && NetworkIdentity.spawned.Remove(id.netId.Value)) Object.Destroy(id.gameObject);
			}
			else if (msgType == MsgType.LocalClientAuthority)
			{
				if (NetworkIdentity.spawned.TryGetValue(reader.ReadPackedUInt32(), out id)) id.SetAuthority(reader.ReadBoolean());
			}
			else if (msgType == MsgType.Scene)
			{
				// The host's own client is already in the server's scene.
				if (!NetworkServer.active) SceneManagement.SceneManager.LoadScene(reader.ReadString());
				NetworkManager.singleton.clientSceneChanged = true;
			}
			else if (NetworkManager.singleton.client.handlers.TryGetValue(msgType, out handler)) handler(new NetworkMessage { msgType = msgType, conn = conn, reader = reader });
		}

		// Spawned objects go with the client that saw them.
		internal static void DestroyAll()
		{
			foreach (NetworkIdentity id in NetworkIdentity.spawned.Values.ToArray())
				if (id != null) Object.Destroy(id.gameObject);
			NetworkIdentity.spawned.Clear();
		}
	}

	public sealed class NetworkIdentity : MonoBehaviour
	{
		internal static Dictionary<uint, NetworkIdentity> spawned = new Dictionary<uint, NetworkIdentity>();
		internal NetworkInstanceId id;
		// The Resources path of the prefab it was made from, which both processes have registered.
		internal string assetId;
		internal bool serverFlag;
		internal bool localPlayerFlag;
		internal bool authorityFlag;
		internal NetworkConnection clientAuthorityOwner;

		public NetworkInstanceId netId { get { return id; } }
		public bool isServer { get { return serverFlag && NetworkServer.active; } }
		public bool isLocalPlayer { get { return localPlayerFlag; } }
		public bool hasAuthority { get { return authorityFlag; } }
		public NetworkConnection connectionToClient { get; internal set; }

		internal void StartClient()
		{
			foreach (NetworkBehaviour behaviour in GetComponents<NetworkBehaviour>())
			{
				behaviour.OnStartClient();
				if (isLocalPlayer) behaviour.OnStartLocalPlayer();
			}
		}

		internal void SetAuthority(bool authority)
		{
			if (authorityFlag == authority) return;
			authorityFlag = authority;
			foreach (NetworkBehaviour behaviour in GetComponents<NetworkBehaviour>())
				if (authority) behaviour.OnStartAuthority(); else behaviour.OnStopAuthority();
		}

		void SendAuthority(NetworkConnection conn, bool authority)
		{
			NetworkWriter writer = new NetworkWriter();
			writer.StartMessage(MsgType.LocalClientAuthority);
			writer.Write(netId);
			writer.Write(authority);
			writer.FinishMessage();
			conn.SendWriter(writer, 0);
		}

		public bool AssignClientAuthority(NetworkConnection conn)
		{
			if (!isServer || clientAuthorityOwner != null)
			{
				Debug.LogError("AssignClientAuthority for " + gameObject + " refused.");
				return false;
			}
			clientAuthorityOwner = conn;
			SetAuthority(false);
			SendAuthority(conn, true);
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
			SendAuthority(conn, false);
			SetAuthority(true);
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

		NetworkIdentity view { get { return GetComponent<NetworkIdentity>(); } }

		public bool isServer { get { return view != null && view.isServer; } }
		public bool isLocalPlayer { get { return view != null && view.isLocalPlayer; } }
		public bool hasAuthority { get { return view != null && view.hasAuthority; } }
		public NetworkInstanceId netId { get { return view == null ? new NetworkInstanceId(0) : view.netId; } }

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
		string serverSceneChanged;
		internal bool clientSceneChanged;
		bool clientConnected;

		// The port the host listens on, on 127.0.0.1.
		internal static int Port { get { return int.Parse(Settings.Get("VOLLEY_PORT", "7777")); } }

		public void StartMatchMaker() { matchMaker = gameObject.AddComponent<NetworkMatch>(); }

		public void StopMatchMaker()
		{
			if (matchMaker != null) Destroy(matchMaker);
			matchMaker = null;
		}

		void Begin(MatchInfo info)
		{
			singleton = this;
			matchInfo = info;
			isNetworkActive = true;
			DontDestroyOnLoad(gameObject);
			foreach (KeyValuePair<string, GameObject> prefab in Resources.prefabs)
			{
				NetworkIdentity id = prefab.Value.GetComponent<NetworkIdentity>();
				if (id != null) id.assetId = prefab.Key;
			}
			Engine.poll = Poll;
		}

		void BeginClient(Link connection)
		{
			client = new NetworkClient { connection = connection };
			NetworkClient.active = true;
			OnStartClient(client);
			clientConnected = true;
		}

		internal void StartHost(MatchInfo info)
		{
			Begin(info);
			NetworkServer.listener = new TcpListener(IPAddress.Loopback, info.port);
			NetworkServer.listener.Start();
			NetworkServer.active = true;
			OnStartServer();
			Link server = new Link { toServer = true, connectionId = 0 };
			server.peer = new Link { peer = server };
			NetworkServer.connections.Add(server);
			BeginClient(server.peer);
			OnServerConnect(server);
		}

		internal void StartClient(MatchInfo info)
		{
			Begin(info);
			Link connection = new Link { socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp) };
			try
			{
				connection.socket.Connect(IPAddress.Loopback, info.port);
			}
			catch (SocketException e)
			{
				OnClientError(connection, (int)e.SocketErrorCode);
				return;
			}
			connection.socket.Blocking = false;
			connection.socket.NoDelay = true;
			BeginClient(connection);
		}

		// Once a frame from the engine's loop: new connections, what finished loading, the local players' transforms, then each link's bytes.
		static void Poll()
		{
			NetworkManager manager = singleton;
			while (NetworkServer.listener != null && NetworkServer.listener.Pending()) NetworkServer.Accept();
			if (manager.serverSceneChanged != null)
			{
				string sceneName = manager.serverSceneChanged;
				manager.serverSceneChanged = null;
				manager.OnServerSceneChanged(sceneName);
			}
			if (manager.client != null && manager.clientConnected)
			{
				manager.clientConnected = false;
				manager.OnClientConnect(manager.client.connection);
			}
			if (manager.client != null && manager.clientSceneChanged)
			{
				manager.clientSceneChanged = false;
				manager.OnClientSceneChanged(manager.client.connection);
			}
			foreach (NetworkIdentity id in NetworkIdentity.spawned.Values.ToArray())
			{
				if (id == null || !id.isLocalPlayer) continue;
				NetworkWriter writer = new NetworkWriter();
				writer.StartMessage(MsgType.LocalPlayerTransform);
				writer.Write(id.netId);
				writer.Write(id.transform.position);
				writer.Write(id.transform.rotation);
				writer.FinishMessage();
				if (NetworkServer.active) NetworkServer.SendWriterToReady(id.gameObject, writer, 0);
				else if (manager.client != null) manager.client.connection.SendWriter(writer, 0);
			}
			foreach (NetworkConnection conn in NetworkServer.connections.ToArray())
				if (!((Link)conn).Poll())
				{
					// The server lets a client that has gone take its players with it.
					conn.Disconnect();
					NetworkServer.DestroyPlayersForConnection(conn);
				}
			if (manager.client != null && !((Link)manager.client.connection).Poll())
			{
				manager.client.connection.Disconnect();
				manager.OnClientError(manager.client.connection, (int)SocketError.ConnectionReset);
			}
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
			// The matchmaker lists a match while its host runs.
			NetworkMatch.hosted.Dispose();
			File.Delete(NetworkMatch.MatchFile(matchInfo.networkId));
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
				ClientScene.DestroyAll();
			}
			StopMatchMaker();
			isNetworkActive = false;
		}

		// The server loads the scene and tells every client, the host's own too; each is not ready until it adds its players there.
		public void ServerChangeScene(string newSceneName)
		{
			// Unity loads the new scene asynchronously. This stub loads it at once and reports
			// OnServerSceneChanged on the next poll.
			SceneManagement.SceneManager.LoadScene(newSceneName);
			serverSceneChanged = newSceneName;
			NetworkWriter writer = new NetworkWriter();
			writer.StartMessage(MsgType.Scene);
			writer.Write(newSceneName);
			writer.FinishMessage();
			foreach (NetworkConnection conn in NetworkServer.connections)
				if (conn != null)
				{
					conn.SendWriter(writer, 0);
					conn.isReady = false;
				}
		}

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
		/// <summary>
		/// Unity's default also calls NetworkServer.SetClientReady, which spawns the server's
		/// objects for that client. This stub only sets the flag.
		/// </summary>
		public virtual void OnServerReady(NetworkConnection conn) { conn.isReady = true; }
		/// <summary>
		/// Unity's default instantiates playerPrefab and adds it for the connection; this stub's
		/// does nothing.
		/// </summary>
		public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId) { }
		public virtual void OnServerSceneChanged(string sceneName) { }
		/// <summary>
		/// Unity's defaults for this and OnClientSceneChanged call ClientScene.Ready and may add a
		/// player; this stub's do nothing.
		/// </summary>
		public virtual void OnClientConnect(NetworkConnection conn) { }
		public virtual void OnClientSceneChanged(NetworkConnection conn) { }
		// A client whose link to the server fails or is lost is told here.
		public virtual void OnClientError(NetworkConnection conn, int errorCode) { }
	}
}
