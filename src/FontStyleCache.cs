/*
 * Serializable font, size and style. Prepare asks the font to place characters in its texture with
 * them, and skips this when no font is set.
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

		public void Prepare()
		{
			if (font == null)
				return;
			font.RequestCharactersInTexture(font.ToString(), fontSize, fontStyle);
		}
	}
}
