// Stand-in for the Player.IO development server, a game server that is not to be had here: it only says that it has started.
using System;

namespace PlayerIO.DevelopmentServer
{
	public static class Server
	{
		public static void StartWithDebugging()
		{
			Console.WriteLine("Player.IO development server stand-in started with debugging.");
		}
	}
}
