/*
 * Plays named effect and background clips through one looping AudioSource. On every scene load,
 * the clip lists are replaced by the scene's SoundBucket lists, and the old effect list is held
 * until its longest clip's length has passed. Play and PlayBackground load once on first use if no
 * scene load has been seen yet. GracefulClosing stops the background, waits up to 3 s of real time
 * for playback to end, and then quits the application.
 */
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
 namespace telnotia
{
	public class SoundManager : MonoBehaviour
	{
		private List<AudioClip> backgrounds = new List<AudioClip>();

		private List<AudioClip> sounds = new List<AudioClip>();

		private List<AudioClip> removals = new List<AudioClip>();

		private static SoundManager instance = null;
		public static SoundManager Instance
		{
			get
			{
				if (SoundManager.instance == null)
				{
					// Creation happens on first access, so this getter does not return null.
					SoundManager.instance = GameObject.FindObjectOfType<SoundManager>();

					if (SoundManager.instance == null)
					{
						GameObject obj = new GameObject("SoundManager");
						SoundManager.instance = obj.AddComponent<SoundManager>();
						DontDestroyOnLoad(obj);
					}
					SoundManager.instance.SetupAudio();
				}

				return instance;
			}
		}

		AudioSource audioSource = null;
		void SetupAudio()
		{
			audioSource = gameObject.AddComponent<AudioSource>();
			audioSource.playOnAwake = false;
			audioSource.loop = true;
		}

		// Setting Load 
		void Awake()
		{
			// Removing the handler first means this instance never adds it twice.
			SceneManager.sceneLoaded -= OnSceneLoaded;
			SceneManager.sceneLoaded += OnSceneLoaded;
		}

		private void LoadInternal()
		{
			var bucket = GameObject.FindObjectOfType<SoundBucket>();
			// Without a SoundBucket in the scene, the previous lists stay in use.
			if (bucket == null)
			{
				return;
			}

			// Copies the outgoing effect list so its clips stay referenced until
			// RemoveUnneededClips runs. With old clips of 1.2 s and 3.5 s, the copy is cleared 3.5
			// s later.
			removals = sounds.ToList<AudioClip>();

			sounds = bucket.GetSounds();
			backgrounds = bucket.GetBackgrounds();

			float maxLength = 0.0f;
			foreach (var clip in removals)
			{
				if (maxLength < clip.length)
				{
					maxLength = clip.length;
				}
			}

			if (maxLength > 0.0f)
			{
				Invoke("RemoveUnneededClips", maxLength);
			}
		}

		private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
		{
			LoadInternal();

			// Marking the lists as loaded here makes later Play calls skip their lazy Load.
			isLoaded = true;
		}

		bool isLoaded = false;
		private void Load()
		{
			if (isLoaded == true)
				return;
			LoadInternal();
			isLoaded = true;
		}

		private void RemoveUnneededClips()
		{
			removals.Clear();
		}

		public void Play(string clipName)
		{
			Load();
			// Lookup is by exact clip name; a missing name only logs. PlayOneShot lets effects
			// overlap each other and the background clip.
			AudioClip clip = sounds.Find(x => x.name.Equals(clipName));
			if (clip == null)
			{
				Debug.LogFormat("<color=red>SoundManager.Play> AudioClip({0}) Not found. \nPlease describe 'SoundManager.Instance.Play()' in the Start Function.</color>", clipName);
				return;
			}
			audioSource.PlayOneShot(clip);
		}
		public void PlayBackground(string clipName)
		{
			Load();
			AudioClip clip = backgrounds.Find(x => x.name.Equals(clipName));
			if (clip == null)
			{
				Debug.LogFormat("<color=red>SoundManager.PlayBackground> AudioClip({0}): Not found. \nPlease describe 'SoundManager.Instance.PlayBackground()' in the Start Function.</color>", clipName);
				return;
			}
			// Assigning a clip and calling Play replaces any background already playing and starts
			// from the beginning. The clip loops because SetupAudio set loop to true.
			audioSource.clip = clip;
			audioSource.Play();
		}
		public void StopBackground()
		{
			if (audioSource.isPlaying == false || audioSource.clip == null)
				return;
			audioSource.Stop();
		}

		public void PauseBackground()
		{
			if (audioSource.isPlaying == false || audioSource.clip == null)
				return;
			audioSource.Pause();
		}

		public bool IsBackgroundPlaying()
		{
			if (audioSource.isPlaying == false)
				return false;
			if (audioSource.clip == null)
				return false;
			return true;
		}

		private void Close()
		{
			if (audioSource.isPlaying)
			{
				audioSource.Stop();
			}
			audioSource = null;
		}
		void OnDestroy()
		{
			Close();
		}

		public void GracefulClosing()
		{
			StartCoroutine(WaitToClosing());
		}

		IEnumerator WaitToClosing()
		{
			StopBackground();
			yield return null;
			float timeout = 3.0f;
			float startTime = Time.realtimeSinceStartup;
			// Waits while the source still plays, which includes one-shot effects, for at most 3 s
			// of real time. Real time keeps this working when timeScale is 0.
			while (audioSource.isPlaying == true)
			{
				yield return null;
				if (Time.realtimeSinceStartup - startTime > timeout)
				{
					break;
				}
			}
			Application.Quit();
		}

	}
}
