/*
 * Serializable font, size, style and the characters to render. Prepare asks the font to place those
 * characters in its texture with that size and style, and skips this when no font is set.
 */
using UnityEngine;
 namespace telnotia
{
	[System.Serializable]
	public class FontStyleCache
	{
		public Font font;
		public int fontSize;
		public FontStyle fontStyle;
		public string characters = "";

		public void Prepare()
		{
			if (font == null)
				return;
			font.RequestCharactersInTexture(characters, fontSize, fontStyle);
		}
	}
}
