/*
 * Drives the GameClient and GameProtocol singletons from Unity's lifecycle: every callback here is
 * forwarded to both, client first. Awake also sets frame pacing and hands the parent transform to
 * the client as its global root. Start registers this component with the client and runs the
 * mobile screen setup as a coroutine. SetSlowMotion and SetImpactMotion lower Time.timeScale for a
 * while and then play a camera animation through GkMapManager.
 */
using UnityEngine;
using System.Collections;
using GAME;
using PrivaRa;

public class GameFrameWork : MonoBehaviour
{
    void Awake()
    {
        //VR disable
        UnityEngine.XR.XRSettings.enabled = false;

        ApplySmartFPS();
        TSingleton<GameClient>.Instance.Awake();
        TSingleton<GameProtocol>.Instance.Awake();
		TSingleton<GameClient>.Instance.SetGlobalRoot(transform.parent);
    }

    void Start()
    {
        TSingleton<GameClient>.Instance.Start();
        TSingleton<GameProtocol>.Instance.Start();
        TSingleton<GameClient>.Instance.SetMainFrameWork(this);

        StartCoroutine(ChangeResolution());
    }

    void Update()
    {
        TSingleton<GameClient>.Instance.Update();
        TSingleton<GameProtocol>.Instance.Update();
    }

    void FixedUpdate()
    {
        TSingleton<GameClient>.Instance.FixedUpdate();
        TSingleton<GameProtocol>.Instance.FixedUpdate();
    }

    void LateUpdate()
    {
        TSingleton<GameClient>.Instance.LateUpdate();
        TSingleton<GameProtocol>.Instance.LateUpdate();
    }

    public void OnDestroy()
    {
        TSingleton<GameClient>.Instance.OnDestroy();
        TSingleton<GameProtocol>.Instance.OnDestroy();
    }

    public void OnApplicationQuit()
    {
        TSingleton<GameClient>.Instance.OnApplicationQuit();
        TSingleton<GameProtocol>.Instance.OnApplicationQuit();
    }

    //-------------------------------------------
    //Optimize
    //-------------------------------------------
    void ApplySmartFPS()
    {
        // vSync must be off, otherwise Unity ignores targetFrameRate. Android gets 60 fps and
        // every other platform 30.
        QualitySettings.vSyncCount = 0;
        int nTargetFrame = 30;
        if (GkPlatform.IsAndroid)
            nTargetFrame = 60;
        Application.targetFrameRate = nTargetFrame;
    }

    //-------------------------------------------
    //Resolution
    //-------------------------------------------
    IEnumerator ChangeResolution()
    {
    	if(GkPlatform.IsMobile)
    	{
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			Resolution curResolution = Screen.currentResolution;
			// Height over width. A 1920x1080 screen gives 0.5625, and a wider screen such as
			// 2340x1080 gives about 0.46.
			float fResolutionRate = (float)curResolution.height/ (float)curResolution.width;
			if(TSingleton<GameClient>.Instance.IsWideScreen()){
				TSingleton<GkUIManager>.Instance.SetWideScreen();
			}
			//16:9이하는 720p로 고정에서 운영
			else if(fResolutionRate < 0.5625f)
			{			
				curResolution.width = 1280;
				curResolution.height = 720;
				// The resolution is only changed in full screen, waiting two frames before
				// SetResolution and one after it.
				if(Screen.fullScreen == true)
				{
					yield return null;
					yield return null;
					Screen.SetResolution(curResolution.width, curResolution.height, true); //full screen
					yield return null;
				}
			}
			else 
			{
				yield return null;
			}

			Application.runInBackground = true;

			LightmapSettings.lightmapsMode = LightmapsMode.NonDirectional;
			// Selects the first quality level named Good; if none exists, the current level is
			// kept.
			for(int i=0; i<QualitySettings.names.Length; ++i)
			{
				if(QualitySettings.names[i] == "Good")
				{
					QualitySettings.SetQualityLevel(i);
					break;
				}
			}
		}
    }

    public void SetSlowMotion(float delay)
    {
        StartCoroutine(GameSlowMotion(delay));
    }

    IEnumerator GameSlowMotion(float delay)
    {
        Time.timeScale = 0.5f;
        // Measured in unscaled real time, so the half-speed phase lasts delay real seconds instead
        // of being stretched by the lowered timeScale.
        float pauseEndTime = Time.realtimeSinceStartup + delay;
        while (Time.realtimeSinceStartup < pauseEndTime)
        {
            yield return 0;
        }
        
        Time.timeScale = 1f;

        TSingleton<GkMapManager>.Instance.PlayCameraAnimation("CameraPosition");
    }

    public void SetImpactMotion(float delay, float skip)
    {
        StartCoroutine(ImpactSlowMotion(delay, skip));
    }

    IEnumerator ImpactSlowMotion(float delay, float skip)
    {
        if (skip > 0f)
            yield return new WaitForSeconds(skip);

        // At 0.05, game time runs at one twentieth speed. For example, delay 0.4 lasts 0.4 real
        // seconds but only 0.02 seconds of game time.
        Time.timeScale = 0.05f;
        float pauseEndTime = Time.realtimeSinceStartup + delay;
        while (Time.realtimeSinceStartup < pauseEndTime)
        {
            yield return 0;
        }
        
        Time.timeScale = 1f;
        TSingleton<GkMapManager>.Instance.PlayCameraAnimation("CameraShake2");
    }
}
