/*
 * Plays the button sound through the AudioSource on its own GameObject. Each Awake overwrites the
 * static instance.
 */
using UnityEngine;

/// <summary>
/// 효과음
/// </summary>
public class EffectSpeaker : MonoBehaviour
{
	public static EffectSpeaker instance
	{
		get { return _instance; }
	}

	private void Awake()
	{
		_instance = this;
		_audio = GetComponent<AudioSource>();
	}

	public void PlayButton()
	{
		_audio.PlayOneShot(_buttonSound);
	}

	public AudioClip _buttonSound;
	private AudioSource _audio;

	private static EffectSpeaker _instance;
}
