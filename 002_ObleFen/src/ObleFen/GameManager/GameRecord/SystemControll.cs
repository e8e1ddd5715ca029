/*
 * Bit flags for screens shown at start-up; combine them with | and test them with &, and the
 * lowercase names reuse the same bits.
 */
using System;

namespace ObleFen.GameManager.GameRecord
{
	[Flags]
	public enum SystemControll
	{
		None		   	    = 0,
		ShowTutorials			= 1,
		ShowAnnouncement		= 1 << 1,
		ShowDailyReward			= 1 << 2,
		ShowGameWebView			= 1 << 3,
		ShowLieutenantTalk		= 1 << 4,
		ShowPostCheck			= 1 << 5,
		ShowGameFlowTip			= 1 << 6,
		/// <summary>
		/// ShowMovieWnd is the top bit, 128, so all eight flags together make 255.
		/// </summary>
		ShowMovieWnd			= 1 << 7,
		// Other names the town's start-up screens use for the flags above.
		showStartGuide			= ShowTutorials,
		showNews				= ShowAnnouncement,
		showLoginGift			= ShowDailyReward,
		showIsCheatWnd			= ShowGameWebView,
		showLieutenantSupply	= ShowLieutenantTalk,
		showMail				= ShowPostCheck,
		showNoviceTipWnd		= ShowGameFlowTip,
		showNoticeWnd			= ShowMovieWnd,
		}
}
