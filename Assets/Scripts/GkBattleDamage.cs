/*
 * Shows one floating damage or status text over a battle character. The effect object is cloned
 * from a template, either ahead of time by CreateDamageEffect or on first use from the battle
 * manager's root and template. SetBattleCharStatus places and starts it, and Update hides it once
 * its display time has passed. Close destroys the clone and resets the fields.
 */
using UnityEngine;
using System;
using GAME;

public class GkBattleDamage
{
    private int m_nDamageIndex = 0;
    private GameObject m_goDamageEffect = null;
    float m_fStartTime = 0;
    /// <summary>
    /// Seconds the text stays visible after SetBattleCharStatus before UpdatePosition hides it.
    /// </summary>
    float m_fAnimationTime = 2.0f;
    float m_fAdjustScale = 2f;
    GkBattleChar m_pkTargetChar = null;
    bool m_bSetData = false;
    HitCount m_pkHitCount = null;

    public GkBattleDamage()
    {
    }

    public void Init()
    {
        m_nDamageIndex = 0;
        m_goDamageEffect = null;
        m_fStartTime = 0.0f;
        m_fAnimationTime = 2.0f;
        m_fAdjustScale = 2f;
        m_pkTargetChar = null;
        m_bSetData = false;
    }

    public bool IsSetData()
    {
        return m_bSetData;
    }

    void CloneDamageEffect(GameObject pkRoot, GameObject pkOriginal)
    {
        m_goDamageEffect = GameObject.Instantiate(pkOriginal);
        if (m_goDamageEffect != null)
        {
            // The index is used only in the clone's name in the hierarchy.
            m_goDamageEffect.name = "BattleDamage(" + m_nDamageIndex.ToString() + ")";
            m_goDamageEffect.transform.localScale = Vector3.one * m_fAdjustScale;
            if (pkRoot != null)
            {
                m_goDamageEffect.transform.parent = pkRoot.transform;
            }

            m_pkHitCount = m_goDamageEffect.GetComponent<HitCount>();
        }
    }

    public void CreateDamageEffect(int nIndex, GameObject pkRoot, GameObject pkOriginal)
    {
        m_nDamageIndex = nIndex;
        CloneDamageEffect(pkRoot, pkOriginal);
    }

    public void Close()
    {
        if (m_goDamageEffect != null)
        {
            GameObject.Destroy(m_goDamageEffect);
            m_goDamageEffect = null;
        }

        Init();
    }

    public void Update()
    {
        UpdatePosition();
    }

    /// <summary>
    /// Zero shows nothing. The absolute value is shown: positive amounts in green, negative ones in
    /// red on the player's own character type and in white on others. For example, -35 on the own
    /// side shows a red 35.
    /// </summary>
    public void SetBattleCharDamage(GkBattleChar pkTarget, int nDamage)
    {
        if (nDamage == 0)
        {
            return;
        }

        int damage = Math.Abs(nDamage);

        Color textcolor = Color.white;
        if (nDamage > 0)
        {
            textcolor = Color.green;
        }
        else
        {
            if (pkTarget.GetBattleCharType() == GkBattleManager.MyCharType)
            {
                textcolor = Color.red;
            }
        }

        SetBattleCharStatus(pkTarget, damage.ToString(), textcolor);
    }

    public void SetBattleCharStatus(GkBattleChar pkTarget, string damagestatus, Color textcolor)
    {
        m_pkTargetChar = pkTarget;
        if (m_goDamageEffect == null)
            CloneDamageEffect(TSingleton<GkBattleManager>.Instance.GetDamageRoot(), TSingleton<GkBattleManager>.Instance.GetDamageEffect());

        if (m_goDamageEffect != null)
        {
            if (m_goDamageEffect.activeInHierarchy == false)
                m_goDamageEffect.SetActive(true);
        }

        if (m_pkHitCount != null)
            m_pkHitCount.SetDamageText(damagestatus, textcolor);

        // The text sits at the target's head, one unit higher for user characters.
        Vector3 pos = m_pkTargetChar.GetHeadPosition();
        if (m_pkTargetChar.IsUserChar())
            pos.y += 1.0f;

        m_goDamageEffect.transform.position = pos;
        // Setting the start time and the flag starts the timeout in UpdatePosition.
        m_fStartTime = Time.time;
        m_bSetData = true;
    }

    private void DiableEffect()
    {
        m_bSetData = false;
        m_goDamageEffect.SetActive(false);
    }

    /// <summary>
    /// Hides the effect when the target is null, no start time was recorded, or more than
    /// m_fAnimationTime seconds have passed. The clone is kept for reuse.
    /// </summary>
    void UpdatePosition()
    {
        if (m_goDamageEffect == null)
            return;

        if (m_bSetData == false)
            return;

        if (m_pkTargetChar == null)
        {
            DiableEffect();
            return;
        }

        if (m_fStartTime == 0)
        {
            DiableEffect();
            return;
        }

        if (Time.time - m_fStartTime > m_fAnimationTime)
        {
            DiableEffect();
            return;
        }
    }
}
