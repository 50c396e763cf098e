/*
 * Client side of the menu protocol, carried over MKWNetwork. Awake subscribes to the
 * MKWMessageDispatcher and MKWSession events. Each received packet takes one of three paths: it
 * gets the 0xFF/0xFE answer, it goes to a registered SendMessage callback, or it is routed by
 * class and event to a Recv_ handler. Send_ methods write an optional string payload and then send
 * one SOCK_MENU packet. Connection state lives in connectSuccess, needToRetryLogin and a
 * last-answer timestamp, which UXServerControl polls to reconnect or to resend the login.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.IO;

using System.Net.NetworkInformation;

using UnityEngine;
using MNF.Message;

namespace telnotia
{
	public class TCPAPI : Singleton<TCPAPI>
	{
		/// <summary>
		/// Last user id passed to Send_MENU_LOGIN. The parameterless overload resends it, so it
		/// sends an empty id if no login was made yet.
		/// </summary>
		private string m_szUSERID = "";

		//Sending Packet Check (Test)
		private float m_fSendCheck = 0f;

		//Connect To Click function write time, Server Check.
		private DateTime m_dtConnectionTest;

		/// <summary>
		/// Set true by the connect-success handler; the fail and disconnect handlers only log and
		/// leave it unchanged.
		/// </summary>
		public bool connectSuccess
		{
			get;
			set;
		}
		/// <summary>
		/// Set by Recv_MENU_LOGIN: false on result 0, true on any other result.
		/// </summary>
		public bool needToRetryLogin
		{
			get;
			set;
		}


		public void Awake()
		{
			connectSuccess = false;
			needToRetryLogin = false;
			MKWMessageDispatcher.ActionReceivePacket += OnMKWReceivePacket;
			MKWSession.ActionOnConnectSuccess += OnMKWConnectSuccess;
			MKWSession.ActionOnConnectFail += OnMKWConnectFail;
			MKWSession.ActionOnDisconnect += OnMKWConnectDisconnect;
		}

		public void Init(string ip, int port)
		{
			ConnectServer(ip, port);
		}

		public System.Net.IPAddress GetIP(string serverIP)
		{
			System.Net.IPAddress ipAddress = null;
			// Dns.GetHostEntry blocks while it resolves. The loop keeps the last IPv4 address
			// found, so the result is null when the host has only IPv6 addresses.
			IPAddress[] addresses = Dns.GetHostEntry(serverIP).AddressList;
			foreach (IPAddress addr in addresses)
			{
				if (addr.AddressFamily == AddressFamily.InterNetwork)
				{
					ipAddress = addr;
				}
			}
			return ipAddress;

		}


		void Update()
		{
			m_fSendCheck += Time.deltaTime;
		}

		/// <summary>
		/// Update adds frame time to m_fSendCheck; this returns true, and resets the sum, only once
		/// at least 0.5 s has built up. After frames totalling 0.6 s it returns true, and a call
		/// right after returns false.
		/// </summary>
		private bool IsSendEnable()
		{
			if (m_fSendCheck < 0.5f)
				return false;
			m_fSendCheck = 0f;
			return true;
		}

		public void InitConnectTest()
		{
			m_dtConnectionTest = DateTime.Now;
		}

		/// <summary>
		/// True only while the network layer reports a link and the timestamp, set by
		/// InitConnectTest and by each 0xFF/0xFE packet, is recent. A gap of 3 min 10 s gives
		/// TotalMinutes 3.17 and returns false; a gap of 2 min 59 s still passes.
		/// </summary>
		public bool IsConnected()
		{
			if (!Singleton<MKWNetwork>.Instance.IsConnected())
				return false;

			TimeSpan ts = DateTime.Now - m_dtConnectionTest;
			if (ts.TotalMinutes >= 3)
				return false;

			return true;
		}

		public void OnMKWReceivePacket(NetHead head, BinaryReader br)
		{
			// This class and event pair is handled before any callback lookup. It is answered with
			// 0xFF/0xFD, refreshes the timestamp that IsConnected checks, and triggers a
			// MENU_TICK.
			if (head.m_Class == 0xFF && head.m_Event == 0xFE)
			{
				StreamBinData.WriteStart();
				Singleton<MKWNetwork>.Instance.SendData(0xFF, 0xFD, null, "");

				//Connect, Recv 성공시간 Update
				this.m_dtConnectionTest = DateTime.Now;
				Send_MENU_TICK();
				return;
			}

			NetRecvCallBack call;
			// A callback registered for this exact head gets the reader through SendMessage. An
			// entry without a target object falls through to the default routing.
			if (Singleton<MKWNetwork>.Instance.m_dicRecvCallBack.TryGetValue(head, out call))
			{
				if (call.m_ObjFunction != null)
				{
					call.m_ObjFunction.SendMessage(call.m_Func, br, SendMessageOptions.DontRequireReceiver);
					return;
				}
			}

			NetRecv_Data recv_data = new NetRecv_Data();
			recv_data.m_Head = head;
			recv_data.m_Data = br;
			OnPrcNetRecvPacket(recv_data);
		}

		#region *** Control ***
		public void ConnectServer(string szIP, int nPort)
		{
            Singleton<MKWNetwork>.Instance.ConnectServer(szIP, nPort.ToString());
		}

		public void OnMKWConnectSuccess(int nRet)
		{
			Debug.Log("OnMKWConnectSuccess : " + nRet);
			connectSuccess = true;
		}

		public void OnMKWConnectFail(int nRet)
		{
			Debug.Log("OnMKWConnectFail : " + nRet);
		}

		public void OnMKWConnectDisconnect(int nRet)
		{
			Debug.LogError("OnMKWConnectDisconnect : " + nRet);
		}


		public void DisConnectServer()
		{
			Singleton<MKWNetwork>.Instance.Disconnect();
		}

		#endregion
		public void OnPrcNetRecvPacket(NetRecv_Data recv_data)
		{

			// Only SOCK_MENU is routed. An unmatched menu event is dropped silently, and any other
			// class is logged as an error.
			if (recv_data.m_Head.m_Class == HeadClass.SOCK_MENU)
			{
				if (recv_data.m_Head.m_Event == HeadEvent.MENU_LOGIN)
				{
					Recv_MENU_LOGIN(recv_data.m_Data);
					return;
				}
				else if (recv_data.m_Head.m_Event == HeadEvent.MENU_TICK)
				{
					Recv_MENU_TICK(recv_data.m_Data);
					return;
				}
				else if (recv_data.m_Head.m_Event == HeadEvent.MENU_SELECT_DATA)
				{
					Recv_MENU_SELECT_DATA(recv_data.m_Data);
					return;
				}
				else if (recv_data.m_Head.m_Event == HeadEvent.MENU_MOVE_MAINSCENE)
				{
					Recv_MENU_MOVE_MAINSCENE(recv_data.m_Data);
					return;
				}
				else if (recv_data.m_Head.m_Event == HeadEvent.MENU_MOVE_MENUSCENE)
				{
					Recv_MENU_MOVE_MENUSCENE(recv_data.m_Data);
					return;
				}
				else if (recv_data.m_Head.m_Event == HeadEvent.MENU_UPDATE)
				{
					Recv_MENU_UPDATE(recv_data.m_Data);
					return;
				}
			}
			else
			{
				Debug.LogError("다른 패킷 : class " + recv_data.m_Head.m_Class + "  event  " + recv_data.m_Head.m_Event);
			}
		}

		#region *** 패킷 전송 함수들 ***

		// 서버 연결 유지
		public void Send_MENU_TICK()
		{
			// Every send calls StreamBinData.WriteStart before SendData, even with no payload.
			// Payload sends write their string into what WriteStart returns, so the body is built
			// before SendData.
			StreamBinData.WriteStart();
			Singleton<MKWNetwork>.Instance.SendData(HeadClass.SOCK_MENU, HeadEvent.MENU_TICK, null, "");
		}

	public void Send_MENU_LOGIN(string szUserID)
	{
		// Stored so the parameterless overload, used by the retry loop, resends the same id.
		this.m_szUSERID = szUserID;
		NetString.WriteString(
			StreamBinData.WriteStart(),
			szUserID);
		Singleton<MKWNetwork>.Instance.SendData(HeadClass.SOCK_MENU, HeadEvent.MENU_LOGIN, null, "");
	}
	public void Send_MENU_LOGIN()
	{
		Send_MENU_LOGIN(this.m_szUSERID);
	}

	public void Send_MENU_SELECT_DATA(string szDataName)
	{
		NetString.WriteString(
			StreamBinData.WriteStart(),
			szDataName);
			Singleton<MKWNetwork>.Instance.SendData(HeadClass.SOCK_MENU, HeadEvent.MENU_SELECT_DATA, null, "");
	}

	public void Send_MENU_MOVE_MAINSCENE()
	{
		StreamBinData.WriteStart();
			Singleton<MKWNetwork>.Instance.SendData(HeadClass.SOCK_MENU, HeadEvent.MENU_MOVE_MAINSCENE, null, "");
	}

	public void Send_MENU_MOVE_MENUSCENE()
	{
		StreamBinData.WriteStart();
			Singleton<MKWNetwork>.Instance.SendData(HeadClass.SOCK_MENU, HeadEvent.MENU_MOVE_MENUSCENE, null, "");
	}

		public void Send_MENU_UPDATE(string szDataName)
	{
		NetString.WriteString(
			StreamBinData.WriteStart(),
			szDataName);
			Singleton<MKWNetwork>.Instance.SendData(HeadClass.SOCK_MENU, HeadEvent.MENU_UPDATE, null, "");
	}

	#endregion


	#region *** 패킷 Recv 함수들 ***

	        public void Recv_MENU_LOGIN(BinaryReader br)
        {
            // The first UInt16 is the result code. Any value other than 0 makes
            // UXServerControl.CheckState resend the login on its next run.
            UInt16 result = br.ReadUInt16();
            if (result == KW_ERROR.ERROR_SUCCESS)
	              needToRetryLogin = false;
	        else
	              needToRetryLogin = true;
        }

		public void Recv_MENU_TICK(BinaryReader br)
		{			
		}

		public void Recv_MENU_SELECT_DATA(BinaryReader br)
		{
		}

	public void Recv_MENU_MOVE_MAINSCENE(BinaryReader br)
	{
	}

	public void Recv_MENU_MOVE_MENUSCENE(BinaryReader br)
	{
	}

		public void Recv_MENU_UPDATE(BinaryReader br)
		{
		}

	#endregion
}
	
}
