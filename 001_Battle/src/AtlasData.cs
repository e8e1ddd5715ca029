/*
 * Loads a UI atlas from a comma-separated bundle path and tracks the state of the load. Each
 * instance joins AtlasPreLoader's check list when loading starts. Once a UIAtlas arrives, it also
 * adds itself to AtlasPreLoader's path-keyed dictionary.
 */
using static ObleFen.GameManager.GLoader;
using GameLoader = ObleFen.GameManager.GLoader;
using UnityEngine;
public class AtlasData {
	
	public enum AtlasState
	{
		None,
		Loading,
		Finish
	}
	
	public enum AtlasType
	{
		None,
		Mercenary,
	}
	
	private AtlasType m_LoadType = AtlasType.None;
	
	public AtlasType LoadType
	{
		get
		{
			return m_LoadType;
		}
		
		set
		{
			m_LoadType = value;
		}
	}
	
	
	private AtlasState m_LoadState = AtlasState.None;
	
	public AtlasState LoadState
	{
		get 
		{
			return m_LoadState;
		}
	}
	
	private string m_Path = string.Empty;
	
	public string Path
	{
		get
		{
			return m_Path;
		}
	}
	
	private UIAtlas m_Atlas = null;
	public UIAtlas Atlas
	{
		get
		{
			return m_Atlas;
		}
	}
	
	public AtlasData(){}
	
	/// <summary>
	/// The path must split into exactly three comma-separated parts, which are passed in order to
	/// DownLoadManage.LoadUnit.
	/// </summary>
	public AtlasData( string pPath , MonoBehaviour mono ) 
	{
		m_Path = pPath;
		string[] fileInfo = m_Path.Split(',');
		m_LoadState = AtlasState.Loading;
		AtlasPreLoader.m_CheckAtlasDataList.Add(this);
		if( fileInfo.Length == 3)
		{
			DownLoadManage.LoadUnit(mono,DownLoadManage.ResourceType.Bundle,fileInfo[0],fileInfo[1],fileInfo[2],
			                        new GameLoader.voidListenerByGameObject( OnLoadAtlasFinish ),
			                        delegate() {
				m_LoadState = AtlasState.Finish;
			});
		}
	}

	
	public void CleanUpSelf()
	{
		m_Atlas = null;
		m_Path = string.Empty;
	}
	private void OnLoadAtlasFinish(GameObject receivedActive)
	{
		m_LoadState = AtlasState.Finish;
		m_Atlas = receivedActive.GetComponent<UIAtlas>();
		// A loaded object without a UIAtlas component still counts as finished, but it is cleared
		// and never registered.
		if(m_Atlas == null)
		{
			CleanUpSelf();
			return ;
		}
		AtlasPreLoader.AddAtlasList(m_Path,this);
	}
	
	public static void LoadSelfAtlas(MonoBehaviour mono , string path , AtlasType type  )
	{
		if(type == AtlasType.Mercenary)
		{
			var mercenaryAtlas = new AtlasData(path,mono);
			mercenaryAtlas.LoadType =  type;
		}
	}
	
	

}
