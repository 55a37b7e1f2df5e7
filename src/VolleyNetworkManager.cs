/*
 * Runs a two-connection volleyball match on UNET's NetworkManager, plus a small NetworkTeam helper
 * that names and tags a team's two players. The host registers message handlers and stores each
 * connection; a joining client picks a team and sends ClientInfo, and the server then switches to
 * the level scene. On each scene change every client adds its player objects and sends
 * ClientSceneReady; once enough arrive, Update spawns the network game manager. Clients also
 * estimate the server clock with a timed ping round trip. Disconnects and client errors all run
 * CleanupNew, which runs once per session and loads the "Cleanup" scene.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.Assertions.Must;
using UnityEngine.Rendering;
using UnityEngine.UI;
using UnityEngine.Networking.Types;

/// <summary>
/// Renames a team object and its two players for side A or B and sets matching tags; Unity only
/// accepts tags defined in the project's tag list.
/// </summary>
public class NetworkTeam : MonoBehaviour
{
    public GameObject player0;
    public GameObject player1;
    public void SetNameA()
    {
        gameObject.name = "TeamA";
        player0.name = "BeachPlayerA0";
        player0.tag = "PlayerA0";
        player1.name = "BeachPlayerA1";
        player1.tag = "PlayerA1";
    }
    public void SetNameB()
    {
        gameObject.name = "TeamB";
        player0.name = "BeachPlayerB0";
        player0.tag = "PlayerB0";
        player1.name = "BeachPlayerB1";
        player1.tag = "PlayerB1";
    }
}
   
public class VolleyNetworkManager : NetworkManager
{
    /// <summary>
    /// Seconds between client clock pings, compared against Network.time in Update.
    /// </summary>
    private const double timeSyncInterval = 2.0;

    public bool doIStillExist=false;
    public bool doesSingletonExist=false;
    public bool doesInstanceExist=false;

    public Transform IntroPlayerA0;
    public Transform IntroPlayerA1;

    public Transform IntroPlayerB0;
    public Transform IntroPlayerB1;

    public bool debugAutoStart = false;

    double networkTime = 0.0;
    /// <summary>
    /// Offset added to the local Network.time on clients; ClientPingHandler sets it.
    /// </summary>
    double serverTimeDiff = 0.0;

    /// <summary>
    /// Gates all work in Update. It is on from server start or a client scene change, and off when
    /// the server or client stops.
    /// </summary>
    bool networkUpdate = false;

    /// <summary>
    /// Makes the cleanup methods run once until CleanupInit resets it.
    /// </summary>
    bool cleanUpDone = false;

    double lastTimeSync = 0.0;

    public GameObject NetworkGameManagerPrefab;

    [HideInInspector]
    public volatile bool IsServer;

    /// <summary>
    /// Count of ClientSceneReady messages since the last reset; Update compares it with the player
    /// count.
    /// </summary>
    int clients = 0;

    public bool singlePlayerNetwork = false;

    public GameObject nmAlertPanel;
    public Text nmAlertPanelText;

    public bool otherPlayerExists = false;

    public bool networkBallExists = false;

    public static VolleyNetworkManager instance = null;

    public static int numberOfPlayers = 2;
    public static int numberOfPlayerObjects = 2;
    /// <summary>
    /// Test mode: one connection is enough to start, and it adds four player objects, two per side.
    /// </summary>
    public static bool tempTest = false;

    /// <summary>
    /// Indexed by connectionId. Its size comes from numberOfPlayers when the class loads, so later
    /// changes to numberOfPlayers do not resize it.
    /// </summary>
    public static NetworkConnection[] connections = new NetworkConnection[numberOfPlayers];

    public double NetworkTime
    {
        get
        {
            // The server's own clock is the reference; clients add the measured offset to their
            // local time.
            if (IsServer)
            {
                return Network.time;
            }
            else
            {
                return Network.time + serverTimeDiff;
            }
        }
    }

    //-----

    void Awake()
    {
        Debug.Log("VolleyNetworkManager::Awake()");

        SceneManager.sceneLoaded += OnSceneWasLoaded;

        // Set in Awake so they are in place before any host or client starts with this config.
        connectionConfig.NetworkDropThreshold = 90;
        connectionConfig.PacketSize = 1400;

        instance = this;

        // Lets the game keep sending and receiving while the window is out of focus.
        Application.runInBackground = true;
        
        CleanupInit();
    }

    public void CleanupInit()
    {
        // A null onlineScene lets ServerSetupStart choose the level again for the next match.
        onlineScene = null;

        networkUpdate = false;

        IsServer = false;

        clients = 0;

        lastTimeSync = 0.0;

        cleanUpDone = false;
    }

    public void StopNetworkUpdate()
    {
        Debug.Log("StopNetworkUpdate()");
        networkUpdate = false;
    }

    // events
    public override void OnStartServer()
    {
        IsServer = true;
        networkUpdate = true;
        base.OnStartServer();
        // Only the server handles these three messages; SceneChangedNotify is registered on the
        // client side in OnClientConnect.
        NetworkServer.RegisterHandler(VolleyMsgType.ClientInfo, ClientInfoCallback);
        NetworkServer.RegisterHandler(VolleyMsgType.ClientSceneReady, ClientSceneReadyCallback);
        NetworkServer.RegisterHandler(VolleyMsgType.RTTPingRequest, RTTPingRequestHandler);
    }

    public void Cleanup()
    {        
        Debug.Log("Enter Cleanup");
        if (!cleanUpDone)
        {
            cleanUpDone = true;

            // The error is shown only if a game manager exists and its game has not finished.
            if (ManagerNetworkGame.instance != null && !ManagerNetworkGame.instance.IsGameComplete)
            {
                ManagerMenu.SetNetworkError("Other player has left the game");
            }
            
            if (IsServer && ManagerNetworkGame.instance != null)
            {
                ManagerNetworkGame.instance.CleanUp();
                NetworkServer.Destroy(ManagerNetworkGame.instance.gameObject);
            }
            
            // Stop picks StopHost or StopClient from IsServer, which is still set at this point.
            Stop();

            if(IsServer == true)
            {
                Debug.Log("IsServer = true");
            }
            

            Network.Disconnect();
            Debug.Log("Stop");
            Debug.Log("StopMatchmaker");
        }
    }

    public void CleanupNew()
    {        
        if (!cleanUpDone)
        {
            cleanUpDone = true;

            // Sets the menu page to the main menu, so the next menu visit starts there.
            ManagerVolleyGame.instance().currentPage = Menu.MenuPageId.MAIN_MENU;

            // A match left before its game manager was spawned is unfinished too.
            if (ManagerNetworkGame.instance == null || !ManagerNetworkGame.instance.IsGameComplete)
            {
                ManagerMenu.SetNetworkError("Other player has left the game");
            }

            if (ManagerNetworkGame.instance != null)
            {
                ManagerNetworkGame.instance.CleanUp();
            }
            // The server drops every stored connection's player objects and disconnects each one,
            // then removes the game manager from all clients.
            if (IsServer)
            {
                for (int i = 0; i < connections.Length; i++)
                {
                    NetworkServer.DestroyPlayersForConnection(connections[i]);
                    connections[i].Disconnect();
                }
                
                
                if (ManagerNetworkGame.instance != null)
                {
                    NetworkServer.Destroy(ManagerNetworkGame.instance.gameObject);
                }
            }
            
            // Order of teardown: stop host or client, disconnect legacy networking, stop
            // matchmaking, shut the server down, and only then load the cleanup scene.
            Stop();
            
            
            Network.Disconnect();

            MatchmakingInterface.instance.StopMatchMaker();
            
            NetworkServer.Shutdown();

            GoToOfflineScene();
        }
    }

    public void PrepareToLeaveGame()
    {
        CleanupNew();
    }

    public void GoToOfflineScene()
    {
        SceneManager.LoadScene("Cleanup");
    }

    public void RTTPingRequestHandler(NetworkMessage netMsg)
    {
        // Sends the request back with the server's time added; the client's own timestamp is left
        // unchanged so the client can measure the round trip.
        VolleyPingRequest request = netMsg.ReadMessage<VolleyPingRequest>();
        request.serverTimeStamp = Network.time;
        NetworkServer.SendToClient(netMsg.conn.connectionId, VolleyMsgType.RTTPingRequest, request);
    }

    public override void OnStartClient(NetworkClient client)
    {
        base.OnStartClient(client);
    }

    public override void OnStopServer()
    {
        Debug.Log("VolleyNetworkManager::OnStopServer()");

        // stop all network related activities including the update function
        networkUpdate = false;
        base.OnStopServer();
    }

    public override void OnStopClient()
    {
        Debug.Log("VolleyNetworkManager::OnStopClient()");

        // stop all network related activities including the update function
        networkUpdate = false;
        base.OnStopClient();
    }

    public delegate void OnClientConnected();
    /// <summary>
    /// Starts with an empty delegate so OnServerConnect can call it with no subscribers and no null
    /// check.
    /// </summary>
    public event OnClientConnected clientConnectedEvent = delegate { };

    public void ClearClientConnectedList()
    {
        // Drops all subscribers but leaves an empty delegate, so later calls still work.
        clientConnectedEvent = null;
        clientConnectedEvent = delegate { };
    }

    public void ClientSceneReadyCallback(NetworkMessage netMsg)
    {
        Debug.LogWarning("Ready Callback");
        // Each client sends this once its scene has changed and its players are added; Update uses
        // the count to decide when to spawn the game manager.
        clients++;
    }

    public void ClientInfoCallback(NetworkMessage netMsg)
    {
        int numberOfReadyPlayers = numberOfPlayers;
        if (tempTest) { numberOfReadyPlayers = 1; }

        // Only the info from connection numberOfPlayers-1 (connection 1 normally, 0 in test mode)
        // starts setup; messages from other connections are ignored unread.
        if (netMsg.conn.connectionId == numberOfReadyPlayers-1)
        {
            VolleyClientInfo clientInfo = netMsg.ReadMessage<VolleyClientInfo>();
            ServerSetupStart(clientInfo);
        }
    }

    private void ServerSetupStart(VolleyClientInfo clientInfo)
    {
        // The remote client's chosen team is stored before the scene change so the level can read
        // it.
        ManagerVolleyGame.instance().chooseTeamB = clientInfo.chosenTeam;

        onlineScene = ManagerVolleyGame.instance().levelName;
        if (onlineScene == null || onlineScene == string.Empty)
        {
            onlineScene = "scene_Manhatten";
        }
        
        // Changing the server scene brings every client into OnClientSceneChanged, which starts
        // the player-adding and ready steps.
        ServerChangeScene(onlineScene);
    }

    public override void OnServerSceneChanged(string sceneName)
    {
        Debug.Log("Volley Network Manager - On Server Scene Changed");
        base.OnServerSceneChanged(sceneName);
    }

    public override void OnServerConnect(NetworkConnection conn)
    {
        Debug.Log("Volley Network Manager - On Server Connect");

        // Only ids that fit the connections array are accepted; with two slots the host's local
        // connection is 0 and the remote player is 1.
        if (conn.connectionId < 0 || conn.connectionId >= connections.Length)
        {
            Debug.LogWarning("Volley Network Manager - Rejecting connection " + conn.connectionId + ", match is full");
            conn.Disconnect();
            return;
        }

        //we store the client connections as we need them later
        connections[conn.connectionId] = conn;

        // first connection is server
        if (conn.connectionId != 0)
        {
            // Connection 0 is the host's own client, so listeners hear only about the remote
            // player.
            clientConnectedEvent();
        }
    }
    
    public override void OnServerReady(NetworkConnection conn)
    {
        Debug.Log(clients + " clients connected");
        base.OnServerReady(conn);
    }

    void CreateGameManager()
    {
        // The instance check stops a second manager from spawning if the ready count is reached
        // again.
        if (ManagerNetworkGame.instance == null)
        {
            var go = Instantiate(NetworkGameManagerPrefab);
            NetworkServer.Spawn(go);
        }
    }

    void Update()
    {
        if (networkUpdate)
        {
            if (IsServer)
            {
                // Normally both the host's and the remote client's ready messages must arrive
                // (two); resetting the count makes a later scene change need a fresh set.
                if ((!tempTest && clients >= numberOfPlayers) || (tempTest && clients >= 1))
                {
                    CreateGameManager();

                    clients = 0;
                }
            }

            // Only remote clients ping, once every timeSyncInterval seconds.
            if (!IsServer && (Network.time - lastTimeSync > timeSyncInterval))
            {
                SyncTIme();
            }
        }
    }

    public void Stop()
    {
        Debug.Log("VolleyNetworkManager::Stop()");

        if (IsServer)
        {
            StopHost();
        }
        else
        {
            StopClient();
        }
    }

    void SyncTIme()
    {
        VolleyPingRequest request = new VolleyPingRequest();
        request.clientTimeStamp = Network.time;
        // Sends through the first client in the process, which is this game's only client.
        NetworkClient.allClients[0].Send(VolleyMsgType.RTTPingRequest, request);
    }

    public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
    {
        Debug.Log("Volley Network Manager - On Server Add Player");

        int connectionId = conn.connectionId;
        short controllerId = playerControllerId;

        // Test mode maps controllers 2 and 3 on the host's connection to team B's spawn points,
        // while the player is still registered under its original controller id.
        if (tempTest)
        {
            if (playerControllerId == 2)
            { controllerId = 0; connectionId = 1; }
            if (playerControllerId == 3)
            { controllerId = 1; connectionId = 1; }
        }

        Transform initTransform = GetPlayerPosition(connectionId, controllerId);

        // The marker's local position and rotation are used as the spawn pose.
        var player = Instantiate(playerPrefab, initTransform.localPosition, initTransform.localRotation);
        NetworkServer.AddPlayerForConnection(conn, player, playerControllerId);
        
    }

    /// <summary>
    /// Connection 0 is team A and connection 1 is team B; controller 0 or 1 picks the slot. Any
    /// other pair logs an error and returns null.
    /// </summary>
    private Transform GetPlayerPosition(int connectionId, short playerControllerId)
    {
        Transform initTransform = null;

        if (connectionId == 0)
        {
            if (playerControllerId == 0)
            {
                initTransform = IntroPlayerA0;
            }
            else if (playerControllerId == 1)
            {
                initTransform = IntroPlayerA1;
            }
            else
            {
                Debug.LogError("Error returning player inital transform \n");
            }
        }
        else if (connectionId == 1)
        {
            if (playerControllerId == 0)
            {
                initTransform = IntroPlayerB0;
            }
            else if (playerControllerId == 1)
            {
                initTransform = IntroPlayerB1;
            }
            else
            {
                Debug.LogError("Error returning player inital transform \n");
            }
        }
        else
        {
            Debug.LogError("Error returning player inital transform \n");
        }

        return initTransform;
    }

    public override void OnClientConnect(NetworkConnection conn)
    {
        // Marks this connection ready to receive spawned objects before handlers are registered.
        ClientScene.Ready(conn);

        if (debugAutoStart)
        {
            // Debug shortcut that sends team 1 as the choice at once, without the team menu.
            SendClientInfo(1);
        }

        Debug.Log("On Client Connect called.");

        if (!IsServer)
        {
            // The host shares the server clock, so only remote clients handle ping replies.
            NetworkClient.allClients[0].RegisterHandler(VolleyMsgType.RTTPingRequest, ClientPingHandler);
        }
        NetworkClient.allClients[0].RegisterHandler(VolleyMsgType.SceneChangedNotify, SceneChangedHandler);

        if (!ManagerMenu.instance.isHost)
        {
            ManagerMenu.instance.GoToSelectClientTeam();
        }
        
    }

    public void SceneChangedHandler(NetworkMessage message)
    {
        Debug.LogWarning("IsServer = "+ IsServer);
        Debug.LogWarning("ManagerMenu.instance.isHost = " + ManagerMenu.instance.isHost);
    }
    

    public void ClientPingHandler(NetworkMessage message)
    {
        VolleyPingRequest request = message.ReadMessage<VolleyPingRequest>();
        double totalTime = Network.time  - request.clientTimeStamp;
        // Assumes the reply took half the round trip. Example: sent at 10.0, received at 10.2,
        // server stamp 50.0; the estimate is 50.1 and serverTimeDiff = 50.1 - 10.2 = 39.9.
        double estimateOfServerTime = request.serverTimeStamp + (totalTime / 2.0);
        serverTimeDiff = estimateOfServerTime - Network.time;
        lastTimeSync = Network.time;
    }

    public void SendClientInfo(int chosenTeam)
    {
        VolleyClientInfo info = new VolleyClientInfo();
        info.chosenTeam = chosenTeam;
        client.Send(VolleyMsgType.ClientInfo, info);
    }

    public override void OnClientSceneChanged(NetworkConnection conn)
    {
        Debug.LogWarning("IsServer = "+ IsServer);
        Debug.LogWarning("ManagerMenu.instance.isHost = " + ManagerMenu.instance.isHost);
        if (IsServer)
        {
            // The host removes its listing once the match scene is running.
            MasterServer.UnregisterHost();
        }

        // Each connection adds two player objects (four in test mode). OnServerAddPlayer spawns
        // each one at a position chosen by connection and controller id.
        ClientScene.AddPlayer(conn, 0);
        ClientScene.AddPlayer(conn, 1);
        
        networkUpdate = true;

        if (tempTest)
        {
            ClientScene.AddPlayer(conn, 2);
            ClientScene.AddPlayer(conn, 3);
        }

        var sceneMessage = new VolleySceneReady();
        // Tells the server this client is in the new scene; the server counts these in
        // ClientSceneReadyCallback.
        NetworkClient.allClients[0].Send(VolleyMsgType.ClientSceneReady, sceneMessage);
    }

    void OnSceneWasLoaded(Scene scene, LoadSceneMode mode)
    {
        // Only records whether the manager singletons still exist after each scene load; nothing
        // here reads these flags.
        if (NetworkManager.singleton == null)
        {
            doesSingletonExist = false;
        }
        else
        {
            doesSingletonExist = true;
        }

        if (instance == null)
        {
            doesInstanceExist = false;
        }
        else
        {
            doesInstanceExist = true;
        }
    }

    public void PlayerAdded(NetworkMessage message)
    {
        Debug.Log("Player Controllers count " + message.conn.playerControllers.Count);
    }

    public void On_NMAlertButtonOK_Pressed()
    {
        Debug.Log("Volley Network Manager - NM Alert Button OK Pressed");
        nmAlertPanel.SetActive(false);
    }

    /// <summary>
    /// Legacy networking callback for a lost player; it runs the full teardown.
    /// </summary>
    void OnPlayerDisconnected(NetworkPlayer player)
    {
        Debug.Log("Volley Network Manager - On Player Disconnected");

        CleanupNew();
    }

    void OnDisconnectedFromServer(NetworkDisconnection info)
    {
        // The alert shows on the server side and on an unplanned client loss; a clean client
        // disconnect only logs. Cleanup follows in every case.
        if (Network.isServer)
        {
            Debug.Log("Volley Network Manager - On Disconnected From Server + is Server");

            nmAlertPanel.SetActive(true);
            nmAlertPanelText.text = "Local server connection disconnected";
        }
        else
        {
            if (info == NetworkDisconnection.LostConnection)
            {
                Debug.Log("Volley Network Manager - On Disconnected From Server + is Not Server + Lost Connection");
                nmAlertPanel.SetActive(true);
                nmAlertPanelText.text = "Lost connection to the server";

                Debug.Log("Lost connection to the server");
            }
            else
            {
                Debug.Log("Successfully disconnected from the server");
            }
        }

        CleanupNew();
    }

    public override void OnClientError(NetworkConnection conn, int errorCode)
    {
        Debug.Log("VolleyNetworkManager::OnClientError() errorCode = "+ errorCode);
        CleanupNew();
    }

    void OnDestroy()
    {
        Debug.Log("VolleyNetworkManager::OnDestroy");

        // Removes the handler from the static sceneLoaded event so scene loads no longer call into
        // this destroyed object.
        SceneManager.sceneLoaded -= OnSceneWasLoaded;
    }

    /// <summary>
    /// Message ids used both when registering handlers and when sending, so each side must use
    /// these same values.
    /// </summary>
    public class VolleyMsgType
    {
        public static short ClientInfo = 48;
        public static short ClientSceneReady = 49;
        public static short RTTPingRequest = 50;
        public static short SceneChangedNotify = 51;
    }

    /// <summary>
    /// Carries the remote client's team choice as a packed unsigned integer; Deserialize must read
    /// fields in the order Serialize writes them.
    /// </summary>
    public class VolleyClientInfo : MessageBase
    {
        public int chosenTeam;

        public override void Serialize(NetworkWriter writer)
        {
            writer.WritePackedUInt32((uint)chosenTeam);
        }

        public override void Deserialize(NetworkReader reader)
        {
            chosenTeam = (int)reader.ReadPackedUInt32();
        }
    }

    public class VolleySceneReady : MessageBase { }
    public class SceneChangeNotify : MessageBase { }

    /// <summary>
    /// One message used for both directions of a ping: the client fills clientTimeStamp and the
    /// server adds serverTimeStamp. Both doubles are written and read in the same order.
    /// </summary>
    public class VolleyPingRequest : MessageBase
    {
        public double clientTimeStamp;
        public double serverTimeStamp;

        public override void Serialize(NetworkWriter writer)
        {
            writer.Write(clientTimeStamp);
            writer.Write(serverTimeStamp);
        }

        public override void Deserialize(NetworkReader reader)
        {
            clientTimeStamp = reader.ReadDouble();
            serverTimeStamp = reader.ReadDouble();
        }
    }
}
