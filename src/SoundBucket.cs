/*
 * Scene component holding effect and background clip lists. SoundManager takes these lists
 * themselves, not copies, after each scene load.
 */
using System.Collections.Generic;
using UnityEngine;
 namespace telnotia
{
	public class SoundBucket : MonoBehaviour
	{		
		public List<AudioClip> GetSounds()
		{
			return sounds;
		}

		public List<AudioClip> GetBackgrounds()
		{
			return backgrounds;
		}

		public List<AudioClip> backgrounds = new List<AudioClip>();

		public List<AudioClip> sounds = new List<AudioClip>();
	}
}
