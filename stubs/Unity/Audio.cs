// Stand-in for the Unity engine's audio (AudioSource, AudioClip, AudioMixer); headless: they hold
// state, nothing is heard. Not the engine.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Audio;

namespace UnityEngine
{
	public class AudioClip : Object { }

	/// <summary>isPlaying after Play with a clip until Stop (or until disabled); playOnAwake plays when enabled.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1;
		public float pitch { get; set; } = 1;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public AudioMixerGroup outputAudioMixerGroup { get; set; }
		[field: NonSerialized] public bool isPlaying { get; private set; }

		public void Play() => isPlaying = clip != null;
		public void PlayDelayed(float delay) => Play();
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
		public void Stop() => isPlaying = false;

		internal override void OnEngineEnable() { if (playOnAwake) Play(); }
		internal override void OnEngineDisable() => Stop();
	}
}

namespace UnityEngine.Audio
{
	/// <summary>Keeps the exposed parameters set on it; a group asked for that it lacks is made then.</summary>
	public class AudioMixer : Object
	{
		private Dictionary<string, float> _floats = new Dictionary<string, float>();
		private List<AudioMixerGroup> _groups = new List<AudioMixerGroup>();

		public bool SetFloat(string name, float value)
		{
			_floats[name] = value;
			return true;
		}

		public bool GetFloat(string name, out float value) => _floats.TryGetValue(name, out value);

		public AudioMixerGroup[] FindMatchingGroups(string subPath)
		{
			AudioMixerGroup[] found = _groups.Where(g => g.name.Contains(subPath)).ToArray();
			if (found.Length > 0) return found;
			AudioMixerGroup group = new AudioMixerGroup { name = subPath };
			_groups.Add(group);
			return new[] { group };
		}
	}

	public class AudioMixerGroup : Object { }
}
