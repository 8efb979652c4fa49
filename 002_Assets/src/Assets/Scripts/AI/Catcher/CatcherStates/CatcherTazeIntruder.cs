/*
 * Tazes a caught intruder. Start captures it, then plays every particle system under the machine's
 * TaserSparkle child along with the taser audio. Execute fires a SellerioKilledEvent once
 * DeathDelay seconds have passed. The killed flag makes that event fire just once per entry, and
 * Stop halts the sparkles gathered in Start.
 */
using UnityEngine;
using Solvino.Extensions;

public class CatcherTazeIntruder : CatcherState
{
    private const float DeathDelay = 2.5f;

	[SerializeThis]
    private ParticleSystem[] sparkles;
	[SerializeThis]
	private float time;
	[SerializeThis]
	private bool killed;
	
	// Default constructor for calling from inheritor
    public CatcherTazeIntruder() : this(null) { }
    public CatcherTazeIntruder(Catcher machine) : base(machine) { }
	
	public override void Start()
	{
		killed = false;
		time = 0;
        Machine.Intruder.Capture(explode: true);
        
        var sparkleParent = Machine.FindChildRecursive("TaserSparkle");
        // Each child of TaserSparkle fills one slot, so the array is rebuilt to the child count on
        // every entry.
        this.sparkles = new ParticleSystem[sparkleParent.childCount]; 
        for (int i = 0; i < sparkleParent.childCount; i++)
        {
            this.sparkles[i] = sparkleParent.GetChild(i).GetComponent("ParticleSystem") as ParticleSystem;
        }
        
        for (int i = 0; i < sparkles.Length; i++)
        {
            this.sparkles[i].Play();
        }
        
        if (Machine.TaserAudio != null)
        {
            Machine.TaserAudio.Play(PlayAudioFlags.ChatterColleague);
        }
	}
	
	public override void Execute()
	{
		// After the event fires, the timer stops advancing and nothing further happens in this
		// state.
		if (killed)
		{
			return;
		}
		
		time += Time.deltaTime;
		
        // With DeathDelay 2.5 at 60 frames per second, this fires on about the 150th frame.
        if (time >= DeathDelay)
		{
			EventManager.FireEvent(new SellerioKilledEvent(Machine));
			killed = true;
		}

	}
	
	public override void Stop()
	{
		
        for (int i = 0; i < sparkles.Length; i++)
		{
            this.sparkles[i].Stop();
		}
        
		
	}      
}
