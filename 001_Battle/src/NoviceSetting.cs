/*
 * Records in PlayerPrefs whether two movies have been played. Each IsPlay...First property stays
 * true until its setter writes the key, and only the key's presence counts, not the stored 1.
 */
using UnityEngine;

public class NoviceSetting
{
	private const string m_OnClickWorldMapBattleBtn = "HadPlayedWorldBattleMovie";
	
	private const string m_OnCickPostBtn = "HadOpenPostBtn";
	
	public static bool IsPlayWorldMapBattleMovieFirst
	{
		get
		{
			return !PlayerPrefs.HasKey(m_OnClickWorldMapBattleBtn);	
		}
	}
	
	public static bool IsPlayPostMovieFirst
	{
		get
		{
			return !PlayerPrefs.HasKey(m_OnCickPostBtn);
		}
	}
		
	public static void SetHasPlayWorldBattleMovie()
	{
		PlayerPrefs.SetInt(m_OnClickWorldMapBattleBtn, 1);
	}
	
	public static void SetHasPlayPostMovie()
	{
		PlayerPrefs.SetInt(m_OnCickPostBtn, 1);
	}
}
