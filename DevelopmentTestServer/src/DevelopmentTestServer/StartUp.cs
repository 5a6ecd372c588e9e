/*
 * Entry point runs on a single-threaded apartment and hands control to StartWithDebugging.
 */
using System;

namespace DevelopmentTestServer
{
	public static class Startup
	{
		[STAThread]
		static void Main()
		{
			PlayerIO.DevelopmentServer.Server.StartWithDebugging();
		}
	}
}
