/*
 * Base for timed scenarios. Update calls Run, which sets IsPlaying until a subclass clears it.
 * After the first run the scenario either stops or waits RepeatInterval seconds of idle time
 * before running again. Subclasses call base.Update every frame so this scheduling keeps working.
 */
using UnityEngine;

public abstract class Scenario : GameBaseBehaviour {

	public bool AutoStart = true;

	public bool Repeat;
	public float RepeatInterval;

	public bool IsPlaying{ get; protected set; }

	protected bool running;
    private bool firstRun = true;
	
	protected float waitTime;
	protected float playTime;

	protected override void Awake ()
	{
		base.Awake ();
		IsPlaying = false;
		if (AutoStart) running = true;
	}

	protected virtual void Update ()
	{
		if (!running) return;
		if (IsPlaying) return;

        if (firstRun)
        {
            Run();
        }
        else
        {
            if (!Repeat)
            {
                running = false;
                return;
            }

            // waitTime grows only while not playing, and Run zeroes it, so the interval counts
            // from the end of the previous play.
            waitTime += Time.deltaTime;
            if (waitTime >= RepeatInterval) Run();
        }
	}

	public virtual void Run()
	{
		running = true;
		IsPlaying = true;

        firstRun = false;

		waitTime = 0;
		playTime = 0;
	}
}
