// Stand-in for the Facebook SDK (a sign-in and sharing service, not rebuilt): the one share call,
// recording what was shared.
using System.Collections.Generic;

namespace Facebook.Unity
{
	public static class FB
	{
		public static readonly List<string> shared = new List<string>();
		public static void ShareLink(string contentTitle) { shared.Add(contentTitle); }
	}
}
