using UnityEngine;
using UnityEngine.UI;

namespace PrivaRa
{
	/// <summary>
	/// Prefab shapes of the village dialogs: the HUD, the world map and map records, the character,
	/// skill, soul monster and friend dialogs.
	/// </summary>
	public static partial class GkDialogPrefab
	{
		/// <summary>
		/// The entries sit on the sliding area, one a buff rate: an icon with its text below it.
		/// </summary>
		static void ShapeBuffListDlg(BuffListDlg pkDialog)
		{
			foreach (Image pkEntry in pkDialog.pkBuffData)
			{
				PutUnder(pkEntry, pkDialog.pkBuffArea.transform);
				AddLabel(pkEntry);
			}
		}

		/// <summary>
		/// Six warp buttons with their icons and top-ranker spots, one a map group, and the five paths
		/// between them; a map group's board holds its three top rankers.
		/// </summary>
		static void ShapeWorldMapDlg(WorldMapDlg pkDialog)
		{
			pkDialog.pkWarpButton = SetCount(pkDialog, pkDialog.pkWarpButton, "pkWarpButton", 6);
			pkDialog.pkWarpIcon = SetCount(pkDialog, pkDialog.pkWarpIcon, "pkWarpIcon", 6);
			pkDialog.pkAreaWay = SetCount(pkDialog, pkDialog.pkAreaWay, "pkAreaWay", 5);
			pkDialog.pkRankPos = SetCount(pkDialog, pkDialog.pkRankPos, "pkRankPos", 6);

			UITopRankData pkRank = pkDialog.pkTopRank;
			pkRank.pkRank = SetCount(pkRank, pkRank.pkRank, "pkRank", 3);
			pkRank.pkNational = SetCount(pkRank, pkRank.pkNational, "pkNational", 3);
			pkRank.pkCharName = SetCount(pkRank, pkRank.pkCharName, "pkCharName", 3);
		}

		/// <summary>
		/// The map rows sit in the scroll content; a row shows two reward items, the key and the boss
		/// drop in its four icon slots (the drop in the last one).
		/// </summary>
		static void ShapeMapClearDlg(MapClearDlg pkDialog)
		{
			PutUnder(pkDialog.pkMapViewData, pkDialog.pkContentRect);

			UIMapClearViewData pkRow = pkDialog.pkMapViewData;
			pkRow.pkRewardIcon = SetCount(pkRow, pkRow.pkRewardIcon, "pkRewardIcon", 4);
			pkRow.pkRewardBG = SetCount(pkRow, pkRow.pkRewardBG, "pkRewardBG", 4);
		}

		/// <summary>
		/// The vocation cards sit in the scroll content of the vocation list, which the dialog searches
		/// for its cards.
		/// </summary>
		static void ShapeCharInfoDlg(CharInfoDlg pkDialog)
		{
			PutUnder(pkDialog.pkContentRect, pkDialog.pkVocationList.transform);
			PutUnder(pkDialog.pkVocationData, pkDialog.pkContentRect);
			pkDialog.pkSlotText = SetCount(pkDialog, pkDialog.pkSlotText, "pkSlotText", 3);
		}

		/// <summary>
		/// Each list's template row sits in its scroll content (the owned and learnable skills, the
		/// potions); five auto-skill steps, five battle potion slots and three HP and MP thresholds.
		/// </summary>
		static void ShapeSkillInfoDlg(SkillInfoDlg pkDialog)
		{
			PutUnder(pkDialog.pkOwnSkillSlot, pkDialog.pkOwnSkillRect.content);
			PutUnder(pkDialog.pkLearnSkillSlot, pkDialog.pkLearnSkillRect.content);
			PutUnder(pkDialog.pkBattleItemSlot, pkDialog.pkItemContentRect);

			pkDialog.pkSkillStep = SetCount(pkDialog, pkDialog.pkSkillStep, "pkSkillStep", 5);
			pkDialog.pkRemoveSkill = SetCount(pkDialog, pkDialog.pkRemoveSkill, "pkRemoveSkill", 5);
			pkDialog.pkBattleUseItem = SetCount(pkDialog, pkDialog.pkBattleUseItem, "pkBattleUseItem", 5);
			pkDialog.pkHPStatus = SetCount(pkDialog, pkDialog.pkHPStatus, "pkHPStatus", 3);
			pkDialog.pkMPStatus = SetCount(pkDialog, pkDialog.pkMPStatus, "pkMPStatus", 3);
		}

		/// <summary>
		/// The soul monster slots sit in the scroll content, which the dialog searches to refresh them.
		/// </summary>
		static void ShapeMonsterInfoDlg(MonsterInfoDlg pkDialog)
		{
			PutUnder(pkDialog.pkMonsterSlot, pkDialog.pkContentRect);
		}

		static void ShapeFriendInfoDlg(FriendInfoDlg pkDialog)
		{
			PutUnder(pkDialog.pkFriendData, pkDialog.pkContentRect);
		}

		static void ShapeNationalDlg(NationalDlg pkDialog)
		{
			PutUnder(pkDialog.pkNationalData, pkDialog.pkContentRect);
		}

		/// <summary>
		/// Moves a widget under another one, as the prefab holds it.
		/// </summary>
		static void PutUnder(Component pkWidget, Transform trParent)
		{
			if (pkWidget != null && trParent != null)
				pkWidget.transform.SetParent(trParent, false);
		}

		/// <summary>
		/// A child "Text" on a widget that shows its own label.
		/// </summary>
		static void AddLabel(Component pkWidget)
		{
			if (pkWidget == null || pkWidget.GetComponentInChildren<Text>(true) != null)
				return;

			GameObject goLabel = new GameObject("Text");
			goLabel.transform.SetParent(pkWidget.transform, false);
			goLabel.AddComponent<Text>();
		}

		/// <summary>
		/// The number of elements an array field of the prefab holds: blank ones are added or let go.
		/// </summary>
		static GameObject[] SetCount(Component pkOwner, GameObject[] arWidgets, string szField, int nCount)
		{
			GameObject[] arResult = new GameObject[nCount];
			for (int i = 0; i < arWidgets.Length; i++)
			{
				if (i < nCount)
					arResult[i] = arWidgets[i];
				else if (arWidgets[i] != null)
					Object.DestroyImmediate(arWidgets[i]);
			}
			for (int i = arWidgets.Length; i < nCount; i++)
			{
				arResult[i] = new GameObject(szField + "[" + i + "]");
				arResult[i].transform.SetParent(pkOwner.transform, false);
			}
			return arResult;
		}
	}
}
