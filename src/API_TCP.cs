using System.Collections.Generic;
using System.IO;

namespace telnotia
{ 
	//	Equals 를 사용자가 원하는 방식으로 동작 시킬려고 한다면 인터페이스를 생성해서 
	//	동작 시킬수 있다.
	public class NetHead_Equal : EqualityComparer<NetHead> 
    {
        public override bool Equals(NetHead s1, NetHead s2)
        {
			if( s1.m_Class == s2.m_Class
				&& s1.m_Event == s2.m_Event )
			{
				return true;
			}

			return false;
        }

        public override int GetHashCode(NetHead sh)
        {
			return(sh.m_Class^sh.m_Event).GetHashCode();
        }     
    }  

	public class NetRecvCallBack
	{
		public UnityEngine.GameObject m_ObjFunction;
		public string m_Func;
	}

	// 풀에서 할당을 했을때 수신한 정보를 담고 있고 이 정보를 가지고 패킷의 클래스와 
	// 이벤트에 따라서 분기 처리를 한다. 
	public class NetRecv_Data
	{
		public NetHead m_Head;
		public BinaryReader m_Data;
	}
}
