/*
 * Poses a non-playing Sellerio model by setting Animator parameters for a pose chosen in the
 * inspector; Awake hashes the parameter names, and SetAnimationVars, run from Start and again on
 * each enable, applies the chosen pose.
 */
using UnityEngine;

public class SellerioDummy : GameBaseBehaviour
{
	public enum SellerioAnimationType
	{
		Idle,
		StealthIdle,
		Walking,
		Running,
		StealthWalking,
		PushButton,
		SteamTap,
	}

	/// <summary>
	/// Pose applied by SetAnimationVars; a change made at runtime takes effect at the next enable.
	/// </summary>
	public SellerioAnimationType SellerioAnimation;

	private Animator Animator;

	/// <summary>
	/// Hashes are computed once in Awake so SetAnimationVars can pass ints instead of strings.
	/// </summary>
	private int AnimVarSpeed = 0;
	private int AnimVarStealth = 0;
	private int AnimVarMoving = 0;
	private int AnimVarJump = 0;
	private int AnimVarButton = 0;
	private int AnimVarSteamTap = 0;
	private int AnimVarBox = 0;
	private int AnimVarStunned = 0;
	private int AnimVarCaptured = 0;
	private int AnimVarRunJump = 0;
	private int AnimVarSlideLeft = 0;
	private int AnimVarSlideRight = 0;
	
	protected override void Awake()
	{
		base.Awake();
		AnimVarSpeed = Animator.StringToHash("Speed");
		AnimVarStealth = Animator.StringToHash("Stealth");
		AnimVarMoving = Animator.StringToHash("Moving");
		AnimVarJump = Animator.StringToHash("Jump");
		AnimVarButton = Animator.StringToHash("Button");
		AnimVarSteamTap = Animator.StringToHash("SteamTap");
		AnimVarBox = Animator.StringToHash("Box");
		AnimVarStunned = Animator.StringToHash("Stunned");
		AnimVarCaptured = Animator.StringToHash("Captured");
		AnimVarSlideLeft = Animator.StringToHash("SlideLeft");
		AnimVarSlideRight = Animator.StringToHash("SlideRight");
		AnimVarRunJump = Animator.StringToHash("RunJump");
	}

	protected void SetAnimationVars()
	{
		// The Animator is looked up again on each call since it sits on a child; with none found
		// the pose is skipped.
		Animator = GetComponentInChildren<Animator>();
		if(Animator == null)
			return;

		// Each case sets only its own parameters; others keep their current Animator values.
		switch (SellerioAnimation)
		{
			case SellerioAnimationType.Idle:
				Animator.SetBool(AnimVarMoving, false);
				Animator.SetFloat(AnimVarStealth, 0.0f);
				break;
			case SellerioAnimationType.StealthIdle:
				Animator.SetBool(AnimVarMoving, false);
				Animator.SetFloat(AnimVarStealth, 1.0f);
				break;
			// Walking and Running differ only in Speed, 0 versus 1.
			case SellerioAnimationType.Walking:
				Animator.SetBool(AnimVarMoving, true);
				Animator.SetFloat(AnimVarSpeed, 0.0f);
				Animator.SetFloat(AnimVarStealth, 0.0f);
				break;
			case SellerioAnimationType.Running:
				Animator.SetBool(AnimVarMoving, true);
				Animator.SetFloat(AnimVarSpeed, 1.0f);
				Animator.SetFloat(AnimVarStealth, 0.0f);
				break;
			case SellerioAnimationType.StealthWalking:
				Animator.SetBool(AnimVarMoving, true);
				Animator.SetFloat(AnimVarStealth, 1.0f);
				break;
			case SellerioAnimationType.PushButton:
				Animator.SetBool(AnimVarMoving, true);
				Animator.SetBool(AnimVarButton, true);
				break;
			case SellerioAnimationType.SteamTap:
				Animator.SetBool(AnimVarMoving, true);
				Animator.SetBool(AnimVarSteamTap, true);
				break;
		}
	}

	private void Sellerio_Step()
	{
	}
	
	// Use this for initialization
	void Start()
	{
		SetAnimationVars();
	}

	/// <summary>
	/// Reapplies the pose whenever the object is re-enabled, not only on the first Start.
	/// </summary>
	void OnEnable()
	{
		SetAnimationVars();
	}
}
