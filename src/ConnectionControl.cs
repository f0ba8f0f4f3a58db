using UnityEngine;

/// <summary>
/// Connects the socket server's client to the host and port set in the scene.
/// </summary>
public class ConnectionControl : MonoBehaviour
{
	public string host;
	public int port;

	public void SocketConnect()
	{
		SocketServer.smartFox.Connect(host, port);
	}
}
