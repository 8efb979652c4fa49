/*
 * Reuses freed items in first-in order and creates a new one when none are free.
 */
using System.Collections.Generic;

public class Pool<T> where T : new()
{
    protected Queue<T> freeItems = new Queue<T>();

    public T GetItem()
    {
        if (freeItems.Count > 0) return freeItems.Dequeue();
        else return new T();
    }

    public void FreeItem(T item)
    {
        freeItems.Enqueue(item);
    }
}
