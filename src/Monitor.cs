/*
 * Plays a sprite sheet by moving the main texture offset. Every 0.2 s of speed-scaled time the
 * frame index advances and is mapped to a cell of a two-column grid with quarter-height rows.
 * loopBack is fixed at true, so the index runs 0 through 8 and then wraps to 0.
 */
using UnityEngine;

public class Monitor : MonoBehaviour {

    public float animationTimer = 0.0f; 
    protected int animationIdx = 0;
    //animation speed multiplier
    public float animSpeed = 1.0f;

    void Update()
    {
        const float secondsPerFrame = 0.2f;
        int frameLoopedBack = 0;
        int frameStop = 8;
        
        bool loopBack = true;
        
        //next frame
        animationTimer += Time.deltaTime * animSpeed;
        // Subtracting rather than zeroing carries leftover time forward, but at most one frame
        // advances per Update.
        if (animationTimer >= secondsPerFrame)
        {
            animationIdx++;
            //loop back or stay at the end
            if (loopBack)
            {
                if (animationIdx > frameStop)
                {
                    animationIdx = frameLoopedBack;
                }
            }
            else
            {
                if (animationIdx >= frameStop)
                {
                    animationIdx = frameStop - 1;
                }
            }
            //repeat timer
            animationTimer -= secondsPerFrame;
        }

        //calculate UV
        float UOffset = (animationIdx % 2) / 2.0f;
        // Integer division picks the row. Example: index 5 gives U 0.5 and V 0.5; the offset is
        // set with 1-V, so rows step down from the top.
        float VOffset = (animationIdx / 2) / 4.0f;

        //assign it
        GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(UOffset, 1.0f - VOffset));
    }
}
