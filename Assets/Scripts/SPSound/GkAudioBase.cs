/*
 * Wraps one Unity AudioSource playback in each GkAudioBase instance, alongside per-type mute and
 * volume settings that live in static arrays and are mirrored to PlayerPrefs. A caller first sets
 * the sound's info. It then either hands over a clip it already has through SetAudioClipInfo, or
 * asks the bundle manager to load one through OnLoadStartAudioClip, whose coroutine callback pulls
 * the clip out of a prefab. Once a clip is assigned, OnLoadCompleted configures the source and
 * attaches an AudioControl. That component starts playback when the object activates and, after a
 * computed delay, asks GkSoundManager to start any chained sound and delete this one. Fades and
 * the timed fade-out advance only while the owner calls Update each frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using RenbeRia;

namespace SPSound
{
    /// <summary>
    /// MonoBehaviour bridge that gives a plain GkAudioBase Unity lifecycle hooks: Awake starts
    /// playback, and a delayed Invoke ends it.
    /// </summary>
    public class AudioControl : MonoBehaviour
    {
        private GkAudioBase pkAudioBase = null;

        public AudioControl() { }
        /// <summary>
        /// Awake runs when the GameObject first becomes active. OnLoadCompleted adds this
        /// component, calls SetAudioBase and only then activates the object, so an object that
        /// starts inactive has its base set by now. The null check covers an Awake fired during
        /// AddComponent on an already active object.
        /// </summary>
        public void Awake()
        {
            if(pkAudioBase != null)
                pkAudioBase.PlayStart();
        }

        public void SetAudioBase(GkAudioBase pkAudio)
        {
            pkAudioBase = pkAudio; 
        }
        /// <summary>
        /// Non-BGM types get 0.1 s added to the delay. For example, a 2 s SFX clip is removed after
        /// 2.1 s, while a BGM or AMBIENT track is removed after exactly its length. SetAudioBase
        /// must have been called first.
        /// </summary>
        public void DestroyAfter(float sec)
        {
            if(!pkAudioBase.IsBGMAudioType())
                sec = sec + 0.1f;

            // Invoke finds the method by its name string, so renaming SelfDestroy would silently
            // stop the cleanup.
            Invoke("SelfDestroy", sec);
        }

        public void SelfDestroy()
        {
            // 다음 음원을 재생해야 하면 재생처리 발생
            string szNextPlay = pkAudioBase.GetNextPlay();
            // A length of one or less, including the empty string returned when no info is set,
            // means no follow-up sound is chained.
            if(szNextPlay.Length > 1)
            {
                // The follow-up is created with this sound's audio type before this sound is
                // deleted.
                GkSoundManager.Instance.MakeSound(pkAudioBase.GetAudioType(), szNextPlay);
            }

            GkSoundManager.Instance.DeleteSound(pkAudioBase);
        }
    }

    public class GkAudioBase : IDisposable
    {
        /// <summary>
        /// Master multiplier applied on top of every per-type volume in GetVolumeAudio; nothing
        /// shown changes it from 1.0.
        /// </summary>
        private static float s_fMasterVolume = 1.0f;
        /// <summary>
        /// Indexed by (int)eAudioType; every type starts unmuted.
        /// </summary>
        private static bool [] s_bMuteAudio = new bool[(int)eAudioType.MAX_NUM];
        /// <summary>
        /// The initializer must have exactly MAX_NUM entries or the code does not compile, which
        /// keeps the values aligned with the enum order noted beside each one.
        /// </summary>
        private static float [] s_fVolumeAudio = new float[(int)eAudioType.MAX_NUM]
        {
            0.9f,       // SFX
            0.86f,      // BGM
            0.8f,       // AMBIENT
            1.0f,       // ENVIRONMENT
            0.75f,      // UI
            1.0f,       // VOICE
            1.0f,       // SYSTEM
        };

        private eAudioType m_eAudioType;
        private SOUND_INFO m_pkAudioInfo;
        private AudioSource m_pkAudioSource;
        private AudioClip m_pkAudioClip;
        private AudioControl m_pkAudioControl;
            
        private bool m_bPlayStart;
        private bool m_bFinish;
        private bool m_bFadeIn;
        private bool m_bFadeOut;
        /// <summary>
        /// Fades move m_fCurrentVolume; a fade-in stops at m_fTargetVolume, which OnLoadCompleted
        /// or SetVolume computes.
        /// </summary>
        private float m_fCurrentVolume;
        private float m_fTargetVolume;
        private float m_fCheckPlayTime;
        /// <summary>
        /// Absolute Time.time at which Update switches to fade-out; 0 means no timed fade is
        /// pending.
        /// </summary>
        private float m_fFadeTimer = 0f;

        public GkAudioBase(eAudioType type)
        {
            m_eAudioType = type;
            Init();
        }

        /// <summary>
        /// Resets everything except the audio type, so an instance can be disposed and refilled
        /// while keeping its type.
        /// </summary>
        public void Init()
        {
            m_pkAudioInfo = null;
            m_pkAudioSource = null;
            m_pkAudioClip = null;
            m_pkAudioControl = null;

            m_bPlayStart = false;
            m_bFinish = false;
            m_bFadeIn = false;
            m_bFadeOut = false;
            m_fCurrentVolume = 1.0f;
            m_fTargetVolume = 1.0f;
            m_fCheckPlayTime = 0.5f;
            m_fFadeTimer = 0.0f;
        }

        /// <summary>
        /// Destroys the whole GameObject carrying the source, including its AudioControl, before
        /// clearing the references.
        /// </summary>
        public void Dispose()
        {
            if(m_pkAudioSource != null)
            {
                GameObject.DestroyImmediate(m_pkAudioSource.gameObject);
            }
            Init();
        }

        //--------------------------------------------
        protected static string GetPlayerPrefKey_Mute(eAudioType type)
        {
            return string.Format("AudioMute{0}", type.ToString());
        }

        protected static string GetPlayerPrefKey_Volume(eAudioType type)
        {
            return string.Format("AudioVolume{0}", type.ToString());

        }


        public static void SetMuteAudioType(eAudioType type, bool mute)
        {
            s_bMuteAudio[(int)type] = mute;
        }
        /// <summary>
        /// Reads the mute flag persisted in PlayerPrefs as 1 or 0. When no key exists yet, it seeds
        /// the key from the in-memory flag, so the first call for each type writes a default.
        /// </summary>
        public static bool IsMuteSound(eAudioType type)
        {
            bool bMute = false;

            string key = GetPlayerPrefKey_Mute(type);
            if (PlayerPrefs.HasKey(key))
            {
                return (PlayerPrefs.GetInt(key) == 1);
            }
            else
            {
                bMute = s_bMuteAudio[(int)type];
                PlayerPrefs.SetInt(key, bMute ? 1 : 0);
                return bMute;
            }
        }
        /// <summary>
        /// Unlike IsMuteSound, reads only the in-memory flag, which is what PlayStart consults.
        /// </summary>
        public static bool IsMuteAudio(eAudioType type)
        {
            return s_bMuteAudio[(int)type];
        }

        public static void SetVolumeAudioType(eAudioType type, float volume)
        {
            s_fVolumeAudio[(int)type] = volume;
        }
        public static float GetVolumeSound(eAudioType type)
        {
            return s_fVolumeAudio[(int)type];
        }
        /// <summary>
        /// Effective type volume; for example, UI gives 0.75 * 1.0 = 0.75 with the default master.
        /// </summary>
        public static float GetVolumeAudio(eAudioType type)
        {
            return s_fVolumeAudio[(int)type] * s_fMasterVolume;
        }

        /// <summary>
        /// Copies persisted mute flags into the static array for each type from SFX up to, but not
        /// including, MAX_NUM. Volumes are not read back here.
        /// </summary>
        public static void LoadPlayerPrefs()
        {
            for(eAudioType eType = eAudioType.SFX; eType < eAudioType.MAX_NUM; eType++)
            {
                bool bMute = IsMuteSound(eType);
                SetMuteAudioType(eType, bMute);
            }
        }
        public static void SavePlayerPrefs()
        {
            int nIndex = 0;

            for(eAudioType eType = eAudioType.SFX; eType < eAudioType.MAX_NUM; eType++)
            {
                nIndex = (int)eType;

                string keymute = GetPlayerPrefKey_Mute(eType);
                PlayerPrefs.SetInt(keymute, s_bMuteAudio[nIndex]?1:0);

                string keyvolume = GetPlayerPrefKey_Volume(eType);
                PlayerPrefs.SetFloat(keyvolume, s_fVolumeAudio[nIndex]);
            }

        }

        //--------------------------------------------
        public bool SetAudioInfo(SOUND_INFO audioinfo)
        {
            // Stores even a null info, clearing the previous one, and then reports false.
            m_pkAudioInfo = audioinfo;
            if(m_pkAudioInfo == null)
            {
                return false;
            }


            return true;
        }

        public eAudioType GetAudioType() { return m_eAudioType; }
        public bool IsSameAudioType(eAudioType type)
        {
            return (m_eAudioType == type);
        }

        public void SetFinish(bool finish) { m_bFinish = finish; }
        public bool IsFinished() { return m_bFinish; }
        /// <summary>
        /// LOOP &gt; 0 counts as looping; a missing info counts as non-looping.
        /// </summary>
        public bool IsLoop()
        {
            if (m_pkAudioInfo != null)
            {
                if (m_pkAudioInfo.LOOP > 0)
                {
                    return true;
                }
            }

            return false;
        }
        public bool IsBGMAudioType()
        {
            return (m_eAudioType == eAudioType.BGM) || (m_eAudioType == eAudioType.AMBIENT);
        }

        public bool IsSameAudioKey(string akey)
        {
            if(m_pkAudioInfo == null) { return false; }

            // The comparison is case-sensitive against the upper-cased argument, so only stored
            // keys written in upper case can match.
            return m_pkAudioInfo.AUDIOKEY.Equals(akey.ToUpper());
        }

        public string GetNextPlay()
        {
            if(m_pkAudioInfo == null) { return string.Empty; }

            return m_pkAudioInfo.NEXTPLAY;
        }

        /// <summary>
        /// Fade-in and fade-out exclude each other. Each setter clears the other only when turning
        /// itself on, so the mutual calls stop after one step. Turning fade-in on drops the live
        /// source volume to 0.01 while m_fCurrentVolume keeps its value.
        /// </summary>
        public void SetFadeIn(bool fadein)
        {
            m_bFadeIn = fadein;
            if (m_pkAudioSource != null && fadein)
            {
                m_pkAudioSource.volume = 0.01f;
                SetFadeOut(false);
            }
        }
        public void SetFadeOut(bool fadeout)
        {
            m_bFadeOut = fadeout;
            if(fadeout)
            {
                SetFadeIn(false);
            }
        }

        /// <summary>
        /// GkAudioBase is not a MonoBehaviour, so Unity never calls this; the owner must call it
        /// each frame. It does nothing once the sound is finished.
        /// </summary>
        public void Update()
        {
            if(m_bFinish) return;

            if(m_bFadeIn)
            {
                // Lerp with t = deltaTime * 0.4 closes a fixed share of the remaining gap each
                // frame, about 0.67 % at 60 fps, so the fade slows near the end. It snaps to the
                // target once within 0.01, and a current volume already above the target snaps
                // down on the first frame.
                m_fCurrentVolume = Mathf.Lerp(m_fCurrentVolume, m_fTargetVolume, Time.deltaTime * 0.4f);
                if((m_fTargetVolume - m_fCurrentVolume) < 0.01f)
                {
                    m_fCurrentVolume = m_fTargetVolume;
                    m_bFadeIn = false;
                }

                m_pkAudioSource.volume = m_fCurrentVolume;
            }
            else if (m_bFadeOut)
            {
                // Fades toward a floor of 0.01 at five times the fade-in rate and marks the sound
                // finished below 0.012. From 0.43 at 60 fps, about 3.3 % of the gap closes per
                // frame, so finishing takes roughly 2.6 s.
                m_fCurrentVolume = Mathf.Lerp(m_fCurrentVolume, 0.01f, Time.deltaTime * 2.0f);
                if (m_fCurrentVolume < 0.012f)
                {
                    m_bFadeOut = false;

                    m_bFinish = true;
                }
                m_pkAudioSource.volume = m_fCurrentVolume;
            }

            // The timed fade starts once Time.time passes m_fFadeTimer, and the timer is then
            // cleared so it fires only once.
            if(m_fFadeTimer > 0.0f && m_fFadeTimer < Time.time)
            {
                SetFadeOut(true);
                m_fFadeTimer = 0.0f;
            }
        }

        //--------------------------------------------
        public bool OnLoadStartAudioClip(AudioSource asObj)
        {
            // Returns false without loading when the info or source is missing. Otherwise it keeps
            // the source and returns what the bundle manager reports; the clip is applied later by
            // OnLoadProcessAudioClip.
            if(m_pkAudioInfo == null || asObj == null) { return false; }
            m_pkAudioSource = asObj;

            return TSingleton<GkBundleManager>.Instance.LoadSoundAsync(m_pkAudioInfo.BUNDLE, OnLoadProcessAudioClip);
        }

        /// <summary>
        /// Coroutine callback that waits for the bundle to open, yielding each frame, and loads the
        /// named prefab. It takes the clip from the prefab's AudioSource, registers it with
        /// GkSoundManager under the asset name and applies it here. Any early exit leaves the
        /// instance without a clip.
        /// </summary>
        public IEnumerator OnLoadProcessAudioClip(string bundlepath, string assetname)
        {
            GameObject gObj = null;
            AssetBundle assetBundle = null;

            if(GkPlatform.IsBundleLocal)
            {
                AssetBundleCreateRequest bundleData = AssetBundle.LoadFromFileAsync(bundlepath);
                if (bundleData == null)
                    yield break;
                while (!bundleData.isDone) { yield return true; }

                if (bundleData.assetBundle == null)
                    yield break;
                assetBundle = bundleData.assetBundle;
                if (assetBundle == null)
                    yield break;

                gObj = assetBundle.LoadAsset<GameObject>(assetname);
            }
            else
            {
                AssetBundleCreateRequest bundleData = AssetBundle.LoadFromFileAsync(bundlepath);
                if (bundleData == null)
                    yield break;
                while (!bundleData.isDone) { yield return true; }

                if (bundleData.assetBundle == null)
                    yield break;
                assetBundle = bundleData.assetBundle;
                if (assetBundle == null)
                    yield break;

                gObj = assetBundle.LoadAsset<GameObject>(assetname);
            }

            if (gObj == null)
                yield break;

            AudioClip audioclip = gObj.GetComponent<AudioSource>().clip;
            if (audioclip != null)
            {
                GkSoundManager.Instance.AddOriginAudioClip(assetname, audioclip);
                SetAudioClip(audioclip);
            }

            // Unload(false) frees the bundle but keeps already loaded assets, such as the clip
            // that the source and the manager still reference.
            if (assetBundle != null)
            {
                assetBundle.Unload(false);
            }
        }

        /// <summary>
        /// Path for a clip already in hand that skips the bundle load; it has the same
        /// preconditions as OnLoadStartAudioClip.
        /// </summary>
        public bool SetAudioClipInfo(AudioSource asObj, AudioClip audioclip)
        {
            if (m_pkAudioInfo == null || asObj == null) { return false; }
            m_pkAudioSource = asObj;

            SetAudioClip(audioclip);
            return true;
        }

        /// <summary>
        /// A null clip is stored, but OnLoadCompleted does not run, so nothing plays and the
        /// instance is not marked finished.
        /// </summary>
        private void SetAudioClip(AudioClip audioclip)
        {
            m_pkAudioClip = audioclip;
            if(m_pkAudioClip != null)
            {
                m_pkAudioSource.clip = m_pkAudioClip;

                OnLoadCompleted();
            }
        }

        private void OnLoadCompleted()
        {
            if(m_pkAudioSource == null || m_pkAudioClip == null)
            {
                m_bFinish = true;
                return;
            }

            m_pkAudioSource.playOnAwake = false;

            // For example, an info VOLUME of 0.5 on BGM gives 0.5 * 0.86 * 1.0 = 0.43.
            m_fTargetVolume = m_pkAudioInfo.VOLUME * GetVolumeAudio(m_eAudioType);
            m_pkAudioSource.volume = m_fTargetVolume;
            m_pkAudioSource.loop = m_pkAudioInfo.LOOP > 0 ? true : false;

            // 음원 별 특정 설정
            switch (m_eAudioType)
            {
                case eAudioType.SFX:
                case eAudioType.VOICE:
                    m_pkAudioSource.spatialBlend = 0.8f;
                    break;
                case eAudioType.ENVIRONMENT:
                    m_pkAudioSource.spatialBlend = 0.6f;
                    break;
                case eAudioType.BGM:
                case eAudioType.AMBIENT:
                case eAudioType.UI:
                case eAudioType.SYSTEM:
                    m_pkAudioSource.spatialBlend = 0.0f;
                    break;
            }

            // OVERPLAY is used as a start offset, in seconds, into the clip.
            if(m_pkAudioInfo.OVERPLAY > 0.0f)
            {
                m_pkAudioSource.time = m_pkAudioInfo.OVERPLAY;
            }

            // Any earlier AudioControl on the object is removed at once, so exactly one
            // controller, bound to this instance, schedules cleanup.
            m_pkAudioControl = m_pkAudioSource.gameObject.GetComponent<AudioControl>();
            if(m_pkAudioControl != null)
            {
                GameObject.DestroyImmediate(m_pkAudioControl);
                m_pkAudioControl = null;
            }

            m_pkAudioControl = m_pkAudioSource.gameObject.AddComponent<AudioControl>();
            m_pkAudioControl.SetAudioBase(this);
            // A non-looping sound with PLAYCOUNT > 1 loops the source, is removed after length *
            // PLAYCOUNT, and begins fading 2 s before that. For example, a 3 s SFX clip with
            // PLAYCOUNT 4 starts fading at 10 s and is removed at 12.1 s.
            if (m_pkAudioInfo.LOOP == 0)
            {
                if (m_pkAudioInfo.PLAYCOUNT > 1)
                {
                    m_pkAudioSource.loop = true;
                    m_pkAudioControl.DestroyAfter(m_pkAudioClip.length * m_pkAudioInfo.PLAYCOUNT);
                    m_fFadeTimer = Time.time + (m_pkAudioClip.length * m_pkAudioInfo.PLAYCOUNT) - 2.0f;
                }
                else
                {
                    m_pkAudioControl.DestroyAfter(m_pkAudioClip.length);
                }
            }
            else
            {
                // A looping sound gets a removal time only when a follow-up is chained; otherwise
                // nothing here schedules its end.
                if(m_pkAudioInfo.NEXTPLAY.Length > 1)
                {
                    m_pkAudioControl.DestroyAfter(m_pkAudioClip.length * m_pkAudioInfo.PLAYCOUNT);
                }
            }

            // Activation comes last so that AudioControl.Awake finds its base already set.
            m_pkAudioSource.gameObject.SetActive(true);
        }

        /// <summary>
        /// Muted types are stopped and marked finished instead of played. BGM and AMBIENT start at
        /// 0.1 and fade in toward the target; other types start directly at the target.
        /// </summary>
        public void PlayStart()
        {
            if (m_pkAudioSource != null)
            {
                if(IsMuteAudio(m_eAudioType))
                {
                    m_pkAudioSource.playOnAwake = false;
                    m_pkAudioSource.Stop();
                    m_bFinish = true;
                }
                else
                {
                    if (m_eAudioType == eAudioType.BGM || m_eAudioType == eAudioType.AMBIENT)
                    {
                        m_bFadeIn = true;
                        m_fCurrentVolume = 0.1f;
                    }
                    else
                    {
                        m_fCurrentVolume = m_fTargetVolume;
                    }
                    m_pkAudioSource.volume = m_fCurrentVolume;

                    m_pkAudioSource.Play();
                    m_bPlayStart = true;
                }
            }
        }
        /// <summary>
        /// Counts down a 0.5 s interval. Once the interval elapses after playback has begun, it
        /// replays looping sounds through PlayStart or marks others finished, then rearms the
        /// interval.
        /// </summary>
        private void CheckFinishPlay()
        {
            m_fCheckPlayTime = m_fCheckPlayTime - Time.deltaTime;
            if(m_fCheckPlayTime > 0.0f)
            {
                return;
            }

            if(m_pkAudioSource == null && m_pkAudioSource.isPlaying)
            {
                return;
            }
            // 재생 시작시간이 너무 느려지는지 체크
            if(m_bPlayStart == false)
            {
                return;
            }

            // LOOP인 경우는 종료되면 실행
            if(m_pkAudioInfo != null && m_pkAudioInfo.LOOP > 0)
            {
                PlayStart();
            }
            else
            {
                m_bFinish = true;
            }

            m_fCheckPlayTime = 0.5f;
            
        }
        
        //--------------------------------------------
        public void SetVolume(float newvolume)
        {
            if(m_pkAudioSource == null) { return; }

            if (newvolume < 0.01f)
            {
                m_fCurrentVolume = newvolume;
                m_bFadeIn = false;
                m_bFadeOut = false;
            }
            else if (newvolume > 0.99f)
            {
                m_fTargetVolume = m_pkAudioInfo.VOLUME * GetVolumeAudio(m_eAudioType);
                SetFadeIn(true);
            }
            else
            {
                m_fTargetVolume = newvolume;
                SetFadeIn(true);
            }

            // SetFadeIn lowered the source to 0.01, but this line restores m_fCurrentVolume, so a
            // fade resumes from the current level. For example, a sound at 0.2 asked for 0.5 stays
            // at 0.2 and rises over later Update calls.
            m_pkAudioSource.volume = m_fCurrentVolume;
        }

        public void SetAudioPos(Vector3 audiopos)
        {
            if (m_pkAudioSource == null) { return; }
            // Sets the position relative to the source's parent transform.
            m_pkAudioSource.transform.localPosition = audiopos;
        }
    }

    

    

    
}
