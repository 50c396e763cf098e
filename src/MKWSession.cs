using System;

namespace telnotia
{
	// Link events of the menu-server connection, raised on the main thread by MKWNetwork.
	public static class MKWSession
	{
		public static Action<int> ActionOnConnectSuccess;
		public static Action<int> ActionOnConnectFail;
		public static Action<int> ActionOnDisconnect;
	}
}
