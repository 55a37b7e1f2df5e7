using UnityEngine;

/**
 * Suicide destroy after given timer
 */ 
public class Suicide : MonoBehaviour {

    public float lifeTime;
    float time;

    // Use this for initialization
    void Start()
    {
        time = 0f;
        // Destruction is scheduled once here, so changing lifeTime afterwards does not move it.
        Destroy(gameObject, lifeTime);
    }

    // Update is called once per frame
    void Update()
    {
        time += Time.deltaTime;
        //fade last 1s
        if ((GetComponent<Renderer>() != null) && (lifeTime - time < 1f))
        {
            float time_left = lifeTime - time;
            if (time_left < 0f)
            {
                time_left = 0f;
            }
            // Alpha equals the seconds remaining, so 0.4 s left gives 0.4. RGB is also reset to
            // white.
            GetComponent<Renderer>().material.SetColor("_Color", new Color(1f, 1f, 1f, time_left));
        }
    }
}
