using System;
using UnityEngine;

/// <summary>
/// Base class for all GUI objects. Provides base renderering and user intput logic.
/// </summary>
public abstract class GuiObject : IComparable<GuiObject>
{
	/// <summary>
	/// Default time for all fade methods.
	/// </summary>
	public const float DefaultFadeTime = 0.4f;

	/// <summary>
	/// The rectangle. Defined at creation and can be changed only by derived classes.
	/// </summary>
	protected Rect rect;
	/// <summary>
	/// The z-index for sorting. Serves as priority during rendering and processing.
	/// </summary>
	protected int zIndex;

	/// <summary>
	/// Flag used to indicate if GUI object is currently fading.
	/// </summary>
	protected bool fading;
	/// <summary>
	/// Fading speed.
	/// </summary>
	protected float fadeSpeed;
	/// <summary>
	/// How transparent is the GUI object. 0 mean completely transparent, 1 completely visible.
	/// </summary>
	protected float opacity;

	public GuiObject(Rect rect)
	{
		this.rect = rect;

		// Defaults: fully opaque, enabled and visible, not fading. IsClickThrough stays false, so
		// a new object blocks input beneath it.
		this.zIndex = 0;
		this.opacity = 1f;
		this.fading = false;
		this.Enabled = true;
		this.Visible = true;
	}

	/// <summary>
	/// Parent container. Set to null if GuiObject has no container.
	/// </summary>
	public GuiContainer Parent { get; set; }

	/// <summary>
	/// Defined at creation, not editable after.
	/// </summary>
	public Rect Rect { get { return this.rect; } }

	/// <summary>
	/// If set to false it will not be updated/processed. Leaves Visible and fading props untouched.
	/// Optimization: if container is disabled then all his children are disabled (but their Enabled props still can be true).
	/// </summary>
	public bool Enabled { get; set; }

	/// <summary>
	/// If set to false it will not be rendered. Leaves Enabled and fading props untouched.
	/// Optimization: if container is invisible then all his children are invisible (but their Visible props still can be true).
	/// </summary>
	public bool Visible { get; set; }

	/// <summary>
	/// Flag indicating how this GUI object should participate in input handling.
	/// If this is set to true other GUI objects on the same z-level will be able to receive input when they are overlapped by this object.
	/// Can be used forexample for semi-transparent pop-ups that doesn't have buttons.
	/// If overlapping GUI objects should blocked touch input IsClickThrough should be set to false.
	/// </summary>
	public bool IsClickThrough { get; set; }

	/// <summary>
	/// GUISkin to be used during rendering of this GUI object.
	/// </summary>
	public GUISkin GuiSkin { get; set; }
	
	/// <summary>
	/// Z-level. Greater z-index means that GUI object will be "closer" to user. In case of conflict during input handling
	/// object with greater z-index will handle input. GuiContainer use this property for sorting its child objects.
	/// </summary>
	public int ZIndex
	{
		get
		{
			return this.zIndex;
		}
		set
		{
			if (this.zIndex != value)
			{
				this.zIndex = value;
				// Only a real change marks the parent for re-sorting. An object without a parent
				// has nothing to re-sort.
				if (this.Parent != null)
					this.Parent.NeedsSort = true;
			}
		}
	}

	/// <summary>
	/// Current opacity value. Guaranteed to be clamped to 0..1.
	/// </summary>
	public float Opacity
	{
		get
		{
			return this.opacity;
		}
		set
		{
			this.opacity = Mathf.Clamp01(value);
		}
	}

	/// <summary>
	/// Flag indicating if GUI view can be drawn, not geometrically. 
	/// </summary>
	public bool IsDrawn
	{
		get
		{
			// A fully faded-out object is treated as not drawn, so it also stops catching clicks.
			return this.Visible && this.Opacity > 0;
		}
	}

	/// <summary>
	/// Handles the input event.
	/// </summary>
	/// <param name="gesture">Gesture that define input event that need to be handled</param>
	/// <returns>True if GuiObject consumed the input event, else false</returns>
	public virtual bool HandleInput(Gesture gesture)
	{
		// The base object consumes no input. Derived classes return true to stop further handling.
		return false;
	}

	/// <summary>
	/// Find the clickable GUI object at specific position. Takes the visibility, opacity and click-through flag into account.
	/// </summary>
	/// <param name="pos">Position. Coordinates are based on screen (i.e. constant GUI rect).</param>
	public virtual GuiObject GetClickableOnPosition(Vector2 pos)
	{
		// Click-through, hidden or fully transparent objects return null, so the position falls
		// through to objects beneath.
		if (!this.IsClickThrough && this.IsDrawn && this.Contains(pos))
			return this;

		return null;
	}

	/// <summary>
	/// Updates state of GUI object. Should be called once per frame before rendering. Processes visual effects, input, sets values, etc.
	/// GuiObject base class will be handling fading logic. Derived classes should update only if GUI object is Enabled.
	/// </summary>
	public virtual void UpdateObject()
	{
		if (this.fading)
		{
			// The Opacity setter clamps, so the final step lands exactly on 0 or 1. For example,
			// fadeSpeed 2.5 with a 0.016 s frame adds 0.04 per frame.
			this.Opacity += CustomTime.guiDeltaTime * this.fadeSpeed;

			// The exact float comparison holds only because Clamp01 returns exactly 0 or 1 at the
			// ends.
			if (this.Opacity == 0 || this.Opacity == 1)
				this.fading = false;
		}
	}

	/// <summary>
	/// Draws content of view. Should be called once after UpdateObject() to render GUI object if it is IsDrawn.
	/// </summary>
	public virtual void Draw()
	{
	}

	/// <summary>
	/// Tests if this GUI object contains specific coordinates.
	/// </summary>
	/// <param name="pos">Coordinates to test. Coordinates are based on screen</param>
	/// <returns>True if GUI object contains specified coordinates</returns>
	public virtual bool Contains(Vector2 pos)
	{
		return this.rect.Contains(pos);
	}

	/// <summary>
	/// Fadeins the GUI object, if isn't already fully visible.
	/// </summary>
	/// <param name="time">Fading time in seconds.</param>
	public void FadeIn(float time = DefaultFadeTime)
	{
		// Already fully visible: no fade is needed, and any fade still flagged is cancelled.
		if (this.Opacity == 1)
		{
			this.fading = false;
			return;
		}

		// With time 0.4, speed is 2.5 per second, so a fade from 0 takes 0.4 s and a fade from 0.5
		// takes 0.2 s.
		this.fadeSpeed = 1 / time;
		this.fading = true;
	}

	/// <summary>
	/// Fadeout the GUI object, if isn't already fully invisible.
	/// </summary>
	/// <param name="time">Fading time in seconds.</param>
	public void FadeOut(float time = DefaultFadeTime)
	{
		if (this.Opacity == 0)
		{
			this.fading = false;
			return;
		}

		// A negative speed makes UpdateObject lower opacity until it clamps to 0.
		this.fadeSpeed = -1 / time;
		this.fading = true;
	}

	#region IComparable members

	public int CompareTo(GuiObject other)
	{
		// Ascending z-index order. Equal z-indices compare as 0, so sorting gives no order among
		// them.
		return this.ZIndex.CompareTo(other.ZIndex);
	}

	#endregion
}
