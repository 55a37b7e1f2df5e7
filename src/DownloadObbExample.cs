using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DownloadObbExample : MonoBehaviour 
{
    /// <summary>
    /// Written by OnGUI before either StartCoroutine call, and read by loadLevel on each poll.
    /// </summary>
    private string expPath;
    private string logtxt;
    /// <summary>
    /// OnGUI can run several times per frame, so this limits the path logging and the automatic
    /// coroutine start to the first pass that finds an expansion path.
    /// </summary>
    private bool alreadyLogged = false;
    /// <summary>
    /// Several loadLevel coroutines can exist at once, for example one per button press. Only the
    /// first one to find the main OBB loads it and changes scene; later ones end after polling.
    /// </summary>
    private bool downloadStarted = false;

    public string nextScene = "Menu";
    public Texture2D background;
	public Texture2D backgroundLoad;

    public GUISkin mySkin;
	public ScaleMode scaleMode;
	public bool debugShowScreen = false;

    protected string errorExtraSpace;
    protected string downloadDisclaimer;
    protected string download;

    /// <summary>
    /// Adds the line to logtxt and prints it with a fixed prefix, so these messages can be picked
    /// out of the device log.
    /// </summary>
    private void log(string t)
    {
        logtxt += t + "\n";
        print("MYLOG " + t);
    }

    void Start()
    {
        ChangeLanguage();
    }

	/// <summary>
	/// English is assigned first so that any system language not matched below keeps it. Each
	/// matching block replaces all three strings. The languages are distinct, so at most one block
	/// applies.
	/// </summary>
	public void ChangeLanguage()
	{		
		this.downloadDisclaimer = "The game needs to download 100MB of game content. \n It's recommended to use WIFI connection.";			
		this.download = "Start Download!";	
		this.errorExtraSpace = "External storage is not available!";

		if(Application.systemLanguage == SystemLanguage.Italian)
		{
			this.downloadDisclaimer = "Il gioco deve scaricare 100MB di contenuti di gioco.\nSi raccomanda usare una WIFI.";			
			this.download = "Inizio Download!";	
			this.errorExtraSpace = "Memorizzazione esterna non è disponibile!";
		}
		if(Application.systemLanguage == SystemLanguage.French)
		{
			this.downloadDisclaimer = "Le jeu doit télécharger 100 Mo de contenu du jeu.\nIl est recommandé d'utiliser une connexion WIFI.";			
			this.download = "Démarrer le téléchargement!";	
			this.errorExtraSpace = "Stockage externe n'est pas disponible!";
		}
		if(Application.systemLanguage == SystemLanguage.Spanish)
		{
			this.downloadDisclaimer = "El juego tiene que descargar 100MB de contenido del juego.\nSe recomienda utilizar la conexión Wi-Fi.";			
			this.download = "Iniciar descarga!";	
			this.errorExtraSpace = "Almacenamiento externo no está disponible!";
		}
		if(Application.systemLanguage == SystemLanguage.German)
		{
			this.downloadDisclaimer = "Das Spiel muss 100 MB Spielinhalte herunterladen.\nEs wird empfohlen, WIFI-Verbindung verwenden.";			
			this.download = "Download starten!";	
			this.errorExtraSpace = "Externer Speicher ist nicht verfügbar!";
		}
		if(Application.systemLanguage == SystemLanguage.Korean)
		{
			this.downloadDisclaimer = "이 게임은 게임 콘텐츠의 100MB의 다운로드가 필요합니다.\n그것은 와이파이 연결을 사용하도록 권장합니다.";			
			this.download = "다운로드를 시작합니다!";	
			this.errorExtraSpace = "외부 저장 장치를 사용할 수 없습니다!";
		}
		if(Application.systemLanguage == SystemLanguage.Chinese)
		{
			this.downloadDisclaimer = "游戏需要下载的游戏内容100MB。\n它建议使用WIFI连接。";			
			this.download = "开始下载！";	
			this.errorExtraSpace = "外部存储不可用！";
		}
		if(Application.systemLanguage == SystemLanguage.Dutch)
		{
			this.downloadDisclaimer = "Het spel moet 100MB game content te downloaden.\nHet is aangeraden om WIFI verbinding.";			
			this.download = "Start downloaden!";	
			this.errorExtraSpace = "Externe opslag is niet beschikbaar!";
		}
		if(Application.systemLanguage == SystemLanguage.Swedish)
		{
			this.downloadDisclaimer = "Spelet måste ladda ner 100 MB spelinnehåll.\nDet rekommenderas att använda WiFi-anslutning.";			
			this.download = "Starta Download!";	
			this.errorExtraSpace = "Extern lagring är inte tillgänglig!";
		}
        if(Application.systemLanguage == SystemLanguage.Russian)
        {
            this.downloadDisclaimer = "Игра необходимо загрузить 100MB игрового контента.\nРекомендуется использовать подключение WIFI.";
            this.download = "Начать загрузку!";
            this.errorExtraSpace = "Внешние накопители не доступен!";
        }
        if (Application.systemLanguage == SystemLanguage.Japanese)
        {
            this.downloadDisclaimer = "ゲームは、ゲームコンテンツの100メガバイトをダウンロードする必要があります。\nこれは、WiFi接続を使用することをお勧めします。";
            this.download = "ダウンロードを開始！";
            this.errorExtraSpace = "外部ストレージは使用できません！";
        }
        if (Application.systemLanguage == SystemLanguage.Portuguese)
        {
            this.downloadDisclaimer = "O jogo precisa baixar 100MB de conteúdo do jogo.\né recomendado o uso de conexão WIFI.";
            this.download = "Iniciar Download!";
            this.errorExtraSpace = "O armazenamento externo não está disponível!";
        }
    }

    /// <summary>
    /// 0 draws background and 1 draws backgroundLoad; any other value draws nothing. The grey tint
    /// darkens only the texture and is reset to white, so labels and buttons drawn afterwards are
    /// not dimmed.
    /// </summary>
    void ShowBackground(int _type)
    {
        GUI.skin = mySkin;
        GUI.color = new Color(0.4f, 0.4f, 0.4f, 1f);
		if(_type==0)
        	GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), background, scaleMode);
		if(_type==1)
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), backgroundLoad, scaleMode);
        GUI.color = new Color(1f, 1f, 1f, 1f);
    }

	void OnGUI() 
	{
        if (!GooglePlayDownloader.RunningOnAndroid())
        {
            ShowBackground(0);
            GUI.Label(new Rect(10, 10, Screen.width - 10, 20), "Use GooglePlayDownloader only on Android device!");
            return;
        }

		expPath = GooglePlayDownloader.GetExpansionFilePath();
		// A null expansion folder is treated as external storage being unavailable. Only the error
		// text is shown, and this check repeats on every pass.
		if (expPath == null)
		{
            ShowBackground(0);
			GUI.Label(new Rect(10, 10, Screen.width-10, 20), errorExtraSpace);
		}
		else
		{			
			string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
			string patchPath = GooglePlayDownloader.GetPatchOBBPath(expPath);		

            if(!alreadyLogged)
            {
                alreadyLogged = true;
                log("expPath = " + expPath);
                log("Main = " + mainPath);
                // Substring removes the expPath prefix, so the log shows the OBB path relative to
                // the expansion folder.
                if(mainPath!=null)
                    log("Main = " + mainPath.Substring(expPath.Length));
				// The OBB is already present, so loading starts without waiting for the button.
				if(mainPath!=null)
                	StartCoroutine(loadLevel());
            }			

			if (mainPath == null)
			{
                ShowBackground(0);
				GUI.Label(new Rect(0, 0, Screen.width, Screen.height), downloadDisclaimer);
                // The 300-pixel button is centred horizontally: on a 1280-wide screen x = (1280 -
                // 300) * 0.5 = 490. Its top edge sits at three quarters of the screen height.
                if (GUI.Button(new Rect((Screen.width - 300) * 0.5f, Screen.height*0.75f, 300, 50), download))
                {
                    GooglePlayDownloader.FetchOBB();
                    // loadLevel does not assume the file exists yet; it waits until GetMainOBBPath
                    // returns a path.
                    StartCoroutine(loadLevel());
                }
			}
			else
            {
                // Stays on this loading screen every frame until nextScene replaces the scene.
                ShowBackground(1);
                GUI.Label(new Rect((Screen.width - 300) * 0.5f, Screen.height * 0.75f, 300, 50), "Loading...");
			}
        }          
	}

	protected IEnumerator loadLevel()
	{
		string mainPath;
		// Wait until you have the path
		do
		{
			// The first check also happens after the delay, so even an existing OBB adds half a
			// second before loading.
			yield return new WaitForSeconds(0.5f);
			mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);   
			log("waiting mainPath " + mainPath);
		}while(mainPath==null);

        if(!downloadStarted)
        {
            downloadStarted = true;
            string main = "file://" + mainPath;
            log("downloading " + main);
            WWW www = WWW.LoadFromCacheOrDownload(main, 0);
            yield return www;
            if (www.error != null)
            {
                // On error nothing is retried, so the screen keeps showing "Loading..." with the
                // error only in the log.
                log("www error " + www.error);
            }
            else
            {
                yield return new WaitForSeconds(1f);
                // Runs one second after the OBB loads without error.
                Application.LoadLevel(nextScene);
            }
        }
	}
}
