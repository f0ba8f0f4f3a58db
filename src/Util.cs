using System;

public static class Util
{
	public static long GetUTCUnixTimeSecs()
	{
		return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	}
}
