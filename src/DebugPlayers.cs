/*
 * Preview tool for squad player models. OnGUI buttons pick a tournament squad and one of its four
 * members, and each pick calls CreatePlayer. CreatePlayer destroys the previous preview and builds
 * a new one through PlayerCustomizeMobile, keeping the old rotation. PlayerCustomizeMobile shows
 * the right sub-mesh, loads the skin texture from Resources, puts it on the body material and
 * passes the squad's configuration string on. Update spins the preview with the A and S keys or at
 * a constant selfRotate rate.
 */
using UnityEngine;

public class DebugPlayers : MonoBehaviour {

	public GameObject playerMeshes;
	public GameObject playerMeshesMobile;
		
	public int squadIdTeam;
	public int squadMember;
	public float rotateSpeed = 15.0f;

	public float selfRotate;
	
	/// <summary>
	/// Builds a Resources path for a skin texture. For example, team 3, index 1, female gives
	/// "Textures/SquadMob/Female/Squad03_F_B", because {1:00} pads the team number to two digits.
	/// </summary>
	private string GetSkinName(int iTeam, int iIdx, bool _male)
	{		
		//Assets/Resources_Outside/Textures/SquadMob/{Male}/Squad{iTeam}_{M}_{A}.psd
		//Assets/Resources_Outside/Textures/SquadMob/Male/Squad01_M_B.psd
		
		string szName = string.Format("Textures/SquadMob/{0}/Squad{1:00}_{2}_{3}",
			(_male)?"Male":"Female", 
			iTeam, 
			(_male)?"M":"F",
			(iIdx==0)?"A":"B");
		
		return szName;
	}
	
	protected GameObject playerShow;
	
	void PlayerCustomize(int i, string _type, string _szParams, bool _male)
	{
		PlayerCustomizeMobile(i, _type, _szParams, _male);
	}
	
	/// <summary>
	/// Expects the mobile prefab to have at least twelve children, one of them named after the type
	/// plus a "_Low_A" or "_Low_B" suffix.
	/// </summary>
	void PlayerCustomizeMobile(int i, string _type, string _szParams, bool _male)
	{
		
		Debug.Log("PlayerCustomizeMobile(i="+i+", type="+_type+", _szParams="+_szParams+", _male="+_male+")");
		
		GameObject wMesh = Instantiate(playerMeshesMobile) as GameObject;
		
		//Setup position
		wMesh.transform.localPosition 	= Vector3.zero;
		wMesh.transform.localRotation 	= Quaternion.identity;
		
		
		//Set everything to zero
		wMesh.transform.GetChild(0).gameObject.SetActive(false);
		wMesh.transform.GetChild(1).gameObject.SetActive(false);
		wMesh.transform.GetChild(2).gameObject.SetActive(false);
		wMesh.transform.GetChild(3).gameObject.SetActive(false);
		wMesh.transform.GetChild(4).gameObject.SetActive(false);
		wMesh.transform.GetChild(5).gameObject.SetActive(false);
		wMesh.transform.GetChild(6).gameObject.SetActive(false);
		wMesh.transform.GetChild(7).gameObject.SetActive(false);
		wMesh.transform.GetChild(8).gameObject.SetActive(false);
		wMesh.transform.GetChild(9).gameObject.SetActive(false);
		wMesh.transform.GetChild(10).gameObject.SetActive(false);
		wMesh.transform.GetChild(11).gameObject.SetActive(false);
		
		//Show the specific visuals
		int iSkinIdx = i % 2;
		
		if(iSkinIdx == 0)_type+="_Low_A";
		if(iSkinIdx == 1)_type+="_Low_B";
			
		wMesh.transform.FindChild(_type).gameObject.SetActive(true);
		// The squad index is zero-based, while the skin file names count teams from 1.
		int iSkinTmp = squadIdTeam + 1;
		
		string szFilePath;
		szFilePath = GetSkinName(iSkinTmp, iSkinIdx,_male);
		Texture myTexture = (Texture)Resources.Load(szFilePath);
		
		//Load Skins
		if(myTexture == null)
		{
			// If the B skin is not in Resources, the A skin of the same team and gender is used.
			szFilePath = GetSkinName(iSkinTmp, 0,_male);
			myTexture = (Texture)Resources.Load(szFilePath);
		}
		
		Debug.Log(_type + "-" + _szParams + " " + szFilePath);
		
		PlayerCustomize wOut = wMesh.GetComponentInChildren<PlayerCustomize>();
		if(wOut != null)
		{
			int iMats;
			// Instanced renderer materials carry a suffix on their names, so the body material is
			// matched by name prefix. The reference is then pointed at the renderer's own instance
			// so that later configuration touches the material being drawn.
			for(iMats = 0; iMats < wOut.m_Body.GetComponent<Renderer>().materials.Length; iMats++)
			{
				if(wOut.m_BodyMaterial != null)
				if(wOut.m_Body.GetComponent<Renderer>().materials[iMats].name.StartsWith(wOut.m_BodyMaterial.name))
				{
					wOut.m_Body.GetComponent<Renderer>().materials[iMats].SetTexture("_MainTex", myTexture);
					wOut.m_BodyMaterial = wOut.m_Body.GetComponent<Renderer>().materials[iMats];
					
				}
			}
				
			// With no body material set, the first material of the body renderer receives the
			// skin.
			if(wOut.m_BodyMaterial == null)
			{
				wOut.m_Body.GetComponent<Renderer>().materials[0].SetTexture("_MainTex", myTexture);
				wOut.m_BodyMaterial = wOut.m_Body.GetComponent<Renderer>().materials[0];
			}
				
			
			wOut.ConfigurePlayer( _szParams );
		}
		
		
		playerShow = wMesh;
	}
	
	/// <summary>
	/// Same build as the mobile path on the full prefab: six children are hidden, the child named
	/// exactly after the type is shown, and the skin name comes from ManagerGame without a
	/// fallback.
	/// </summary>
	void PlayerCustomizePC(int i, string _type, string _szParams, bool _male)
	{
		Debug.Log("PlayerCustomizePC(i="+i+", type="+_type+", _szParams="+_szParams+", _male="+_male+")");
		
		GameObject wMesh = Instantiate(playerMeshes) as GameObject;
		
		//Setup position
		wMesh.transform.localPosition = Vector3.zero;
		wMesh.transform.localRotation = Quaternion.identity;
		
		//Set everything to zero
		wMesh.transform.GetChild(0).gameObject.SetActive(false);
		wMesh.transform.GetChild(1).gameObject.SetActive(false);
		wMesh.transform.GetChild(2).gameObject.SetActive(false);
		wMesh.transform.GetChild(3).gameObject.SetActive(false);
		wMesh.transform.GetChild(4).gameObject.SetActive(false);
		wMesh.transform.GetChild(5).gameObject.SetActive(false);
		
		//Show the specific visuals
		wMesh.transform.FindChild(_type).gameObject.SetActive(true);
		int iSkinTmp = squadIdTeam + 1;
		
		string szFile;
		szFile = ManagerGame.GetSkinName(iSkinTmp, i%2,_male);
		Texture myTexture = Resources.Load(szFile) as Texture;
		Debug.Log(_type + "-" + _szParams + " " + szFile);
		
		PlayerCustomize wOut = wMesh.GetComponentInChildren<PlayerCustomize>();
		if(wOut != null)
		{
			int iMats;
			for(iMats = 0; iMats < wOut.m_Body.GetComponent<Renderer>().materials.Length; iMats++)
			{
				if(wOut.m_Body.GetComponent<Renderer>().materials[iMats].name.StartsWith(wOut.m_BodyMaterial.name))
				{
					wOut.m_Body.GetComponent<Renderer>().materials[iMats].SetTexture("_MainTex", myTexture);
					wOut.m_BodyMaterial = wOut.m_Body.GetComponent<Renderer>().materials[iMats];
				}
			}
				
			wOut.ConfigurePlayer( _szParams );
		}
		
		
		playerShow = wMesh;
	}
	
	// Use this for initialization
	void Start () {
				
		CreatePlayer();
	
	}
	
	/// <summary>
	/// Keeps the rotation of the previous preview, so the view angle survives a change of squad or
	/// member.
	/// </summary>
	void CreatePlayer()
	{
		Quaternion q = Quaternion.identity;
		if(playerShow != null){
			q = playerShow.transform.rotation;
			Destroy(playerShow);
			playerShow = null;
		}
		
		ManagerTournament.TournamentSquad squad = ManagerTournament.singleton.m_Squads[squadIdTeam];
		string[] confs = { squad.m_ConfString0, squad.m_ConfString1, squad.m_ConfString2, squad.m_ConfString3 };
		// Members 0 and 1 use the first mesh type and are built as male. Members 2 and 3 use the
		// second mesh type and are female. squadMember also indexes confs, so it must stay between
		// 0 and 3.
		PlayerCustomize(squadMember, (squadMember < 2) ? squad.m_MeshType0 : squad.m_MeshType1, confs[squadMember], squadMember < 2);
		playerShow.transform.rotation = q;
	}

	
	// Update is called once per frame
	void Update () {		
		
		// Transform.Rotate takes degrees, so rotateSpeed and selfRotate are in degrees per second.
		float rotate = rotateSpeed * Time.deltaTime;
		if(Input.GetKey(KeyCode.A)) {
			playerShow.transform.Rotate(Vector3.up * rotate, Space.Self);
		}
		
		if(Input.GetKey(KeyCode.S)) {
			playerShow.transform.Rotate(Vector3.up * -rotate, Space.Self);
		}
		
		if(selfRotate != 0 )
		{
			playerShow.transform.Rotate(Vector3.up * selfRotate * Time.deltaTime, Space.Self);
		}
	
	}
	
	void OnGUI()
	{		
		//SQUAD TEAMS
		int i = 0;
		float fY = 0;
		foreach(ManagerTournament.TournamentSquad w in ManagerTournament.singleton.m_Squads)
		{
			// Squad buttons stack every 40 pixels down the left edge, and the selected one is
			// drawn wider (130 instead of 100) to mark it.
			if(GUI.Button (new Rect(0,fY,(i==squadIdTeam)?130:100,40)	,w.m_Code))
			{
				squadIdTeam = i;
				CreatePlayer();
			}
			
			i++;
			fY += 40;
		}
		
		fY = 0;
		
		// Member buttons form a second column at x=140, with the same wider-when-selected marker.
		if(GUI.Button (new Rect(140,fY,(squadMember==0)?130:100,40)	,"Male 0"))
		{
			squadMember = 0;
			CreatePlayer();
		}
		fY+=40;
		if(GUI.Button (new Rect(140,fY,(squadMember==1)?130:100,40)	,"Male 1"))
		{
			squadMember = 1;
			CreatePlayer();
		}
		fY+=40;
		if(GUI.Button (new Rect(140,fY,(squadMember==2)?130:100,40)	,"Female 1"))
		{
			squadMember = 2;
			CreatePlayer();
		}
		fY+=40;
		if(GUI.Button (new Rect(140,fY,(squadMember==3)?130:100,40)	,"Female 2"))
		{
			squadMember = 3;
			CreatePlayer();
		}
	}
}
