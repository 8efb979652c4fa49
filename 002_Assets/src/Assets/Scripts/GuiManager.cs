/*
 * Lazily created GUI host that survives scene loads. Objects are added to and removed from a root
 * container, which is updated once per frame and drawn on every OnGUI call.
 */
using UnityEngine;

public class GuiManager : MonoBehaviour
{
	private static GuiManager instance;

	private GuiContainer root;
	private int updatedFrame = -1;

	public static GuiManager Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject obj = new GameObject("GuiManager");
				DontDestroyOnLoad(obj);
				instance = obj.AddComponent<GuiManager>();
			}
			return instance;
		}
	}

	private void Awake()
	{
		this.root = new GuiContainer();
	}

	public void AddObject(GuiObject obj)
	{
		this.root.AddObject(obj);
	}

	public void RemoveObject(GuiObject obj)
	{
		this.root.RemoveObject(obj);
	}

	private void OnGUI()
	{
		// OnGUI can run several times in one frame, so the frame check limits updates to one per
		// frame.
		if (this.updatedFrame != Time.frameCount)
		{
			this.updatedFrame = Time.frameCount;
			this.root.UpdateObject();
		}

		this.root.Draw();
	}
}
