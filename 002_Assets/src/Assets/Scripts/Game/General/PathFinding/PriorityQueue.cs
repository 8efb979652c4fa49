/*
 * Unsorted priority queue. Enqueue appends, and Dequeue scans every item for the smallest priority
 * under the default comparer and removes it, so each dequeue costs time linear in the item count.
 */
using System.Collections.Generic;

public class PriorityQueue<TValue, TPriority>
{
	private readonly List<KeyValuePair<TPriority, TValue>> items = new List<KeyValuePair<TPriority, TValue>>();

	public int Count { get { return items.Count; } }

	public void Enqueue(TValue value, TPriority priority)
	{
		items.Add(new KeyValuePair<TPriority, TValue>(priority, value));
	}

	public KeyValuePair<TPriority, TValue> Dequeue()
	{
		Comparer<TPriority> comparer = Comparer<TPriority>.Default;
		int best = 0;
		// A strict less-than keeps the earliest-enqueued item among equal priorities. On an empty
		// queue, reading items[0] below throws.
		for (int i = 1; i < items.Count; i++)
		{
			if (comparer.Compare(items[i].Key, items[best].Key) < 0)
				best = i;
		}
		KeyValuePair<TPriority, TValue> item = items[best];
		items.RemoveAt(best);
		return item;
	}

	public bool Remove(TValue value)
	{
		int index = items.FindIndex(item => EqualityComparer<TValue>.Default.Equals(item.Value, value));
		if (index < 0)
			return false;
		items.RemoveAt(index);
		return true;
	}

	public void Clear()
	{
		items.Clear();
	}
}
