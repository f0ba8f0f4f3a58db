using UnityEngine;

/// <summary>
/// Logs where a failure was caught.
/// </summary>
public class LogCallback
{
	private static LogCallback m_Instance = null;

	public static LogCallback Instance
	{
		get {
			if(m_Instance == null)
				m_Instance = new LogCallback();
			return m_Instance;
		}
	}

	public void Trace(string where, string message)
	{
		Debug.LogError("Trace " + where + ": " + message);
	}
}
