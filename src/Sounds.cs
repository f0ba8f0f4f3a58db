using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A group of clips (menu, gameMenu, game, weapon). Each group lives on its own object, kept across
/// scenes, and plays its clips by name.
/// </summary>
public class Sounds : MonoBehaviour
{
	private static Sounds m_menu = null;
	private static Sounds m_gameMenu = null;
	private static Sounds m_game = null;
	private static Sounds m_weapon = null;

	public List<AudioClip> sounds = new List<AudioClip>();

	public static Sounds menu { get { return Group(ref m_menu, "MenuSounds"); } }
	public static Sounds gameMenu { get { return Group(ref m_gameMenu, "GameMenuSounds"); } }
	public static Sounds game { get { return Group(ref m_game, "GameSounds"); } }
	public static Sounds weapon { get { return Group(ref m_weapon, "WeaponSounds"); } }

	static Sounds Group(ref Sounds group, string name)
	{
		if(group == null)
		{
			GameObject go = new GameObject(name);
			DontDestroyOnLoad(go);
			group = go.AddComponent<Sounds>();
		}
		return group;
	}

	public void PlaySound(string name)
	{
		Play(name, false, 1f);
	}

	public void PlaySoundLoop(string name, float volume)
	{
		Play(name, true, volume);
	}

	public void StopSound(string name)
	{
		foreach(AudioSource source in GetComponentsInChildren<AudioSource>())
		{
			if(source.clip.name == name)
				source.Stop();
		}
	}

	/// <summary>
	/// A clip the group does not hold plays nothing.
	/// </summary>
	void Play(string name, bool loop, float volume)
	{
		AudioClip clip = sounds.Find(c => c != null && c.name == name);
		if(clip == null)
			return;
		AudioSource source = gameObject.AddComponent<AudioSource>();
		source.clip = clip;
		source.loop = loop;
		source.volume = volume;
		source.Play();
	}
}
