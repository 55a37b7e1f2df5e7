/*
 * Holds game-wide settings and match options in one persistent object, found or created on demand
 * through instance(), plus helpers for speed lookups, online state and notifying objects in the
 * DelayedStart layer.
 */
using UnityEngine;
using System.Collections.Generic;

public class ManagerVolleyGame : MonoBehaviour
{
    #region gameplay settings
    public int chooseTeamB = 1;
    public int requiredPlayersNum = 1;
    #endregion

    #region game preferences
    public Menu.MenuPageId currentPage = Menu.MenuPageId.MAIN_MENU;
    public bool loadedFromMenu;
    public string levelName;
    public int levelId;
    public ManagerGame.GameplayDifficulty levelDifficulty;
    public ManagerGame.GameplayMode levelMode;
    public ManagerGesture.GestureMode playMode;
    public int chooseTeamA;
    public TeamCustomizationData.TeamGenderType teamGenderType;
    public int levelArcadeCount;
    public bool wonLastTournamentMatch;
    public int TournamentWinner;
    #endregion

    #region match settings
    public int setCount;
    public int setLength;
    public int lastSetLength;
    public bool isMultiplayer;
    public int score_total;
    public int ballSpeedIndex;
    public int gameSpeedIndex;
    /// <summary>
    /// gameSpeed and gameSpeedInverse are read at the same gameSpeedIndex, which must stay within 0
    /// to 3; each inverse entry is the reciprocal, e.g. 1.25 pairs with 0.8.
    /// </summary>
    public float[] gameSpeed = new float[] { 1f, 1.25f, 1.5f, 2f };
    public float[] gameSpeedInverse = new float[] { 1f, 0.8f, 0.667f, 0.5f };
    #endregion

    static ManagerVolleyGame managerInstance = null;
    public static ManagerVolleyGame instance()
    {
        if( managerInstance == null )
        {
            GameObject gm = GameObject.Find( "_Manager_Volley_" );
            if( gm == null )
            {
                // When no object named _Manager_Volley_ exists, one is created, kept across scene
                // loads and given this component, which is cached.
                gm = new GameObject( "_Manager_Volley_" );
                DontDestroyOnLoad( gm );
                gm.AddComponent<ManagerVolleyGame>( );
                managerInstance = gm.GetComponent<ManagerVolleyGame>( );
            }
        }
        return managerInstance;
    }
    public void Dump( )
    {
    }
    public void ResetAll( )
    {
        // Only the running score is cleared; other settings keep their values.
        score_total = 0;
    }
    public float GetGameSpeed()
    {
        return gameSpeed[gameSpeedIndex];
    }
    public float GetGameSpeedInverse()
    {
        return gameSpeedInverse[gameSpeedIndex];
    }

    public bool IsOnlineGame( )
    {
        // Online means a network manager instance exists and its network is active.
        if (VolleyNetworkManager.instance == null)
            return false;

        if (VolleyNetworkManager.instance.isNetworkActive)
        {
            return true;
        }

        return false;
    }

    public List<GameObject> GetObjectsInLayer( LayerMask layer )
    {
        List<GameObject> filtered = new List<GameObject>( );

        // FindObjectsOfType returns active objects only, so inactive ones never appear in the
        // result.
        GameObject[] objects = GameObject.FindObjectsOfType<GameObject>( );
        foreach( GameObject current in objects )
        {
            // The LayerMask converts to its int value, so it is compared as a layer index, as
            // NameToLayer supplies; an unknown layer name gives -1 and matches nothing.
            if ( current.gameObject.layer == layer )
            {
                filtered.Add( current.gameObject );
            }
        }

        return filtered;
    }

    /// <summary>
    /// Sends all objects in the "DelayedStart" layer a GameplayCreated message,
    /// so they can wait for the gameplay to be created before they initialize
    /// </summary>
    public void NotifyGameplayCreated()
    {
        var objects = GetObjectsInLayer(LayerMask.NameToLayer("DelayedStart"));
        foreach( GameObject object_ in objects ) {
            // BroadcastMessage also reaches children, so a child in the layer whose parent is too
            // gets the message twice.
            object_.BroadcastMessage( "GameplayCreated" );
        }
    }
}
