using System.IO;

namespace telnotia
{
	// The body of the next packet: WriteStart begins a new one and gives its writer; SendData takes it.
	public static class StreamBinData
	{
		private static MemoryStream stream = new MemoryStream();
		private static BinaryWriter writer = new BinaryWriter(stream);

		public static BinaryWriter WriteStart()
		{
			stream = new MemoryStream();
			writer = new BinaryWriter(stream);
			return writer;
		}

		public static byte[] TakeWritten()
		{
			writer.Flush();
			byte[] body = stream.ToArray();
			WriteStart();
			return body;
		}
	}
}
