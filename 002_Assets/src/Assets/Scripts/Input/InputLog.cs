/*
 * Collects text lines only while recording, and on SaveLines writes any collected lines out as
 * text and clears the list.
 */
using System.Collections.Generic;

public static class InputLog
{
	private static readonly List<string> lines = new List<string>();

	public static void AddLine(string line)
	{
		if (InputRecorder.Recording)
			lines.Add(line);
	}

	public static void SaveLines()
	{
		if (lines.Count > 0)
			Xml_Manager.Save_as_Text(lines);
		lines.Clear();
	}
}
