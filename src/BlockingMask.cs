/*
 * Empty component that adds no behaviour beyond being attachable.
 */
using UnityEngine;
 namespace telnotia
{
	public class BlockingMask : MonoBehaviour
	{
	}
}
