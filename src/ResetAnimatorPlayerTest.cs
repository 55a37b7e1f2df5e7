/*
 * Pressing M restarts the Animator and switches IK on for good. From then on, OnAnimatorIK pulls
 * the right hand toward the target transform.
 */
using UnityEngine;

public class ResetAnimatorPlayerTest : MonoBehaviour {
	
	private Animator anim;
	public Transform target;
	private bool ikActive = false;
	
	// Use this for initialization
	void Start () 
	{
		anim = GetComponent<Animator>();
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(Input.GetKeyDown(KeyCode.M))
		{
			anim.Play(0);
			ikActive = true;
			
		}
		
	}
	
	void OnAnimatorIK()
	{
		if(ikActive)
		{
			anim.SetIKPositionWeight (AvatarIKGoal.RightHand, 1.0f);
			// Matching starts at 0.58 normalized time of the current state, with full position and
			// rotation weight.
			anim.MatchTarget (target.position, target.rotation, AvatarTarget.RightHand, new MatchTargetWeightMask(Vector3.one, 1.0f), 0.58f);
		}
	}
}
