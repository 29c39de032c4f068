/*
 * Merges nine inspector-assigned sprite arrays into one dictionary keyed by lowercased sprite
 * name. The dictionary is built once, either by Unity's Start or on the first lookup, whichever
 * comes first. GetInnerSprite lowercases the requested name and returns the matching sprite,
 * falling back to the sprite named help when there is no match. GetResouceSprite forwards to
 * GetInnerSprite. The bPrepareData flag guards the build, so the arrays are read into the map a
 * single time on whichever path runs first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace PrivaRa
{
    public class UISpriteCollector : MonoBehaviour
    {
        public Sprite[] m_RaceIcon;
        public Sprite[] m_VocationIcon;
        public Sprite[] m_SystemIcon;
        public Sprite[] m_NationalFlag;
        public Sprite[] m_ItemIcon;
        public Sprite[] m_MonsterIcon;
        public Sprite[] m_SkillIcon;
        public Sprite[] m_WeaponIcon;
        public Sprite[] m_StoryBG;

        /// <summary>
        /// Maps each lowercased sprite name to its sprite; stays null until the first build runs.
        /// </summary>
        Dictionary<string, Sprite> m_kSprites;
        /// <summary>
        /// Set only at the end of Start. It lets GetInnerSprite build the map on demand when it is
        /// called before Start, and it makes a later Start call return at once.
        /// </summary>
        bool bPrepareData = false;

        void Start()
        {
            if (bPrepareData == true)
                return;

            m_kSprites = new Dictionary<string, Sprite>();
            string name = string.Empty;

            // Each array is read through Length, so an array field that is null throws here, while
            // null entries inside an array are skipped. The order of the nine blocks decides which
            // sprite wins a shared name: race icons are added first and story backgrounds last.
            if (m_RaceIcon.Length > 0)
            {
                for (int i = 0; i < m_RaceIcon.Length; i++)
                {
                    if (m_RaceIcon[i] == null)
                        continue;

                    name = m_RaceIcon[i].name.ToLower();
                    // A duplicate name, ignoring case, across all nine arrays is logged and
                    // skipped, so the first sprite with that name is kept.
                    if (m_kSprites.ContainsKey(name))
                        Debug.LogError("!!!!! Already contains the sprites = " + name);
                    else
                        m_kSprites.Add(name, m_RaceIcon[i]);
                }
            }

            if (m_VocationIcon.Length > 0)
            {
                for (int i = 0; i < m_VocationIcon.Length; i++)
                {
                    if (m_VocationIcon[i] == null)
                        continue;

                    name = m_VocationIcon[i].name.ToLower();
                    if (m_kSprites.ContainsKey(name))
                        Debug.LogError("!!!!! Already contains the sprites = " + name);
                    else
                        m_kSprites.Add(name, m_VocationIcon[i]);
                }
            }

            if (m_SystemIcon.Length > 0)
            {
                for (int i = 0; i < m_SystemIcon.Length; i++)
                {
                    if (m_SystemIcon[i] == null)
                        continue;

                    name = m_SystemIcon[i].name.ToLower();
                    if (m_kSprites.ContainsKey(name))
                        Debug.LogError("!!!!! Already contains the sprites = " + name);
                    else
                        m_kSprites.Add(name, m_SystemIcon[i]);
                }
            }

            if (m_NationalFlag.Length > 0)
            {
                for (int i = 0; i < m_NationalFlag.Length; i++)
                {
                    if (m_NationalFlag[i] == null)
                        continue;

                    name = m_NationalFlag[i].name.ToLower();
                    if (m_kSprites.ContainsKey(name))
                        Debug.LogError("!!!!! Already contains the sprites = " + name);
                    else
                        m_kSprites.Add(name, m_NationalFlag[i]);
                }
            }

            if (m_ItemIcon.Length > 0)
            {
                for (int i = 0; i < m_ItemIcon.Length; i++)
                {
                    if (m_ItemIcon[i] == null)
                        continue;

                    name = m_ItemIcon[i].name.ToLower();
                    if (m_kSprites.ContainsKey(name))
                        Debug.LogError("!!!!! Already contains the sprites = " + name);
                    else
                        m_kSprites.Add(name, m_ItemIcon[i]);
                }
            }

            if (m_MonsterIcon.Length > 0)
            {
                for (int i = 0; i < m_MonsterIcon.Length; i++)
                {
                    if (m_MonsterIcon[i] == null)
                        continue;

                    name = m_MonsterIcon[i].name.ToLower();
                    if (m_kSprites.ContainsKey(name))
                        Debug.LogError("!!!!! Already contains the sprites = " + name);
                    else
                        m_kSprites.Add(name, m_MonsterIcon[i]);
                }
            }

            if (m_SkillIcon.Length > 0)
            {
                for (int i = 0; i < m_SkillIcon.Length; i++)
                {
                    if (m_SkillIcon[i] == null)
                        continue;

                    name = m_SkillIcon[i].name.ToLower();
                    if (m_kSprites.ContainsKey(name))
                        Debug.LogError("!!!!! Already contains the sprites = " + name);
                    else
                        m_kSprites.Add(name, m_SkillIcon[i]);
                }
            }

            if (m_WeaponIcon.Length > 0)
            {
                for (int i = 0; i < m_WeaponIcon.Length; i++)
                {
                    if (m_WeaponIcon[i] == null)
                        continue;

                    name = m_WeaponIcon[i].name.ToLower();
                    if (m_kSprites.ContainsKey(name))
                        Debug.LogError("!!!!! Already contains the sprites = " + name);
                    else
                        m_kSprites.Add(name, m_WeaponIcon[i]);
                }
            }

            if (m_StoryBG.Length > 0)
            {
                for (int i = 0; i < m_StoryBG.Length; i++)
                {
                    if (m_StoryBG[i] == null)
                        continue;

                    name = m_StoryBG[i].name.ToLower();
                    if (m_kSprites.ContainsKey(name))
                        Debug.LogError("!!!!! Already contains the sprites = " + name);
                    else
                        m_kSprites.Add(name, m_StoryBG[i]);
                }
            }

            // Set only after all nine arrays are read. If a loop throws, the flag stays false and
            // the next GetInnerSprite call rebuilds from a fresh dictionary.
            bPrepareData = true;
        }

        public Sprite GetInnerSprite(string name)
        {
            // Callers that run before this component's Start still get a filled dictionary.
            if (bPrepareData == false)
                this.Start();

            // Keys were stored lowercased, so lowercasing here makes the lookup case-insensitive.
            // For example, GetInnerSprite("Sword_01") finds a sprite named sword_01. A null name
            // throws here.
            name = name.ToLower();
            // A missing name falls back to the sprite whose lowercased name is help. If none of
            // the arrays holds such a sprite, the indexer throws KeyNotFoundException.
            if (m_kSprites.ContainsKey(name) == false)
                return m_kSprites["help"];

            return m_kSprites[name];
        }

        /// <summary>
        /// Returns the same result as GetInnerSprite, including the help fallback and the on-demand
        /// build.
        /// </summary>
        public Sprite GetResouceSprite(string name)
        {
            return GetInnerSprite(name);
        }
    }
  
}
