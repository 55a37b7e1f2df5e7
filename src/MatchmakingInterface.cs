/*
 * Wraps the matchmaker of the shared VolleyNetworkManager so that menu code can host, list, join
 * and tear down online matches with game settings attached. Settings travel inside the match name
 * as '|'-separated fields: CreateMatch packs them, ListMatchesCallback unpacks them into
 * VBMatchInfo, and JoinedMatchCallback copies the chosen match's fields into ManagerVolleyGame.
 * Each request stores the caller's callback in a field and answers it from the matchmaker's reply,
 * so only one pending request of each kind is tracked. Whichever of hostInfo or joiningMatch is
 * set tells DestroyMatch which match to tear down.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;

[RequireComponent (typeof (VolleyNetworkManager))]
public class MatchmakingInterface : MonoBehaviour {

    public bool privateTest = false;

    public delegate void CreateMatchCallback(bool success);
    public delegate void JoinMatchesCallback(bool success);
    /// <summary>
    /// Settings decoded from one listed match, plus the ids used to join or destroy it; the int
    /// fields follow the order of the fields in the match name.
    /// </summary>
    public class VBMatchInfo
    {
        public string matchName;
        public int teamGenderType;
        public int levelID;
        public NetworkID networkID;
        public NodeID nodeID;
        public int numSets;
        public int pointsPerSet;
        public int pointsLastSet;
        public int hostTeam;
        public int speedIndex;
    }
    /// <summary>
    /// The reply to this side's CreateMatch, kept so that DestroyMatch can find the hosted match
    /// when no joined match is recorded.
    /// </summary>
    public class CreateMatchResponse
    {
        public MatchInfo matchInfo;
        public string extendedInfo;
        public bool success;
    }

    public delegate void SearchMatchesCallback(List<VBMatchInfo> matches);
    SearchMatchesCallback serverSearchCallback;
    JoinMatchesCallback joinMatchCallback;
    CreateMatchCallback createMatchCallback;
    VBMatchInfo joiningMatch;
    CreateMatchResponse hostInfo;

    /// <summary>
    /// Set in Awake, so it points to the last instance that woke.
    /// </summary>
    public static MatchmakingInterface instance;

    void Awake()
    {
        instance = this;
    }

    public void DestroyMatch()
    {
        VolleyNetworkManager.instance.ClearClientConnectedList();

        NetworkID networkId;
        NodeID nodeId;
        // A joined match takes priority: a client destroys the match it joined, otherwise the
        // host's created match is used.
        if (joiningMatch != null)
        {
            networkId = joiningMatch.networkID;
            nodeId = joiningMatch.nodeID;
        }
        else
        {
            networkId = hostInfo.matchInfo.networkId;
            nodeId = hostInfo.matchInfo.nodeId;
        }

        // The 0 is passed as the request domain.
        VolleyNetworkManager.instance.matchMaker.DestroyMatch(networkId, 0, DestroyMatchCallback);
    }

    void DestroyMatchCallback(bool success, string extendedInfo)
    {
        if (success)
            Debug.Log("Match Destroyed");
        else
            Debug.Log("Match Destroy Failed: " + extendedInfo);

        // Network updates stop and both role records are cleared whether or not the destroy
        // succeeded, so the next match starts with no stale role.
        VolleyNetworkManager.instance.StopNetworkUpdate();

        hostInfo = null;
        joiningMatch = null;
    }

    public void InitMatchMaker()
    {
        GameObject networkObj = GameObject.Find("NetworkManager");
        // The manager is kept across scenes, so Awake's CleanupInit ran only before the first
        // match; each match is reset here, so it gets its own teardown.
        networkObj.GetComponent<VolleyNetworkManager>().CleanupInit();
        if (networkObj.GetComponent<VolleyNetworkManager>().matchMaker == null)
        {
            networkObj.GetComponent<VolleyNetworkManager>().StartMatchMaker();
        }
    }

    public void StopMatchMaker()
    {
        if (VolleyNetworkManager.instance.matchMaker != null)
        {
            VolleyNetworkManager.instance.StopMatchMaker();
        }
    }

    public void CreateMatch(string matchName, int teamGenderType, int levelID, int numSets, int pointsPerSet, int pointsLastSet, int hostTeam, int speedIndex, CreateMatchCallback callBack)
    {
        GameObject networkObj = GameObject.Find("NetworkManager");

        string name = matchName;
        bool advert = true;
        string pass = string.Empty;

        // privateTest replaces the visible name with a fixed one and sets a password, which
        // JoinMatch sends as well.
        if(privateTest)
        {
            name = "DevTest";
            pass = "YOUR_DEV_MATCH_PASSWORD";
        }
        // Example: name "Beach", teamGenderType 1, levelID 3, numSets 3, pointsPerSet 21,
        // pointsLastSet 15, hostTeam 0, speedIndex 2 gives "Beach|1|3|3|21|15|0|2". A '|' inside
        // the match name itself would shift these fields when they are parsed.
        name += "|"+teamGenderType+"|"+levelID+"|"+numSets+"|"+pointsPerSet+"|" + pointsLastSet + "|" + hostTeam + "|"+speedIndex;

        createMatchCallback = callBack;
        // Size 2 allows one host and one joining client; the match is advertised so that
        // ListMatches can find it.
        VolleyNetworkManager.instance.matchMaker.CreateMatch(name, 2, advert, pass, string.Empty, string.Empty, 0, 0, MatchCreatedCallback);
    }

    /// <summary>
    /// NetworkManager.OnMatchCreate is handed the reply first; the reply is then kept for
    /// DestroyMatch, and the caller's callback is told the result.
    /// </summary>
    void MatchCreatedCallback(bool success, string extendedInfo, MatchInfo matchInfo)
    {
        GameObject networkObj = GameObject.Find("NetworkManager");
        networkObj.GetComponent<NetworkManager>().OnMatchCreate(success, extendedInfo, matchInfo);

        hostInfo = new CreateMatchResponse();
        hostInfo.success = success;
        hostInfo.extendedInfo = extendedInfo;
        hostInfo.matchInfo = matchInfo;
        createMatchCallback(success);
    }

    /// <summary>
    /// Adds the handler to the manager's client-connected event; each call adds it once more.
    /// </summary>
    public void RegisterClientJoinedHandler(VolleyNetworkManager.OnClientConnected clientConnect)
    {
        VolleyNetworkManager.instance.clientConnectedEvent += clientConnect;
    }

    public void FindMatches(SearchMatchesCallback callBack)
    {
        serverSearchCallback = callBack;

        // Requests page 0 with up to 50 results and no name filter; the true argument filters out
        // private matches.
        VolleyNetworkManager.instance.matchMaker.ListMatches(0,50, string.Empty,true,0, 0,ListMatchesCallback);
    }

    void ListMatchesCallback(bool success, string extendedInfo, List<MatchInfoSnapshot> matches)
    {
        List<VBMatchInfo> vbMatches = new List<VBMatchInfo>();

        // A failed request's missing list answers no matches. A name with fewer than seven
        // '|'-separated fields throws and drops the whole result.
        foreach (MatchInfoSnapshot match in matches ?? new List<MatchInfoSnapshot>())
        {
            VBMatchInfo info = new VBMatchInfo();

            info.networkID = match.networkId;
            Debug.Log(match.name);
            string[] split = match.name.Split('|');
            info.matchName = split[0];
            // A non-numeric field is read as a word: "true" maps to 0, "false" maps to 1, and
            // anything else maps to 0.
            try
            {
                info.teamGenderType = int.Parse(split[1]);
            }
            catch
            {
                if (split[1] == "true")
                    info.teamGenderType = 0;
                else if (split[1] == "false")
                    info.teamGenderType = 1;
                else
                    info.teamGenderType = 0;
            }

            info.levelID = int.Parse(split[2]);
            info.numSets = int.Parse(split[3]);
            info.pointsPerSet = int.Parse(split[4]);
            info.pointsLastSet = int.Parse(split[5]);
            info.hostTeam = int.Parse(split[6]);
            // The eighth field is optional; names without it get speed index 0.
            if (split.Length > 7)
            {
                info.speedIndex = int.Parse(split[7]);
            }
            else
                info.speedIndex = 0;

            vbMatches.Add(info);
        }

        // Runs only after every name has parsed; a failed request yields an empty list.
        if (serverSearchCallback != null)
            serverSearchCallback(vbMatches);
    }

    /// <summary>
    /// The chosen match is remembered so that its settings can be applied on a successful join and
    /// so that DestroyMatch targets it.
    /// </summary>
    public void JoinMatch(VBMatchInfo info, JoinMatchesCallback callBack)
    {
        joiningMatch = info;
        joinMatchCallback = callBack;

        string pass = string.Empty;
        if(privateTest)
        {
            pass = "YOUR_DEV_MATCH_PASSWORD";
        }

        VolleyNetworkManager.instance.matchMaker.JoinMatch(info.networkID, pass, string.Empty,string.Empty, 0, 0, JoinedMatchCallback);
    }
    void JoinedMatchCallback(bool success, string extendedInfo, MatchInfo matchInfo)
    {
        Debug.Log("MatchmakingInterface JoinedMatchCallback");

        // On success, settings come from the listed match's name rather than from the join reply;
        // the level name is looked up by id through the menu manager.
        if (success)
        {

            ManagerVolleyGame.instance().teamGenderType = (TeamCustomizationData.TeamGenderType)joiningMatch.teamGenderType;
            ManagerVolleyGame.instance().levelId = joiningMatch.levelID;
            ManagerVolleyGame.instance().levelName = ManagerMenu.instance.GetLevelNameById(joiningMatch.levelID);
            ManagerVolleyGame.instance().setCount = joiningMatch.numSets;
            ManagerVolleyGame.instance().setLength = joiningMatch.pointsPerSet;
            ManagerVolleyGame.instance().lastSetLength = joiningMatch.pointsLastSet;
            ManagerVolleyGame.instance().chooseTeamA = joiningMatch.hostTeam;
            ManagerVolleyGame.instance().gameSpeedIndex = joiningMatch.speedIndex;

        }

        // The manager is told the outcome whether or not the join succeeded, and it is told before
        // the caller's callback runs.
        VolleyNetworkManager.instance.OnMatchJoined(success, extendedInfo, matchInfo);
        
        if (joinMatchCallback != null)
            joinMatchCallback(success);
        
    }

    /// <summary>
    /// Forwards the joining player's team choice to the manager, which sends it as client info.
    /// </summary>
    public void SetJoiningTeamStartGame(int team)
    {
        Debug.Log("Chosen team number: " + team);
        VolleyNetworkManager.instance.SendClientInfo(team);
    }

}
