/*
 * The packet head of the menu protocol, NetSetting.NET_HEAD_SIZE (16) bytes, then the body:
 *   byte 0      class  (HeadClass)
 *   byte 1      event  (HeadEvent)
 *   bytes 2-3   reserved, 0
 *   bytes 4-7   body length in bytes, Int32 little-endian
 *   bytes 8-15  reserved, 0
 * This is the one definition of the layout; the stand-in menu server reads and writes heads through it.
 */
using System;
using System.IO;

namespace telnotia
{
	public class NetHead
	{
		public byte m_Class;
		public byte m_Event;
		public int m_BodySize;

		public NetHead() { }

		public NetHead(byte cls, byte evt, int bodySize)
		{
			m_Class = cls;
			m_Event = evt;
			m_BodySize = bodySize;
		}

		public byte[] ToBytes()
		{
			byte[] head = new byte[NetSetting.NET_HEAD_SIZE];
			head[0] = m_Class;
			head[1] = m_Event;
			BitConverter.TryWriteBytes(new Span<byte>(head, 4, 4), m_BodySize);
			return head;
		}

		public static NetHead FromBytes(byte[] head)
		{
			return new NetHead(head[0], head[1], BitConverter.ToInt32(head, 4));
		}

		// Reads one whole packet (head and body); null when the stream has ended.
		public static NetHead ReadPacket(Stream stream, out byte[] body)
		{
			body = null;
			byte[] head = ReadExactly(stream, NetSetting.NET_HEAD_SIZE);
			if (head == null)
				return null;

			NetHead h = FromBytes(head);
			if (h.m_BodySize < 0)
				throw new IOException("Negative body length " + h.m_BodySize);
			body = ReadExactly(stream, h.m_BodySize);
			return body == null ? null : h;
		}

		public static byte[] Packet(byte cls, byte evt, byte[] body)
		{
			byte[] packet = new byte[NetSetting.NET_HEAD_SIZE + body.Length];
			new NetHead(cls, evt, body.Length).ToBytes().CopyTo(packet, 0);
			body.CopyTo(packet, NetSetting.NET_HEAD_SIZE);
			return packet;
		}

		static byte[] ReadExactly(Stream stream, int count)
		{
			byte[] data = new byte[count];
			int read = 0;
			while (read < count)
			{
				int n = stream.Read(data, read, count - read);
				if (n <= 0)
					return null;
				read += n;
			}
			return data;
		}
	}
}
