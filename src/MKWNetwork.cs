/*
 * Wraps a TcpClient so that connecting and reading run on a pool task, while every result reaches
 * handlers through a queue that Update drains. ConnectServer drops any old link, connects, stores
 * the stream and starts Receive, which turns each packet into a dispatcher call. SendData frames
 * the body that StreamBinData holds and writes it under sendLock. A task whose client has since
 * been replaced leaves the shared state alone and does not raise its success or disconnect event.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;
using MNF.Message;

namespace telnotia
{
	// TCP client of the menu server. Connecting and receiving run off the main thread; their
	// results are queued and raised from Update, so handlers run on the main thread.
	public class MKWNetwork : Singleton<MKWNetwork>
	{
		/// <summary>
		/// Keyed by class and event with a body size of 0, compared through NetHead_Equal. A later
		/// SendData with a receiver replaces the earlier receiver for the same key.
		/// </summary>
		public Dictionary<NetHead, NetRecvCallBack> m_dicRecvCallBack = new Dictionary<NetHead, NetRecvCallBack>(new NetHead_Equal());

		private TcpClient client;
		private NetworkStream stream;
		private readonly object sendLock = new object();
		private readonly ConcurrentQueue<Action> mainThread = new ConcurrentQueue<Action>();

		public void ConnectServer(string ip, string port)
		{
			Disconnect();

			TcpClient tcp = new TcpClient();
			client = tcp;
			Task.Run(async () =>
			{
				try
				{
					await tcp.ConnectAsync(ip, int.Parse(port));
				}
				catch (Exception e)
				{
					int code = (e as SocketException)?.ErrorCode ?? -1;
					mainThread.Enqueue(() => MKWSession.ActionOnConnectFail?.Invoke(code));
					return;
				}

				NetworkStream ns = tcp.GetStream();
				lock (sendLock)
				{
					// client differs from tcp when a newer ConnectServer or Disconnect ran in the
					// meantime. This stale connection then stops without setting stream.
					if (client != tcp)
						return;
					stream = ns;
				}
				mainThread.Enqueue(() => MKWSession.ActionOnConnectSuccess?.Invoke(0));
				Receive(tcp, ns);
			});
		}

		void Receive(TcpClient tcp, NetworkStream ns)
		{
			try
			{
				while (true)
				{
					byte[] body;
					NetHead head = NetHead.ReadPacket(ns, out body);
					if (head == null)
						break;
					mainThread.Enqueue(() => MKWMessageDispatcher.ActionReceivePacket?.Invoke(head, new BinaryReader(new MemoryStream(body))));
				}
			}
			catch (Exception)
			{
			}

			lock (sendLock)
			{
				if (client != tcp)
					return;
				stream = null;
			}
			mainThread.Enqueue(() => MKWSession.ActionOnDisconnect?.Invoke(0));
		}

		public bool IsConnected()
		{
			lock (sendLock)
			{
				return stream != null && client != null && client.Connected;
			}
		}

		// Sends one packet whose body is what StreamBinData.WriteStart's writer holds. With a
		// receiver object, the answer of the same class and event goes to its function.
		public void SendData(byte cls, byte evt, GameObject receiver, string func)
		{
			// TakeWritten runs even when there is no stream, so the body is used up and a fresh
			// one is started either way.
			byte[] packet = NetHead.Packet(cls, evt, StreamBinData.TakeWritten());

			if (receiver != null)
			{
				m_dicRecvCallBack[new NetHead(cls, evt, 0)] = new NetRecvCallBack() { m_ObjFunction = receiver, m_Func = func };
			}

			lock (sendLock)
			{
				if (stream == null)
					return;
				try
				{
					stream.Write(packet, 0, packet.Length);
				}
				catch (Exception e)
				{
					Debug.Log("MKWNetwork.SendData> " + e.Message);
				}
			}
		}

		public void Disconnect()
		{
			lock (sendLock)
			{
				if (client != null)
					client.Close();
				client = null;
				stream = null;
			}
		}

		void Update()
		{
			Action action;
			// Keeps dequeuing until the queue is empty, so actions added by other threads during
			// this loop also run in this frame.
			while (mainThread.TryDequeue(out action))
				action();
		}

		void OnDestroy()
		{
			Disconnect();
		}
	}
}
