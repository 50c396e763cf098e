/*
 * Two shared network constants: a head size in bytes and a float wait time.
 */
namespace telnotia
{
	public class NetSetting
	{
		public const int NET_HEAD_SIZE = 16;        // 패킷(head) 전체 사이즈
	public const float NET_WAIT_TIME = 0.25f;
	}
}
