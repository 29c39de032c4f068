/*
 * Plays, tracks and cleans up game audio for the whole client. Play requests enter through
 * MakeSound, MakeSoundByPos or PlayVoiceSound and all reach SetAudioSound. SetAudioSound filters
 * each request by player options, pending loads and sound data, then clones a hidden AudioUnit
 * template and wraps it in a GkAudioBase that takes its clip from the cache or from an
 * asynchronous load. Loaded clips come back through AddOriginAudioClip, which fills the cache and
 * clears the pending mark. Each frame Update advances unfinished sounds and LateUpdate disposes a
 * finished one, while Initialize resets the shared state and Start attaches the scene's listener
 * to the UI camera.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SPSound;

using RenbeRia;
using PrivaRa;

/// <summary>
/// Owns every live sound, the clip cache and the audio listener; all sound objects live under a
/// persistent root.
/// </summary>
public class GkSoundManager : TSingleton<GkSoundManager>
{
    /// <summary>
    /// Root for all sound objects; Initialize makes it persistent, so everything parented here
    /// survives scene changes.
    /// </summary>
    private GameObject m_kSoundRoot = null;
    /// <summary>
    /// Inactive template from Prefabs/AudioUnit, created by the first SetAudioSound and cloned for
    /// every later sound.
    /// </summary>
    private GameObject m_kAudioUnit = null;
    private AudioListener m_pkAudioLisner = null;
    
    private GameObject m_kPreloadAudio = null;

    /// <summary>
    /// Clip cache; SetAudioSound looks it up by the lower-cased key, and the first clip stored
    /// under a name is kept.
    /// </summary>
    private Dictionary<string, AudioClip> m_kAudioBundle = null;
    /// <summary>
    /// Every live GkAudioBase; membership decides which sounds Update, LateUpdate, StopSound and
    /// the volume setters reach.
    /// </summary>
    private HashSet<GkAudioBase> m_kAudioList = null;
    /// <summary>
    /// Keys with a clip load in flight; SetAudioSound creates nothing for a key while it is listed
    /// here.
    /// </summary>
    private List<string> m_kLoadingAsyncList = null;
    private List<string> m_kVoiceSkipList = null;

    // 음원 중복해서 호출되는 경우 체크용
    private string m_szLastAudioKey = string.Empty;
    /// <summary>
    /// Time.time until which a repeat of m_szLastAudioKey is dropped; it is used only for VOICE
    /// requests.
    /// </summary>
    private float m_fLastAudioTime = 0.0f;

    /// <summary>
    /// Runs once through the singleton, so the root object exists from here, but it only becomes
    /// persistent when Initialize runs.
    /// </summary>
    private GkSoundManager()
    {
        m_kSoundRoot = new GameObject("_SoundRoot");
        m_kAudioBundle = new Dictionary<string, AudioClip>();
        m_kAudioList = new HashSet<GkAudioBase>();
        m_kLoadingAsyncList = new List<string>();
        m_kVoiceSkipList = new List<string>();
    }


    public Boolean Initialize()
    {
        // 배경음악과 같은 녀석들의 루트
        GameClient.Instance.PutOnDontDestroyRoot(m_kSoundRoot.transform);
        GkAudioBase.LoadPlayerPrefs();

        // Only the references are cleared; because m_kAudioUnit is now null, the next
        // SetAudioSound builds a new template.
        m_kAudioUnit = null;
        m_pkAudioLisner = null;
        m_kPreloadAudio = null;

        m_kAudioBundle.Clear();
        m_kAudioList.Clear();
        m_kLoadingAsyncList.Clear();
        // The list is filled only once, so calling Initialize again adds no duplicate keys.
        if(m_kVoiceSkipList.Count == 0)
        {
            // Frequent combat voice keys that PlayVoiceSound thins out at random.
            m_kVoiceSkipList.Add("ATTACK1");
            m_kVoiceSkipList.Add("ATTACK2");
            m_kVoiceSkipList.Add("CHARGE");
            m_kVoiceSkipList.Add("CRITICAL");
            m_kVoiceSkipList.Add("SKILL1");
        }

        m_szLastAudioKey = string.Empty;
        m_fLastAudioTime = 0.0f;

        return true;
    }
    
    public void Start()
    {
        // The listener is found by object name; if there is none, m_pkAudioLisner stays null and
        // ChangeAudioListener refuses every move.
        GameObject pkAudioLisner = GameObject.Find("AudioListen");
        if(pkAudioLisner != null)
        {
            m_pkAudioLisner = pkAudioLisner.GetComponent<AudioListener>();

            ReturnAudioListener();
        }
    }

    public void Update()
    {
        foreach (GkAudioBase item in m_kAudioList)
        {
            if(item.IsFinished() == false)
            {
                item.Update();
            }
        }
    }

    public void LateUpdate()
    {
        foreach (GkAudioBase item in m_kAudioList)
        {
            if(item.IsFinished())
            {
                DeleteSound(item);
                // At most one finished sound is removed per frame, since deleting changes the set
                // being enumerated.
                break;
            }
        }
    }

    public bool ChangeAudioListener(GameObject pkParent)
    {
        if(m_pkAudioLisner == null || pkParent == null)
            return false;

        AudioListener listener = pkParent.GetComponent<AudioListener>();
        if(listener != null)
        {
            // Removing other listeners on the target keeps a single active AudioListener in the
            // scene.
            GameObject.DestroyImmediate(listener);
        }

        AudioListener temp = pkParent.GetComponentInChildren<AudioListener>();
        // This destroys the whole child GameObject that holds the other listener, not only the
        // component.
        if (temp != null && temp != m_pkAudioLisner)
        {
            GameObject.DestroyImmediate(temp.gameObject);
        }

        // The shared listener object is moved instead of created, so its position follows the new
        // parent.
        m_pkAudioLisner.transform.parent = pkParent.transform;
        m_pkAudioLisner.transform.localPosition = Vector3.zero;

        return true;
    }

    public void ReturnAudioListener()
    {
        Camera uicamera = GkUIManager.Instance.GetUICamera();
        if(uicamera != null)
        {
            ChangeAudioListener(uicamera.gameObject);
        }
    }
    //------------------------------------------------------
    public void AddOriginAudioClip(string name, AudioClip bundleclip)
    {
        // If a clip for the same name is already cached, the new one is ignored and the first is
        // kept.
        if (!m_kAudioBundle.ContainsKey(name))
        {
            m_kAudioBundle.Add(name, bundleclip);
        }

        // The pending mark removed here is the upper-cased name, while SetAudioSound adds the key
        // exactly as it was passed in.
        DeleteLoadingAsync(name.ToUpper());
    }

    //------------------------------------------------------
    private bool IsLoadingAsync(string name)
    {
        return m_kLoadingAsyncList.Contains(name);
    }

    private void AddLoadingAsync(string name)
    {
        if (IsLoadingAsync(name) == false)
        {
            m_kLoadingAsyncList.Add(name);
        }
    }
    private void DeleteLoadingAsync(string name)
    {
        if(IsLoadingAsync(name))
        {
            m_kLoadingAsyncList.Remove(name);
        }
    }
    

    //------------------------------------------------------
    public void MakeSound(eAudioType atype, string akey)
    {
        if(atype == eAudioType.VOICE)
        {
            // The same voice key within 0.1 s of the last request is dropped.
            if(m_szLastAudioKey.Equals(akey) && m_fLastAudioTime > Time.time)
            {
                return;
            }

            m_szLastAudioKey = akey;
            m_fLastAudioTime = Time.time + 0.1f;
        }

        SetAudioSound(atype, akey);
    }
    public void MakeSoundByPos(eAudioType atype, string akey, Vector3 pos)
    {
        GkAudioBase pkBase = SetAudioSound(atype, akey);
        if(pkBase != null)
        {
            pkBase.SetAudioPos(pos);
        }
    }

    private GkAudioBase SetAudioSound(eAudioType atype, string akey)
    {
        // Keys shorter than five characters are rejected outright.
        if(akey.Length < 5) { return null; }

        // BGM/AMBIENT/ENVIRONMENT Sound Option Check
        int optionBGMsound = PlayerPrefs.GetInt("GOpBGMSound");
        if (optionBGMsound > 0)
        {
            if (atype == eAudioType.BGM || atype == eAudioType.AMBIENT || atype == eAudioType.ENVIRONMENT)
            {
                return null;
            }
        }
        int optionSFXsound = PlayerPrefs.GetInt("GOpSFXSound");
        if (optionSFXsound > 0)
        {
            if (atype == eAudioType.SFX || atype == eAudioType.UI || atype == eAudioType.VOICE || atype == eAudioType.SYSTEM)
            {
                return null;
            }
        }

        // 로딩중인 음원인경우는 생성하지 않음
        if(IsLoadingAsync(akey)) { return null; }

        // 생성 유무 체크
        SOUND_INFO audioinfo = GkGameDataManager.Instance.GetSoundInfo(akey);
        if(audioinfo == null) { return null; }

        bool bFadeIn = false;

        // Looping tracks replace other tracks of the same type by fading them out; repeating the
        // same looping key is ignored.
        if (audioinfo.LOOP > 0)
        {
            // 같은 음원 타입 중 다른 곡이 있으면 FadeOut 처리함
            foreach (GkAudioBase item in m_kAudioList)
            {
                // Every live sound of the requested type is faded, whether it loops or not.
                // Example: with BGM A playing, a looping request for B fades A and starts B with a
                // fade-in, while a new request for A returns null.
                if (item.IsSameAudioType(atype))
                {
                    // 다시 호출하는 경우는 재생하지 않음
                    if(item.IsSameAudioKey(akey))
                    {
                        return null;
                    }

                    item.SetFadeOut(true);
                }
            }

            bFadeIn = true;
        }

        GkAudioBase kBase = new GkAudioBase(atype);
        // Rejected sound data is disposed before any GameObject exists, so there is nothing to
        // destroy here.
        if (kBase.SetAudioInfo(audioinfo) == false)
        {
            kBase.Dispose();
            kBase = null;
            return null;
        }


        if (m_kAudioUnit == null)
        {
            // The template is loaded once and kept inactive, so every clone starts inactive until
            // OnLoadCompleted activates it.
            m_kAudioUnit = GameObject.Instantiate(Resources.Load("Prefabs/AudioUnit") as GameObject);
            m_kAudioUnit.name = m_kAudioUnit.name.Replace("(Clone)", string.Empty);
            m_kAudioUnit.transform.position = Vector3.zero;
            m_kAudioUnit.transform.parent = m_kSoundRoot.transform;
            m_kAudioUnit.SetActive(false);
        }

        // The clone is parented to the root and inherits the template's inactive state.
        GameObject gObj = GameObject.Instantiate(m_kAudioUnit, m_kSoundRoot.transform);
        
        string szName = m_kAudioUnit.name;
        szName = szName.Replace("(Clone)", "_" + akey);
        gObj.name = szName.Replace(" ", string.Empty);

        AudioSource asObj = gObj.GetComponent<AudioSource>();
        if (asObj == null)
        {
            GameObject.DestroyImmediate(gObj);
            kBase.Dispose();
            kBase = null;
            return null;
        }

        // 캐시된 음원이 없으면 번들에서 로드함
        string szlowerKey = akey.ToLower();
        // Cache keys are lower case while the loading list uses the key as given.
        if (!m_kAudioBundle.ContainsKey(szlowerKey))
        {
            // Starts the asynchronous load into asObj; the clip is expected back through
            // AddOriginAudioClip.
            if (kBase.OnLoadStartAudioClip(asObj) == false)
            {
                kBase.Dispose();
                kBase = null;
                return null;
            }

            AddLoadingAsync(akey);
        }
        else
        {
            if(kBase.SetAudioClipInfo(asObj, m_kAudioBundle[szlowerKey])== false)
            {
                return kBase;
            }
        }

        kBase.SetFadeIn(bFadeIn);
        // Only sounds that reach this line are tracked by Update, LateUpdate and the bulk setters.
        m_kAudioList.Add(kBase);

        return kBase;
    }

    /// <summary>
    /// A null argument is ignored; otherwise the wrapper is disposed first and then dropped from
    /// the set.
    /// </summary>
    public void DeleteSound(GkAudioBase pkAudio)
    {
        if (pkAudio == null)
        {
            return;
        }
        pkAudio.Dispose();

        m_kAudioList.Remove(pkAudio);
    }

    /// <summary>
    /// A sound must match both type and key; matches are only faded here, and LateUpdate removes
    /// them after IsFinished reports true.
    /// </summary>
    public void StopSound(eAudioType atype, string akey)
    {
        foreach (GkAudioBase item in m_kAudioList)
        {
            if(item.IsSameAudioType(atype) == false)
            {
                continue;
            }

            if(item.IsSameAudioKey(akey) == false)
            {
                continue;
            }

            item.SetFadeOut(true);
        }
    }

    public void SetVolumeByAudioType(eAudioType atype, float volume)
    {
        foreach (GkAudioBase item in m_kAudioList)
        {
            if (item.IsSameAudioType(atype) == false)
            {
                continue;
            }

            item.SetVolume(volume);
        }
    }

    /// <summary>
    /// Sounds are only silenced with volume 0; they stay in the set and keep updating.
    /// </summary>
    public void SetStopAllSound()
    {
        foreach (GkAudioBase item in m_kAudioList)
        {
            item.SetVolume(0.0f);
        }
    }
    /// <summary>
    /// Every tracked sound, of any type, is given a fade-in.
    /// </summary>
    public void SetReplayAllSound()
    {
        foreach (GkAudioBase item in m_kAudioList)
        {
            item.SetFadeIn(true);
        }
    }

    public void SetPreloadAudio(GameObject preaudio)
    {
        preaudio.transform.parent = m_kSoundRoot.transform;
        m_kPreloadAudio = preaudio;
    }

    public void ChangePreloadAudio(string audioname)
    {
        if(m_kPreloadAudio == null) { return; }
        
        AudioSource asObj = m_kPreloadAudio.GetComponent<AudioSource>();
        if(asObj == null) { return; }

        // The clip is loaded by name from the Resources Sounds folder, not from the bundle cache;
        // if it is missing, the current clip keeps playing.
        AudioClip clip = Resources.Load("Sounds/" + audioname) as AudioClip;
        if(clip == null){ return; }

        asObj.clip = clip;
        // The volume is fixed at 0.6 and does not follow SetVolumeByAudioType.
        asObj.volume = 0.6f;
        asObj.Play();
    }

    public void DeletePreloadAudio()
    {
        if(m_kPreloadAudio != null)
        {
            GameObject.DestroyImmediate(m_kPreloadAudio);
            m_kPreloadAudio = null;
        }
    }
    public void PlayVoiceSound(GAME.eCharRaceType racetype, string soundkey)
    {
        if (racetype >= GAME.eCharRaceType.MAX_USERCHARRACE_NUM)
        {
            return;
        }

        bool isFindValue = m_kVoiceSkipList.Contains(soundkey);
        if(isFindValue)
        {
            // Skip-listed voices play only about 25% of the time.
            if(UnityEngine.Random.value < 0.75f)
            {
                return;
            }
        }

        string rStr = racetype.ToString();
        // Builds keys like "VOI_" + race name without its "RACE_" prefix + sound key.
        string szSoundKey = rStr.Replace("RACE_", string.Empty);
        // Example: a race value named RACE_ABC with key ATTACK1 gives VOI_ABCATTACK1.
        string szKey = string.Format("VOI_{0}{1}", szSoundKey.ToUpper(), soundkey);

        // 중복 체크
        if(isFindValue)
        {
            // Only skip-listed keys are checked against a copy that is already playing, of any
            // audio type; other keys rely on the 0.1 s window in MakeSound.
            foreach (GkAudioBase item in m_kAudioList)
            {
                if (item.IsSameAudioKey(szKey))
                {
                    return;
                }
            }
        }

        // Every voice still goes through MakeSound, so the repeat window and the option checks in
        // SetAudioSound apply.
        MakeSound(eAudioType.VOICE, szKey);
    }


}
