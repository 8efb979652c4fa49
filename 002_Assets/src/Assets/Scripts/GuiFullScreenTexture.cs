/*
 * Draws one texture over the whole screen with the given scale mode.
 */
using UnityEngine;

public class GuiFullScreenTexture : GuiObject
{
	private readonly Texture2D texture;
	private readonly ScaleMode scaleMode;

	public GuiFullScreenTexture(Texture2D texture, ScaleMode scaleMode)
		: base(new Rect(0, 0, Screen.width, Screen.height))
	{
		this.texture = texture;
		this.scaleMode = scaleMode;
	}

	public override void Draw()
	{
		// The rect is rebuilt on every draw so that it follows any change in screen size.
		this.rect = new Rect(0, 0, Screen.width, Screen.height);
		GUI.DrawTexture(this.rect, this.texture, this.scaleMode);
	}
}
