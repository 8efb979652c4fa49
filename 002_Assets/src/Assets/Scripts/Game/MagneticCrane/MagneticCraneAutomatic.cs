/*
 * Moves Cart along world z at Speed units per second, looping between the lowest and highest z of
 * the RailZ child transforms. When the cart reaches or passes either bound it jumps back to its
 * starting end: minZ for positive Speed, maxZ otherwise.
 */
using UnityEngine;

namespace Assets.Scripts.Game.MagneticCrane
{
	public class MagneticCraneAutomatic : GameBaseBehaviour 
	{
		public GameObject Cart;
		public float Speed;

		/// <summary>
		/// Starting bounds that any rail within ±9999 replaces in Start.
		/// </summary>
		[SerializeThis] private float _minZ = 9999;
		[SerializeThis] private float _maxZ = -9999;
		[SerializeThis] private Vector3 _speed = Vector3.zero;

		// Use this for initialization
		void Start () 
		{	
			var rails = this.FindChildrenRecursive("RailZ");
			foreach (Transform t in rails) 
			{
				if (t.position.z < this._minZ)
					_minZ = t.position.z;
				if (t.position.z > this._maxZ)
					_maxZ = t.position.z;
			}

			_speed = new Vector3(0,0,Speed);
		}

		private void ResetPosition()
		{
			this.Cart.transform.position = Speed > 0 ? new Vector3(Cart.transform.position.x, Cart.transform.position.y, _minZ) : new Vector3(Cart.transform.position.x, Cart.transform.position.y, _maxZ);
		}

		// Update is called once per frame
		void Update () 
		{
			Cart.transform.position = Cart.transform.position + this._speed * Time.deltaTime;

			if (Cart.transform.position.z >= _maxZ || Cart.transform.position.z <= _minZ)
			{
				this.ResetPosition();
			}
		}
	}
}
