/*
 * Builds the smallest startup scene in a fresh temporary data folder, runs EngineLoop.Run(10) and
 * checks that the stage manager, the scene type and the active Unity scene have all reached the
 * intro.
 */
using UnityEngine;
using Xunit;

public class StartupTests
{
    [Fact]
    public void GameFrameWorkOnARootObjectBringsStageManagerIntoTheIntro()
    {
        // A new folder name for each run keeps data saved by earlier runs out of this test.
        EngineLoop.DataFolder = Path.Combine(Path.GetTempPath(), "startup_" + Guid.NewGuid().ToString("N"));
        EngineLoop.Reset();
        GameObject root = new GameObject("DontDestroyRoot", typeof(DontDestroyRoot));
        new GameObject("_BundleLoader", typeof(RenbeRia.GkBundleLoader));
        GameObject frame = new GameObject("GameFrameWork");
        frame.transform.SetParent(root.transform);
        frame.AddComponent<GameFrameWork>();

        EngineLoop.Run(10);

        Assert.IsType<StageIntro>(TSingleton<StageManager>.Instance.GetProcStage());
        Assert.True(GkScene.IsCurScene(GkScene.SceneType.SCENE_INTRO));
        Assert.Equal("SceneIntro", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }
}
