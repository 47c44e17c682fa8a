using UnityEngine;

/// <summary>
/// Plays the shout that goes with a character's attack animation. Each attack sound is named
/// after the animation clip it belongs to.
/// </summary>
public class SoundController : MonoBehaviour
{
	public AudioClip[] attackSounds = new AudioClip[0];

	private AudioSource _audioSource;
	protected AudioSource audioSource
	{
		get
		{
			if (_audioSource == null)
			{
				_audioSource = GetComponent<AudioSource>() ?? gameObject.AddComponent<AudioSource>();
			}
			return _audioSource;
		}
	}

	/// <summary>
	/// A clip with no matching sound plays nothing.
	/// </summary>
	public void PlayAttackSound(string clipName)
	{
		for (int i = 0; i < attackSounds.Length; i++)
		{
			if (attackSounds[i].name == clipName)
			{
				audioSource.clip = attackSounds[i];
				audioSource.Play();
				return;
			}
		}
	}
}
