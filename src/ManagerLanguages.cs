/*
 * Gives the game localized text by wrapping the SmartLocalization LanguageManager, with a lazily
 * created ManagerLanguages singleton that survives scene loads. On Awake it picks a game language
 * from the device's system language, turns it into a culture code and tells LanguageManager to use
 * it. Text is looked up by passing an eLocalizedStrings member's name as the key, so enum names
 * must match the keys in the localization data. The chosen language is applied again after every
 * active-scene change, and after any lookup in another language.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine.SceneManagement;

public class ManagerLanguages : MonoBehaviour
{
	private static ManagerLanguages _instance = null;
    /// <summary>
    /// Game languages. LANG_NONE has no case in GetLanguageIdentifier, so it resolves to the
    /// English code.
    /// </summary>
    public enum eLocalizedLanguages
    {
        LANG_NONE = 0,
        LANG_ENGLISH,
        LANG_ITALIAN,
        LANG_FRENCH,
        LANG_SPANISH,
        LANG_GERMAN,
        LANG_KOREAN,
        LANG_CHINESE,
        LANG_DUTCH,
        LANG_SWEDISH,
        LANG_RUSSIAN,
        LANG_JAPANESE,
        LANG_PORTUGUESE,
        LANG_POLISH,
        LANG_CZECH,
        LANG_GREEK,
    }

    /// <summary>
    /// Each member's name (via ToString) is the text key sent to LanguageManager. Renaming a member
    /// changes which key is looked up. L_Squad depends on the L_TEAM_ block staying contiguous and
    /// in this order.
    /// </summary>
    public enum eLocalizedStrings
    {
        L_NONE,
        L_LANGUAGE,
        L_TOURNAMENT,
        L_QUICK_GAME,
        L_BACK,
        L_EASY,
        L_MEDIUM,
        L_HARD,
		L_TEAM_UNITED_STATES,
		L_TEAM_ITALY,
		L_TEAM_BRAZIL,
		L_TEAM_THAILAND,
		L_TEAM_CHINA,
		L_TEAM_RUSSIA,
		L_TEAM_SOUTH_KOREA,
		L_TEAM_JAPAN,
		L_TEAM_POLAND,
		L_TEAM_NETHERLANDS,
		L_TEAM_CANADA,
		L_TEAM_GERMANY,
		L_TEAM_SPAIN,
		L_TEAM_SWEDEN,
		L_TEAM_GREECE,
		L_TEAM_AUSTRALIA,
		L_TEAM_SWITZERLAND,
		L_TEAM_AUSTRIA,
		L_TEAM_FINLAND,
		L_TEAM_PUERTO_RICO,
		L_TEAM_MEXICO,
		L_TEAM_CZECH_REPUBLIC,
		L_TEAM_FRANCE,
		L_TEAM_COSTA_RICA,
		L_TEAM_IRELAND,
		L_TEAM_PORTUGAL,
		L_TEAM_PERU,
		L_TEAM_TAIWAN,
		L_TEAM_ARGENTINA,
	    L_WIN_SET,
    	L_WIN_GAME,
		L_CHANGE_COURT,
		L_READY,
		L_CREDITS,
		L_EXIT,
        L_TOURNAMENT_GAME_NEW,
        L_TOURNAMENT_GAME_LOAD,
        L_PLAY_MODE_1,
        L_PLAY_MODE_2_CPU,
        L_PLAY_MODE_2_VS,
        L_LEVEL_1,
        L_LEVEL_2,
        L_LEVEL_3,
        L_LEVEL_4,
        L_LEVEL_5,
        L_PLAYER_MALE,
        L_PLAYER_FEMALE,
        L_TITLE_SELECT_DIFFICULTY,
        L_TITLE_SELECT_TEAM,
        L_TITLE_SELECT_PLAY_MODE,
        L_TITLE_SELECT_LEVEL,
        L_TITLE_SELECT_CATEGORY,
        L_TITLE_SELECT_TEAM_OTHER,
        L_TITLE_CHOOSE_GENDER,
        L_TITLE_MULTIPLAYER,
        L_INGAME_MENU,
        L_INGAME_RESUME,
        L_INGAME_EXIT,
        L_HELP_BLOCK,
        L_HELP_PASS,
        L_HELP_BAGHER,
        L_HELP_ATTACK,
        L_HELP_HIT_1,
        L_HELP_HIT_2,
        L_HELP_HIT_3,
        L_HELP_HIT_4,
        L_TITLE_TOURNAMENT_PAGE,
        L_TOURNAMENT_NEXT_MATCH,
        L_TOURNAMENT_CONTINUE,
        L_TOURNAMENT_WIN,
        L_TOURNAMENT_LOSE,
        L_TITLE_SELECT_INPUT,
        L_KEYBOARD_MODE,
        L_TOUCH_MODE,
        L_WEBCAM_MODE,
        L_TITLE_BUY,
        L_YES,
        L_NO,
        L_NEXT,
        L_PREV,
        L_SELECT,
        L_XTR_INIT_OK,
        L_XTR_INIT_NOT_FOUND,
        L_XTR_INIT_BUSY,
        L_XTR_INIT_GENERIC_ERROR,
        L_XTR_WARNING_0,
        L_XTR_WARNING_1,
        L_XTR_WARNING_2,
        L_XTR_WARNING_3,
        L_XTR_WARNING_4,
        L_XTR_WARNING_5,
        L_XTR_WARNING_6,
        L_XTR_CALIBRATE,
        L_LOADER_INFO,
        L_LOADER_DOWNLOAD,
        L_LOADER_MEMORY,
        L_LOADING,
        L_FULLY_LOADED,
        L_GAME_PAUSED,
        L_HELP_SUPER_ATTACK,
        L_SKIP_REPLAY,
        L_HELP,
        L_SUPER_SHOT_HELP,
        L_PAUSE,
        L_XTR_WARNING_7,
        L_TUTORIAL_TITLE,
        L_TUTORIAL_BEGIN,
        L_TUTORIAL_DO_IT,
        L_TUTORIAL_RETRY,
        L_TUTORIAL_GESTURE_1,
        L_TUTORIAL_GESTURE_2,
        L_TUTORIAL_GESTURE_3,
        L_TUTORIAL_GESTURE_4,
        L_TUTORIAL_SKIP,
        L_TUTORIAL_SUCCESS,
        L_SERVE,
        L_SERVE_DESC_1,
        L_SERVE_DESC_2,
        L_BLOCK,
        L_BUMP,
        L_SET,
        L_SPIKE,
        L_SUPER_SPIKE,
        L_SPIKE_DESC_1,
        L_SPIKE_DESC_2,
        L_TIMER_DESC_1,
        L_TIMER_DESC_2,
        L_SPEED_NORMAL,
        L_SPEED_MEDIUM,
        L_SPEED_FAST,
        L_SPEED_FASTER,
        L_HOST,
        L_JOIN,
        L_TITLE_SETS,
        L_TITLE_POINTS_PER_SET,
        L_TITLE_NAME_YOUR_MATCH,
        L_ENTER_MATCHNAME,
        L_TITLE_WAITING,
        L_WAITING_FOR_PLAYER,
        L_TITLE_JOIN_MATCH,
        L_TITLE_JOINING,
        L_JOINING_THE_MATCH,
        L_SECOND_PLAYER_IS_SELECTING_A_TEAM,
        L_YOU_ARE_THE_CHAMPION,
        L_YOU_WERE_KNOCKED_OUT,
        L_CREATING_MATCH,
        L_SETTINGS,
        L_CONTROLS,
    }

    /// <summary>
    /// Overwritten in Awake from the system language. Scene changes and the per-language L overload
    /// restore LanguageManager to this value.
    /// </summary>
    public eLocalizedLanguages currentLanguage = eLocalizedLanguages.LANG_ENGLISH;

    /// <summary>
    /// Serializable pairing of a string id with an array of texts, so it can be filled in from the
    /// Unity inspector.
    /// </summary>
    [Serializable]
    public class LocaleText
	{
        public eLocalizedStrings m_id;
        public string[] m_strings;
	}

    public Dictionary<eLocalizedStrings, LocaleText> strings = new Dictionary<eLocalizedStrings, LocaleText>();

    /// <summary>
    /// On first access, creates a GameObject named "Locale" marked DontDestroyOnLoad and adds this
    /// component, which runs Awake. Later calls return the stored component.
    /// </summary>
    public static ManagerLanguages instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject ("Locale");
                DontDestroyOnLoad (go);
                _instance = go.AddComponent<ManagerLanguages>();
			}

			return _instance;
		}
	}


    /// <summary>
    /// Unity calls this once, when the component is added, so the language setup below happens on
    /// the first access to instance.
    /// </summary>
    void Awake()
    {
        // Update default language over Smartlocalization Lang
        switch (Application.systemLanguage)
        {
        case SystemLanguage.Chinese:
            currentLanguage = eLocalizedLanguages.LANG_CHINESE;
            break;
        case SystemLanguage.Dutch:
            currentLanguage = eLocalizedLanguages.LANG_DUTCH;
            break;
        case SystemLanguage.English:
            currentLanguage = eLocalizedLanguages.LANG_ENGLISH;
            break;
        case SystemLanguage.French:
            currentLanguage = eLocalizedLanguages.LANG_FRENCH;
            break;
        case SystemLanguage.German:
            currentLanguage = eLocalizedLanguages.LANG_GERMAN;
            break;
        case SystemLanguage.Italian:
            currentLanguage = eLocalizedLanguages.LANG_ITALIAN;
            break;
        case SystemLanguage.Japanese:
            currentLanguage = eLocalizedLanguages.LANG_JAPANESE;
            break;
        case SystemLanguage.Korean:
            currentLanguage = eLocalizedLanguages.LANG_KOREAN;
            break;
        case SystemLanguage.Portuguese:
            currentLanguage = eLocalizedLanguages.LANG_PORTUGUESE;
            break;
        case SystemLanguage.Russian:
            currentLanguage = eLocalizedLanguages.LANG_RUSSIAN;
            break;
        case SystemLanguage.Spanish:
            currentLanguage = eLocalizedLanguages.LANG_SPANISH;
            break;
        case SystemLanguage.Swedish:
            currentLanguage = eLocalizedLanguages.LANG_SWEDISH;
            break;
        case SystemLanguage.Polish:
            currentLanguage = eLocalizedLanguages.LANG_POLISH;
            break;
        case SystemLanguage.Czech:
            currentLanguage = eLocalizedLanguages.LANG_CZECH;
            break;
        case SystemLanguage.Greek:
            currentLanguage = eLocalizedLanguages.LANG_GREEK;
                break;
            default: currentLanguage = eLocalizedLanguages.LANG_ENGLISH;
            break;
        }
        // Applies the detected language before any text is read. The handler and scene hook
        // registered below run only after this point.
        LanguageManager.Instance.ChangeLanguage(GetLanguageIdentifier(currentLanguage));
        LanguageManager.Instance.OnChangeLanguage += OnChangeLanguage;

        // Without this hook the language would not be applied again after a scene change;
        // OnSceneChanged does that.
        SceneManager.activeSceneChanged += OnSceneChanged;
    }
    /// <summary>
    /// Maps a game language to the culture code LanguageManager expects. The "en" starting value
    /// covers any member without a case, such as LANG_NONE.
    /// </summary>
    private string GetLanguageIdentifier(eLocalizedLanguages language)
    {
        string languageCode = "en";
        switch(language)
        {

        case eLocalizedLanguages.LANG_ENGLISH: languageCode = "en";
            break;
        case eLocalizedLanguages.LANG_ITALIAN: languageCode = "it";
            break;
        case eLocalizedLanguages.LANG_FRENCH: languageCode = "fr";
            break;
        case eLocalizedLanguages.LANG_SPANISH: languageCode = "es";
            break;
        case eLocalizedLanguages.LANG_GERMAN: languageCode = "de";
            break;
        case eLocalizedLanguages.LANG_KOREAN: languageCode = "ko";
            break;

        // Chinese always maps to this one code, whatever Chinese variant the system reports.
        case eLocalizedLanguages.LANG_CHINESE: languageCode = "zh-CHT";
            break;
        case eLocalizedLanguages.LANG_DUTCH: languageCode = "nl";
            break;
        case eLocalizedLanguages.LANG_SWEDISH: languageCode = "sv";
            break;
        case eLocalizedLanguages.LANG_RUSSIAN: languageCode = "ru";
            break;
        case eLocalizedLanguages.LANG_JAPANESE: languageCode = "ja";
            break;
        case eLocalizedLanguages.LANG_PORTUGUESE: languageCode = "pt";
            break;
        case eLocalizedLanguages.LANG_POLISH: languageCode = "pl";
            break;
        case eLocalizedLanguages.LANG_CZECH: languageCode = "cs";
            break;
        case eLocalizedLanguages.LANG_GREEK: languageCode = "el";
            break;
        }
        return languageCode;
    }

    void LoadFromFile(string _szPath)
    {
    }

    /// <summary>
    /// Looks up the member's name as a key in whichever language LanguageManager currently has
    /// loaded. For example, L_BACK looks up "L_BACK".
    /// </summary>
    public string L(ManagerLanguages.eLocalizedStrings _id)
    {
        return LanguageManager.Instance.GetTextValue(_id.ToString());
    }
    /// <summary>
    /// Same lookup with a raw key, for keys that have no eLocalizedStrings member.
    /// </summary>
    public string L(string _id)
    {
        return LanguageManager.Instance.GetTextValue(_id );
    }

    /// <summary>
    /// Team ids are offsets from L_TEAM_UNITED_STATES, which has value 8. For example, squad 3
    /// gives 8 + 3 = 11, which is L_TEAM_THAILAND. The team block covers ids 0 to 28, with 28 being
    /// L_TEAM_ARGENTINA.
    /// </summary>
    public string L_Squad (int _squadId)
    {
        int idValue = (int)ManagerLanguages.eLocalizedStrings.L_TEAM_UNITED_STATES;
        idValue += _squadId;
        // The cast does no range check. Casting an integer to an enum in C# keeps any value, even
        // one with no member.
        eLocalizedStrings localizedStr = (eLocalizedStrings) idValue;
        
        return LanguageManager.Instance.GetTextValue(localizedStr.ToString());
    }

    /// <summary>
    /// Fetches one string in another language by switching LanguageManager to that language,
    /// reading the text, then switching back. The switch back goes to currentLanguage, not to
    /// whatever language was loaded before the call.
    /// </summary>
    public string L(ManagerLanguages.eLocalizedStrings _id, ManagerLanguages.eLocalizedLanguages _lang)
    {
        LanguageManager.Instance.ChangeLanguage(GetLanguageIdentifier(_lang));
        string text = LanguageManager.Instance.GetTextValue(_id.ToString());
        // Restores the game language so later calls to the single-argument L do not return text in
        // _lang.
        LanguageManager.Instance.ChangeLanguage(GetLanguageIdentifier(currentLanguage));
        return text;
    }



    /// <summary>
    /// Registered in Awake on LanguageManager.OnChangeLanguage, which passes in the manager that
    /// changed.
    /// </summary>
    void OnChangeLanguage(LanguageManager thisLanguageManager)
    {
    }

    /// <summary>
    /// Registered in Awake on SceneManager.activeSceneChanged. Applies currentLanguage again after
    /// each switch of the active scene, whichever scenes are involved.
    /// </summary>
    void OnSceneChanged(Scene previousScene, Scene newScene)
    {
        LanguageManager.Instance.ChangeLanguage(GetLanguageIdentifier(currentLanguage));
    }
}
