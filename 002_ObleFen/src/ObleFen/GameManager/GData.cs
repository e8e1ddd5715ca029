/*
 * Stores at most one BaseParams object per type name in one shared GData, created on first read of
 * Instance, so that code running in different scenes can pass data through it. SetParam stores
 * under typeof(T).Name, GetParam reads it back cast to T, removeParam reads and then deletes, and
 * Close empties the whole store; GLoader.ReleaseAll calls Close.
 */
using System.Collections.Generic;
using ObleFen.GameManager.Client;
using ObleFen.InterfaceManager;

namespace ObleFen.GameManager
{
    /// <summary>
    /// 샌드박스 게임 관련 모음
    /// 주의사항 : 씬이 바뀔때마다 관련 데이터 리셋 후 활용할 예정
    /// </summary>
    public class GData : CloseInterface, ToStringInterface
    {
        public GData(){}
        private static GData self = null;
        public static GData Instance
        {
            get
            {
                if (self == null)
                {
                    self = new GData();
                }
                return self;
            }
        }

        public void Close()
        {
            Params.Clear();
        }

        /// <summary>
        /// 값 삭제
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T removeParam<T>() where T : BaseParams
        {
            // Reads before removing so the caller gets the removed object, or null when nothing
            // was stored under this type name.
            T retT = GetParam<T>();
            Params.Remove(typeof(T).Name);
            return retT;
        }

        #region 값 가져오기
        /// <summary>
        /// 값 가져오기
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T GetParam<T>() where T : BaseParams
        {
            BaseParams getParams;
            // The key is the simple name of the type argument, with no namespace; a missing key
            // and a stored object that is not a T both give null.
            if (!Params.TryGetValue(typeof(T).Name, out getParams))
            {
                return null;
            }

            return (getParams as T);
        }
        #endregion

        #region 값 넣기
        /// <summary>
        /// 값 넣기
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="setData"></param>
        /// <returns></returns>
        public bool SetParam<T>(T setData) where T : BaseParams
        {
            if (setData == null)
            {
                return false;
            }

            // The key comes from T as written at the call, not from setData's runtime type:
            // SetParam<BaseParams>(x) stores x under "BaseParams" even when x is a subclass, so a
            // GetParam for that subclass will not find it.
            string pClassName = typeof(T).Name;
            // Removing first lets a new object replace an old one, since Dictionary.Add throws on
            // a duplicate key.
            if (Params.ContainsKey(pClassName))
            {
                Params.Remove(pClassName);
            }

            BaseParams setParams = setData;
            Params.Add(pClassName, setParams);
            return true;
        }
        #endregion

        private Dictionary<string, BaseParams> Params = new Dictionary<string, BaseParams>();

        /// <summary>
        /// Close does not reset this, so it keeps its value through GLoader.ReleaseAll.
        /// </summary>
        private LevelFlows m_CurrentLevel = LevelFlows.NoneScene;
        public LevelFlows currentLevel { get { return m_CurrentLevel; } set { m_CurrentLevel = value; } }
    }
}
