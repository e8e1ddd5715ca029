/*
 * Shows a tooltip for a player stat label while it is pressed and clears it on release. The text
 * comes from string table entries at 16003 plus the enum value. Level shows the label text, the
 * experience gained within the level and the experience the level needs. The other stats put their
 * name and the label text into the shared format at 16003.
 */
using ObleFen.GameData;
using ObleFen.GameManager;
using ObleFen.GameManager.User;
using UnityEngine;

public class Tooltip_UserInfo : MonoBehaviour
{

    public enum PlayerInfoType
    {
        None = 0,
        PlayerLv = 1,
        PlayerPrestige = 2,
        PlayerReward = 3,
        PlayerCrystal = 4,
        PlayerGold = 5,
        PlayerVipPoints = 6,
    }

    public PlayerInfoType infoType = PlayerInfoType.None;
    public UILabel infoLabel;

    void OnPress(bool bReceived)
    {
        if (!bReceived)
        {
            UITooltip.ShowText(string.Empty);
            return;
        }

        string showMsg = string.Empty;

        switch (infoType)
        {
            case PlayerInfoType.PlayerLv:
                var playerUserParams = GData.Instance.GetParam<UserParams>();
                // Subtracting the level's cumulative total from the player's experience gives the
                // progress within the level. For example, 1500 total experience minus 1200 gives
                // 300.
                var tipMsg = SQLString._STRINGDATA_.GetData(16003u + (uint)infoType).pString;
                var totalExp = playerUserParams.nExp;
                var expDataTable = SQLExp._EXPDATA_.GetData(playerUserParams.uLevel);
                showMsg = infoLabel != null ? string.Format(tipMsg, infoLabel.text, totalExp - expDataTable.uPlayerTotalExp, expDataTable.uPlayerExp) : string.Empty;
                break;
            case PlayerInfoType.PlayerPrestige:
            case PlayerInfoType.PlayerReward:
            case PlayerInfoType.PlayerCrystal:
            case PlayerInfoType.PlayerGold:
            case PlayerInfoType.PlayerVipPoints:
                var tipName = SQLString._STRINGDATA_.GetData(16003u + (uint)infoType).pString;
                // The entry at 16003 itself serves as the format for these stats. None and unknown
                // types show empty text.
                showMsg = infoLabel != null ? string.Format(SQLString._STRINGDATA_.GetData(16003u).pString, tipName, infoLabel.text) : string.Empty;
                break;
            default:
                break;
        }

        UITooltip.ShowText(showMsg);
    }
}
