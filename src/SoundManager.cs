/*
 * Plays sound effects through one shared AudioSource: Init stores the source and creates the clip
 * map, LoadSound adds one clip per SoundType, PlaySound plays it only when sound is on in the
 * options, and Clear drops both.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SoundData
{
	public AudioClip Clip;

	public SoundType Type;
}

public class SoundManager
{
	private static Dictionary<SoundType, AudioClip> _sounds;

	private static AudioSource _source;

	public static void Init(AudioSource source)
	{
		_source = source;
		_sounds = new Dictionary<SoundType, AudioClip>();
	}

	public static void LoadSound(SoundData data)
	{
		// Dictionary.Add throws on a duplicate SoundType, and fails before Init has created the
		// map.
		_sounds.Add(data.Type, data.Clip);
	}

	public static void PlaySound(SoundType type)
	{
		if (_source != null && UserDataHolder.Options.Sound && _sounds.ContainsKey(type))
		{
			_source.PlayOneShot(_sounds[type]);
		}
	}

	public static void PlayComboSound()
	{
		// The int overload excludes 4, so the index is 0 to 3, picking one of the four line sounds
		// evenly.
		int lineIndex = Random.Range(0, 4);
		SoundType soundType;
		switch (lineIndex)
		{
		case 0:
			soundType = SoundType.Line1;
			break;
		case 1:
			soundType = SoundType.Line2;
			break;
		case 2:
			soundType = SoundType.Line3;
			break;
		case 3:
			soundType = SoundType.Line4;
			break;
		default:
			soundType = SoundType.Line1;
			break;
		}
		PlaySound(soundType);
	}

	public static void Clear()
	{
		_source = null;
		if (_sounds != null)
		{
			_sounds.Clear();
		}
	}
}
