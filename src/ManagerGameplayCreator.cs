/*
 * At scene start, spawns the online gameplay prefab when a VolleyNetworkManager instance exists
 * with its network active, and the offline prefab otherwise. The online branch also names the
 * instance "NetworkGame" and puts ManagerVolleyGame into network gesture mode.
 */
using UnityEngine;

public class ManagerGameplayCreator : MonoBehaviour
{

    public GameObject networkManager;
    public GameObject offlineGameplay;
    public GameObject onlineGameplay;


    // Use this for initialization
    void Start()
    {
        if (VolleyNetworkManager.instance == null)
        {
            Debug.Log("VolleyNetworkManager instance is null");
        }

        if (VolleyNetworkManager.instance != null && VolleyNetworkManager.instance.isNetworkActive)
        {
            Debug.Log("ManagerGameplayCreator::Start() VolleyNetworkManager.instance is not null and Network is active");
            GameObject go = Instantiate(onlineGameplay);
            go.name = "NetworkGame";
            SetNetworkParams();
        }
        else
        {
            Instantiate(offlineGameplay);
        }
    }

    /// <summary>
    /// Called only from the online branch, so offline games leave playMode as it was.
    /// </summary>
    void SetNetworkParams()
    {
        Debug.Log("ManagerGameplayCreator::SetNetworkParams()");
        ManagerVolleyGame.instance().playMode = ManagerGesture.GestureMode.MODE_NETWORK;
    }
}
