/*
 * Scrolls one named texture on one material by adding uvAnimationRate*deltaTime to its offset each
 * frame.
 */
using UnityEngine;

/**
 * Animates UV over time based on Rate
 */
public class ScrollingUVs : MonoBehaviour { //extend for waterfall
    
    public int materialIndex = 0;
    public Vector2 uvAnimationRate = new Vector2( 1.0f, 0.0f );
    public string textureName = "_MainTex";
 
    Vector2 uvOffset = Vector2.zero;
 
    void LateUpdate()
    {
        uvOffset += (uvAnimationRate * Time.deltaTime);
		// The offset keeps growing while the renderer is disabled, so it reappears where it would
		// have scrolled to.
		if(GetComponent<Renderer>().enabled)
        {
			GetComponent<Renderer>().materials[ materialIndex ].SetTextureOffset( textureName, uvOffset );
        }
    }
}
