/*
 * Moves a rigidbody by the combined direction of the running belts it touches. Collision enter and
 * exit keep affectingBelts up to date and register this object with each belt, so the belt can
 * call BeltChanged when it starts, stops or slows. UpdateMove then recomputes move from the belts.
 */
using System.Collections.Generic;
using UnityEngine;

public class MovedByBelt : GameBaseBehaviour
{
	private Vector3 move;

	[SerializeThis]
	private bool isActive = true;

	private List<MovingBelt> affectingBelts = new List<MovingBelt>();

	private List<Vector3> directions = new List<Vector3>();

	public bool IsActive
	{
		get
		{
			return isActive;
		}
		set
		{
			isActive = value;
		}
	}

	public bool IsAffectedByBelt
	{
		get
		{
			return affectingBelts.Count > 0;
		}
	}

	private void FixedUpdate()
	{
		if (isActive && affectingBelts.Count > 0)
		{
			// move is in units per second, scaled by the physics step here.
			base.CachedRigidbody.position += move * Time.deltaTime;
		}
	}

	private void OnDisable()
	{
		// Unregistering from each belt stops belts from notifying a disabled object, and the
		// recomputed move is zero.
		if (affectingBelts.Count != 0)
		{
			for (int i = 0; i < affectingBelts.Count; i++)
			{
				affectingBelts[i].RemoveObject(this);
			}
			affectingBelts.Clear();
			UpdateMove();
		}
	}

	public void BeltChanged()
	{
		UpdateMove();
	}

	private void UpdateMove()
	{
		move = Vector3.zero;
		if (affectingBelts.Count <= 0)
		{
			return;
		}
		directions.Clear();
		for (int i = 0; i < affectingBelts.Count; i++)
		{
			MovingBelt movingBelt = affectingBelts[i];
			if (!movingBelt.Running)
			{
				continue;
			}
			// Belts with equal directions count once. Two touching belts both at (1,0,0) move the
			// object at (1,0,0), not (2,0,0).
			if (directions.Contains(movingBelt.direction))
			{
				continue;
			}
			move += movingBelt.direction;
			directions.Add(movingBelt.direction);
		}
	}

	private void OnCollisionEnter(Collision collision)
	{
		if (collision.collider == null)
		{
			return;
		}
		MovingBelt belt = collision.collider.GetComponent<MovingBelt>();
		if (belt != null && !affectingBelts.Contains(belt))
		{
			affectingBelts.Add(belt);
			belt.AddObject(this);
			UpdateMove();
		}
	}

	private void OnCollisionExit(Collision collision)
	{
		if (collision.collider != null)
		{
			MovingBelt belt = collision.collider.GetComponent<MovingBelt>();
			if (belt != null)
			{
				affectingBelts.Remove(belt);
				belt.RemoveObject(this);
				UpdateMove();
			}
		}
	}
}
