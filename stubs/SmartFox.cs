// Stand-in for the SmartFox client and the game's socket server (not rebuilt): an in-process
// server. The client sends requests, asks for rooms and joins them; what the server answers waits
// in the client's queue until ProcessEvents, as a network reply would. GameServer is the host side.
using System;
using System.Collections.Generic;

namespace Sfs2X
{
	public class Room
	{
		public string map;
		public byte mode;
		public int maxUsers, userCount;
	}

	public class SmartFox
	{
		GameServer server;
		readonly Queue<Action> queue = new Queue<Action>();
		/// <summary>A server message, written "command:value:value...".</summary>
		public event Action<string> OnServerMessage;

		public bool IsConnected { get { return server != null && server.running; } }

		public void Connect(string host, int port)
		{
			GameServer s;
			server = GameServer.all.TryGetValue(host + ":" + port, out s) && s.running ? s : null;
			if (server != null) server.clients.Add(this);
		}

		public void Send(string request) { if (IsConnected) server.Receive(this, request); }

		public List<Room> RoomList { get { return IsConnected ? new List<Room>(server.rooms) : new List<Room>(); } }

		public void JoinRoom(Room room, Action<bool> joined)
		{
			GameServer s = IsConnected ? server : null;
			queue.Enqueue(() => joined(s != null && s.Join(room)));
		}

		public void CreateRoom(string map, byte mode, int maxUsers, Action<bool> joined)
		{
			GameServer s = IsConnected ? server : null;
			queue.Enqueue(() =>
			{
				Room room = new Room { map = map, mode = mode, maxUsers = maxUsers };
				if (s != null) s.rooms.Add(room);
				joined(s != null && s.Join(room));
			});
		}

		public void ProcessEvents()
		{
			while (queue.Count > 0) queue.Dequeue()();
		}

		internal void Deliver(string message) { queue.Enqueue(() => { if (OnServerMessage != null) OnServerMessage(message); }); }
	}

	/// <summary>The server, for the example and the tests.</summary>
	public class GameServer
	{
		internal static Dictionary<string, GameServer> all = new Dictionary<string, GameServer>();
		internal List<SmartFox> clients = new List<SmartFox>();
		internal bool running = true;
		/// <summary>Messages for the player, sent when the client checks its rewards.</summary>
		public List<string> held = new List<string>();
		/// <summary>Every request received, in order.</summary>
		public List<string> requests = new List<string>();
		public List<Room> rooms = new List<Room>();

		public GameServer(string host, int port)
		{
			GameServer old;
			if (all.TryGetValue(host + ":" + port, out old)) old.running = false;
			all[host + ":" + port] = this;
		}

		public void Push(string message) { foreach (SmartFox c in clients) c.Deliver(message); }

		internal void Receive(SmartFox client, string request)
		{
			requests.Add(request);
			if (request == "check_rewards")
			{
				foreach (string m in held) client.Deliver(m);
				held.Clear();
			}
		}

		internal bool Join(Room room)
		{
			if (!rooms.Contains(room) || room.userCount >= room.maxUsers) return false;
			room.userCount++;
			return true;
		}
	}
}
