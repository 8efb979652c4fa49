using UnityEngine;

public class SellerioIcon : ActorIcon
{
	Sellerio sellerio;

	// Use this for initialization
	void Start()
	{
		InitActorIcon();
		sellerio = transform.parent.GetComponent<Sellerio>();
	}

	// Update is called once per frame
	void Update()
	{
		// With DisplayIcon off the icon is hidden, whatever the shadow state.
		if (!sellerio.DisplayIcon)
		{
			Type = IconType.None;
			return;
		}

		if (sellerio.IsHiddenInShadow)
		{
			Type = IconType.Hidden;
		}
		else
		{
			Type = IconType.Visible;
		}
	}
}
