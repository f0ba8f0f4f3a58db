using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// The game's settings and shared state.
/// </summary>
public static class SniperArena
{
	public enum GameNames { Map01, Map02, Map03, Map04, Map05, Map06, Map07, Map08 }

	public enum InputType { mouse, touch }

	/// <summary>
	/// The file server's address, with no '/' at its end.
	/// </summary>
	public static string FILESERVERADRESS = "";
	public static bool APP_DEBUGMODE = false;
	public static InputType inputType = (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) ? InputType.touch : InputType.mouse;
	public static int battle_mode = 0;
	public static GameNames gametoload = GameNames.Map01;

	/// <summary>
	/// Reads &lt;localizations&gt;&lt;word key="KEY"&gt;&lt;English&gt;text&lt;/English&gt;...&lt;/word&gt;...
	/// into Localization, in place of the texts loaded before.
	/// </summary>
	public static void LoadLocalizations(TextAsset t)
	{
		Localization.words.Clear();
		foreach(XElement word in XDocument.Parse(t.text).Root.Elements("word"))
		{
			Dictionary<string, string> texts = new Dictionary<string, string>();
			foreach(XElement text in word.Elements())
				texts[text.Name.LocalName] = text.Value;
			Localization.words[(string)word.Attribute("key")] = texts;
		}
	}

	/// <summary>
	/// Bundled materials come with shaders of the build they were made in; each gets this build's
	/// shader of the same name.
	/// </summary>
	public static void ResetShader(GameObject go)
	{
		foreach(Renderer r in go.GetComponentsInChildren<Renderer>())
			FindShader(r.material);
	}

	public static void ResetShaderOnlyThis(GameObject go)
	{
		Renderer r = go.GetComponent<Renderer>();
		if(r != null)
			FindShader(r.material);
	}

	/// <summary>
	/// Works on the shared materials, so the prefab's instances get the shader too.
	/// </summary>
	public static void ResetShaderPrefab(GameObject go)
	{
		foreach(Renderer r in go.GetComponentsInChildren<Renderer>())
			FindShader(r.sharedMaterial);
	}

	static void FindShader(Material m)
	{
		if(m != null && m.shader != null)
			m.shader = Shader.Find(m.shader.name);
	}
}
