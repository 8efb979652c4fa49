/*
 * Gives each subclass one lazily found instance: the getter searches the scene only once and
 * caches even a null result, and Awake destroys the whole game object of any duplicate.
 */
using UnityEngine;

public class Singleton<T> : GameBaseBehaviour where T : GameBaseBehaviour  
{
    protected static T instance;
    protected static bool loaded;
    
	public static T Instance
    {
		get
        {
            if (!loaded)
            {
                instance = (T)FindObjectOfType(typeof(T));
                loaded = true;
            }

            return instance;
		}
	}

    public static bool Exists { get { return Instance != null; } }

    /// <summary>
    /// Sealed, so subclasses do their setup in InitSingleton, which runs only for the surviving
    /// instance.
    /// </summary>
    protected sealed override void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        base.Awake();

        instance = this as T;
        loaded = true;
        InitSingleton();
    }

    protected virtual void InitSingleton() { }
}
