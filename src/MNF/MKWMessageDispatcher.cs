using System;
using System.IO;
using telnotia;

namespace MNF.Message
{
	// Received packets of the menu-server connection, raised on the main thread by MKWNetwork.
	public static class MKWMessageDispatcher
	{
		public static Action<NetHead, BinaryReader> ActionReceivePacket;
	}
}
