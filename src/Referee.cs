/*
 * Drives a referee's legacy animations and head. ChangeState crossfades to a signal clip and times
 * it, and Update counts that time down before moving to the next state. LateUpdate turns the neck
 * toward the ball while idle and otherwise eases back toward the animated pose. LateUpdate runs
 * only after Start finds the game is not online, or after GameplayCreated.
 */
using UnityEngine;

public class Referee : MonoBehaviour {

	public enum RefereeState
	{
		IDLE,
		POINT_TEAM_A,
		POINT_TEAM_B,
		NET,
		OUT_POINT_TEAM_A,
		OUT_POINT_TEAM_B,
	}
	protected UnityEngine.Animation anim;
	public AnimationClip idle;
	public AnimationClip pointTeamA;
	public AnimationClip pointTeamB;
	public AnimationClip net;
	public AnimationClip pointOut;

	protected RefereeState state;
	protected float waitAnimationTime;

	public GameObject neck;

	protected GameObject neckLerp;
	protected GameObject neckTarget;

	private bool updateAllowed;



	//////////////////////////////////////////
	/// LISTENER
	//////////////////////////////////////////

	public void GameplayCreated()
	{
		UnityEngine.Debug.Log("Ref Created");
		this.updateAllowed = true;
	}

	// Use this for initialization
	void Start () {
		anim = GetComponentInChildren<UnityEngine.Animation>();
		anim.CrossFade(idle.name);
		// Signal clips sit on layer 1 so they take precedence over idle on layer 0 while they
		// play.
		anim [pointTeamA.name].layer = 1;
		anim [pointTeamB.name].layer = 1;
		anim [net.name].layer = 1;
		anim [pointOut.name].layer = 1;

		state = RefereeState.IDLE ;
		waitAnimationTime = 0.0f;

		// Helper objects share the neck's parent at its origin; LateUpdate uses them to smooth the
		// head's rotation.
		neckLerp = new GameObject("lerp");
		neckLerp.transform.parent = neck.transform.parent;
		neckLerp.transform.localPosition = Vector3.zero;

		this.neckTarget = new GameObject("target");
		this.neckTarget.transform.parent = this.neck.transform.parent;
		this.neckTarget.transform.localPosition = Vector3.zero;

				if (!ManagerVolleyGame.instance().IsOnlineGame()) {
						this.updateAllowed = true;
				}
	}

    public void OnPauseGame()
    {

    }

    public void OnResumeGame()
    {

    }

	// Update is called once per frame
	void Update () {

		// Zero means no timed clip is running, and entering IDLE never sets it.
		if (this.waitAnimationTime != 0.0f) {
			this.waitAnimationTime -= Time.deltaTime;
			if (this.waitAnimationTime <=0.0f)
			{
				this.waitAnimationTime = 0.0f;
				// Out calls chain their clips: pointOut plays, then the matching team point clip,
				// then IDLE.
				if (state == RefereeState.OUT_POINT_TEAM_A)
				{
					this.ChangeState(RefereeState.POINT_TEAM_A );
				}
				else if (state == RefereeState.OUT_POINT_TEAM_B)
				{
					this.ChangeState(RefereeState.POINT_TEAM_B );
				}else
				{

					this.ChangeState(RefereeState.IDLE);
				}
			}
		}
	}


	public void ChangeState(RefereeState _state)
	{
		float animBlendTime = 0.5f;
		this.state = _state;
		if (_state == RefereeState.IDLE)
		{
			anim.CrossFade(idle.name, animBlendTime);
		}
		if (_state == RefereeState.POINT_TEAM_A)
		{
			anim.CrossFade(pointTeamA.name, animBlendTime);
			this.waitAnimationTime = this.pointTeamA.length;
		}
		if (_state == RefereeState.POINT_TEAM_B)
		{
			anim.CrossFade(pointTeamB.name, animBlendTime);
			this.waitAnimationTime = this.pointTeamB.length;
		}
		if (_state == RefereeState.NET)
		{
			anim.CrossFade(net.name, animBlendTime);
			this.waitAnimationTime = this.net.length;
		}
		if (_state == RefereeState.OUT_POINT_TEAM_A)
		{
			anim.CrossFade(pointOut.name, animBlendTime);
			this.waitAnimationTime = this.pointOut.length;
		}
		if (_state == RefereeState.OUT_POINT_TEAM_B)
		{
			anim.CrossFade(pointOut.name, animBlendTime);
			this.waitAnimationTime = this.pointOut.length;
		}
	}


	/// <summary>
	/// Runs after animation each frame, so writing neck.rotation overrides the animated pose. Slerp
	/// at 0.01 covers 1% of the remaining angle per frame, so a 90° gap closes by 0.9° on the first
	/// frame. In IDLE the neck eases toward facing the ball, and otherwise toward this frame's
	/// animated neck rotation.
	/// </summary>
	void LateUpdate()
	{

				if (!this.updateAllowed) {
						return;
				}

		if (this.neck == null) 
		{
			return;
		}
		if (ManagerGame.instance == null)
		{
			return;
		}

		this.neckTarget.transform.LookAt (ManagerGame.instance.ball.transform.position);
		if (this.state == RefereeState.IDLE) {
			this.neckLerp.transform.rotation = Quaternion.Slerp (this.neckLerp.transform.rotation, this.neckTarget.transform.rotation, 0.01f);
		} else {
			this.neckLerp.transform.rotation = Quaternion.Slerp (this.neckLerp.transform.rotation, this.neck.transform.rotation, 0.01f);
		}
		this.neck.transform.rotation = this.neckLerp.transform.rotation;
	}
}
