/*
 * Queues OrdersUpdater objects, and while any are waiting and the overseer is not already playing
 * its give-order animation, asks the overseer to give orders each frame. ProcessOrder takes the
 * oldest queued entry and runs it. Queue.Dequeue throws on an empty queue, so call it only while
 * entries remain.
 */
using System.Collections.Generic;
using UnityEngine;

public class SuperTerminal : GameBaseBehaviour
{
	private Queue<OrdersUpdater> _orderQueue;

	public OverseerAI Overseer;

	private const float _delay = 5f;
	private float _currDelay = 0f;

	protected override void Awake()
	{
		base.Awake();
		_orderQueue = new Queue<OrdersUpdater> ();
		_currDelay = 0f;
	}

	public void AddToOrderQueue(OrdersUpdater ordersUpdater)
	{
		_orderQueue.Enqueue (ordersUpdater);
	}
	
	// Update is called once per frame
	public void Update ()
	{
		//No additional updates if game is deserializing.
		if (LevelSerializer.IsDeserializing) return;

		if (this.Overseer == null) return;
		if (this._orderQueue.Count == 0) return;

		if (!this.Overseer.AnimGiveOrder)
		{
			this.Overseer.GiveOrders();
		}
	}

	public void ProcessOrder()
	{
		var ordersUpdater = this._orderQueue.Dequeue();
		ordersUpdater.GiveOrders();
	}
}
