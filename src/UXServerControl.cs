/*
 * Opens the link at Awake and keeps this object across scene loads. Every checkElapsedSecond
 * seconds, starting one interval in, it reconnects while no connect has succeeded, or resends the
 * stored login after a rejected one. It disconnects when destroyed.
 */
using UnityEngine;
 namespace telnotia
{
	public class UXServerControl : MonoBehaviour
	{
		public string serverIP;
		public int serverPort;
        public float checkElapsedSecond = 5;

		void Awake()
		{
			DontDestroyOnLoad(gameObject);
			TCPAPI.Instance.Init(serverIP, serverPort);
			InvokeRepeating("CheckState", checkElapsedSecond, checkElapsedSecond);
		}

		void CheckState()
		{
			if (TCPAPI.Instance.connectSuccess)
			{
				if (TCPAPI.Instance.needToRetryLogin)
				{
					TCPAPI.Instance.Send_MENU_LOGIN();
				}
			}
			else
			{
				TCPAPI.Instance.ConnectServer(serverIP, serverPort);
			}
		}

	    void OnDestroy()
	    {
				TCPAPI.Instance.DisConnectServer();
	    }
	}
}
