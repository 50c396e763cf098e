/*
 * Byte codes for the packet head (one class and the menu events) and UInt16 result codes. TCPAPI
 * sends each menu request with SOCK_MENU and its event code, and it routes incoming SOCK_MENU
 * packets by the same event codes. A login result of 0, which is ERROR_SUCCESS, counts as success.
 */
using System;

namespace telnotia
{
	////////////////////////////////////////////////////////////////////////
	// Class
	////////////////////////////////////////////////////////////////////////
	public class HeadClass
	{
		public const byte SOCK_MENU = 11;
	}

	////////////////////////////////////////////////////////////////////////
	// Event
	////////////////////////////////////////////////////////////////////////
	public class HeadEvent
	{
	  public const byte   MENU_TICK						= 4;
	  public const byte   MENU_LOGIN					= 5;
	  public const byte   MENU_SELECT_DATA				= 6;
	  public const byte   MENU_MOVE_MAINSCENE			= 7;
	  public const byte   MENU_MOVE_MENUSCENE			= 8;
	  public const byte   MENU_UPDATE					= 9;
	}

	////////////////////////////////////////////////////////////////////////
	// Error
	////////////////////////////////////////////////////////////////////////
	public class KW_ERROR
	{
		public const UInt16 ERROR_SUCCESS						= 0;
		public const UInt16 ERROR_DEFAULT						= 1;
		public const UInt16 ERROR_DB_FAIL						= 2;
		public const UInt16 ERROR_DB_EXEC						= 3;
	}
}
