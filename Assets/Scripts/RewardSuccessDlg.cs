/*
 * Shows a reward result panel with a description, up to pkItemIcon.Length item slots and an
 * optional animated effect, then hands the items to the item-get dialog and closes itself.
 * SetRewardInfo must come first, because it clears the slots and effect and starts a five-second
 * close timer. After it, SetAddItem fills slots in order and SetEffectText plays the animation.
 * Update hands the recorded items to ItemGetDlg once, about 2.1 seconds in, and hides the panel
 * when the timer expires.
 */
using PrivaRa;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;

public class RewardSuccessDlg : UIBaseDialog
{
    public Text pkExplain;
    public Image[] pkItemIcon;
    public Text[] pkItemInfo;
    public Image pkEffectBG;
    public Text pkEffectText;

    /// <summary>
    /// Parallel to the icon slots: these record what each filled slot holds, and Update replays
    /// them to ItemGetDlg.
    /// </summary>
    private int[] nItemUnique;
    private int[] nItemNum;

    private Animator pkEffectAnimator;
    private int nAddItem;
    private float fCloseTimer;
    private bool bShowItemAni;

    private void Start()
    {
        SetDialog(eUIDialogID.UID_REWARDSUCCESS_DLG);
        GkUIManager.Instance.RegistGlobalUI(gameObject);

        nItemUnique = new int[pkItemIcon.Length];
        nItemNum = new int[pkItemInfo.Length];

        pkEffectAnimator = gameObject.GetComponent<Animator>();
        if (pkEffectAnimator != null)
        {
            pkEffectAnimator.StopPlayback();
        }

        ClearAllData();
        AddCloseButton();

        SetShow(false);
    }

    protected override void Update()
    {
        base.Update();

        // fCloseTimer is the time of SetRewardInfo plus 5. Example: opened at t=10, the items pass
        // to ItemGetDlg once t exceeds 12.1 (15 - 2.9), and the panel hides once t exceeds 15.
        // bShowItemAni limits the hand-off to one per SetRewardInfo.
        if (Time.time - fCloseTimer > 0.0f)
        {
            SetShow(false);
        }
        else if (!bShowItemAni && Time.time - fCloseTimer > -2.9f)
        {
            ItemGetDlg itemget = GkUIManager.Instance.GetDialog(eUIDialogID.UID_ITEMGET_DLG) as ItemGetDlg;
            if (itemget != null)
            {
                itemget.ClearItem();

                for (int i = 0; i < nAddItem; ++i)
                {
                    if (nItemUnique[i] <= 0 || nItemNum[i] <= 0)
                    {
                        continue;
                    }

                    itemget.AddItemInfo(nItemUnique[i], nItemNum[i]);
                }

                itemget.ShowItemGet();
            }

            // The effect banner is hidden when the item-get dialog takes over.
            if (pkEffectBG != null)
            {
                pkEffectBG.gameObject.SetActive(false);
            }
            if(pkEffectText != null)
            {
                pkEffectText.gameObject.SetActive(false);
            }

            bShowItemAni = true;
        }
    }

    private void ClearAllData()
    {
        pkExplain.text = "Reward Success";

        for (int i = 0; i < pkItemIcon.Length; ++i)
        {
            if (pkItemIcon[i] != null)
            {
                pkItemIcon[i].gameObject.SetActive(false);
            }
        }

        for (int i = 0; i < pkItemInfo.Length; ++i)
        {
            if (pkItemInfo[i] != null)
            {
                pkItemInfo[i].gameObject.SetActive(false);
            }
        }

        if (pkEffectBG != null)
        {
            pkEffectBG.gameObject.SetActive(false);
        }
        if (pkEffectText != null)
        {
            pkEffectText.gameObject.SetActive(false);
        }

        // Resetting nAddItem alone is enough, because Update only reads nItemUnique and nItemNum
        // below this count and so ignores stale entries.
        nAddItem = 0;
        bShowItemAni = false;
    }

    public void SetRewardInfo(string desc)
    {
        ClearAllData();

        pkExplain.text = desc;
        fCloseTimer = Time.time + 5.0f;

        SetShow(true);
    }

    public void SetAddItem(int itemunique, int itemnum)
    {
        if (itemunique <= 0 || itemnum <= 0)
        {
            return;
        }

        // A full set of slots, a missing slot component or an unknown item drops the entry
        // silently without advancing nAddItem.
        if (nAddItem >= pkItemIcon.Length)
        {
            return;
        }

        if (pkItemIcon[nAddItem] == null)
        {
            return;
        }

        if (pkItemInfo[nAddItem] == null)
        {
            return;
        }

        GkItemInfo item = TSingleton<GkItemManager>.Instance.GetItemInfo(itemunique);
        if (item == null)
        {
            return;
        }

        pkItemIcon[nAddItem].sprite = GkUIManager.Instance.GetSpriteIcon(item.GetIconName());
        pkItemInfo[nAddItem].text = string.Format("{0}\r\nLv{1} +{2}", GkTextManager.Instance.GetTextFromItem(item.GetItemName()), item.GetItemLevel(), itemnum);

        pkItemIcon[nAddItem].gameObject.SetActive(true);
        pkItemInfo[nAddItem].gameObject.SetActive(true);

        nItemUnique[nAddItem] = itemunique;
        nItemNum[nAddItem] = itemnum;

        ++nAddItem;
    }

    public void SetEffectText(string text)
    {
        if (pkEffectText != null)
        {
            pkEffectText.text = text;
        }

        PlayRewardEffect();
    }

    private void PlayRewardEffect()
    {
        // Without an Animator on this object, the effect banner and text stay hidden. With one,
        // the state restarts from its beginning on every call.
        if (pkEffectAnimator != null)
        {
            if (pkEffectBG != null)
            {
                pkEffectBG.gameObject.SetActive(true);
            }
            if (pkEffectText != null)
            {
                pkEffectText.gameObject.SetActive(true);
            }

            pkEffectAnimator.Play("RewardEffect", -1, 0.0f);
        }
    }
}
