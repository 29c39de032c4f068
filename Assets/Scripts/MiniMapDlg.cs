/*
 * Draws a grid minimap of the current dungeon map and tracks ally and enemy markers on it.
 * SetDungeonMapInfo clones the hidden template images (area square, blocked mark, bridges) under
 * pkPos for each area, sizes the dialog from the grid, and records which areas carry a text label.
 * Each of those clones goes into kDeleteImageList so the next rebuild can destroy it. GetPosIndex
 * hands out a fixed indicator slot per battle ID, SetCharAreaPos and SetEnemyAreaPos turn a
 * 1-based grid cell into a target position, and Update either snaps or eases each marker there.
 * Update also polls battle rooms about every 5 seconds to refresh per-area monster counts. Start
 * allocates every array, list and dictionary, so the public methods throw if called before it
 * runs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MiniMapDlg : PrivaRa.UIBaseDialog
{
    /// <summary>
    /// Indicator per slot; the slot index is also the index into vCharPos, bMoveCharPos and
    /// nCharBattleID, and it shifts the marker vertically in SetCharAreaPos.
    /// </summary>
    public RectTransform[] pkCharIndicator;
    public RectTransform[] pkEnemyIndicator;
    public Image pkDisable;
    public RectTransform pkPos;
    public Image pkArea; // 미니맵 하나의 사각형 이미지.
    public RectTransform pkBridge;
    public Image pkPortal;

    /// <summary>
    /// Target anchored position per slot, written by SetCharAreaPos or SetEnemyAreaPos; the Move
    /// methods ease the indicator toward it.
    /// </summary>
    private Vector2[] vCharPos;
    private Vector2[] vEnemyPos;
    /// <summary>
    /// True while a slot's indicator is still easing toward its target; Update calls the Move
    /// methods only for these slots.
    /// </summary>
    private bool[] bMoveCharPos;
    private bool[] bMoveEnemyPos;
    /// <summary>
    /// Battle ID held by each slot; 0 marks the slot as free for GetPosIndex.
    /// </summary>
    private int[] nCharBattleID;
    private int[] nEnemyBattleID;
    /// <summary>
    /// Square side and gap in UI units, set by SetDungeonMapInfo; one grid step is their sum.
    /// </summary>
    private float fAreaSize = 1;
    private float fSpacing = 1;
    /// <summary>
    /// Clones made by SetDungeonMapInfo and MakeBridge, destroyed by ClearDisableImage.
    /// </summary>
    private List<GameObject> kDeleteImageList;
    private Color AllyColor;

    /// <summary>
    /// Area numbers with a text label, in creation order; kAreaInfoData keeps the last count
    /// written for each and kAreaInfoText the label itself.
    /// </summary>
    private List<int> kAreaInfoList;
    private Dictionary<int, int> kAreaInfoData;
    private Dictionary<int, Text> kAreaInfoText;
    /// <summary>
    /// Seconds until the next CheckMonsterCount; Start sets it to 6 and every check resets it to 5.
    /// </summary>
    private float fMonsterCountTimer = 5;
    /// <summary>
    /// Monster counts are written into labels only while this is true.
    /// </summary>
    private bool bClearedMap;

	// Use this for initialization
	private void Start () {
        SetDialog(PrivaRa.eUIDialogID.UID_MINIMAP_DLG);
        SetChangeOrder(false);
        TSingleton<PrivaRa.GkUIManager>.Instance.RegistGlobalUI(this.gameObject);

        // The state arrays are sized to the indicator arrays so every slot index is valid in all
        // of them; each indicator starts hidden and each slot free.
        vCharPos = new Vector2[pkCharIndicator.Length];
        bMoveCharPos = new bool[pkCharIndicator.Length];
        nCharBattleID = new int[pkCharIndicator.Length];
        for (int i = 0; i < pkCharIndicator.Length; ++i)
        {
            if (pkCharIndicator[i] != null) pkCharIndicator[i].gameObject.SetActive(false);
            vCharPos[i] = Vector2.zero;
            bMoveCharPos[i] = false;
            nCharBattleID[i] = 0;
        }
        vEnemyPos = new Vector2[pkEnemyIndicator.Length];
        bMoveEnemyPos = new bool[pkEnemyIndicator.Length];
        nEnemyBattleID = new int[pkEnemyIndicator.Length];
        for (int i = 0; i < pkEnemyIndicator.Length; ++i)
        {
            if (pkEnemyIndicator[i] != null) pkEnemyIndicator[i].gameObject.SetActive(false);
            vEnemyPos[i] = Vector2.zero;
            bMoveEnemyPos[i] = false;
            nEnemyBattleID[i] = 0;
        }
        if (pkDisable != null) pkDisable.gameObject.SetActive(false);
        if (pkArea != null) pkArea.gameObject.SetActive(false);
        if (pkBridge != null) pkBridge.gameObject.SetActive(false);
        if (pkPortal != null) pkPortal.gameObject.SetActive(false);
        kDeleteImageList = new List<GameObject>();

        // Tint that SetDungeonMapInfo gives to the start area and to areas for which
        // IsAreaATB(16L) holds.
        AllyColor = ObvaTec.SPUtil.NewHSV(128, 128, 255, 128);

        kAreaInfoList = new List<int>();
        kAreaInfoData = new Dictionary<int, int>();
        kAreaInfoText = new Dictionary<int, Text>();
        fMonsterCountTimer = 6f;
        // Read once here; RefreshMonsterCount can turn it on later, but nothing in this class
        // turns it off.
        bClearedMap = TSingleton<GkMapManager>.Instance.IsCurrentMapClear();

        // The dialog stays hidden until SetDungeonMapInfo finishes building the map.
        SetShowAni(false);
        SetShow(false);
    }

    protected override void Update()
    {
        for (int i = 0; i < pkCharIndicator.Length; ++i)
            if (bMoveCharPos[i]) MoveCharPos(i);
        for (int i = 0; i < pkEnemyIndicator.Length; ++i)
            if (bMoveEnemyPos[i]) MoveEnemyPos(i);

        // Countdown for label polling: the first CheckMonsterCount runs about 6 seconds after
        // Start, then about every 5.
        fMonsterCountTimer -= Time.deltaTime;
        if (fMonsterCountTimer < 0f)
            CheckMonsterCount();
    }

    /// <summary>
    /// Destroys every clone made for the previous map and drops the area lists and label lookups.
    /// </summary>
    private void ClearDisableImage()
    {
        if (kDeleteImageList.Count > 0)
        {
            // DestroyImmediate removes the clones at once instead of at the end of the frame.
            foreach (GameObject go in kDeleteImageList)
                DestroyImmediate(go, false);
            kDeleteImageList.Clear();
        }

        kAreaInfoText.Clear();
        kAreaInfoList.Clear();
        kAreaInfoData.Clear();
    }

    /// <summary>
    /// Rebuilds the whole minimap for the current map, then re-places occupied indicators and shows
    /// the dialog; returns early, still hidden or unchanged, when there is no current map.
    /// </summary>
    public void SetDungeonMapInfo()
    {
        ClearDisableImage();

        // 일단 각각의 Image는 rect transform을 기본으로 이미지를 붙여주면 된다.
        GkMapBase pkMapInfo = TSingleton<GkMapManager>.Instance.GetCurrentMapInfo();
        if (pkMapInfo == null) return;

        // Both modes cap the square at 50 and differ only in the gap, 4% or 5% of the area size.
        // Example: area size 100 outside TEAMATTACK gives fAreaSize = min(50, 40) = 40 and
        // fSpacing = 5, so one grid step is 45.
        if (GkBattleManager.BattleMode == GAME.eBattleMode.TEAMATTACK)
        {
            fAreaSize = Mathf.Min(50, pkMapInfo.GetAreaSize() * 0.4f);
            fSpacing = pkMapInfo.GetAreaSize() * 0.04f;
        }
        else
        {
            fAreaSize = Mathf.Min(50, pkMapInfo.GetAreaSize() * 0.4f);
            fSpacing = pkMapInfo.GetAreaSize() * 0.05f;
        }

        float fAreaSpacing = fAreaSize + fSpacing;

        // Dialog size is cells times step, e.g. 5 columns of step 45 give a width of 225.
        float fMapSizeX = pkMapInfo.GetAreaCountX() * fAreaSpacing;
        float fMapSizeY = pkMapInfo.GetAreaCountY() * fAreaSpacing;

        RectTransform pkBGRT = this.gameObject.GetComponent<RectTransform>();
        if (pkBGRT != null)
        {
            pkBGRT.sizeDelta = new Vector2(fMapSizeX, fMapSizeY);
        }

        // The template is resized before cloning so every area clone inherits the square size.
        pkArea.rectTransform.sizeDelta = Vector2.one * fAreaSize;

        int nMaxArea = pkMapInfo.GetAreaCount();
        int nAreaNum = 0;
        Vector2 vAreaPos = Vector2.zero;
        for (int i = 0; i < nMaxArea; ++i)
        {
            // Area numbers are 1-based; numbers without area info are skipped and leave a gap in
            // the grid.
            nAreaNum = i + 1;
            GkMapAreaInfo pkAreaInfo = pkMapInfo.GetAreaInfo(nAreaNum);
            if (pkAreaInfo == null) continue;

            Image objArea = GameObject.Instantiate<Image>(pkArea, pkPos.transform);
            if (objArea == null)
                continue;
            
            // Grid coordinates are 1-based, with x growing right and y growing downward through
            // the negation. Example: cell (3, 2) with step 45 lands at (90, -45).
            vAreaPos.x = (pkAreaInfo.GetAreaPosX() - 1) * fAreaSpacing;
            vAreaPos.y = (pkAreaInfo.GetAreaPosY() - 1) * fAreaSpacing * -1;

            objArea.rectTransform.anchoredPosition = vAreaPos;

            objArea.gameObject.SetActive(true);
            kDeleteImageList.Add(objArea.gameObject);

            // 출입 불가 영역은 xshape을 생성해서 붙여 넣어주면 된다.
            if (pkAreaInfo.IsAreaATB(3L))
            {
                // The blocked mark is a child of the area clone, placed at the clone's anchored
                // origin, so it moves with it.
                Image objDisable = GameObject.Instantiate<Image>(pkDisable, objArea.transform);
                if (objDisable != null)
                {
                    objDisable.rectTransform.anchoredPosition = Vector2.zero;
                    objDisable.gameObject.SetActive(true);
                    kDeleteImageList.Add(objDisable.gameObject);
                }
            }

            // 다리를 만들어 본다.
            MakeBridge(pkAreaInfo, objArea);

            // 시작 지점과 체력 회복 지점에 표시를 해 준다.
            if (pkAreaInfo.IsAreaATB(16L) || nAreaNum == pkMapInfo.GetStartAreaNum())
            {
                objArea.color = AllyColor;
            }

            // Only areas whose clone has a Text child are tracked for monster counts, starting at
            // 0; clearing the dictionaries at the top keeps Add from throwing on a rebuild.
            Text objText = objArea.GetComponentInChildren<Text>();
            if (objText != null)
            {
                kAreaInfoList.Add(nAreaNum);
                kAreaInfoData.Add(nAreaNum, 0);
                kAreaInfoText.Add(nAreaNum, objText);
            }
        }

        // 위치 인디케이터 표시를 해 준다.
        for (int i = 0; i < pkCharIndicator.Length; ++i)
        {
            // For each occupied slot, the battle character is asked to re-report its minimap
            // position from its area number, then the indicator is snapped to the stored target.
            if (nCharBattleID[i] > 0)
            {
                var pkBC = TSingleton<GkBattleManager>.Instance.GetBattleChar(nCharBattleID[i]);
                if (pkBC != null)
                    pkBC.SetMinimapPos(pkBC.GetAreaNum());
                pkCharIndicator[i].anchoredPosition = vCharPos[i];
            }
        }
        for (int i = 0; i < pkEnemyIndicator.Length; ++i)
        {
            if (nEnemyBattleID[i] > 0)
            {
                var pkBC = TSingleton<GkBattleManager>.Instance.GetBattleChar(nEnemyBattleID[i]);
                if (pkBC != null)
                    pkBC.SetMinimapPos(pkBC.GetAreaNum());
                pkEnemyIndicator[i].anchoredPosition = vEnemyPos[i];
            }
        }

        SetShow(true);
    }

    /// <summary>
    /// Gives the first free slot of the ALLY or enemy array (any other char type uses the enemy
    /// array) to bid and labels it with race's first character; returns -1 when every slot is
    /// taken. An empty race makes Substring throw, and a bid of 0 leaves the slot looking free.
    /// </summary>
    public int GetPosIndex(GAME.eBattleCharType chartype, int bid, string race)
    {
        if (chartype == GAME.eBattleCharType.ALLY)
        {
            for (int i = 0; i < pkCharIndicator.Length; ++i)
            {
                if (nCharBattleID[i] == 0)
                {
                    Text pkText = pkCharIndicator[i].GetComponentInChildren<Text>();
                    if (pkText != null)
                    {
                        pkText.text = race.Substring(0, 1);
                    }
                    nCharBattleID[i] = bid;
                    return i;
                }
            }
        }
        else
        {
            for (int i = 0; i < pkEnemyIndicator.Length; ++i)
            {
                if (nEnemyBattleID[i] == 0)
                {
                    Text pkText = pkEnemyIndicator[i].GetComponentInChildren<Text>();
                    if (pkText != null)
                    {
                        pkText.text = race.Substring(0, 1);
                        // Enemy indicators whose label letter is "B" are tinted yellow.
                        if (pkText.text == "B")
                            pkText.color = Color.yellow;
                    }
                    nEnemyBattleID[i] = bid;
                    return i;
                }
            }
        }

        return -1;
    }

    /// <summary>
    /// Hides the indicator and frees its slot, so GetPosIndex can give it to a new character.
    /// </summary>
    public void SetDisablePosIndicator(bool bChar, bool bEnemy, int posindex)
    {
        // Negative indexes, such as the -1 from GetPosIndex, are ignored.
        if (posindex < 0)
            return;

        if (bChar)
        {
            if (posindex >= pkCharIndicator.Length)
                return;
            pkCharIndicator[posindex].gameObject.SetActive(false);
            nCharBattleID[posindex] = 0;
        }

        // Both flags may be set; an index too large for the ally array returns before the enemy
        // branch runs.
        if (bEnemy)
        {
            if (posindex >= pkEnemyIndicator.Length)
                return;
            pkEnemyIndicator[posindex].gameObject.SetActive(false);
            nEnemyBattleID[posindex] = 0;
        }
    }

    /// <summary>
    /// Computes the target position of an ally indicator for 1-based cell (x, y). Example:
    /// fAreaSize 40, step 45, a 10x10 indicator in slot 1 at cell (3, 2) gives x = 90 + 15 - 2 =
    /// 103 and y = -45 - (15 + 0) = -60.
    /// </summary>
    public void SetCharAreaPos(int posindex, int x, int y, bool moving)
    {
        if (posindex < 0 || posindex >= pkCharIndicator.Length) return;
        if (pkCharIndicator[posindex] == null) return;

        vCharPos[posindex].x = (x - 1) * (fAreaSize + fSpacing);
        vCharPos[posindex].y = (y - 1) * (fAreaSize + fSpacing) * -1;
        vCharPos[posindex].x += ((fAreaSize - pkCharIndicator[posindex].rect.width) / 2) - 2;
        // The posindex * 2 - 2 term moves each slot 2 units lower than the previous one (slot 0 by
        // -2, slot 2 by +2), so markers in the same cell do not fully overlap.
        vCharPos[posindex].y -= ((fAreaSize - pkCharIndicator[posindex].rect.height) / 2) + (posindex * 2 - 2);

        // Without moving, the indicator snaps and is shown; with moving, only the flag is set and
        // Update eases it, leaving its active state as it was.
        if (!moving)
        {
            pkCharIndicator[posindex].anchoredPosition = vCharPos[posindex];
            pkCharIndicator[posindex].gameObject.SetActive(true);
        }

        bMoveCharPos[posindex] = moving;
    }

    private void MoveCharPos(int posindex)
    {
        if (posindex < 0 || posindex >= pkCharIndicator.Length) return;
        if (!bMoveCharPos[posindex]) return;
        if (pkCharIndicator[posindex] == null) return;

        // Lerp with t = deltaTime covers that fraction of the remaining distance per frame, about
        // 1.7% at 60 fps, so motion slows as it nears the target until the 0.1 threshold snaps it.
        Vector2 vPos = Vector2.Lerp(pkCharIndicator[posindex].anchoredPosition, vCharPos[posindex], Time.deltaTime * 1);
        pkCharIndicator[posindex].anchoredPosition = vPos;
        if (Vector2.Distance(pkCharIndicator[posindex].anchoredPosition, vCharPos[posindex]) < 0.1f)
        {
            pkCharIndicator[posindex].anchoredPosition = vCharPos[posindex];
            bMoveCharPos[posindex] = false;
        }
    }

    /// <summary>
    /// Same layout as SetCharAreaPos except the +2 x offset, so an ally and an enemy in one cell
    /// sit 4 units apart horizontally.
    /// </summary>
    public void SetEnemyAreaPos(int posindex, int x, int y, bool moving)
    {
        // vEnemyPos has the same length as pkEnemyIndicator from Start, so this bound also guards
        // the indicator array.
        if (posindex < 0 || posindex >= vEnemyPos.Length) return;
        if (pkEnemyIndicator[posindex] == null) return;

        vEnemyPos[posindex].x = (x - 1) * (fAreaSize + fSpacing);
        vEnemyPos[posindex].y = (y - 1) * (fAreaSize + fSpacing) * -1;
        vEnemyPos[posindex].x += ((fAreaSize - pkEnemyIndicator[posindex].rect.width) / 2) + 2;
        vEnemyPos[posindex].y -= ((fAreaSize - pkEnemyIndicator[posindex].rect.height) / 2) + (posindex * 2 - 2);

        if (!moving)
        {
            pkEnemyIndicator[posindex].anchoredPosition = vEnemyPos[posindex];
            pkEnemyIndicator[posindex].gameObject.SetActive(true);
        }

        bMoveEnemyPos[posindex] = moving;
    }

    private void MoveEnemyPos(int posindex)
    {
        if (posindex < 0 || posindex >= vEnemyPos.Length) return;
        if (!bMoveEnemyPos[posindex]) return;
        if (pkEnemyIndicator[posindex] == null) return;

        Vector2 vPos = Vector2.Lerp(pkEnemyIndicator[posindex].anchoredPosition, vEnemyPos[posindex], Time.deltaTime * 1);
        pkEnemyIndicator[posindex].anchoredPosition = vPos;
        if (Vector2.Distance(pkEnemyIndicator[posindex].anchoredPosition, vEnemyPos[posindex]) < 0.1f)
        {
            pkEnemyIndicator[posindex].anchoredPosition = vEnemyPos[posindex];
            bMoveEnemyPos[posindex] = false;
        }
    }
    
    /// <summary>
    /// Adds one bridge clone, as a child of the area clone, for each direction whose link area
    /// number is above 0. Example with fAreaSize 40 and fSpacing 5: the EAST bridge is 9 by 28 at
    /// (38, -6), WEST at (-7, -4), NORTH 28 by 9 at (6, -38), SOUTH at (6, 7).
    /// </summary>
    private void MakeBridge(GkMapAreaInfo pkAreaInfo, Image pkTargetArea)
    {
        if (pkAreaInfo == null || pkTargetArea == null) return;

        // 우측에 다리가 있는 경우.
        if (pkAreaInfo.GetLinkAreaNum(GAME.eMapAreaDirType.AREADIR_EAST) > 0)
        {
            RectTransform objBridge = GameObject.Instantiate<RectTransform>(pkBridge, pkTargetArea.transform);

            // 가로 길이가 fSpacing + 4, 세로가 70%인 Bridge를 만든다.
            objBridge.sizeDelta = (Vector2.right * (fSpacing + 4)) + (Vector2.up * fAreaSize * 0.7f);

            // 현재 object는 화면 기준 가운데.
            objBridge.anchoredPosition = Vector2.zero;

            // 현재 objct 기준 오른쪽에 위치 시킨다.
            objBridge.anchoredPosition += Vector2.right * pkTargetArea.rectTransform.sizeDelta.x;
            // The 2-unit pull back, together with the length of fSpacing + 4, makes the bridge
            // overlap the square it starts from.
            objBridge.anchoredPosition += Vector2.left * 2;

            // Bridge와 Current Object를 조금 더 중앙으로 붙여준다.
            objBridge.anchoredPosition += Vector2.down * (pkTargetArea.rectTransform.sizeDelta.y * 0.15f);

            objBridge.gameObject.SetActive(true);
            kDeleteImageList.Add(objBridge.gameObject);
        }

        // 좌측에 다리가 있는 경우.
        if (pkAreaInfo.GetLinkAreaNum(GAME.eMapAreaDirType.AREADIR_WEST) > 0)
        {
            RectTransform objBridge = GameObject.Instantiate<RectTransform>(pkBridge, pkTargetArea.transform);

            // 가로 길이가 fSpacing + 4, 세로가 70%인 Bridge를 만든다.
            objBridge.sizeDelta = (Vector2.right * (fSpacing + 4)) + (Vector2.up * fAreaSize * 0.7f);

            // 현재 object는 화면 기준 가운데.
            objBridge.anchoredPosition = Vector2.zero;

            // 현재 objct 기준 왼쪽에 위치 시킨다.
            objBridge.anchoredPosition += Vector2.left * objBridge.sizeDelta.x;
            objBridge.anchoredPosition += Vector2.right * 2;

            // Bridge와 Current Object를 조금 더 중앙으로 붙여준다.
            objBridge.anchoredPosition += Vector2.down * (pkTargetArea.rectTransform.sizeDelta.y * 0.1f);

            objBridge.gameObject.SetActive(true);
            kDeleteImageList.Add(objBridge.gameObject);
        }

        // 아래쪽에 다리가 있는 경우.
        if (pkAreaInfo.GetLinkAreaNum(GAME.eMapAreaDirType.AREADIR_NORTH) > 0)
        {
            RectTransform objBridge = GameObject.Instantiate<RectTransform>(pkBridge, pkTargetArea.transform);

            // 가로가 70%, 세로 길이가 fSpacing + 4인 Bridge를 만든다.
            objBridge.sizeDelta = (Vector2.right * fAreaSize * 0.7f) + (Vector2.up * (fSpacing + 4));

            // 현재 object는 화면 기준 가운데.
            objBridge.anchoredPosition = Vector2.zero;

            // 현재 objct 기준 오른쪽에 위치 시킨다.
            objBridge.anchoredPosition += Vector2.right * (pkTargetArea.rectTransform.sizeDelta.x * 0.15f);

            // A NORTH link places the bridge below the square and, in the next branch, a SOUTH
            // link places it above.
            objBridge.anchoredPosition += Vector2.down * pkTargetArea.rectTransform.sizeDelta.y;
            objBridge.anchoredPosition += Vector2.up * 2;

            objBridge.gameObject.SetActive(true);
            kDeleteImageList.Add(objBridge.gameObject);
        }

        // 위쪽에 다리가 있는 경우.
        if (pkAreaInfo.GetLinkAreaNum(GAME.eMapAreaDirType.AREADIR_SOUTH) > 0)
        {
            RectTransform objBridge = GameObject.Instantiate<RectTransform>(pkBridge, pkTargetArea.transform);

            // 가로가 70%, 세로 길이가 fSpacing + 4인 Bridge를 만든다.
            objBridge.sizeDelta = (Vector2.right * fAreaSize * 0.7f) + (Vector2.up * (fSpacing + 4));

            // 현재 object는 화면 기준 가운데.
            objBridge.anchoredPosition = Vector2.zero;

            // 현재 objct 기준 오른쪽에 위치 시킨다.
            objBridge.anchoredPosition += Vector2.right * (pkTargetArea.rectTransform.sizeDelta.x * 0.15f);

            objBridge.anchoredPosition += Vector2.up * objBridge.sizeDelta.y;
            objBridge.anchoredPosition += Vector2.down * 2;

            objBridge.gameObject.SetActive(true);
            kDeleteImageList.Add(objBridge.gameObject);
        }
    }

    /// <summary>
    /// Clones the portal template under the dialog root and centers it in 1-based cell (x, y),
    /// using the same grid step as the indicators.
    /// </summary>
    public void ShowPortal(int x, int y, long gateatb)
    {
        Image pkPortal = GameObject.Instantiate<Image>(this.pkPortal, this.transform);

        Vector2 vGatePos = Vector2.zero;
        vGatePos.x = (x - 1) * (fAreaSize + fSpacing);
        vGatePos.y = (y - 1) * (fAreaSize + fSpacing) * -1;
        vGatePos.x += (fAreaSize - pkPortal.rectTransform.sizeDelta.x) / 2;
        vGatePos.y -= (fAreaSize - pkPortal.rectTransform.sizeDelta.y) / 2;
        vGatePos.x += 3;
        vGatePos.x -= 3;

        // A boss or raid gate bit in gateatb makes the portal red, otherwise blue.
        if ((gateatb & (int)GAME.eMapGateATB.MGATB_BOSSGATE) > 0)
        {
            pkPortal.color = ObvaTec.SPUtil.GetColorFromName("red");
        }
        else if ((gateatb & (int)GAME.eMapGateATB.MGATB_RAIDGATE) > 0)
        {
            pkPortal.color = ObvaTec.SPUtil.GetColorFromName("red");
        }
        else
        {
            pkPortal.color = ObvaTec.SPUtil.GetColorFromName("blue");
        }
        pkPortal.rectTransform.anchoredPosition = vGatePos;
        pkPortal.gameObject.SetActive(true);
    }

    /// <summary>
    /// areanum must be a labeled area, or the indexer throws KeyNotFoundException; an unchanged
    /// count returns early.
    /// </summary>
    public void SetMonsterCount(int areanum, int moncount)
    {
        if (kAreaInfoData[areanum] == moncount) return;

        kAreaInfoData[areanum] = moncount;
        // A positive count is shown only on a cleared map, otherwise the label is left as it is;
        // zero or less hides the label.
        if (kAreaInfoData[areanum] > 0)
        {
            // 클리어 하지 않은 던전이라면 숫자를 표시 해 주지 않음.
            if(bClearedMap)
            {
                kAreaInfoText[areanum].text = moncount.ToString();
                kAreaInfoText[areanum].gameObject.SetActive(true);
            }
        }
        else
        {
            kAreaInfoText[areanum].gameObject.SetActive(false);
        }
    }

    private void CheckMonsterCount()
    {
        foreach (int areanum in kAreaInfoList)
        {
            // 몬스터 수가 changed라면..
            if (!kAreaInfoData.ContainsKey(areanum)) continue;
            if (!kAreaInfoText.ContainsKey(areanum)) continue;
            // Hidden labels are skipped here, so only RefreshMonsterCount can reveal one.
            if (!kAreaInfoText[areanum].gameObject.activeInHierarchy) continue;

            GkBattleRoom pkBR = TSingleton<GkBattleManager>.Instance.GetBattleRoom(areanum);
            if (pkBR == null) continue;

            SetMonsterCount(areanum, pkBR.GetEnemyCharCount(GkBattleManager.MyCharType));
        }

        fMonsterCountTimer = 5;
    }

    /// <summary>
    /// When the current map index is 9, counts are treated as shown from here on, so labels can
    /// appear on that map.
    /// </summary>
    public void RefreshMonsterCount()
    {
        // 60레벨 던전 클리어시 6-9 지역에서 미니맵이 초기화되는 버그가 발생 함.
        if (TSingleton<GkMapManager>.Instance.GetCurrentMapIndex() == 9)
            bClearedMap = true;

        // Unlike CheckMonsterCount this includes hidden labels, so it can reveal them; it does not
        // reset the poll timer.
        foreach (int areanum in kAreaInfoList)
        {
            // 몬스터 수가 changed라면..
            if (!kAreaInfoData.ContainsKey(areanum)) continue;
            if (!kAreaInfoText.ContainsKey(areanum)) continue;

            GkBattleRoom pkBR = TSingleton<GkBattleManager>.Instance.GetBattleRoom(areanum);
            if (pkBR == null) continue;

            SetMonsterCount(areanum, pkBR.GetEnemyCharCount(GkBattleManager.MyCharType));
        }
    }
}
