/*
 * Watches SellerioDetection. When the rate reaches at least 1, it turns on a volumetric light and
 * adds itself to the SuperTerminal order queue; when the rate drops, the light fades out.
 * Intensity moves 0.5 per second through this instance's own material copy. GiveOrders starts a
 * turnstile swing and ends the child GetOrders. The swing rotates -120 degrees on Z over 0.666
 * seconds, then resets to rest on the next frame.
 */
using UnityEngine;

public class OrdersUpdater : GameBaseBehaviour
{
    private const float _turnstileAnimationLength = 0.666f;

    public SuperTerminal SuperTerminal;

    public GameObject VolumetricLight;

    public Transform Turnstile;

    private GetOrders _getOrders;
    protected SellerioDetection _sellerioDetection;

    private Material _volumetricLightMaterial;

    private bool _volumetricLightEnabled;
    private float _volumetricLightIntensity;

    private Color _volumetricLightColor;

    private bool _detected;

    private bool _animateTurnstile;

    private float _turnstileTime;

    private Vector3 _turnstileRotation;

    protected override void Awake()
    {
        base.Awake();

        _sellerioDetection = GetComponent<SellerioDetection>();
        _getOrders = GetComponentInChildren<GetOrders>();

	    _volumetricLightIntensity = 0;
	    // Copies the material so intensity changes do not affect other objects that share the
	    // original.
	    _volumetricLightMaterial = new Material(VolumetricLight.renderer.material);
	    // The base color is read once; intensity scales it, so 0 is black and 1 is the original
	    // color.
	    _volumetricLightColor = _volumetricLightMaterial.GetColor("_LightColor");
	    _volumetricLightMaterial.SetColor("_LightColor", _volumetricLightColor * _volumetricLightIntensity);
	    VolumetricLight.renderer.material = _volumetricLightMaterial;

	    // Only clears the flag; intensity is already 0, so the light starts dark.
	    DisableLight();

        if(Turnstile != null)
        {
            _turnstileRotation = Turnstile.localEulerAngles;
        }

		if (this.IsBeingDeserialized ()) {
			return;
		}
    }

	private void DisableLight()
	{
		_volumetricLightEnabled = false;
	}
	private void EnableLight()
	{
		_volumetricLightEnabled = true;
        VolumetricLight.SetActive(true);
	}

    public void Update()
    {
		if (LevelSerializer.IsDeserializing) {
			return;
		}

        var rate = _sellerioDetection.GetDetectionRate();
        bool isInView = rate.Rate >= 1;
        // Acts only when the in-view state changes, so the object is queued once per detection,
        // not every frame.
        if(isInView != _detected)
        {
            _detected = isInView;
            if(_detected)
            {
                EnableLight();
                SuperTerminal.AddToOrderQueue(this);
            }
			
			else
			{
				DisableLight();
			}
		}

	    // At 0.5 per second, a full fade from 0 to 1 takes 2 seconds.
	    _volumetricLightIntensity += (_volumetricLightEnabled ? 0.5f : -0.5f) * Time.deltaTime;

	    _volumetricLightIntensity = Mathf.Clamp01(_volumetricLightIntensity);
	    _volumetricLightMaterial.SetColor("_LightColor", _volumetricLightColor * _volumetricLightIntensity);

        if(Turnstile != null)
        {
            if(_animateTurnstile)
            {

                _turnstileTime += Time.deltaTime;

                // After 0.333 seconds val is 0.5, giving -60 degrees.
                float val = Mathf.Clamp(_turnstileTime/_turnstileAnimationLength, 0, 1);

                Turnstile.localEulerAngles = _turnstileRotation + new Vector3(0, 0, -60 * 2 * val);
                // The clamp makes val exactly 1 once the time passes the length, so this check is
                // reliable.
                if(val == 1f)
                {
                    _animateTurnstile = false;
                }
            }
            else
            {
                Turnstile.localEulerAngles = _turnstileRotation;
            }
        }
    }

    public void GiveOrders()
    {
        if(Turnstile != null)
        {
            // Restarting resets the time, so a second call mid-swing starts again from the rest
            // angle.
            _animateTurnstile = true;
            _turnstileTime = 0f;
        }
        _getOrders.ExitGetOrders();
    }
}
