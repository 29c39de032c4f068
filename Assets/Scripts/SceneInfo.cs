
/// <summary>
/// One scene StageManager can load: its type, the Unity scene name, whether the loading page is
/// shown while it loads, and whether it is loaded additively.
/// </summary>
public class SceneInfo
{
	GkScene.SceneType eSceneType;
	string szSceneName;
	bool bNeedLoading;
	bool bAdditiveLoad;

	public SceneInfo( GkScene.SceneType type, string sceneName, bool needLoading, bool additiveLoad ) {
		eSceneType = type;
		szSceneName = sceneName;
		bNeedLoading = needLoading;
		bAdditiveLoad = additiveLoad;
	}

	public GkScene.SceneType GetSceneType() {
		return eSceneType;
	}

	public string GetSceneName() {
		return szSceneName;
	}

	public bool IsNeedLoading() {
		return bNeedLoading;
	}

	public bool IsAdditiveLoad() {
		return bAdditiveLoad;
	}
}
