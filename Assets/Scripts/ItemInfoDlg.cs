/*
 * Shows a dialog describing one item, either a held inventory stack or an item looked up by id,
 * and lets the player sell, use, equip, unequip or exchange it. A caller sets the parent with
 * SetParentUID, then calls ShowInvenItem or ShowItemInfo. SetItemInfo rebuilds the main panel,
 * fills the optional buff and battle-power panels, lays them out side by side and, for weapons,
 * spawns a rotating 3D model beside them. Update closes this dialog once the parent dialog is
 * hidden; UID_ITEMINFO_DLG in eParentDialogID means no parent. In the sell and exchange popups, a
 * slider, an input field and minus/plus buttons all feed one clamping setter, and a flag guards
 * against re-entry.
 */
using GAME;
using ObvaTec;
using PrivaRa;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using XftWeapon;

public class ItemInfoDlg : UIBaseDialog
{
	/// <summary>
	/// Wires the dialog once. The panel containers are taken from the parents of specific widgets,
	/// the optional panels and the template slot start hidden, and button handlers are attached.
	/// kItemSlotData is created here, so ShowInvenItem and ShowItemInfo require Start to have run
	/// first.
	/// </summary>
	private void Start()
	{
		this.SetDialog(eUIDialogID.UID_ITEMINFO_DLG);
		TSingleton<GkUIManager>.Instance.RegistGlobalUI(base.gameObject);
		if (this.pkSelectItemName != null && this.pkSelectItemName.transform.parent != null)
		{
			this.pkSelectInfo = this.pkSelectItemName.transform.parent.GetComponent<Image>();
		}
		if (this.pkBuffAddInven != null && this.pkBuffAddInven.transform.parent != null)
		{
			this.pkBuffInfo = this.pkBuffAddInven.transform.parent.GetComponent<Image>();
			if (this.pkBuffInfo != null)
			{
				this.pkBuffInfo.gameObject.SetActive(false);
			}
		}
		if (this.pkBattleAP != null && this.pkBattleAP.transform.parent != null)
		{
			this.pkBattlePowerInfo = this.pkBattleAP.transform.parent.GetComponent<Image>();
			if (this.pkBattlePowerInfo != null)
			{
				this.pkBattlePowerInfo.gameObject.SetActive(false);
			}
		}
		if (this.pkSellItemName != null && this.pkSellItemName.transform.parent != null)
		{
			this.pkSellInfo = this.pkSellItemName.transform.parent.gameObject;
			if (this.pkSellInfo != null)
			{
				this.pkSellInfo.SetActive(false);
			}
		}
		if (this.pkChangeFromItemSlot != null && this.pkChangeFromItemSlot.transform.parent != null)
		{
			this.pkExchangeInfo = this.pkChangeFromItemSlot.transform.parent.gameObject;
			if (this.pkExchangeInfo != null)
			{
				this.pkExchangeInfo.SetActive(false);
			}
		}
		// This slot is only a template: UpdateSelectedPanel clones it for each item, so the
		// original stays hidden.
		if (this.pkSelectItemSlot != null)
		{
			this.pkSelectItemSlot.gameObject.SetActive(false);
		}
		if (this.pkWeaponBG != null)
		{
			this.pkWeaponBG.gameObject.SetActive(false);
		}
		if (this.pkBlockImage != null)
		{
			this.pkBlockImage.gameObject.SetActive(false);
		}
		if (this.pkSelectSellButton != null)
		{
			this.pkSelectSellButton.onClick.AddListener(new UnityAction(this.OnClickSelectSellAction));
		}
		if (this.pkSelectUseButton != null)
		{
			this.pkSelectUseButton.onClick.AddListener(new UnityAction(this.OnClickSelectUseAction));
		}
		if (this.pkSellMinusButton != null)
		{
			this.pkSellMinusButton.onClick.AddListener(new UnityAction(this.OnClickSellMinusAction));
		}
		if (this.pkSellPlusButton != null)
		{
			this.pkSellPlusButton.onClick.AddListener(new UnityAction(this.OnClickSellPlusAction));
		}
		if (this.pkSellItemButton != null)
		{
			this.pkSellItemButton.onClick.AddListener(new UnityAction(this.OnClickSellSalesAction));
		}
		if (this.pkSellCloseButton != null)
		{
			this.pkSellCloseButton.onClick.AddListener(new UnityAction(this.OnClickSellCloseAction));
		}
		if (this.pkChangeMinusButton != null)
		{
			this.pkChangeMinusButton.onClick.AddListener(new UnityAction(this.OnClickChangeMinusAction));
		}
		if (this.pkChangePlusButton != null)
		{
			this.pkChangePlusButton.onClick.AddListener(new UnityAction(this.OnClickChangePlusAction));
		}
		if (this.pkChangeItemButton != null)
		{
			this.pkChangeItemButton.onClick.AddListener(new UnityAction(this.OnClickChangeAction));
		}
		if (this.pkChangeCloseButton != null)
		{
			this.pkChangeCloseButton.onClick.AddListener(new UnityAction(this.OnClickChangeCloseAction));
		}
		this.kItemSlotData = new GkItemSlotData();
		// Setting the parent to this dialog's own id marks "no parent", which makes Update return
		// early until SetParentUID is called.
		this.eParentDialogID = eUIDialogID.UID_ITEMINFO_DLG;
		// Vector3.back is (0,0,-1), so this moves the dialog 500 units along negative local z.
		base.transform.localPosition += Vector3.back * 500f;
		// The Get...Number/Percent helpers render zero values in the buff and battle-power panels
		// as this dash.
		this.szEmptyText = "-";
		this.SetShowAni(false);
		this.SetShow(false);
	}

	/// <summary>
	/// Acts only while a parent is set. It closes this dialog when the parent dialog is no longer
	/// shown or this one is hidden; otherwise it spins any weapon model.
	/// </summary>
	protected override void Update()
	{
		base.Update();
		if (this.eParentDialogID == eUIDialogID.UID_ITEMINFO_DLG)
		{
			return;
		}
		if (this.IsShow())
		{
			if (!TSingleton<GkUIManager>.Instance.IsShowDialog(this.eParentDialogID))
			{
				// The parent is reset before closing so that later frames return early instead of
				// closing again. The reset also skips the CharInfoDlg branch in OnClickClose.
				this.eParentDialogID = eUIDialogID.UID_ITEMINFO_DLG;
				this.OnClickClose();
			}
			else if (this.pkWeaponItem != null)
			{
				// Each frame the angle moves a deltaTime fraction of the way toward 370. Because
				// the target lies past 360, the angle eventually crosses 360 and wraps to 0. At 60
				// fps from 0 the first step is about 370 × 0.0167 ≈ 6 degrees, and the steps
				// shrink as the angle grows.
				this.fRotateDegree = Mathf.Lerp(this.fRotateDegree, 370f, Time.deltaTime);
				if (this.fRotateDegree > 360f)
				{
					this.fRotateDegree = 0f;
				}
				this.pkWeaponItem.transform.localRotation = Quaternion.Euler(0f, this.fRotateDegree, 0f);
			}
		}
		else
		{
			this.eParentDialogID = eUIDialogID.UID_ITEMINFO_DLG;
			this.OnClickClose();
		}
	}

	/// <summary>
	/// Must be called before showing an item if Update is to close this dialog along with its
	/// parent. A CHARINFO parent also switches the buttons to unequip mode and makes OnClickClose
	/// restore the clone character.
	/// </summary>
	public void SetParentUID(eUIDialogID uid)
	{
		this.eParentDialogID = uid;
	}

	/// <summary>
	/// DestroyImmediate removes the previous clone at once, so the clone made next in
	/// UpdateSelectedPanel is the only one under the panel.
	/// </summary>
	private void ClearItemSlot()
	{
		if (this.pkCurrentItemSlot != null)
		{
			UnityEngine.Object.DestroyImmediate(this.pkCurrentItemSlot.gameObject);
			this.pkCurrentItemSlot = null;
		}
	}

	/// <summary>
	/// Copies the stack's item data into the dialog's own kItemSlotData and shares its item info.
	/// That stack's nItemNum then drives the weight total and the sell and use buttons.
	/// </summary>
	public void ShowInvenItem(GkItemSlotData itemdata, Vector2 pos)
	{
		this.kItemSlotData.kItemData.SetItemData(itemdata.kItemData);
		this.kItemSlotData.pkItemInfo = itemdata.pkItemInfo;
		this.SetItemInfo(pos);
	}

	/// <summary>
	/// Resets the held-stack data with Init and looks the info up by unique id, for an item not
	/// taken from a stack.
	/// </summary>
	public void ShowItemInfo(int itemunique, Vector2 pos)
	{
		this.kItemSlotData.kItemData.Init();
		this.kItemSlotData.pkItemInfo = TSingleton<GkItemManager>.Instance.GetItemInfo(itemunique);
		this.SetItemInfo(pos);
	}

	/// <summary>
	/// Closes the dialog when the inventory no longer holds a valid item with the shown unique id.
	/// </summary>
	public void CheckItemChanged()
	{
		ItemData invenItemData = TSingleton<GkItemManager>.Instance.GetInvenItemData(this.kItemSlotData.kItemData.nItemUnique);
		if (invenItemData == null || !invenItemData.IsValidItem())
		{
			this.OnClickClose();
		}
	}

	/// <summary>
	/// Order matters here. The old clone is removed before a new one is made, and both optional
	/// panels are filled and toggled before AdjustPosition reads their widths and visibility flags.
	/// </summary>
	private void SetItemInfo(Vector2 pos)
	{
		this.ClearItemSlot();
		this.UpdateSelectedPanel();
		bool bShowBuff = this.SetItemBuffInfo();
		if (this.pkBuffInfo != null)
		{
			this.pkBuffInfo.gameObject.SetActive(bShowBuff);
		}
		bool bShowBattlePower = this.SetItemBattlePowerInfo();
		if (this.pkBattlePowerInfo != null)
		{
			this.pkBattlePowerInfo.gameObject.SetActive(bShowBattlePower);
		}
		this.AdjustPosition(pos, bShowBuff, bShowBattlePower);
		this.SetShow(true);
	}

	/// <summary>
	/// Lays out the main, buff and battle-power panels left to right from pos, keeps the row at x ≤
	/// 1240, and converts y by subtracting 720. Assumes pkSelectInfo and pkItemInfo are set, and
	/// that pkBuffInfo and pkBattlePowerInfo exist whenever their flag is true.
	/// </summary>
	private void AdjustPosition(Vector2 pos, bool buff, bool battle)
	{
		float width = this.pkSelectInfo.rectTransform.rect.width;
		float height = this.pkSelectInfo.rectTransform.rect.height;
		float fBuffWidth = (!buff) ? 0f : this.pkBuffInfo.rectTransform.rect.width;
		float fBattlePowerWidth = (!battle) ? 0f : this.pkBattlePowerInfo.rectTransform.rect.width;
		float fTotalWidth = width + fBuffWidth + fBattlePowerWidth;
		bool bWeaponItem = this.kItemSlotData.pkItemInfo.GetItemType() == (int)eItemType.ITEMTYPE_WEAPON;
		Vector2 anchoredPosition = pos;
		// Example: pos.x = 1000 with widths 300 + 200 + 0 totals 1500 > 1240, so x becomes 740 and
		// the row ends at 1240.
		if (pos.x + fTotalWidth > 1240f)
		{
			anchoredPosition.x = 1240f - fTotalWidth;
		}
		// Example with a main panel 300 high: pos.y = 400 gives y = 400 − 720 = −320. pos.y = 100
		// is raised to the height first, giving 300 − 720 = −420.
		if (pos.y >= height)
		{
			anchoredPosition.y = pos.y - 720f;
		}
		else
		{
			anchoredPosition.y = height - 720f;
		}
		// Weapon items get +240 on x when x is below 240. ShowWeaponItem later places the model
		// background to the left of the main panel.
		if (bWeaponItem && anchoredPosition.x < 240f)
		{
			anchoredPosition.x += 240f;
		}
		// A panel is placed only if it has width, and the running x advances by that width so the
		// next panel sits flush to its right.
		if (width > 0f)
		{
			this.pkSelectInfo.rectTransform.anchoredPosition = anchoredPosition;
			anchoredPosition.x += width;
		}
		if (fBuffWidth > 0f)
		{
			this.pkBuffInfo.rectTransform.anchoredPosition = anchoredPosition;
			anchoredPosition.x += fBuffWidth;
		}
		if (fBattlePowerWidth > 0f)
		{
			this.pkBattlePowerInfo.rectTransform.anchoredPosition = anchoredPosition;
		}
		if (bWeaponItem)
		{
			this.ShowWeaponItem();
		}
		else
		{
			this.HideWeaponItem();
		}
	}

	/// <summary>
	/// Loads and frames a 3D model of the weapon. HideWeaponItem runs first, so at most one model
	/// exists. Nothing is shown unless the game-data entry for this unique id has the WEAPON
	/// attribute and the bundle loads.
	/// </summary>
	private void ShowWeaponItem()
	{
		this.HideWeaponItem();
		ITEM_INFO itemInfo = TSingleton<GkGameDataManager>.Instance.GetItemInfo(this.kItemSlotData.pkItemInfo.GetItemUnique().ToString());
		if (itemInfo != null && itemInfo.IsATB(ITEMATB.WEAPON))
		{
			this.pkWeaponItem = TSingleton<RenbeRia.GkBundleManager>.Instance.LoadWeapon(itemInfo.BUNDLENAME);
			if (this.pkWeaponItem != null)
			{
				// Calls Deactivate on every trail effect under the loaded model.
				XWeaponTrail[] arWeaponTrail = this.pkWeaponItem.GetComponentsInChildren<XWeaponTrail>();
				foreach (XWeaponTrail pkWeaponTrail in arWeaponTrail)
				{
					pkWeaponTrail.Deactivate();
				}
				// Places the background immediately left of the main panel by shifting its
				// anchored position left by its own width.
				Vector2 anchoredPosition = this.pkSelectInfo.rectTransform.anchoredPosition;
				anchoredPosition += Vector2.left * this.pkWeaponBG.rectTransform.rect.width;
				this.pkWeaponBG.rectTransform.anchoredPosition = anchoredPosition;
				this.pkWeaponBG.gameObject.SetActive(true);
				// The model goes to the horizontal centre of the background in world space. When
				// screenWorldRate is at most 1, the half width is scaled by it. Example: width 200
				// at rate 0.5 adds 50, while rate 1.2 adds the full 100.
				float screenWorldRate = TSingleton<GameClient>.Instance.GetScreenWorldRate();
				Vector3 position = this.pkWeaponBG.transform.position;
				if (screenWorldRate > 1f)
				{
					position.x += this.pkWeaponBG.rectTransform.rect.width / 2f;
				}
				else
				{
					position.x += this.pkWeaponBG.rectTransform.rect.width / 2f * screenWorldRate;
				}
				// Sword, blade and axe models move down by (height − 100), scaled by the rate when
				// it is at most 1, or by height − 120 when the rate is above 1. Other weapons move
				// down by half the height, scaled by the rate, or by half the height less 20.
				if (itemInfo.NUMPARAM1 == (int)eWeaponType.WEAPON_SWORD || itemInfo.NUMPARAM1 == (int)eWeaponType.WEAPON_BLADE || itemInfo.NUMPARAM1 == (int)eWeaponType.WEAPON_AXE)
				{
					if (screenWorldRate > 1f)
					{
						position.y -= this.pkWeaponBG.rectTransform.rect.height - 100f - 20f;
					}
					else
					{
						position.y -= (this.pkWeaponBG.rectTransform.rect.height - 100f) * screenWorldRate;
					}
				}
				else if (screenWorldRate > 1f)
				{
					position.y -= this.pkWeaponBG.rectTransform.rect.height / 2f - 20f;
				}
				else
				{
					position.y -= this.pkWeaponBG.rectTransform.rect.height / 2f * screenWorldRate;
				}
				// The model is placed 600 units lower in z than the dialog's parent. Its scale is
				// multiplied by 100 × rate on top of the loaded model's own scale.
				position.z = base.transform.parent.position.z - 600f;
				this.pkWeaponItem.transform.position = position;
				this.pkWeaponItem.transform.localScale *= 100f * screenWorldRate;
				SPUtil._SetLayerRecursively(LayerMask.NameToLayer("UI"), this.pkWeaponItem.transform);
				SPUtil._SetParticleLayer(LayerMask.NameToLayer("Particle"), this.pkWeaponItem.transform);
				// Restarts the spin that Update drives from angle 0.
				this.fRotateDegree = 0f;
			}
		}
	}

	/// <summary>
	/// The background is hidden only when a model existed, so callers can run this unconditionally.
	/// </summary>
	private void HideWeaponItem()
	{
		if (this.pkWeaponItem != null)
		{
			UnityEngine.Object.DestroyImmediate(this.pkWeaponItem);
			this.pkWeaponItem = null;
			this.pkWeaponBG.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Fills the main panel's text and buttons from kItemSlotData for the local character. With no
	/// character or no item info it returns early and leaves the previous content in place.
	/// </summary>
	private void UpdateSelectedPanel()
	{
		GkCharUser myChar = TSingleton<GkCharManager>.Instance.GetMyChar();
		if (myChar == null)
		{
			return;
		}
		if (this.kItemSlotData.pkItemInfo == null)
		{
			return;
		}
		int nItemNum = this.kItemSlotData.kItemData.nItemNum;
		// Levels above 1 add a suffix, so level 3 reads "<name> Lv3"; level 1 or lower shows only
		// the name.
		if (this.kItemSlotData.pkItemInfo.GetItemLevel() > 1)
		{
			this.pkSelectItemName.text = string.Format("{0} Lv{1}", TSingleton<GkTextManager>.Instance.GetTextFromItem(this.kItemSlotData.pkItemInfo.GetItemName()), this.kItemSlotData.pkItemInfo.GetItemLevel());
		}
		else
		{
			this.pkSelectItemName.text = TSingleton<GkTextManager>.Instance.GetTextFromItem(this.kItemSlotData.pkItemInfo.GetItemName());
		}
		// Clones the template slot under the main panel. A held stack (nItemNum > 0) shows its own
		// slot data; otherwise only the item info is shown.
		this.pkCurrentItemSlot = UnityEngine.Object.Instantiate<UIItemSlot>(this.pkSelectItemSlot, this.pkSelectInfo.transform);
		if (nItemNum > 0)
		{
			this.pkCurrentItemSlot.SetItemSlotData(this.kItemSlotData);
		}
		else
		{
			this.pkCurrentItemSlot.SetItemInfoData(this.kItemSlotData.pkItemInfo);
		}
		this.pkCurrentItemSlot.gameObject.SetActive(true);
		this.pkSelectItemType.text = TSingleton<GkItemManager>.Instance.GetItemTypeName(this.kItemSlotData.pkItemInfo.GetItemType());
		this.pkSelectMinLevel.text = string.Format("Lv.{0}", this.kItemSlotData.pkItemInfo.GetMinLevel());
		// Red marks a requirement the character does not meet; the vocation line uses the same
		// colouring.
		if (myChar.GetCharLevel() < this.kItemSlotData.pkItemInfo.GetMinLevel())
		{
			this.pkSelectMinLevel.color = Color.red;
		}
		else
		{
			this.pkSelectMinLevel.color = Color.white;
		}
		// GetConvertVocation decides whether a restriction exists, while the text and the mastery
		// check use GetNeedVocation.
		if (this.kItemSlotData.pkItemInfo.GetConvertVocation() > eCharBaseVocation.VOC_None)
		{
			this.pkSelectVocation.text = TSingleton<GkTextManager>.Instance.GetTextFromSystem(this.kItemSlotData.pkItemInfo.GetNeedVocation());
			eCharBaseVocation eVocation = CharDefine.ConvertBaseVocation(this.kItemSlotData.pkItemInfo.GetNeedVocation());
			if (!myChar.IsMasterVocation(eVocation))
			{
				this.pkSelectVocation.color = Color.red;
			}
			else
			{
				this.pkSelectVocation.color = Color.white;
			}
		}
		else
		{
			this.pkSelectVocation.text = TSingleton<GkTextManager>.Instance.GetTextFromSystem("nolimit");
			this.pkSelectVocation.color = Color.white;
		}
		if (nItemNum > 0)
		{
			// Shows the stack's total weight, e.g. weight 5 with 3 held shows 15. Without a held
			// stack the unit weight is shown.
			this.pkSelectWeight.text = (this.kItemSlotData.pkItemInfo.GetWeight() * nItemNum).ToString();
		}
		else
		{
			this.pkSelectWeight.text = this.kItemSlotData.pkItemInfo.GetWeight().ToString();
		}
		// n0 groups thousands and drops decimals, so 12500 becomes "12,500" under an English or
		// invariant culture.
		this.pkSelectSellPrice.text = string.Format("{0:n0}", this.kItemSlotData.pkItemInfo.GetSellPrice());
		this.pkSelectExplain.text = this.kItemSlotData.pkItemInfo.GetTooltipExplainText();
		// Without a held stack, and outside the character info dialog, neither button is offered.
		// From the character info dialog the sell button is shown but disabled.
		if (nItemNum <= 0 && this.eParentDialogID != eUIDialogID.UID_CHARINFO_DLG)
		{
			this.pkSelectSellButton.gameObject.SetActive(false);
			this.pkSelectUseButton.gameObject.SetActive(false);
		}
		else
		{
			this.pkSelectSellButton.gameObject.SetActive(true);
			if (this.eParentDialogID == eUIDialogID.UID_CHARINFO_DLG)
			{
				this.pkSelectSellButton.interactable = false;
			}
			else
			{
				this.pkSelectSellButton.interactable = true;
			}
			// Attribute 3 hides the use button. In the character info dialog only weapons keep it.
			// Otherwise the label is the first match among unequip, equip, craft (attribute 72)
			// and use.
			if (this.kItemSlotData.pkItemInfo.IsItemATB(3L))
			{
				this.pkSelectUseButton.gameObject.SetActive(false);
			}
			else if (this.eParentDialogID == eUIDialogID.UID_CHARINFO_DLG && !this.kItemSlotData.pkItemInfo.IsItemATB(ITEMATB.WEAPON))
			{
				this.pkSelectUseButton.gameObject.SetActive(false);
			}
			else
			{
				Text pkUseButtonText = this.pkSelectUseButton.GetComponentInChildren<Text>();
				if (pkUseButtonText != null)
				{
					if (this.eParentDialogID == eUIDialogID.UID_CHARINFO_DLG)
					{
						pkUseButtonText.text = TSingleton<GkTextManager>.Instance.GetTextFromSystem("unequip");
					}
					else if (this.kItemSlotData.pkItemInfo.IsItemATB(ITEMATB.WEAPON))
					{
						pkUseButtonText.text = TSingleton<GkTextManager>.Instance.GetTextFromSystem("equip");
					}
					else if (this.kItemSlotData.pkItemInfo.IsItemATB(72L))
					{
						pkUseButtonText.text = TSingleton<GkTextManager>.Instance.GetTextFromSystem("craft");
					}
					else
					{
						pkUseButtonText.text = TSingleton<GkTextManager>.Instance.GetTextFromSystem("use");
					}
				}
				// The button stays visible but disabled unless every check passes: vocation (when
				// one is required), minimum level and, for weapons, IsPossibleEquip with param1.
				// Each check runs only if the previous one passed.
				bool bUsable = true;
				eCharBaseVocation eNeedVocation = CharDefine.ConvertBaseVocation(this.kItemSlotData.pkItemInfo.GetNeedVocation());
				if (eNeedVocation != eCharBaseVocation.VOC_None)
				{
					bUsable = myChar.IsMasterVocation(eNeedVocation);
				}
				if (bUsable)
				{
					bUsable = (myChar.GetCharLevel() >= this.kItemSlotData.pkItemInfo.GetMinLevel());
				}
				if (bUsable && this.kItemSlotData.pkItemInfo.GetItemType() == (int)eItemType.ITEMTYPE_WEAPON)
				{
					bUsable = myChar.IsPossibleEquip(this.kItemSlotData.pkItemInfo.GetNumParam1());
				}
				this.pkSelectUseButton.interactable = bUsable;
				this.pkSelectUseButton.gameObject.SetActive(true);
			}
		}
		if (this.pkSelectInfo != null)
		{
			this.pkSelectInfo.gameObject.SetActive(true);
		}
		// Runs last so it overrides every branch above: a battle scene never shows the use button.
		if (GkScene.IsBattleScene())
		{
			this.pkSelectUseButton.interactable = false;
			this.pkSelectUseButton.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Returns whether the buff panel should show. That is only for buff-function items whose
	/// param1, used as a string key, finds a buff entry.
	/// </summary>
	private bool SetItemBuffInfo()
	{
		if (this.kItemSlotData.pkItemInfo == null)
		{
			return false;
		}
		if (this.kItemSlotData.pkItemInfo.GetItemFunc() != (int)eItemFunction.ITEMFUNC_BUFF)
		{
			return false;
		}
		CHAR_BUFFINFO charBuffInfo = TSingleton<GkGameDataManager>.Instance.GetCharBuffInfo(this.kItemSlotData.pkItemInfo.GetNumParam1().ToString());
		if (charBuffInfo == null)
		{
			return false;
		}
		this.pkBuffAddInven.text = this.GetPlusNumber(charBuffInfo.ADDINVEN);
		this.pkBuffSaveWeight.text = this.GetPlusNumber(charBuffInfo.SAVEWEIGHT);
		this.pkBuffHPRate.text = this.GetPlusPercent(charBuffInfo.HPRATE);
		this.pkBuffMPRate.text = this.GetPlusPercent(charBuffInfo.MPRATE);
		this.pkBuffExpRate.text = this.GetPlusPercent(charBuffInfo.EXPRATE);
		this.pkBuffGoldRate.text = this.GetPlusPercent(charBuffInfo.GOLDRATE);
		this.pkBuffAPRate.text = this.GetPlusPercent(charBuffInfo.ATTACKRATE);
		this.pkBuffDefRate.text = this.GetPlusPercent(charBuffInfo.DEFENSERATE);
		this.pkBuffSPRate.text = this.GetPlusPercent(charBuffInfo.SKILLRATE);
		this.pkBuffMDefRate.text = this.GetPlusPercent(charBuffInfo.MAGICDEFRATE);
		return true;
	}

	/// <summary>
	/// Returns whether the battle-power panel should show, which is only for equip-function items
	/// that have item data. Critical rate and max critical use different formatters from the
	/// additive stats.
	/// </summary>
	private bool SetItemBattlePowerInfo()
	{
		if (this.kItemSlotData.pkItemInfo == null)
		{
			return false;
		}
		if (this.kItemSlotData.pkItemInfo.GetItemFunc() != (int)eItemFunction.ITEMFUNC_EQUIP)
		{
			return false;
		}
		ITEM_INFO itemData = this.kItemSlotData.pkItemInfo.GetItemData();
		if (itemData == null)
		{
			return false;
		}
		this.pkBattleAP.text = this.GetPlusNumber(itemData.ADDATTACK);
		this.pkBattleDef.text = this.GetPlusNumber(itemData.ADDDEFENSE);
		this.pkBattleSP.text = this.GetPlusNumber(itemData.ADDSKILLPOWER);
		this.pkBattleMDef.text = this.GetPlusNumber(itemData.ADDMAGICDEF);
		this.pkBattleCriRate.text = this.GetPercent(itemData.CRITICALRATE);
		this.pkBattleMaxCri.text = this.GetNumber(this.kItemSlotData.pkItemInfo.GetMaxCriticalDamage());
		this.pkBattleAddHP.text = this.GetPlusNumber(itemData.ADDHP);
		this.pkBattleAddMP.text = this.GetPlusNumber(itemData.ADDMP);
		return true;
	}

	/// <summary>
	/// Each of the four helpers maps 0 to szEmptyText and otherwise groups thousands. GetNumber has
	/// no sign, the others prefix "+", and the percent helpers add "%". Example: 1500 → "+1,500",
	/// 25 → "+25%".
	/// </summary>
	private string GetNumber(int val)
	{
		if (val == 0)
		{
			return this.szEmptyText;
		}
		return string.Format("{0:n0}", val);
	}

	private string GetPlusNumber(int val)
	{
		if (val == 0)
		{
			return this.szEmptyText;
		}
		return string.Format("+{0:n0}", val);
	}

	private string GetPercent(int val)
	{
		if (val == 0)
		{
			return this.szEmptyText;
		}
		return string.Format("+{0:n0}%", val);
	}

	private string GetPlusPercent(int val)
	{
		if (val == 0)
		{
			return this.szEmptyText;
		}
		return string.Format("+{0:n0}%", val);
	}

	/// <summary>
	/// Opens the sell popup for a held stack with the count set to 1. The slider stands for count /
	/// held, so with 4 held it starts at 0.25. The block image is shown and the weapon model hidden
	/// until OnClickSellCloseAction restores them.
	/// </summary>
	private void OnClickSelectSellAction()
	{
		if (this.kItemSlotData.pkItemInfo == null)
		{
			return;
		}
		int nItemNum = this.kItemSlotData.kItemData.nItemNum;
		if (nItemNum <= 0)
		{
			return;
		}
		this.pkSellItemSlot.SetItemInfoData(this.kItemSlotData.pkItemInfo);
		this.pkSellItemName.text = TSingleton<GkTextManager>.Instance.GetTextFromItem(this.kItemSlotData.pkItemInfo.GetItemName());
		this.pkSellItemPrice.text = string.Format("{0}", this.kItemSlotData.pkItemInfo.GetSellPrice());
		this.pkSellSlider.value = 1f / (float)nItemNum;
		this.pkSellItemNum.text = "1";
		if (this.pkBlockImage != null)
		{
			this.pkBlockImage.gameObject.SetActive(true);
		}
		if (this.pkWeaponItem != null)
		{
			this.pkWeaponItem.SetActive(false);
		}
		this.pkSellInfo.gameObject.SetActive(true);
	}

	/// <summary>
	/// Repeats the battle-scene rule from UpdateSelectedPanel. Items with attribute 72 open the
	/// exchange popup instead of acting at once.
	/// </summary>
	private void OnClickSelectUseAction()
	{
		if (this.kItemSlotData.pkItemInfo == null)
		{
			return;
		}
		if (GkScene.IsBattleScene())
		{
			return;
		}
		if (this.kItemSlotData.pkItemInfo.IsItemATB(72L))
		{
			this.pkExchangeInfo.gameObject.SetActive(true);
			// The exchange target is the item whose unique id is param1, and each exchange needs
			// param2 items of this stack.
			GkItemInfo itemInfo = TSingleton<GkItemManager>.Instance.GetItemInfo(this.kItemSlotData.pkItemInfo.GetNumParam1());
			this.pkChangeFromItemSlot.SetItemSlotData(this.kItemSlotData);
			this.pkChangeToItemSlot.SetItemInfoData(itemInfo);
			this.pkChangeFromNum.text = string.Format("{0}", this.kItemSlotData.pkItemInfo.GetNumParam2());
			this.pkChangeNeedNum.text = string.Format("{0}", this.kItemSlotData.pkItemInfo.GetNumParam2());
			// The limit is the number of exchanges the stack can pay for. If param2 is 0 this
			// division throws. If the stack holds fewer than param2 items, nMaxChangeNum is 0 and the slider
			// value becomes infinite.
			int nMaxChangeNum = this.kItemSlotData.kItemData.nItemNum / this.kItemSlotData.pkItemInfo.GetNumParam2();
			this.pkChangeSlider.value = 1f / (float)nMaxChangeNum;
			this.pkChangeItemNum.text = "1";
			if (this.pkBlockImage != null)
			{
				this.pkBlockImage.gameObject.SetActive(true);
			}
			if (this.pkWeaponItem != null)
			{
				this.pkWeaponItem.SetActive(false);
			}
		}
		else
		{
			// One item is used per click. Later checks override earlier ones: the character info
			// dialog sends UNEQUIP, otherwise WEAPON sends EQUIP, otherwise the buff function
			// sends BUFF.
			int useItemNum = 1;
			eItemUseType useType = eItemUseType.ITEMUSE_NORMAL;
			if (this.kItemSlotData.pkItemInfo.GetItemFunc() == (int)eItemFunction.ITEMFUNC_BUFF)
			{
				useType = eItemUseType.ITEMUSE_BUFF;
			}
			if (this.kItemSlotData.pkItemInfo.IsItemATB(ITEMATB.WEAPON))
			{
				useType = eItemUseType.ITEMUSE_EQUIP;
			}
			if (this.eParentDialogID == eUIDialogID.UID_CHARINFO_DLG)
			{
				useType = eItemUseType.ITEMUSE_UNEQUIP;
			}
			TSingleton<GkItemManager>.Instance.UseItem(this.kItemSlotData.kItemData.nItemUnique, useItemNum, useType);
			this.OnClickClose();
		}
	}

	/// <summary>
	/// Converts the slider fraction to a count. In Unity UI, setting a Slider value or InputField
	/// text raises its change event. When this handler is bound to those events, the flag makes it
	/// return while SetSellItemNum writes them back.
	/// </summary>
	public void OnChangeSellSlider()
	{
		if (this.bSellItemUpdate)
		{
			return;
		}
		this.bSellItemUpdate = true;
		int nSellNum = this.kItemSlotData.kItemData.nItemNum;
		if (this.pkSellSlider != null)
		{
			// The slider value is truncated to four decimals, and the multiplication comes before
			// the division to keep integer precision. Example: 7 held at 0.5 gives 7 × 5000 /
			// 10000 = 3.
			nSellNum = nSellNum * (int)(this.pkSellSlider.value * 10000f) / 10000;
		}
		this.SetSellItemNum(nSellNum);
	}

	public void OnChangeSellItemNum()
	{
		if (this.bSellItemUpdate)
		{
			return;
		}
		this.bSellItemUpdate = true;
		int newItemNum = 1;
		if (this.pkSellItemNum != null)
		{
			// Empty or non-numeric text is left as typed, and the flag is cleared so later
			// updates still run.
			if (!int.TryParse(this.pkSellItemNum.text, out newItemNum))
			{
				this.bSellItemUpdate = false;
				return;
			}
		}
		this.SetSellItemNum(newItemNum);
	}

	/// <summary>
	/// The flag is raised first so the change events caused by SetSellItemNum return early;
	/// SetSellItemNum clears it. If the text does not parse, TryParse sets the count to 0, so minus
	/// yields 0 after clamping and plus yields 1.
	/// </summary>
	private void OnClickSellMinusAction()
	{
		this.bSellItemUpdate = true;
		int newItemNum = 1;
		if (this.pkSellItemNum != null)
		{
			int.TryParse(this.pkSellItemNum.text, out newItemNum);
		}
		this.SetSellItemNum(newItemNum - 1);
	}

	private void OnClickSellPlusAction()
	{
		this.bSellItemUpdate = true;
		int newItemNum = 1;
		if (this.pkSellItemNum != null)
		{
			int.TryParse(this.pkSellItemNum.text, out newItemNum);
		}
		this.SetSellItemNum(newItemNum + 1);
	}

	/// <summary>
	/// The single place that clamps the sell count to 0..held and updates the input, total price
	/// and slider together. Example: with 10 held, 15 becomes 10 and −3 becomes 0, and 4 at a unit
	/// price of 250 shows "1,000".
	/// </summary>
	private void SetSellItemNum(int itemnum)
	{
		int nItemNum = this.kItemSlotData.kItemData.nItemNum;
		itemnum = Math.Min(nItemNum, Math.Max(0, itemnum));
		if (this.pkSellItemNum != null)
		{
			this.pkSellItemNum.text = itemnum.ToString();
		}
		if (this.pkSellItemPrice != null)
		{
			this.pkSellItemPrice.text = string.Format("{0:n0}", itemnum * this.kItemSlotData.pkItemInfo.GetSellPrice());
		}
		if (this.pkSellSlider != null)
		{
			this.pkSellSlider.value = (float)itemnum / (float)nItemNum;
		}
		this.bSellItemUpdate = false;
	}

	/// <summary>
	/// Sells the typed count, clamped to the held amount. A count of 0 or less returns without
	/// selling and leaves the popup open; otherwise the dialog closes after SellItem.
	/// </summary>
	private void OnClickSellSalesAction()
	{
		int nSellNum = 1;
		if (this.pkSellItemNum != null)
		{
			nSellNum = int.Parse(this.pkSellItemNum.text);
			if (nSellNum <= 0)
			{
				return;
			}
			if (nSellNum > this.kItemSlotData.kItemData.nItemNum)
			{
				nSellNum = this.kItemSlotData.kItemData.nItemNum;
			}
			this.pkSellItemNum.text = nSellNum.ToString();
			if (this.pkSellItemPrice != null)
			{
				this.pkSellItemPrice.text = string.Format("{0:n0}", nSellNum * this.kItemSlotData.pkItemInfo.GetSellPrice());
			}
		}
		TSingleton<GkItemManager>.Instance.SellItem(this.kItemSlotData.kItemData.nItemUnique, nSellNum);
		this.OnClickClose();
	}

	/// <summary>
	/// OnClickClose calls this too, so it runs whether or not the popup is open.
	/// </summary>
	private void OnClickSellCloseAction()
	{
		if (this.pkSellInfo != null)
		{
			this.pkSellInfo.gameObject.SetActive(false);
		}
		if (this.pkBlockImage != null)
		{
			this.pkBlockImage.gameObject.SetActive(false);
		}
		if (this.pkWeaponItem != null)
		{
			this.pkWeaponItem.SetActive(true);
		}
	}

	/// <summary>
	/// Float division lets the slider map to a fractional number of exchanges before truncation.
	/// Example: 25 held with param2 10 gives 2.5, and slider 0.8 then gives 2.
	/// </summary>
	public void OnChangeChangeSlider()
	{
		if (this.bChangeItemUpdate)
		{
			return;
		}
		this.bChangeItemUpdate = true;
		float fChangeNum = (float)this.kItemSlotData.kItemData.nItemNum / (float)this.kItemSlotData.pkItemInfo.GetNumParam2();
		if (this.pkChangeSlider != null)
		{
			fChangeNum *= this.pkChangeSlider.value;
		}
		this.SetChangeItemNum((int)fChangeNum);
	}

	public void OnChangeChangeItemNum()
	{
		if (this.bChangeItemUpdate)
		{
			return;
		}
		this.bChangeItemUpdate = true;
		int newItemNum = 1;
		if (this.pkChangeItemNum != null)
		{
			if (!int.TryParse(this.pkChangeItemNum.text, out newItemNum))
			{
				this.bChangeItemUpdate = false;
				return;
			}
		}
		this.SetChangeItemNum(newItemNum);
	}

	/// <summary>
	/// Uses the same flag and TryParse behaviour as the sell minus/plus buttons.
	/// </summary>
	private void OnClickChangeMinusAction()
	{
		this.bChangeItemUpdate = true;
		int newItemNum = 1;
		if (this.pkChangeItemNum != null)
		{
			int.TryParse(this.pkChangeItemNum.text, out newItemNum);
		}
		this.SetChangeItemNum(newItemNum - 1);
	}

	private void OnClickChangePlusAction()
	{
		this.bChangeItemUpdate = true;
		int newItemNum = 1;
		if (this.pkChangeItemNum != null)
		{
			int.TryParse(this.pkChangeItemNum.text, out newItemNum);
		}
		this.SetChangeItemNum(newItemNum + 1);
	}

	/// <summary>
	/// The maximum is the number of whole exchanges the stack covers. Example: 25 held with param2
	/// 10 allows 2, and a count of 2 shows 20 items needed.
	/// </summary>
	private void SetChangeItemNum(int itemnum)
	{
		int nMaxChangeNum = this.kItemSlotData.kItemData.nItemNum / this.kItemSlotData.pkItemInfo.GetNumParam2();
		itemnum = Math.Min(nMaxChangeNum, Math.Max(0, itemnum));
		if (this.pkChangeItemNum != null)
		{
			this.pkChangeItemNum.text = itemnum.ToString();
		}
		if (this.pkChangeNeedNum != null)
		{
			this.pkChangeNeedNum.text = string.Format("{0:n0}", itemnum * this.kItemSlotData.pkItemInfo.GetNumParam2());
		}
		if (this.pkChangeSlider != null)
		{
			this.pkChangeSlider.value = (float)itemnum / (float)nMaxChangeNum;
		}
		this.bChangeItemUpdate = false;
	}

	/// <summary>
	/// Checks again that count × param2 items are held before sending. ExchangeItem receives the
	/// number of exchanges, not the number of items consumed.
	/// </summary>
	private void OnClickChangeAction()
	{
		int nChangeNum = 1;
		if (this.pkChangeItemNum != null)
		{
			nChangeNum = int.Parse(this.pkChangeItemNum.text);
			if (nChangeNum <= 0)
			{
				return;
			}
			int nNeedItemNum = nChangeNum * this.kItemSlotData.pkItemInfo.GetNumParam2();
			if (nNeedItemNum > this.kItemSlotData.kItemData.nItemNum)
			{
				return;
			}
		}
		TSingleton<GkItemManager>.Instance.ExchangeItem(this.kItemSlotData.kItemData.nItemUnique, nChangeNum);
		this.OnClickClose();
	}

	private void OnClickChangeCloseAction()
	{
		if (this.pkExchangeInfo != null)
		{
			this.pkExchangeInfo.gameObject.SetActive(false);
		}
		if (this.pkBlockImage != null)
		{
			this.pkBlockImage.gameObject.SetActive(false);
		}
		if (this.pkWeaponItem != null)
		{
			this.pkWeaponItem.SetActive(true);
		}
	}

	/// <summary>
	/// Closes both popups and the weapon model before the base close. With a character info parent,
	/// it asks that dialog to show its clone character again.
	/// </summary>
	public void OnClickClose()
	{
		this.OnClickSellCloseAction();
		this.OnClickChangeCloseAction();
		this.HideWeaponItem();
		if (this.eParentDialogID == eUIDialogID.UID_CHARINFO_DLG)
		{
			CharInfoDlg charInfoDlg = TSingleton<GkUIManager>.Instance.GetDialog(this.eParentDialogID) as CharInfoDlg;
			if (charInfoDlg != null)
			{
				charInfoDlg.ShowHideCloneChar(true);
			}
		}
		base.onClickCloseDialog();
	}

	public Text pkSelectItemName;

	public UIItemSlot pkSelectItemSlot;

	public Text pkSelectItemType;

	public Text pkSelectMinLevel;

	public Text pkSelectVocation;

	public Text pkSelectWeight;

	public Text pkSelectSellPrice;

	public Text pkSelectExplain;

	public Button pkSelectSellButton;

	public Button pkSelectUseButton;

	public Text pkBuffAddInven;

	public Text pkBuffSaveWeight;

	public Text pkBuffHPRate;

	public Text pkBuffMPRate;

	public Text pkBuffExpRate;

	public Text pkBuffGoldRate;

	public Text pkBuffAPRate;

	public Text pkBuffDefRate;

	public Text pkBuffSPRate;

	public Text pkBuffMDefRate;

	public Text pkBattleAP;

	public Text pkBattleDef;

	public Text pkBattleSP;

	public Text pkBattleMDef;

	public Text pkBattleCriRate;

	public Text pkBattleMaxCri;

	public Text pkBattleAddHP;

	public Text pkBattleAddMP;

	public Image pkWeaponBG;

	public Image pkBlockImage;

	public UIItemSlot pkSellItemSlot;

	public Text pkSellItemName;

	public Text pkSellItemPrice;

	public Slider pkSellSlider;

	public Button pkSellMinusButton;

	public Button pkSellPlusButton;

	public InputField pkSellItemNum;

	public Button pkSellItemButton;

	public Button pkSellCloseButton;

	public UIItemSlot pkChangeFromItemSlot;

	public UIItemSlot pkChangeToItemSlot;

	public Text pkChangeFromNum;

	public Text pkChangeNeedNum;

	public Slider pkChangeSlider;

	public Button pkChangeMinusButton;

	public Button pkChangePlusButton;

	public InputField pkChangeItemNum;

	public Button pkChangeItemButton;

	public Button pkChangeCloseButton;

	/// <summary>
	/// Set in Start from the parents of the named widgets: the main panel, buff panel, battle-power
	/// panel, sell popup and exchange popup.
	/// </summary>
	private Image pkSelectInfo;

	private Image pkBuffInfo;

	private Image pkBattlePowerInfo;

	private GameObject pkSellInfo;

	private GameObject pkExchangeInfo;

	/// <summary>
	/// The dialog's own copy of the shown item. ShowInvenItem copies into it, and every panel and
	/// action reads nItemNum and pkItemInfo from here.
	/// </summary>
	private GkItemSlotData kItemSlotData;

	/// <summary>
	/// Re-entry guards for sell and exchange. Each is set before a setter writes the slider and
	/// input, and cleared at the end of that setter.
	/// </summary>
	private bool bSellItemUpdate;

	private bool bChangeItemUpdate;

	/// <summary>
	/// The clone of pkSelectItemSlot now in the main panel, destroyed by ClearItemSlot.
	/// </summary>
	private UIItemSlot pkCurrentItemSlot;

	/// <summary>
	/// Holds UID_ITEMINFO_DLG when there is no parent.
	/// </summary>
	private eUIDialogID eParentDialogID;

	/// <summary>
	/// The spawned weapon model, hidden while a popup is open and destroyed by HideWeaponItem.
	/// </summary>
	private GameObject pkWeaponItem;

	private float fRotateDegree;

	/// <summary>
	/// Start replaces this with "-".
	/// </summary>
	private string szEmptyText = string.Empty;
}
