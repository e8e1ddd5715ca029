/*
 * Keeps a static registry of loaded atlases keyed by path, plus a list of atlases whose loads are
 * still being watched. LoadMercAtlasList clears both, starts one mercenary load per path and calls
 * finishFunction right away. Callers then poll IsCheckAtlasLoadFinish to learn when every load has
 * ended.
 */
using System.Collections.Generic;
using static ObleFen.GameManager.GLoader;
using UnityEngine;
public class AtlasPreLoader
{
	public static bool bUse = true;
	private static Dictionary<string,AtlasData> m_AtlasDataList = new Dictionary<string,AtlasData>();
	public static Dictionary<string,AtlasData> AtlasDataList
	{
		get
		{
			return m_AtlasDataList;
		}
	}
	//check use
	public static List<AtlasData> m_CheckAtlasDataList = new List<AtlasData>();
	
	public static void CleanUpList()
	{
		foreach(AtlasData data in m_AtlasDataList.Values)
		{
			if(data != null) data.CleanUpSelf();
		}
		m_AtlasDataList.Clear();
		m_CheckAtlasDataList.Clear();
		
		Resources.UnloadUnusedAssets();
	}
	
	public static void LoadMercAtlasList(List<string> pathList,MonoBehaviour mono ,System.Action finishFunction )
	{
		CleanUpList();
		foreach(string path in pathList )
		{
			AtlasData.LoadSelfAtlas(mono,path,AtlasData.AtlasType.Mercenary);
		}
		if(finishFunction != null ) finishFunction();
	}
	
	public static void AddAtlasList( string pPath , AtlasData atlas )
	{
		// Dictionary.Add throws if the same path is registered twice, and an atlas that arrives
		// with an empty path is cleaned up instead of stored.
		if(!string.IsNullOrEmpty(pPath) && atlas != null)
			m_AtlasDataList.Add(pPath,atlas);
		else if(atlas != null ) atlas.CleanUpSelf();
	}
	
	
	public static bool IsCheckAtlasLoadFinish
	{
		get
		{
			foreach( AtlasData cd in m_CheckAtlasDataList )
			{
				// An empty check list reports finished. A successful check also empties the list,
				// so later checks return true until new loads are added.
				if( ( cd.LoadState == AtlasData.AtlasState.Loading ) ||
				    (cd.LoadState == AtlasData.AtlasState.None ) )
				{
					return false;
				}
			}
			
			m_CheckAtlasDataList.Clear();
			return true;
		}
	}

}
