/*
 * Registers the plugin's init callbacks before calling Init, so tracking is incremented on success
 * or error, and decremented on quit.
 */
using UnityEngine;
using PlayPhone;

public class Playphone : MonoBehaviour
{
    private void Start()
    {
        Plugin.OnInit += () =>
        {
            Plugin.ShowIcon();
            Plugin.IncrementTracking();
        };

        Plugin.OnInitError += (error) =>
        {
            Plugin.IncrementTracking();
        };

        Plugin.Init();
    }

	private void OnApplicationQuit()
    {
        Plugin.DecrementTracking();
    }
}
