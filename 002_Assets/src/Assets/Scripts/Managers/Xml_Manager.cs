/*
 * Records and replays user input as XML. save_XML builds a Record root containing a Settings
 * element with the current screen size and an Actions element with one A child per UserAction,
 * then saves it under Assets/Resources/SavedGameplay with a timestamped name. The write_ helpers
 * handle attributes, vectors and touches. load_XML reads the same layout back through the read_
 * helpers, stores the recorded resolution in a static field and rebuilds the action list.
 * Save_as_Text writes plain lines to a text file in the same folder.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Xml.Linq;
using System.IO;
using System.Linq;
using System.Collections.Generic;

public class Xml_Manager {

	/// <summary>
	/// load_XML sets this as a side effect, so it holds the screen size of the last file that got
	/// past read_resolution, and stays (0, 0) until then.
	/// </summary>
	public static Vector2 resolution;

	private static Dictionary<string,int> et;

	public static void save_XML(List<UserAction> actions)
	{
		Debug.Log("XML_Manager: Saving recorded user input.\n");
		
		// Create the XmlDocument.
		XmlDocument doc = new XmlDocument();
		XmlNode node_Root = doc.CreateElement("Record");

		// Settings is appended before Actions, so it comes first in the saved document.
		write_Settings(doc, node_Root);

		XmlNode node_Actions = doc.CreateElement("Actions");
		// Append the Root element.
		doc.AppendChild(node_Root);
		// Append the Actions element to the Root element.
		node_Root.AppendChild(node_Actions);

		foreach(UserAction ua in actions)
		{
			XmlNode node_action = doc.CreateElement("A");
			// The time is written with three decimals, so 1.23456 becomes "1.235".
			write_Attribute("Tm", 	string.Format("{0:0.000}",ua.time), doc, node_action);
			write_Attribute("Tp", 	ua.type, 				doc, node_action);
			write_Attribute("Pt", 	ua.press_type, 			doc, node_action);

			// Zero vectors are omitted. read_Vector3 and read_Vector2 return zero when the element
			// is missing, so these values load back unchanged.
			if(ua.position != Vector3.zero) 
				write_Vector3("pos", ua.position, 		doc, node_action);
			if(ua.click != Vector2.zero)
				write_Vector2("click", ua.click, 		doc, node_action);

			// Do this for Touch input.
			if(ua.touches != null)
			{
				// An empty touch list writes no Touches element, and load_XML assigns touches only
				// when at least one Touch is read.
				if(ua.touches.Count > 0)
				{
					XmlNode node_touches = doc.CreateElement("Touches");
					foreach(TouchWrapper touch in ua.touches)
						write_Touch(touch, node_touches, doc);

					// Append the touches element to the action element.
					node_action.AppendChild(node_touches);
				}	
			}
			else Debug.Log(" !!! Error: Xml_Manager -> save_XML: action.touches is null.\n");

			node_Actions.AppendChild(node_action);	
		}

		DirectoryInfo d = new DirectoryInfo("Assets/Resources/SavedGameplay");
		if (!d.Exists) Directory.CreateDirectory("Assets/Resources/SavedGameplay");// Create the dir if it does not exist

		// The name is only precise to the second, so two saves in the same second use one file
		// name, and the later save replaces the earlier file.
		doc.Save("Assets/Resources/SavedGameplay/Actions_" + DateTime.Now.ToString("yyy-MM-dd_H-mm-ss") + ".xml");
	}

	private static void write_Touch(TouchWrapper touch, XmlNode parent, XmlDocument doc)
	{
		XmlNode node_touch = doc.CreateElement("Touch");	// <Touch>
		write_Attribute("fingerId", touch.fingerId, doc, node_touch);
		write_Attribute("phase", touch.phase, doc, node_touch);
		write_Attribute("tapCount", touch.tapCount, doc, node_touch);
		write_Attribute("deltaTime", touch.deltaTime, doc, node_touch);

		write_Vector2("deltaPosition", touch.deltaPosition, doc, node_touch);
		write_Vector2("position", touch.position, doc, node_touch);

		parent.AppendChild(node_touch);

	}

	private static void write_Attribute(string attribute, object value, XmlDocument doc, XmlNode parent)
	{
		// <button attribute = "value" />
		XmlAttribute xml_attribute = doc.CreateAttribute(attribute);
		// Enum values are written by name, e.g. "Began" for a phase, which read_TouchPhase maps
		// back. Values read with ToInt16 on load must be written as integer text.
		xml_attribute.Value = value.ToString();
		parent.Attributes.Append(xml_attribute);
	}

	private static void write_Vector2(string name, Vector2 vector, XmlDocument doc, XmlNode parent)
	{
		// <name 
		//		X = 232.554 
		//		Y = 112.778
		//	  />
		XmlNode node_vector2 = doc.CreateElement(name);
		write_Attribute("X", vector.x, doc, node_vector2);
		write_Attribute("Y", vector.y, doc, node_vector2);
		parent.AppendChild(node_vector2);
	}

	private static void write_Vector3(string name, Vector3 vector, XmlDocument doc, XmlNode parent)
	{
		// <name 
		//		X = 232.554 
		//		Y = 112.778
		//		Z = -13.3
		//	  />
		XmlNode node_vector3 = doc.CreateElement(name);
		write_Attribute("X", vector.x, doc, node_vector3);
		write_Attribute("Y", vector.y, doc, node_vector3);
		write_Attribute("Z", vector.z, doc, node_vector3);
		parent.AppendChild(node_vector3);
	}

	private static void write_Settings(XmlDocument doc, XmlNode parent)
	{
		// <Settings>
		XmlNode node_Settings = doc.CreateElement("Settings");		

		// <Resolution 
		//		Width = 345.654
		//		Height = 754.1245
		XmlNode node_Resolution = doc.CreateElement("Resolution");
		write_Attribute("Width", Screen.width, doc, node_Resolution);
		write_Attribute("Height", Screen.height, doc, node_Resolution);
		node_Settings.AppendChild(node_Resolution);

		parent.AppendChild(node_Settings);
	}

	public static void Save_as_Text(List<string>lines)
	{
		Debug.Log ("Writing actions into a text file.\n");

		DirectoryInfo d = new DirectoryInfo("Assets/Resources/SavedGameplay");
		if (!d.Exists) Directory.CreateDirectory("Assets/Resources/SavedGameplay");// Create the dir if it does not exist

		// The using block disposes the writer, which flushes and closes the file.
		using (StreamWriter outputFile = new StreamWriter("Assets/Resources/SavedGameplay/Output_" + DateTime.Now.ToString("yyy-MM-dd_H-mm-ss") + ".txt")) {
			foreach (var line in lines)
				outputFile.WriteLine(line);
		}
	}


	// Loads the XML data into the GameActions list.
	public static List<UserAction> load_XML(string filePath)
	{
		List<UserAction>actions = new List<UserAction>();

		// Any exception in this block is caught, including a missing file, malformed XML, a
		// missing element or attribute (a null .Value access), or an unparsable number. The method
		// then returns null instead of a partial list, so callers must check for null.
		try
		{
			// Load the XML file.
			string Xml_txt = File.ReadAllText(filePath);
			XElement doc = XElement.Parse(Xml_txt);

			XElement node_Actions = doc.Element("Actions");
			// This throws when Settings or Resolution is absent, which ends the load with null.
			resolution = read_resolution(doc);

			// Only children named A are read; any other child of Actions is ignored.
			foreach (XElement onestep in node_Actions.Elements("A"))	// Grab only the One-Step actions.
			{
				// Read the One-Step atrributes: Tm, Tp, Pt;
				string tm = onestep.Attribute("Tm").Value;
				string tp = onestep.Attribute("Tp").Value;
				string pt = onestep.Attribute("Pt").Value;
				
				// Convert the strings into suitable data types.
				System.Double Tm = System.Convert.ToDouble(tm);
				// ToInt16 throws OverflowException outside -32768 to 32767, which also ends the
				// load with null.
				int Tp = System.Convert.ToInt16(tp);
				int Pt = System.Convert.ToInt16(pt);

				// read the action position value, if one exists.
				Vector3 position = read_Vector3("pos", onestep);
				Vector2 click = read_Vector2("click", onestep);

				List<TouchWrapper> touches = new List<TouchWrapper>();

				XElement node_Touches = onestep.Element("Touches");
				if(node_Touches != null)
				{
					// Grab the touches.
					foreach (XElement keyValue in node_Touches.Elements("Touch"))
					{
						TouchWrapper touch = read_Touch(keyValue);
						touches.Add(touch);
					}
				}

				// Construct the one-step action.
				UserAction action = new UserAction(Tm, Tp, Pt, position, click);

				if(touches.Count > 0) action.touches = touches;

				// Append the one-step action to the list.
				actions.Add(action);
			}

		}
		catch (Exception)
		{
			Debug.Log("Xml_Manager: Error loading file " + filePath + ".\n");
			return null;
		}

		return actions;
	}

	public static Vector2 read_resolution(XElement node_Root)
	{
		XElement node_Settings = node_Root.Element("Settings");
		XElement node_resolution = node_Settings.Element("Resolution");
		
		string w = node_resolution.Attribute("Width").Value;
		string h = node_resolution.Attribute("Height").Value;

		float x = (float)System.Convert.ToDouble(w);
		float y = (float)System.Convert.ToDouble(h);

		return new Vector2(x, y);
	}

	private static Vector2 read_Vector2(string name, XElement xelement)
	{
		XElement node_vector2 = xelement.Element(name);

		// A missing element yields zero, but a present element without an X or Y attribute throws.
		if(node_vector2 != null)
		{
			string xText = node_vector2.Attribute("X").Value;
			string yText = node_vector2.Attribute("Y").Value;

			float x = (float)System.Convert.ToDouble (xText);
			float y = (float)System.Convert.ToDouble (yText);

			return new Vector2(x, y);
		}
		else return Vector2.zero;
	}
	
	private static Vector3 read_Vector3(string name, XElement xelement)
	{
		XElement node_Vector3 = xelement.Element(name);
		
		if(node_Vector3 != null)
		{
			string xText = node_Vector3.Attribute("X").Value;
			string yText = node_Vector3.Attribute("Y").Value;
			string zText = node_Vector3.Attribute("Z").Value;

			float x = (float)System.Convert.ToDouble (xText);
			float y = (float)System.Convert.ToDouble (yText);
			float z = (float)System.Convert.ToDouble (zText);

			return new Vector3(x,y,z);
		}
		else return Vector3.zero;
	}

	// Load one touch from file.
	private static TouchWrapper read_Touch(XElement node_touch)
	{
		// <Touch>
		string fingerIdText = node_touch.Attribute("fingerId").Value;
		string phaseText = node_touch.Attribute("phase").Value;
		string tapCountText = node_touch.Attribute("tapCount").Value;
		string deltaTimeText = node_touch.Attribute("deltaTime").Value;

		int fingerId = System.Convert.ToInt16(fingerIdText);
		int tapCount = System.Convert.ToInt16(tapCountText);
		// The text is parsed as a decimal and then narrowed to float.
		float deltaTime = (float)System.Convert.ToDecimal (deltaTimeText);
		TouchPhase phase = read_TouchPhase(phaseText);

		Vector2 position = read_Vector2("position", node_touch);
		Vector2 deltaPosition = read_Vector2("deltaPosition", node_touch);

        
        return new TouchWrapper()
        {
            fingerId = fingerId,
            tapCount = tapCount,
            deltaTime = deltaTime,
            phase = phase,
            deltaPosition = deltaPosition,
            position = position,
        };
    }

	/// <summary>
	/// Matching is case-sensitive, and any unrecognized name falls back to Stationary.
	/// </summary>
	private static TouchPhase read_TouchPhase(string name)
	{
		switch(name)
		{
			case "Began": 			return TouchPhase.Began;
			case "Moved": 			return TouchPhase.Moved;
			case "Stationary": 		return TouchPhase.Stationary;
			case "Ended": 			return TouchPhase.Ended;
			case "Canceled": 		return TouchPhase.Canceled;
			default: 				return TouchPhase.Stationary;
		}
	}

}
