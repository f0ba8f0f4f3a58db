using System;
using UnityEngine;
using Sfs2X;

/// <summary>
/// Holds the client of the game's socket server across scenes, hands on the server's replies each
/// frame, and searches and creates game rooms.
/// </summary>
public class SocketServer : MonoBehaviour
{
	public static SmartFox smartFox = new SmartFox();
	public event Action<bool> OnGameFinded;
	public event Action<bool> OnJoinedToGame;
	public int maxPlayers = 8;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	void Update()
	{
		smartFox.ProcessEvents();
	}

	/// <summary>
	/// Joins a room of that map and mode that has room; OnGameFinded(false) when there is none.
	/// </summary>
	public void FindGameRoom(SniperArena.GameNames map, byte mode)
	{
		Room room = smartFox.RoomList.Find(r => r.map == map.ToString() && r.mode == mode && r.userCount < r.maxUsers);
		if(room == null)
		{
			OnGameFinded?.Invoke(false);
			return;
		}
		OnGameFinded?.Invoke(true);
		smartFox.JoinRoom(room, OnJoined);
	}

	public void CreateGameRoom(SniperArena.GameNames map, byte mode)
	{
		smartFox.CreateRoom(map.ToString(), mode, maxPlayers, OnJoined);
	}

	void OnJoined(bool isSuccess)
	{
		OnJoinedToGame?.Invoke(isSuccess);
	}
}
