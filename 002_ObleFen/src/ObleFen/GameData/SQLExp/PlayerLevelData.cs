/*
 * Copies one level's player columns from an _EXPDATA_ row and finds the following level by
 * querying the row for uLv plus one.
 */
namespace ObleFen.GameData.SQLExp
{
	public class PlayerLevelData
	{
		public readonly uint uLv;

		public readonly uint uExp;

		public readonly uint uTotalExp;

		protected uint uNextLv;

		private _EXPDATA_ m_NextLVData;

		public PlayerLevelData NextLevel
		{
			get
			{
				// The cached row is reloaded when it is missing or belongs to another level. A row
				// with zero player exp or zero total exp counts as no next level, so null is
				// returned.
				if (m_NextLVData == null || m_NextLVData.uLv != uNextLv)
				{
					m_NextLVData = _EXPDATA_.GetData(uNextLv);
				}

				InterfaceManager.DataSearchInterface<PlayerLevelData> searcher = null;

				if (m_NextLVData != null && m_NextLVData.uPlayerExp != 0 && m_NextLVData.uPlayerTotalExp != 0)
				{
					searcher = m_NextLVData;
				}

				if (searcher == null) return null;
				PlayerLevelData result = null;
				searcher.Instance(out result);
				return result;
			}
		}

		public uint NextLvNeedExp
		{
			get
			{
				PlayerLevelData nextLevel = NextLevel;
				// Gives this level's own uExp, or 0 at the last level. NextLvTotalExp adds
				// uTotalExp, so 200 and 1000 give 1200.
				return (nextLevel == null) ? 0u : uExp;
			}
		}

		public uint NextLvTotalExp
		{
			get
			{
				PlayerLevelData nextLevel = NextLevel;
				return (nextLevel == null) ? 0u : (uExp + uTotalExp);
			}
		}

		public PlayerLevelData(_EXPDATA_ target)
		{
			uLv = target.uLv;
			uExp = target.uPlayerExp;
			uTotalExp = target.uPlayerTotalExp;
			uNextLv = target.uLv + 1;
		}
	}
}
