/*
 * Fills one line of a battle report and resizes its hit box to fit the text. initWith stores a
 * round record and an optional battle detail, then setLabel chooses a mode. With only a round
 * record, it clears the icon and shows a round header. With both, it sets an icon by isAssault,
 * adds one skill-use line per side that used a skill, then adds a damage line whose status clause
 * depends on the troop counts before and after. Text templates come from the string table and are
 * cached in static fields shared by every instance; a missing template yields an empty string,
 * which drops that part of the text.
 */
using UnityEngine;
using ObleFen.GameManager.Report;
using SQL_String = ObleFen.GameData.SQLString;

[AddComponentMenu(null)]
public class BattleInfo : MonoBehaviour {

	public UISprite infoType;
	public UILabel contentLabel;
	
	private UIDragPanelContents m_RecordDragPanelContents;
	private RoundDetails m_RoundDetails;
	private BattleDetailInfo m_BattleDetailInfo;

	public BoxCollider ContentBox;

	/// <summary>
	/// The getter returns null until a panel has been assigned; the first set adds a
	/// UIDragPanelContents so that dragging this entry scrolls the given panel.
	/// </summary>
	public UIDraggablePanel currentDraggablePanel {
		get { return m_RecordDragPanelContents == null ? null : m_RecordDragPanelContents.draggablePanel; }
		set {
			if (m_RecordDragPanelContents == null)
				m_RecordDragPanelContents = gameObject.AddComponent<UIDragPanelContents>();
			m_RecordDragPanelContents.draggablePanel = value;
		}
	}

	/// <summary>
	/// setLabel runs at once, so the label and collider fields must already be wired. If the round
	/// record is null, neither text branch runs and the label keeps its old text, but the box is
	/// still resized.
	/// </summary>
	public void initWith(RoundDetails currentRoundDetails, BattleDetailInfo currentBattleDetailInfo) {
		m_RoundDetails = currentRoundDetails;
		m_BattleDetailInfo = currentBattleDetailInfo;

		setLabel();
	}

	//Get所需資訊
	public RoundDetails roundDetails {
		get { return m_RoundDetails; }
	}
	public BattleDetailInfo battleDetailInfo {
		get { return m_BattleDetailInfo; }
	}

	private void setLabel() {
		// Round-only header: the icon is blanked and the round count fills roundFormat's first
		// placeholder.
		if (m_RoundDetails != null && m_BattleDetailInfo == null) {
			infoType.atlas = null;
			infoType.spriteName = string.Empty;
			infoType.MakePixelPerfect();

			contentLabel.text = string.IsNullOrEmpty(roundFormat) ? string.Empty :
				string.Format(roundFormat, m_RoundDetails.recordRounds);
		} else if (m_RoundDetails != null && m_BattleDetailInfo != null) {
			// With isAssault true, the attacker is labelled assault and the defender enemy;
			// otherwise the two labels swap, here and in every Format below.
			infoType.spriteName = m_BattleDetailInfo.isAssault ? "report_blue" : "report_red";
			infoType.MakePixelPerfect();

			var attackerReport = m_BattleDetailInfo.attacker;
			var defenderReport = m_BattleDetailInfo.defender;

			var count = string.Empty;

			//假如有使用技能，就顯示使用結果
			if (attackerReport.usedSkill != null && !string.IsNullOrEmpty(skillUseFormat)) {
				if (!string.IsNullOrEmpty(count))
					count += "\n";
				//發動方
				string skillName = attackerReport.usedSkill.getSkillNameForLv(attackerReport.skillLevel);
				count += string.Format(skillUseFormat,
					m_BattleDetailInfo.isAssault ? assault : enemy,
					attackerReport.mercenaryData.pName,
					skillName);
			}
			//防守方
			if (defenderReport.usedSkill != null && !string.IsNullOrEmpty(skillUseFormat)) {
				if (!string.IsNullOrEmpty(count))
					count += "\n";
				string skillName = defenderReport.usedSkill.getSkillNameForLv(defenderReport.skillLevel);
				count += string.Format(skillUseFormat,
					m_BattleDetailInfo.isAssault ? enemy : assault,
					defenderReport.mercenaryData.pName,
					skillName);
			}
			//補足
			if (!string.IsNullOrEmpty(count))
				count += "\n";

			if (!string.IsNullOrEmpty(hurtFormat)) {
				//對方的狀況(是擊斃還是反殺)
				string defenderStatusFormat = (defenderReport.afterMilityCount <= 0) ? beDestoryFormat :
					(attackerReport.afterMilityCount < attackerReport.beforeMilityCount ?
						squelchAbleFormat : notSquelchAbleFormat);

				if (!string.IsNullOrEmpty(defenderStatusFormat)) {
					// The side name is the only argument when the attacker lost nothing or the
					// defender was wiped out. Otherwise the attacker's loss is passed too.
					// Example: attacker 100→70 and defender 50→20 gives squelchAble with a loss of
					// 30. If the attacker fell to exactly 0, that text is wrapped in
					// beDestoryExFormat together with the attacker's side name.
					if (attackerReport.afterMilityCount == attackerReport.beforeMilityCount ||
					    defenderReport.afterMilityCount <= 0) {
						defenderStatusFormat = string.Format(defenderStatusFormat,
							m_BattleDetailInfo.isAssault ? enemy : assault);
					}else {
						defenderStatusFormat = string.Format(defenderStatusFormat,
							m_BattleDetailInfo.isAssault ? enemy : assault,
							attackerReport.beforeMilityCount - attackerReport.afterMilityCount);
						if (attackerReport.afterMilityCount == 0 && !string.IsNullOrEmpty(beDestoryExFormat))
							defenderStatusFormat = string.Format(beDestoryExFormat, defenderStatusFormat,
								m_BattleDetailInfo.isAssault ? assault : enemy);

					}
				}
				// The arguments are the side, the attacker's name, the defender's name, the
				// defender's troop loss (50→20 gives 30) and the status text, which may be empty.
				count += string.Format(hurtFormat,
				                       m_BattleDetailInfo.isAssault ? assault : enemy,
				                       attackerReport.mercenaryData.pName,
				                       defenderReport.mercenaryData.pName,
				                       defenderReport.beforeMilityCount - defenderReport.afterMilityCount,
				                       defenderStatusFormat);
			}

			contentLabel.text = count;
		}
		// Processes the text first so that currentLineCount reflects the new content before the
		// box is sized.
		contentLabel.tryProcessText();

		float scaleValue = contentLabel.transform.localScale.y;
		// The height is the line scale times the line count, and the centre sits half that height
		// below the origin, so the box extends downward from the label top. Example: a scale of 24
		// with 3 lines gives a height of 72 and a centre y of -36.
		ContentBox.size = new Vector3(450, scaleValue * contentLabel.currentLineCount, 1);
		ContentBox.center = new Vector3(215, -(scaleValue * contentLabel.currentLineCount) / 2, 1);
	}

	/// <summary>
	/// These lazy caches are static and so shared across instances; a lookup that returns null is
	/// retried on the next access.
	/// </summary>
	static SQL_String._STRINGDATA_ g_Assault = null;
	//進攻方
	public static string assault {
		get {
			if (g_Assault == null)
				g_Assault = SQL_String._STRINGDATA_.GetData(15045);

			return (g_Assault == null) ? string.Empty : g_Assault.pString;
		}
	}

	static SQL_String._STRINGDATA_ g_Enemy;
	//防守方
	public static string enemy {
		get {
			if (g_Enemy == null)
				g_Enemy = SQL_String._STRINGDATA_.GetData(15046);

			return (g_Enemy == null) ? string.Empty : g_Enemy.pString;
		}
	}

	static SQL_String._STRINGDATA_ g_Round;
	//第 回合
	public static string roundFormat {
		get {
			if (g_Round == null)
				g_Round = SQL_String._STRINGDATA_.GetData(15043);
			
			return (g_Round == null) ? string.Empty : g_Round.pString;
		}
	}

	static SQL_String._STRINGDATA_ g_SkillUse;
	//角色 使用技能
	public static string skillUseFormat {
		get {
			if (g_SkillUse == null)
				g_SkillUse = SQL_String._STRINGDATA_.GetData(15036);
			
			return (g_SkillUse == null) ? string.Empty : g_SkillUse.pString;
		}
	}

	static SQL_String._STRINGDATA_ g_Hurt;
	//角色 給予 角色 傷害 status
	public static string hurtFormat {
		get {
			if (g_Hurt == null)
				g_Hurt = SQL_String._STRINGDATA_.GetData(15044);
			
			return (g_Hurt == null) ? string.Empty : g_Hurt.pString;
		}
	}

	static SQL_String._STRINGDATA_ g_SquelchAble;
	//成功斬殺
	public static string squelchAbleFormat {
		get {
			if (g_SquelchAble == null)
				g_SquelchAble = SQL_String._STRINGDATA_.GetData(15048);
			
			return (g_SquelchAble == null) ? string.Empty : g_SquelchAble.pString;
		}
	}

	static SQL_String._STRINGDATA_ g_NotSquelchAble;
	//被反殺，目前還有 血量
	public static string notSquelchAbleFormat {
		get {
			if (g_NotSquelchAble == null)
				g_NotSquelchAble = SQL_String._STRINGDATA_.GetData(15047);
			
			return (g_NotSquelchAble == null) ? string.Empty : g_NotSquelchAble.pString;
		}
	}

	static SQL_String._STRINGDATA_ g_BeDestory;
	//被擊斃
	public static string beDestoryFormat {
		get {
			if (g_BeDestory == null)
				g_BeDestory = SQL_String._STRINGDATA_.GetData(15049);
			
			return (g_BeDestory == null) ? string.Empty : g_BeDestory.pString;
		}
	}

	static SQL_String._STRINGDATA_ g_BeDestoryEx;
	//被擊斃 (連帶反殺)
	public static string beDestoryExFormat {
		get {
			if (g_BeDestoryEx == null)
				g_BeDestoryEx = SQL_String._STRINGDATA_.GetData(15050);
			
			return (g_BeDestoryEx == null) ? string.Empty : g_BeDestoryEx.pString;
		}
	}
}
