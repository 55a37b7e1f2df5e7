/*
 * Drives a test character toward the "Ball" object, which is moved with the Horizontal and
 * Vertical input axes. Each frame it finds the ball's bearing in the character's local space and
 * picks the nearest of eight 45-degree sectors. It then crossfades to the matching directional
 * clip and, when moveMe is set, moves the character toward the ball.
 */
using UnityEngine;

public class DebugMovement : MonoBehaviour {


	protected Animation animatedObject;
		
	public AnimationClip  animationForward;
	public AnimationClip  animationForwardRight;
	public AnimationClip  animationRight;
	public AnimationClip  animationBackwardRight;
	public AnimationClip  animationBackward;
	public AnimationClip  animationBackwardLeft;
	public AnimationClip  animationLeft;
	public AnimationClip  animationForwardLeft;
		
	public bool moveMe;
	
	public string runToAnim;
	// Use this for initialization
	void Start () {
	
		animatedObject = GetComponentInChildren<Animation>();
		
		if(animatedObject != null)
			animatedObject.GetComponent<Animation>().CrossFade(animationForward.name);
	}
	
	/// <summary>
	/// Returns the signed difference between two radian angles, wrapped into the range -PI to PI,
	/// so that angles near 0 and near 2*PI count as close.
	/// </summary>
	float angleDiff( float from,   float to)
	{
	    float diff = to - from;
	    while (diff < -Mathf.PI) diff += 2*Mathf.PI;
	 	while (diff > Mathf.PI) diff -= 2*Mathf.PI;
    	return diff;
	}
	
	// Update is called once per frame
	void Update () {
		
		GameObject b = GameObject.FindGameObjectWithTag("Ball");
		b.transform.position = new Vector3(b.transform.position.x + Input.GetAxis("Horizontal"), 0.0f, b.transform.position.z+ Input.GetAxis("Vertical"));
		
		Vector3 dp = transform.InverseTransformPoint(b.transform.position);
		// Atan2(x, z) gives 0 for a ball straight ahead along local +z and grows toward local +x
		// (the right), so the sector order runs clockwise as seen from above.
		float angle = Mathf.Atan2(dp.x, dp.z);

    float closestDelta = 0f;
		int iClosestDirection = 0;
		int iDir = 0;
		float deltaDir = 0;
    // Sector iDir sits at iDir*45 degrees. For a ball on the left, angle is -PI/2. At iDir 6,
    // deltaDir is 3*PI/2, and the difference of -2*PI wraps to 0, so sector 6 (Left) wins. A
    // strict "<" means that on a tie the lower index is kept.
    for(iDir = 0; iDir < 8; iDir++ )
    {
	    	if(iDir == 0)
    		{
    			 closestDelta = Mathf.Abs(angleDiff(deltaDir, angle));
    		 iClosestDirection = 0;
    		}
    		else
    		{
			    float delta = Mathf.Abs(angleDiff(deltaDir, angle));
			    if(delta < closestDelta)
			    {
			    	iClosestDirection = iDir;
			    	closestDelta = delta;	
			    }
			}
		    deltaDir+= (Mathf.PI/4); // 45 degree
	}
	   
    if(iClosestDirection == 0)
    runToAnim = animationForward.name;
    
    if(iClosestDirection == 1)
    runToAnim = animationForwardRight.name;
    
    if(iClosestDirection == 2)
    runToAnim = animationRight.name;
    
    if(iClosestDirection == 3)
    runToAnim = animationBackwardRight.name;
    
    if(iClosestDirection == 4)
    runToAnim = animationBackward.name;
    
    if(iClosestDirection == 5)
    runToAnim = animationBackwardLeft.name;
    
    if(iClosestDirection == 6)
    runToAnim = animationLeft.name;
    
    if(iClosestDirection == 7)
    runToAnim = animationForwardLeft.name;
	
    if(animatedObject != null)
    	animatedObject.GetComponent<Animation>().CrossFade(runToAnim);

	// MoveTowards limits the step to 1 unit per second and does not overshoot the ball.
	if(moveMe)
	 transform.position = Vector3.MoveTowards(transform.position,b.transform.position, 1 * Time.deltaTime);
	}
			
}
