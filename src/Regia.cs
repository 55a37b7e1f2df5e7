/*
 * Acts as a replay director. Each frame during EZReplayManager's REPLAY mode, it picks the child
 * camera nearest the Player-tagged object and activates it; when no camera is close enough, it
 * falls back to the MainCamera-tagged object. On the first replay frame it looks up both tagged
 * objects and points every child camera's SmoothLookAt at the player. A tolerance bonus for the
 * current camera prevents rapid switching between cameras at similar distances.
 */
using UnityEngine;

public class Regia : MonoBehaviour 
{
	public GameObject[] _listCamera;
	public float _minDistance = 30;
	public float tolerance = 5;
	private bool initialized;
	private GameObject playerPos;
	private GameObject mainCamera;
    [HideInInspector]
    public bool delayedDeactivate;
	private int prevBest = -1;

	void Start () 
	{
        // Includes inactive cameras. _listCamera must already be at least as long as the number of
        // child cameras, because it is filled by index and not resized.
        Camera[] cams = GetComponentsInChildren<Camera>(true);
        int idx = 0;
        foreach(Camera cam in cams)
        {
            GameObject obj = cam.gameObject;
            obj.SetActive(false);
			_listCamera[idx++] = obj;
        }
		initialized = false;
		prevBest = -1;
	}

	public void Disable()
	{
        foreach (GameObject obj in _listCamera)
		    obj.SetActive(false);
		if(mainCamera)
			mainCamera.SetActive(true);
		prevBest = -1;
	}
	
	// Update is called once per frame
	void Update () 
	{
        // Setting this flag defers deactivating the whole director to its next Update.
        if (delayedDeactivate)
        {
            delayedDeactivate = false;
            gameObject.SetActive(false);
            return;
        }

		if (EZReplayManager.getCurrentMode() != EZReplayManager.Mode.REPLAY)
            return;

		if (!initialized) 
		{
			initialized = true;
            playerPos = GameObject.FindWithTag("Player");		
            mainCamera = GameObject.FindWithTag("MainCamera");
            foreach(GameObject obj in _listCamera)
            {
                obj.SetActive(false);
				SmoothLookAt look = (SmoothLookAt)obj.GetComponent(typeof (SmoothLookAt));
				look.setTarget(playerPos.transform);
            }            
		}
	
        // Any finite distance beats 1e30, so best stays -1 only when _listCamera is empty.
        int best = -1;
		float minDistance = 1e30f;
        int idx = 0;
        foreach (GameObject obj in _listCamera)
        {
			float distance = Vector3.Distance(playerPos.transform.position, obj.transform.position);
			// Hysteresis: with tolerance 5, a current camera at 33 counts as 28 and keeps beating
			// a rival at 30. It switches only when the rival is more than 5 units closer.
			if(idx==prevBest)
				distance -= tolerance;
			// Every camera is switched off here, and at most the chosen one is switched back on
			// below.
			obj.SetActive(false);
			if(distance<minDistance)
			{
				best = idx;
				minDistance = distance;
			}
			idx++;
			
        }
		// minDistance can only be within _minDistance after some camera was chosen, so best is a
		// valid index here.
		if(best!=prevBest && minDistance <= _minDistance)
			Debug.Log("Regia camera: " + _listCamera[best].name);
		prevBest = best;
		if(best!=-1 && minDistance <= _minDistance)
		{
			GameObject obj = _listCamera[best];
			obj.SetActive(true);
			if(mainCamera)
			{
				mainCamera.SetActive(false);
			}				
		}
		else if(mainCamera)
		{
			mainCamera.SetActive(true);
		}
	}
}
