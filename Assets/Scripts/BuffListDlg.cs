/*
 * Shows the local character's buff values on a panel that slides up and down between a shown and a
 * hidden position. SetBuffList fills one label per szBuffRates entry with GetBuffRate of the same
 * index and hides zero values. On its first call it opens or hides the panel depending on whether
 * any buff is positive. The show and hide handlers only set a target y; Update eases toward it
 * each frame and, on reaching the hidden target, swaps the panel for the show button.
 */
using UnityEngine;
using GAME;

using UnityEngine.UI;

public class BuffListDlg : PrivaRa.UIBaseDialog
{
    public Image pkBuffArea;
    public Image[] pkBuffData;

    public Button pkShowBuff;

    /// <summary>
    /// Format strings indexed in step with GetBuffRate and pkBuffData, so pkBuffData needs at least
    /// this many entries.
    /// </summary>
    string[] szBuffRates = 
    {
        "Inven\r\nSlot\r\n+{0}", 
        "Weight\r\n+{0}", 
        "HP\r\n+{0}%", 
        "MP\r\n+{0}%", 
        " EXP\r\n+{0}%",
        " Gold\r\n+{0}%",
        " Attack\r\n+{0}%",
        " Defense\r\n+{0}%",
        " Skill\r\n+{0}%",
        " Magic\r\nDefense\r\n+{0}%"
    };

    private bool bInitialSet = false;
    private bool bStartAnimation = false;

    private float fTargetPosY = 0.0f;

    private Vector2 vUpdatedPos = Vector2.zero;

    private void Start()
    {
        SetDialog(PrivaRa.eUIDialogID.UID_BUFFLIST_DLG);

        SetChangeOrder(false);

        TSingleton<PrivaRa.GkUIManager>.Instance.RegistGlobalUI(gameObject);

        if (pkShowBuff != null)
        {
            pkShowBuff.onClick.AddListener(OnClickShowBuff);
        }

        SetShowAni(false);
        SetShow(false);
    }

    protected override void Update()
    {
        if (bStartAnimation == false)
        {
            return;
        }

        // Lerp with deltaTime * 8 closes part of the remaining distance each frame, so the motion
        // slows as it nears the target.
        vUpdatedPos.y = Mathf.Lerp(vUpdatedPos.y, fTargetPosY, Time.deltaTime * 8.0f);

        // Snaps to the target once within 1 unit. Only a positive target, the hidden position of
        // 100, swaps the panel for the show button.
        if (Mathf.Abs(fTargetPosY - vUpdatedPos.y) < 1.0f)
        {
            if (fTargetPosY > 0)
            {
                pkBuffArea.gameObject.SetActive(false);
                pkShowBuff.gameObject.SetActive(true);
            }

            vUpdatedPos.y = fTargetPosY;
            bStartAnimation = false;
        }

        UpdateDialogPos();
    }

    private void UpdateDialogPos()
    {
        pkBuffArea.rectTransform.anchoredPosition = vUpdatedPos;
    }

    //씬에 따른 위치 변경.
    public void ChangePosByScene()
    {
        RectTransform dialogpos = gameObject.GetComponent<RectTransform>();
        if (dialogpos == null)
        {
            return;
        }
        if (GkScene.IsBattleScene() == true)
        {
            // In battle scenes the dialog moves 70 left and the panel starts hiding; elsewhere it
            // moves 60 right.
            dialogpos.anchoredPosition = Vector2.left * 70.0f;
            OnClickHideBuff();

        }
        else
        {
            dialogpos.anchoredPosition = Vector2.right * 60.0f;
        }

    }

    //버프리스트 셋팅한다.
    public void SetBuffList()
    {
        GkCharUser mychar = TSingleton<GkCharManager>.Instance.GetMyChar();
        if (mychar == null)
        {
            return;
        }

        int activeCnt = 0;
        int buffrate = 0;

        for (int i = 0; i < szBuffRates.Length; i++)
        {
            if (pkBuffData[i] != null)
            {
                buffrate = mychar.GetBuffRate(i);

                Text pkBuffValue = pkBuffData[i].GetComponentInChildren<Text>(true);
                if (pkBuffValue != null)
                {
                    pkBuffValue.text = string.Format(szBuffRates[i], buffrate);
                }

                // Any non-zero rate is shown, but only positive rates count toward activeCnt.
                pkBuffData[i].gameObject.SetActive(buffrate == 0 ? false : true);

                if (buffrate > 0)
                {
                    activeCnt++;
                }
            }
        }

        //초기에 버프 셋팅후 활성화된게 있으면 보이는 상태로 변경해준다.
        if (bInitialSet == false)
        {
            bInitialSet = true;

            if (activeCnt > 0)
            {
                OnClickShowBuff();              
            }
            else
            {
                OnClickHideBuff();     
            }

            SetShow(true);
        }
    }

    public void OnClickShowBuff()
    {
        pkBuffArea.gameObject.SetActive(true);
        pkShowBuff.gameObject.SetActive(false);

        if (GkScene.IsBattleScene() == true)
        {
            // The shown position is -60 in battle and -30 elsewhere; the hidden position is 100.
            fTargetPosY = -60.0f;
        }
        else
        {
            fTargetPosY = -30.0f;
        }

        bStartAnimation = true;
    }

    public void OnClickHideBuff()
    {
        fTargetPosY = 100.0f;
        bStartAnimation = true;
    }
}
