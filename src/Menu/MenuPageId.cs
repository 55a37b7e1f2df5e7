/*
 * Gives each menu page a fixed explicit number from 0 to 34, with no gaps or repeats. An integer
 * cast to this enum therefore always lands on the same page, and a page stored as a number keeps
 * its meaning.
 */
namespace Menu{
	public enum MenuPageId {
		INTRO_MOVIE =  0,
		LOGIN =  1,
		MAIN_MENU =  2,
		GAME_MODE =  3,
		NEW_OR_CONTINUE = 4,
		SELECT_LEVEL =  5,
		GAME_LOADING = 6, 
		DIFFICULTY = 7, 
		GAME_OVER_WIN = 8, 
		GAME_OVER_LOSE = 9, 
		GAME_OVER_ARCADE = 10, 
		CREDITS =  11,
		HIGH_SCORE = 12, 
		HELP = 13,
		ENDING_MOVIE = 14,
		SELECT_TEAM = 15,
		SELECT_GENDER = 16,
        /// <summary>
        /// NONE sits at 17, not at the end, so 18 to 34 are still real pages.
        /// </summary>
        NONE = 17,
		TOURNAMENT_PAGE = 18,
		TOURNAMENT_WIN = 19,
		TOURNAMENT_LOSE = 20,
		SELECT_INPUT = 21,
		BUY_FULL = 22,
		CALIBRATION = 23,
		TUTORIAL = 24,
		HELP_TUTORIAL = 25,
		MP_HOSTWAITING = 26,
		MP_JOIN = 27,
		MP_MAINMENU = 28,
		MP_STATS = 29,
		MP_MATCHTYPE = 30,
		MP_MATCHLENGTH = 31,
		MP_MATCHNAME = 32,
		MP_CLIENTJOINING = 33,
		SETTINGS = 34
	}
}
