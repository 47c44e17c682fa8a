using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Plays the game's sounds by Resources path: one-shot effects at a position, and one looping
/// background track. Nothing is heard when the player has turned that kind of sound off
/// (PlayerDataController.sfxState / bgmState), and a path with no clip plays nothing.
/// </summary>
public class AudioManager : MonoSingleton<AudioManager>
{
	const float BGM_FADE_IN_TIME = 1f;

	private AudioSource _bgmSource;
	public AudioSource bgmSource
	{
		get
		{
			if(_bgmSource == null)
			{
				_bgmSource = gameObject.AddComponent<AudioSource>();
				_bgmSource.loop = true;
			}
			return _bgmSource;
		}
	}

	private List<AudioSource> _sfxSources = new List<AudioSource>();

	private string _bgmPath;
	private float _bgmFadeTime = BGM_FADE_IN_TIME;

	#region SFX
	public void play_sfx(string path, Vector3 position = default(Vector3), float volume = 1f)
	{
		if(!PlayerDataController.instance.sfxState)
			return;

		AudioClip clip = Resources.Load<AudioClip>(path);
		if(clip == null)
			return;

		AudioSource source = GetFreeSfxSource();
		source.transform.position = position;
		source.clip = clip;
		source.volume = volume;
		source.Play();
	}

	/// <summary>
	/// A source whose sound has ended is reused; a sound that overlaps the others gets a new one.
	/// </summary>
	AudioSource GetFreeSfxSource()
	{
		for(int i = 0; i < _sfxSources.Count; i++)
		{
			if(!_sfxSources[i].isPlaying)
				return _sfxSources[i];
		}

		GameObject sfxObject = new GameObject("SFX");
		sfxObject.transform.SetParent(transform);
		AudioSource source = sfxObject.AddComponent<AudioSource>();
		_sfxSources.Add(source);
		return source;
	}
	#endregion

	#region BGM
	/// <summary>
	/// The same track asked for again keeps playing unless restart is set. fadeIn raises the
	/// volume from silence over BGM_FADE_IN_TIME seconds.
	/// </summary>
	public void play_bgm(string path, bool restart = false, bool fadeIn = false)
	{
		if(!PlayerDataController.instance.bgmState)
			return;

		if(path == _bgmPath && bgmSource.isPlaying && !restart)
			return;

		AudioClip clip = Resources.Load<AudioClip>(path);
		if(clip == null)
			return;

		_bgmPath = path;
		bgmSource.Stop();
		bgmSource.clip = clip;
		_bgmFadeTime = fadeIn ? 0 : BGM_FADE_IN_TIME;
		bgmSource.volume = fadeIn ? 0 : 1;
		bgmSource.Play();
	}

	void Update()
	{
		if(_bgmFadeTime < BGM_FADE_IN_TIME)
		{
			_bgmFadeTime += Time.deltaTime;
			bgmSource.volume = Mathf.Clamp01(_bgmFadeTime / BGM_FADE_IN_TIME);
		}
	}
	#endregion
}
