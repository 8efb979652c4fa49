/*
 * Drives a tracked drilling vehicle and animates its drill. MoveTo stores a target, asks
 * CharacterRotation to turn toward it and sets the Rotating state. Update switches to Moving once
 * the turn ends, and FixedUpdate then sets the rigidbody's velocity toward the target until it is
 * close, returning to Idle. Update also ramps the drill spin toward full speed or zero and spreads
 * the arms in proportion. Lights and track scrolling change through properties that act only on a
 * real change, and OnDeserialized reapplies both after a load.
 */
using UnityEngine;

public class Driller : GameBaseBehaviour
{
    protected enum DrillerState
    {
        Idle,
        Rotating,
        Moving
    }

    public AudioSource DrillerStartAudio;
    public AudioSource DrillerRunninAudio;
    public AudioSource DrillerLightAudio;
    public AudioSource DrillerDrillingAudio;

    public Transform DrillHolder;
    public Transform[] DrillArm;
    public Transform[] DrillRotor;
    public GameObject[] LightsVolumes;
    [SerializeThis]
    public float Speed = 2f;
    

    [SerializeField]
    protected float DrillRotateSpeed = 450f;
    [SerializeThis]
    protected bool drilling;
    [SerializeThis]
    protected float curDrillRotateSpeed;
    [SerializeThis]
    protected float curArmAngle;


    #region Puzzle components
    [SerializeThis]
    private bool lightsEnabled;
    [SerializeThis]
    private bool tracksMoving;
    #endregion

    protected Light[] lights;
    protected AnimatedUVs tracksAnimation;

    [SerializeThis]
    protected DrillerState state;
    [SerializeThis]
    protected Vector3 target;

    protected CharacterRotation rotation;

    public bool LightsEnabled
    {
        get
        {
            return lightsEnabled;
        }
        set
        {
            // Returning on an unchanged value keeps the light sound from replaying when the same
            // value is set again.
            if (value == lightsEnabled)
            {
                return;
            }
            lightsEnabled = value;

            SetLights(lightsEnabled);
            if (DrillerLightAudio != null)
            {
                DrillerLightAudio.Play();
            }
        }
    }
        

    public bool TracksMoving
    {
        get
        {
            return tracksMoving;
        }
        private set
        {
            if (tracksMoving != value)
            {
                tracksMoving = value;
                UpdateTracksMoving();
                if (tracksMoving && DrillerRunninAudio != null)
                {
                    DrillerRunninAudio.Play();
                }
            }
        }
    }

    public CharacterRotation Rotation
    {
        get
        {
            return rotation;
        }
    }

    /// <summary>
    /// Counts the Rotating phase as moving too, so a caller waiting for Idle sees the whole trip,
    /// turn included.
    /// </summary>
    public bool Moving
    {
        get
        {
            return state != DrillerState.Idle;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        lights = GetComponentsInChildren<Light>();
        tracksAnimation = GetComponentInChildren<AnimatedUVs>();

        rotation = GetComponent<CharacterRotation>();

        // A restored object gets its lights from OnDeserialized instead, once lightsEnabled has
        // been read back.
        if (this.IsBeingDeserialized())
        {
            return;
        }

        SetLights(lightsEnabled);
    }

    /// <summary>
    /// Lights and the track UV rate are not serialized themselves, so the restored flags are pushed
    /// back onto them here.
    /// </summary>
    private void OnDeserialized()
    {
        SetLights(lightsEnabled);
        UpdateTracksMoving();
    }

    protected void Update()
    {
        if (LevelSerializer.IsDeserializing)
        {
            return;
        }

        //  Switch to movement only after rotation has finished
        if (state == DrillerState.Rotating && !rotation.Rotating)
        {
            state = DrillerState.Moving;
        }

        float targetSpeed = (drilling) ? DrillRotateSpeed : 0;

        // The spin rate changes by half of DrillRotateSpeed per second, so with the default 450 it
        // takes two seconds to go from rest to full speed or back; the clamps below stop it
        // overshooting the target.
        float spinUpTime = DrillRotateSpeed / 2f;

        if (curDrillRotateSpeed > targetSpeed)
        {
            curDrillRotateSpeed -= spinUpTime * Time.deltaTime;
            if (curDrillRotateSpeed < targetSpeed)
            {
                curDrillRotateSpeed = targetSpeed;
            }
        }
        else if (curDrillRotateSpeed < targetSpeed)
        {
            curDrillRotateSpeed += spinUpTime * Time.deltaTime;
            if (curDrillRotateSpeed > targetSpeed)
            {
                curDrillRotateSpeed = targetSpeed;
            }
        }

        if (DrillHolder)
        {
            DrillHolder.Rotate(-curDrillRotateSpeed * Time.deltaTime, 0, 0, Space.Self);
        }

        for (int i = 0; i < DrillRotor.Length; ++i)
        {
            DrillRotor[i].Rotate(-curDrillRotateSpeed * Time.deltaTime, 0, 0, Space.Self);
        }

        // Arm spread follows the spin rate: at half speed the ratio is 0.5 and the arms sit at
        // 12.5 of the 25 degrees.
        float ratio = curDrillRotateSpeed / DrillRotateSpeed;
        if (ratio > 1f)
        {
            ratio = 1f;
        }

        float maxArmAngle = 25;
        float newArmAngle = Mathf.Lerp(0, maxArmAngle, ratio);
        // Transform.Rotate is relative, so only the change since the last frame is applied;
        // curArmAngle keeps the total so the arms come back to their rest pose when the drill
        // stops.
        float armAngleChange = newArmAngle - curArmAngle;
        curArmAngle = newArmAngle;

        for (int i = 0; i < DrillArm.Length; ++i)
        {
            DrillArm[i].Rotate(0, -armAngleChange, 0, Space.Self);
        }
    }

    private void FixedUpdate()
    {
        if (LevelSerializer.IsDeserializing)
        {
            return;
        }

        if (state != DrillerState.Moving)
        {
            return;
        }

        // Height is ignored: the driller stops once it is within 0.1 units of the target on the XZ
        // plane, a squared distance below 0.01.
        Vector3 delta = target - CachedTransform.position;
        delta.y = 0;
        if (delta.sqrMagnitude < 0.01)
        {
            // A velocity-change force equal to minus the velocity halts the body at once, whatever
            // its mass.
            CachedRigidbody.AddForce(-CachedRigidbody.velocity, ForceMode.VelocityChange);
            state = DrillerState.Idle;
            TracksMoving = false;
            return;
        }

        delta = delta.normalized * Speed;

        Vector3 velocity = CachedRigidbody.velocity;
        // With gravity on, the vertical velocity is left out of the correction so falling is kept;
        // without gravity the zero y of delta cancels any vertical drift.
        if (CachedRigidbody.useGravity)
        {
            velocity.y = 0;
        }

        // Adds exactly the difference, so after this step the horizontal velocity equals Speed
        // toward the target.
        Vector3 changeVelocity = delta - velocity;

        CachedRigidbody.AddForce(changeVelocity, ForceMode.VelocityChange);
    }

    public void MoveTo(Vector3 target)
    {
        this.target = target;

        Vector2 direction = Vector3Extensions.Vec2XZ(target) - Vector3Extensions.Vec2XZ(CachedTransform.position);
        // Heading is measured with the z component negated: a target straight along +x gives 0
        // degrees, one straight along +z gives -90.
        float angle = Mathf.Atan2(-direction.y, direction.x) * Mathf.Rad2Deg;
        state = DrillerState.Rotating;
        rotation.RotateTo(angle, RotationType.ShortestPath);

        TracksMoving = true;
    }

    protected void SetLights(bool enabled)
    {
        for (int i = 0; i < lights.Length; ++i)
        {
            lights[i].enabled = enabled;
        }

        for (int i = 0; i < LightsVolumes.Length; ++i)
        {
            LightsVolumes[i].SetActive(enabled);
        }
    }

    protected void UpdateTracksMoving()
    {
        // Tracks scroll their texture at 0.1 along v while moving and stand still otherwise.
        tracksAnimation.uvAnimationRate.y = tracksMoving ? 0.1f : 0f;
    }

    public void StartDrilling()
    {
        drilling = true;
        if (DrillerDrillingAudio != null)
        {
            DrillerDrillingAudio.Play();
        }
    }

    public void StopDrilling()
    {
        drilling = false;
    }
}
