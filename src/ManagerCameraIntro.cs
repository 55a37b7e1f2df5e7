using UnityEngine;

/// <summary>
/// The cameras that show the court before the match; skipping ends the intro at once.
/// </summary>
public class ManagerCameraIntro : MonoBehaviour
{
    public float duration = 5f;
    public bool introEnded;
    float timer;

    void Update()
    {
        timer += Time.deltaTime;
        if (timer >= duration)
            SkipIntro();
    }

    public void SkipIntro()
    {
        introEnded = true;
    }
}
