/*
 * Pool entry holding an ID, an in-use flag and a GameObject; subclasses override NewObj and
 * OnAlloc.
 */
using UnityEngine;

namespace telnotia
{
    public class KWAllocObj
	{
		public int 			m_ID;
		public bool			m_isUsing;				// 현재 사용중인가
		public GameObject 	m_go;

		public virtual KWAllocObj NewObj(){return new KWAllocObj();}
		public virtual void OnAlloc(){}
	}
}
