/*
 * Keeps named sets of baked lightmaps and light probes and blends the active ones into the scene's
 * LightmapSettings. Refresh reloads the sets from an XML resource through a chain of parse
 * methods. When no usable "default" set exists, it falls back to the scene's current lightmaps. It
 * then measures each set's probe bounds from a scene object and activates "default". Activate and
 * Deactivate edit an ordered list of active set names and call Apply, which fills each lightmap
 * slot from the newest active set that has one, merges probe coefficients inside each set's bounds
 * and fires OnLightmapsChanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LightmapManager : GameBaseBehaviour
{
	/// <summary>
	/// Handlers receive the manager's own active-set list, not a copy, ordered oldest activation
	/// first.
	/// </summary>
	public delegate void LightmapsChanged(List<string> activeLightmapSets);

	/// <summary>
	/// Resource path of the XML set file under "Scenes/". Its folder is also the base for every
	/// lightmap and probe Path attribute, so "Level1/sets" gives the base "Scenes/Level1/".
	/// </summary>
	public string LightmapSetsFile;

	public event LightmapsChanged OnLightmapsChanged;

	/// <summary>
	/// Active set names in activation order, where later entries win in Apply. After Refresh,
	/// "default" stays here because Deactivate refuses to remove it.
	/// </summary>
	private List<string> _activeSets = null;

	private Dictionary<string, LightmapSetInfo> _lightmapSets = null;

	protected override void Awake()
	{
		base.Awake();

		_activeSets = new List<string>();
		_lightmapSets = new Dictionary<string, LightmapSetInfo>();
	}

	private void Start()
	{
		Refresh();
	}

	protected void FireLightmapsChanged()
	{
		if (OnLightmapsChanged != null)
		{
			OnLightmapsChanged(_activeSets);
		}
	}

	public void Refresh()
	{
		// Clearing the active list lets Activate("default") below succeed instead of being
		// rejected as already active.
		_lightmapSets.Clear();
		_activeSets.Clear();
		Import();

		// Check if default is present and if is set correctly
		if (!checkDefault())
		{
			// Replace lightmap sets by default whith one build in the scene
			_lightmapSets.Clear();
			// When checkDefault fails, every imported set is dropped, leaving only this default
			// built from the current lightmaps' far textures and probes.
			LightmapSetInfo info = new LightmapSetInfo();
			info.lightmaps = new LightmapData[LightmapSettings.lightmaps.Length];
			for (int i = 0; i < info.lightmaps.Length; i++)
			{
				info.lightmaps[i] = new LightmapData();
				info.lightmaps[i].lightmapFar = LightmapSettings.lightmaps[i].lightmapFar;
			}
			info.lightProbes = LightmapSettings.lightProbes;				
			_lightmapSets.Add("default", info);
		}

		// Reevaluate Bounding volumes for the LightProbes
		foreach (KeyValuePair<string, LightmapSetInfo> pair in _lightmapSets)
		{
			// The object's name is "LightProbes-" plus the set name, e.g. "LightProbes-default".
			// Sets skipped by either check keep a zero-sized Bounds at the origin, which limits
			// which of their probes Apply merges.
			GameObject LightProbesObj = GameObject.Find("LightProbes-" + pair.Key);
			if (LightProbesObj == null)
			{
				Debug.LogError("Not found LightProbes object for: " + pair.Key);
				continue;
			}

			BoundingBox bounding = LightProbesObj.GetComponent<BoundingBox>();
			if (bounding == null)
			{
				Debug.LogError("LightProbes object for set \"" + pair.Key + "\" does not have BoundingBox to precisely set light probes.");
				continue;
			}

			// This changes the stored entry in place because LightmapSetInfo is a class and
			// lightProbesBounds is a field. BoundingBox.Center is an offset from the object's
			// position.
			pair.Value.lightProbesBounds.center = LightProbesObj.transform.position + bounding.Center;
			pair.Value.lightProbesBounds.size = bounding.Size;
		}

		// This always succeeds: the active list is empty and "default" exists after either branch
		// above, so Apply runs and listeners are notified.
		Activate("default");


		Debug.Log("Present lightmap sets after refresh: ");
		foreach (KeyValuePair<string, LightmapSetInfo> pair in _lightmapSets)
		{
			Debug.Log(pair.Key);
		}
	}


	/// <summary>
	/// Fails when "default" is absent or any of its slots lacks a far texture. Active static
	/// renderers whose lightmapIndex is out of range only cause warnings, e.g. index 3 with 3
	/// default lightmaps.
	/// </summary>
	private bool checkDefault()
	{
		if (!_lightmapSets.ContainsKey("default"))
		{
			Debug.LogError("default set not present");
			return false;
		}

		LightmapSetInfo defaultInfo = _lightmapSets["default"];
		for (int i = 0; i < defaultInfo.lightmaps.Length; i++)
		{
			if (defaultInfo.lightmaps[i] == null || defaultInfo.lightmaps[i].lightmapFar == null)
			{
				Debug.LogError("1+ lightmaps of default set is set to null");
				return false;
			}
		}

		GameObject[] allGameObjects = Resources.FindObjectsOfTypeAll<GameObject>();
		foreach (GameObject go in allGameObjects)
		{
			if (go.activeInHierarchy && go.isStatic && go.renderer != null && go.renderer.lightmapIndex >= defaultInfo.lightmaps.Length)
			{
				Debug.LogWarning("GameObject (" + Radical.GetFullName(go) + ") has not set proper lightmap (it wants #" + go.renderer.lightmapIndex + ", but there are only " + defaultInfo.lightmaps.Length + " available).");
			}
		}

		return true;
	}


	/// <summary>
	/// If the resource is missing, _lightmapSets stays empty, and Refresh then falls back to the
	/// scene's lightmaps.
	/// </summary>
	private void Import()
	{
		string resourceImportString = LightmapSetsFile;
		resourceImportString = "Scenes/" + resourceImportString;

		TextAsset textAsset = (TextAsset)Resources.Load(resourceImportString, typeof(TextAsset));
		if (textAsset == null)
		{
			Debug.LogError("Could not load lightmap sets XML file");
			return;
		}

		TinyXmlReader xmlReader = new TinyXmlReader(textAsset.text);

		// Read declaration
		xmlReader.Read();

		// Every LightmapSetInfos block is parsed up to its closing tag, so several blocks all add
		// to the same dictionary.
		while (xmlReader.Read())
		{
			if (xmlReader.Name.Equals("LightmapSetInfos") &&
				xmlReader.IsOpeningTag)
			{
				ParseLightmapSetInfos(xmlReader);
			}
		}

		Debug.Log("Present lightmap sets after import: ");
		foreach (KeyValuePair<string, LightmapSetInfo> pair in _lightmapSets)
		{
			Debug.Log(pair.Key);
		}
	}

	/// <summary>
	/// Reads LightmapSetInfo elements, each holding LightProbes and Lightmaps/Lightmap elements
	/// with Path attributes. A duplicate Name keeps the first set read and drops later ones without
	/// a log.
	/// </summary>
	private void ParseLightmapSetInfos(TinyXmlReader reader)
	{
		while (reader.Read())
		{
			if (reader.Name.Equals("LightmapSetInfos") &&
				!reader.IsOpeningTag)
			{
				break;
			}

			if (reader.Name.Equals("LightmapSetInfo") &&
				reader.IsOpeningTag)
			{
				KeyValuePair<string, LightmapSetInfo> pair = ParseLightmapSetInfo(reader);
				if (!_lightmapSets.ContainsKey(pair.Key))
				{
					_lightmapSets.Add(pair.Key, pair.Value);
					Debug.Log("Parsed lightmap set: " + pair.Key);
				}
			}
		}
	}

	/// <summary>
	/// The Name attribute is read from the opening tag before the reader moves on. Several
	/// Lightmaps blocks append in order, and a later LightProbes element replaces an earlier one.
	/// </summary>
	private KeyValuePair<string, LightmapSetInfo> ParseLightmapSetInfo(TinyXmlReader reader)
	{
		string name = reader.GetAttribute("Name");

		List<Texture2D> lightmaps = new List<Texture2D>();
		LightProbes lightProbes = null;

		while (reader.Read())
		{
			if (reader.Name.Equals("LightmapSetInfo") &&
				!reader.IsOpeningTag)
			{
				break;
			}

			if (reader.Name.Equals("LightProbes") &&
				reader.IsOpeningTag)
			{
				lightProbes = ParseLightProbes(reader);
			}

			if (reader.Name.Equals("Lightmaps") && reader.IsOpeningTag)
			{
				lightmaps.AddRange(ParseLightmaps(reader));
			}
		}

		// Slots follow document order, and a failed load stays a null slot, so index i still lines
		// up with lightmap index i. Apply skips null slots, and checkDefault rejects them in the
		// default set.
		LightmapData[] result = new LightmapData[lightmaps.Count];
		for (int i = 0; i < result.Length; i++)
		{	
			if (lightmaps[i] == null)
			{
				result[i] = null;
			}
			else
			{
				result[i] = new LightmapData();
				result[i].lightmapFar = lightmaps[i];
			}
		}
		LightmapSetInfo info = new LightmapSetInfo();
		info.lightmaps = result;
		info.lightProbes = lightProbes;
		return new KeyValuePair<string, LightmapSetInfo>(name, info);
	}

	private List<Texture2D> ParseLightmaps(TinyXmlReader reader)
	{
		List<Texture2D> result = new List<Texture2D>();

		while(reader.Read())
		{
			if (reader.Name.Equals("Lightmaps") &&
				!reader.IsOpeningTag)
			{
				break;
			}

			if (reader.Name.Equals("Lightmap") &&				
				reader.IsOpeningTag)
			{
				Texture2D texture = ParseLightmap(reader);
				result.Add(texture);
			}
		}

		return result;
	}

	private Texture2D ParseLightmap(TinyXmlReader reader)
	{
		// The file path is cut after its last slash, so "Level1/sets" with Path "lm0" loads
		// "Scenes/Level1/lm0".
		string resourceImportString = "Scenes/" + LightmapSetsFile;
		resourceImportString = resourceImportString.Substring(0, resourceImportString.LastIndexOf("/") + 1);
		string path = reader.GetAttribute("Path");
		string concrete = resourceImportString + path;

		Debug.Log("Lightmap file: " + concrete);
		Texture2D result = (Texture2D)Resources.Load(concrete, typeof(Texture2D));
		// Only a non-empty Path is logged on failure, so an empty Path passes silently and its
		// slot is null whenever the load returns null.
		if (path.Length != 0 && result == null)
		{
			Debug.LogError("Error loading lightmap: " + concrete + ". Try reimport it or completely delete it and perform SVN update.");
		}

		return result;
	}

	/// <summary>
	/// Uses the same folder resolution as ParseLightmap. A failed load returns null without a log,
	/// leaving the set without probes.
	/// </summary>
	private LightProbes ParseLightProbes(TinyXmlReader reader)
	{
		string resourceImportString = "Scenes/" + LightmapSetsFile;
		resourceImportString = resourceImportString.Substring(0, resourceImportString.LastIndexOf("/") + 1);
		resourceImportString = resourceImportString + reader.GetAttribute("Path");
		
		Debug.Log("LightProbes file: " + resourceImportString);
		return (LightProbes)Resources.Load(resourceImportString, typeof(LightProbes));
	}


	/// <summary>
	/// Appending gives this set precedence over every earlier active set in Apply. Repeated or
	/// unknown names change nothing.
	/// </summary>
	public void Activate(string lightmapSetName)
	{
		if (_activeSets.Contains(lightmapSetName))
		{
			// info
			Debug.Log("Lightmap set already active: " + lightmapSetName);
			return;
		}

		if (!_lightmapSets.ContainsKey(lightmapSetName))
		{
			// error			
			Debug.LogError("Lightmap set not present: " + lightmapSetName);
			Debug.Log("Present lightmap sets: ");
			foreach (KeyValuePair<string, LightmapSetInfo> pair in _lightmapSets)
			{
				Debug.Log(pair.Key);
			}
			return;
		}

		_activeSets.Add(lightmapSetName);
		Apply();
	}

	public void Deactivate(string lightmapSetName)
	{
		if (lightmapSetName == "default" || !_activeSets.Contains(lightmapSetName))
		{
			return;
		}
		_activeSets.Remove(lightmapSetName);
		Apply();
	}

	/// <summary>
	/// The slot count comes from the default set, so a longer set's extra lightmaps are ignored.
	/// With active [default, A, B], B = [null, b1] and A = [a0, a1, a2], the slots become a0, b1
	/// and a2, since B is null at slot 0 and too short for slot 2.
	/// </summary>
	private void Apply()
	{
		LightmapData[] newLightmaps = new LightmapData[_lightmapSets["default"].lightmaps.Length];

		// Count LightProbes
		LightProbes newLightProbes = _lightmapSets["default"].lightProbes == null ? null : (LightProbes)Instantiate(_lightmapSets["default"].lightProbes);
		List<float[]> newLightProbesCoefficients = new List<float[]>();
		List<Vector3[]> newLightProbesPositions = new List<Vector3[]>();
		List<Bounds> newLightProbesBounds = new List<Bounds>();
		// We move backwards so the latest sets version take precedence
		for (int i = _activeSets.Count - 1; i >= 0; i--)
		{
			// We go foward in lightmaps array in the lightmap set
			for (int j = 0; j < newLightmaps.Length; j++)
			{
				// If there is already assigned lightmap, we cannot override
				// Also we cannot override it with null or with a lightmap the set does not have
				if (newLightmaps[j] != null || j >= _lightmapSets[_activeSets[i]].lightmaps.Length || _lightmapSets[_activeSets[i]].lightmaps[j] == null)
				{
					continue;
				}

				// We can assign lightmap-far as we won't use lightmap-near
				newLightmaps[j] = new LightmapData();
				newLightmaps[j].lightmapFar = _lightmapSets[_activeSets[i]].lightmaps[j].lightmapFar;
			}

			// lightProbes
			if (newLightProbes != null && _lightmapSets[_activeSets[i]].lightProbes != null && newLightProbes.coefficients.Length == _lightmapSets[_activeSets[i]].lightProbes.coefficients.Length)
			{
				newLightProbesCoefficients.Add(_lightmapSets[_activeSets[i]].lightProbes.coefficients);
				newLightProbesPositions.Add(_lightmapSets[_activeSets[i]].lightProbes.positions);
				newLightProbesBounds.Add(_lightmapSets[_activeSets[i]].lightProbesBounds);
			}
		}

		// Merging is a per-coefficient maximum, starting from the copy's values. Each probe owns
		// 27 consecutive floats, e.g. probe 2 uses indices 54 to 80. A set raises a probe only if
		// that probe's position lies inside the set's bounds.
		float[] minCoefficients = newLightProbes == null ? null : newLightProbes.coefficients;
		for (int i = 0; i < newLightProbesCoefficients.Count; i++)
		{
			Bounds bounds = newLightProbesBounds[i];
			Vector3[] positions = newLightProbesPositions[i];
			float[] coefficients = newLightProbesCoefficients[i];

			for (int j = 0; j < positions.Length; j++)
			{
				if (bounds.Contains(positions[j]))
				{
					for (int k = 0; k < 27; k++)
					{	
						minCoefficients[(j * 27) + k] = Mathf.Max(minCoefficients[(j * 27) + k], coefficients[(j * 27) + k]);
					}
				}
			}
		}

		// The merged coefficients are assigned after the probes are installed, and listeners are
		// notified last, so they see the final settings.
		LightmapSettings.lightmaps = newLightmaps;

		LightmapSettings.lightProbes = newLightProbes;

		if (newLightProbes != null)
		{
			LightmapSettings.lightProbes.coefficients = minCoefficients;
		}
		FireLightmapsChanged();
	}


	/// <summary>
	/// One loaded set: lightmaps indexed by slot (null marks a missing texture), optional probes,
	/// and the bounds that Refresh measures.
	/// </summary>
	private class LightmapSetInfo
	{
		public LightmapData[] lightmaps;
		public LightProbes lightProbes;
		public Bounds lightProbesBounds;
	}
}
