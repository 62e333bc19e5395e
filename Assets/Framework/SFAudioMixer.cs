using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// The game's two volume controls, in dB (0 on, -80 muted), set on the mixer's exposed parameters
/// "MusicVolume" and "SoundVolume".
/// </summary>
public class SFAudioMixer : MonoBehaviour
{
	public AudioMixer audioMixer;

	public void SetMusicVolume(float volume)
	{
		audioMixer.SetFloat("MusicVolume", volume);
	}

	public void SetSoundVolume(float volume)
	{
		audioMixer.SetFloat("SoundVolume", volume);
	}
}
