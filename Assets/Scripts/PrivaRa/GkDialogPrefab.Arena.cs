using UnityEngine;

namespace PrivaRa
{
	/// <summary>
	/// Prefab shapes of the wave, VS and stage-rank dialogs.
	/// </summary>
	public static partial class GkDialogPrefab
	{
		/// <summary>
		/// A wave room holds three players: the room card template has three slots of each.
		/// </summary>
		static void ShapeBattleWaveDlg(BattleWaveDlg pkDialog)
		{
			UIWaveData pkData = pkDialog.pkWaveData;
			pkData.pkUserCountry = SetCount(pkData, pkData.pkUserCountry, "pkUserCountry", 3);
			pkData.pkUserVocation = SetCount(pkData, pkData.pkUserVocation, "pkUserVocation", 3);
			pkData.pkUserWeapon = SetCount(pkData, pkData.pkUserWeapon, "pkUserWeapon", 3);
			pkData.pkUserName = SetCount(pkData, pkData.pkUserName, "pkUserName", 3);
		}

		/// <summary>
		/// Three player slots, and five reward slots (two items, gold, crystal, exp).
		/// </summary>
		static void ShapeBattleWaveStatusDlg(BattleWaveStatusDlg pkDialog)
		{
			pkDialog.pkUserCountry = SetCount(pkDialog, pkDialog.pkUserCountry, "pkUserCountry", 3);
			pkDialog.pkUserVocation = SetCount(pkDialog, pkDialog.pkUserVocation, "pkUserVocation", 3);
			pkDialog.pkUserName = SetCount(pkDialog, pkDialog.pkUserName, "pkUserName", 3);
			pkDialog.pkUserStatus = SetCount(pkDialog, pkDialog.pkUserStatus, "pkUserStatus", 3);
			pkDialog.pkRewardIcon = SetCount(pkDialog, pkDialog.pkRewardIcon, "pkRewardIcon", 5);
			pkDialog.pkRewardNum = SetCount(pkDialog, pkDialog.pkRewardNum, "pkRewardNum", 5);
		}

		/// <summary>
		/// Three bonus slots: two items and a key.
		/// </summary>
		static void ShapeBattleVSResultDlg(BattleVSResultDlg pkDialog)
		{
			pkDialog.pkBonusIcon = SetCount(pkDialog, pkDialog.pkBonusIcon, "pkBonusIcon", 3);
			pkDialog.pkBonusNum = SetCount(pkDialog, pkDialog.pkBonusNum, "pkBonusNum", 3);
		}

		/// <summary>
		/// One button per map group of the weekly VS ranking.
		/// </summary>
		static void ShapeVSRankingDlg(VSRankingDlg pkDialog)
		{
			pkDialog.pkVSMapButton = SetCount(pkDialog, pkDialog.pkVSMapButton, "pkVSMapButton", 6);
		}

		/// <summary>
		/// One button per stage map and six rank slots; each slot's widgets sit on its own panel, the
		/// one the opening animation scales and shows.
		/// </summary>
		static void ShapeStageBattleDlg(StageBattleDlg pkDialog)
		{
			pkDialog.pkMapButton = SetCount(pkDialog, pkDialog.pkMapButton, "pkMapButton", 6);
			pkDialog.pkCountry = SetCount(pkDialog, pkDialog.pkCountry, "pkCountry", 6);
			pkDialog.pkCharInfo = SetCount(pkDialog, pkDialog.pkCharInfo, "pkCharInfo", 6);
			pkDialog.pkBattleStatus = SetCount(pkDialog, pkDialog.pkBattleStatus, "pkBattleStatus", 6);
			pkDialog.pkVSIcon = SetCount(pkDialog, pkDialog.pkVSIcon, "pkVSIcon", 6);
			pkDialog.pkStatusText = SetCount(pkDialog, pkDialog.pkStatusText, "pkStatusText", 6);
			for (int i = 0; i < 6; i++)
			{
				GameObject goSlot = new GameObject("pkRankSlot[" + i + "]");
				goSlot.transform.SetParent(pkDialog.transform, false);
				pkDialog.pkCountry[i].transform.SetParent(goSlot.transform, false);
				pkDialog.pkCharInfo[i].transform.SetParent(goSlot.transform, false);
				pkDialog.pkBattleStatus[i].transform.SetParent(goSlot.transform, false);
				pkDialog.pkVSIcon[i].transform.SetParent(goSlot.transform, false);
				pkDialog.pkStatusText[i].transform.SetParent(goSlot.transform, false);
			}
		}
	}
}
