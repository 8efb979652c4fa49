/*
 * A full-screen GUI node that holds child objects sorted by ZIndex. It updates enabled children
 * and draws drawn children in that order, lowest first, and re-sorts only when NeedsSort is set.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GuiContainer : GuiObject
{
	private List<GuiObject> objects = new List<GuiObject>();

	public GuiContainer()
		: base(new Rect(0, 0, Screen.width, Screen.height))
	{
	}

	/// <summary>
	/// Set when a child's ZIndex changes; the children are sorted again before the next update or draw.
	/// </summary>
	public bool NeedsSort { get; set; }

	public void AddObject(GuiObject obj)
	{
		obj.Parent = this;
		this.objects.Add(obj);
		this.NeedsSort = true;
	}

	public void RemoveObject(GuiObject obj)
	{
		if (this.objects.Remove(obj))
			obj.Parent = null;
	}

	private void Sort()
	{
		if (!this.NeedsSort)
			return;

		this.objects = this.objects.OrderBy(o => o.ZIndex).ToList();
		this.NeedsSort = false;
	}

	public override void UpdateObject()
	{
		base.UpdateObject();
		Sort();

		// Iterates over a copy, so a child's update may add or remove objects without breaking the
		// loop.
		foreach (GuiObject obj in this.objects.ToArray())
		{
			if (obj.Enabled)
				obj.UpdateObject();
		}
	}

	public override void Draw()
	{
		Sort();

		Color color = GUI.color;
		foreach (GuiObject obj in this.objects)
		{
			if (!obj.IsDrawn)
				continue;

			// Each child's opacity scales the container's current alpha, which is restored after
			// the loop.
			GUI.color = new Color(color.r, color.g, color.b, color.a * obj.Opacity);
			obj.Draw();
		}
		GUI.color = color;
	}
}
