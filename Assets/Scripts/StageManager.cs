/*
 * Switches the game between stages. A caller asks for a scene type through MoveStage. Each later
 * Update call, after a two-call wait, runs one step of ChangeStage: swap the stage object, load
 * the Unity scene by name, then enter the new stage. The current stage object gets its own Update
 * only once the active Unity scene's name matches that stage's name.
 */
using UnityEngine.SceneManagement;
using PrivaRa;
using System.Collections.Generic;
using UnityEngine;
using RenbeRia;

public class StageManager : TSingleton<StageManager> {

	/// <summary>
	/// Maps each scene type to a Unity scene name and the two flags read by LoadStage; for a type
	/// missing here ChangeStage returns false on every call, so Update stays in its change branch.
	/// </summary>
	List<SceneInfo> kSceneInfo;
	GkStage kRemoveStage;
	GkStage kProcStage;

	/// <summary>
	/// Scene type last requested; Update keeps stepping the change while GkScene does not report it
	/// as current.
	/// </summary>
	GkScene.SceneType eNextStage;
	GkScene.SceneType eReservedNextStage;
	/// <summary>
	/// Set when MoveStage routes a repeat request through the empty scene; step 2 of ChangeStage
	/// then replays eReservedNextStage.
	/// </summary>
	bool bAvailableNextStage;

	bool bStageStable;
	/// <summary>
	/// Number of Update calls to skip before the first change step.
	/// </summary>
	int nStableCount;
	bool bChangedScene;

	/// <summary>
	/// Next ChangeStage step: 0 swaps the stage object, 1 loads the scene, 2 enters the stage.
	/// </summary>
	int nChanageStep;


	private StageManager() {
		kSceneInfo = new List<SceneInfo>();
		kSceneInfo.Add( new SceneInfo( GkScene.SceneType.SCENE_EMPTY, "SceneEmpty", false, false ) );
		kSceneInfo.Add( new SceneInfo( GkScene.SceneType.SCENE_INTRO, "SceneIntro", false, false ) );
		kSceneInfo.Add( new SceneInfo( GkScene.SceneType.SCENE_SYSTEM_CHECK, "SceneSystemCheck", false, false ) );
		kSceneInfo.Add( new SceneInfo( GkScene.SceneType.SCENE_LOGIN, "SceneLogin", false, false ) );
		kSceneInfo.Add( new SceneInfo( GkScene.SceneType.SCENE_CREATE_CHAR, "SceneCreateChar", false, false ) );
		kSceneInfo.Add( new SceneInfo( GkScene.SceneType.SCENE_TREE_OF_LIFE, "SceneTreeOfLife", true, false ) );
		kSceneInfo.Add( new SceneInfo( GkScene.SceneType.SCENE_MY_ROOM, "SceneMyRoom", true, false ) );
		kSceneInfo.Add( new SceneInfo( GkScene.SceneType.SCENE_VILLAGE, "SceneVillage", true, false ) );
		kSceneInfo.Add( new SceneInfo( GkScene.SceneType.SCENE_DUNGEON, "SceneDungeon", true, true ) );
		kSceneInfo.Add( new SceneInfo( GkScene.SceneType.SCENE_BOSS_ROOM, "SceneBossRoom", true, true ) );
		kSceneInfo.Add( new SceneInfo( GkScene.SceneType.SCENE_STAGE, "SceneStage", true, true ) );
 
		kRemoveStage = null;

		kProcStage = new StageEmpty();
		kProcStage.Enter();

		eNextStage = GkScene.SceneType.SCENE_EMPTY;

		eReservedNextStage = GkScene.SceneType.SCENE_EMPTY;
		bAvailableNextStage = false;

		bStageStable = false;
		nStableCount = 0;
		bChangedScene = false;

		nChanageStep = 0;
	}

	/// <summary>
	/// Resets the change flags and counters but keeps the current stage object and the requested
	/// scene type.
	/// </summary>
	public bool Initialize() {
		bAvailableNextStage = false;

		bStageStable = false;
		nStableCount = 0;
		bChangedScene = false;

		nChanageStep = 0;

		return true;
	}

	public GkStage GetProcStage() {
		return kProcStage;
	}

	public void SetStageStable( bool stable ) {
		bStageStable = stable;
	}
	public bool IsStageStable() {
		return bStageStable;
	}

	SceneInfo FindSceneInfo( GkScene.SceneType scenetype ) {
		foreach( SceneInfo scene in kSceneInfo ) {
			if( scene.GetSceneType() == scenetype ) {
				return scene;
			}
		}

		return null;
	}

	public void MoveStage( GkScene.SceneType target ) {
		// A repeated dungeon request is sent to the empty scene first, and the dungeon is reserved
		// so the dungeon scene is torn down and loaded again.
		// A settled village is left the same way for another village (the village move, a village
		// gate); a request made while a change is under way is dropped. A refused character
		// creation starts the creation scene again the same way.
		if( eNextStage == target ) {
			if( target != GkScene.SceneType.SCENE_DUNGEON && target != GkScene.SceneType.SCENE_CREATE_CHAR && ( target != GkScene.SceneType.SCENE_VILLAGE || bStageStable == false ) ) {
				return;
			}
			eReservedNextStage = target;
			target = GkScene.SceneType.SCENE_EMPTY;
			bAvailableNextStage = true;
		}

		eNextStage = target;

		switch(target) {

			case GkScene.SceneType.SCENE_INTRO :
			case GkScene.SceneType.SCENE_SYSTEM_CHECK :
				GkUIManager.Instance.RemoveGlobalCopyDialog();
				break;
		}

		// Makes Update return twice before step 0 runs; a request made now runs step 0 on the
		// third Update call, step 1 on the fourth and step 2 on the fifth.
		nStableCount = 2;
		nChanageStep = 0;
	}

	bool ChangeStage( GkScene.SceneType target ) {		
		SceneInfo sceneinfo = FindSceneInfo( target );

		if( sceneinfo == null) {
			return false;
		}
		
		// Each call runs one step; Update advances nChanageStep only when this returns true.
		switch( nChanageStep ) {
			
			case 0 :
				bChangedScene = false;
				SetStageStable( false );
				SetStageClass( target );
				break;
			
			case 1 :
				LoadStage( ref sceneinfo );
				break;

			case 2:
				GkScene.ChangeSceneType( target );
				SetEnterStage( ref sceneinfo );
				eNextStage = target;

				// MoveStage resets the step to 0 and the wait to 2, so returning false keeps
				// Update from bumping the step. For example, a repeat dungeon request loads the
				// empty scene, then asks for the dungeon again on the empty scene's step 2.
				if( bAvailableNextStage == true ) {
					MoveStage( eReservedNextStage );
					bAvailableNextStage = false;
					return false;
				}
				break;
		}
		
		return true;
	}

	void LoadStage( ref SceneInfo pkSceneInfo ) {
		if( pkSceneInfo.IsNeedLoading() ) {
			GkUIManager.Instance.ShowLoadingPage( true );
		}

		if( pkSceneInfo.IsAdditiveLoad() ) {
			SceneManager.LoadScene(pkSceneInfo.GetSceneName());
		}
		else {
			SceneManager.LoadScene(pkSceneInfo.GetSceneName());
		}
	}

	/// <summary>
	/// The old stage is left and disposed before unused assets are unloaded and the collector runs,
	/// so what it held can be released. Types with no case here, such as my room and boss room, get
	/// StageEmpty.
	/// </summary>
	void SetStageClass( GkScene.SceneType target ) {
		GkCharManager.Instance.DeleteAll3DChar();
		GkCharManager.Instance.DeleteAllExceptOne( 1 );

		GkUIManager.Instance.ClearStage();
		GkBundleManager.Instance.UnloadBundle();


		kRemoveStage = kProcStage;
		kRemoveStage.Leave();
		kRemoveStage.Dispose();
		kRemoveStage = null;

		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		System.GC.Collect();


		switch( target ) {
			case GkScene.SceneType.SCENE_INTRO :
				kProcStage = new StageIntro();
				break;
			case GkScene.SceneType.SCENE_SYSTEM_CHECK :
				kProcStage = new StageSystemCheck();
				break;
			case GkScene.SceneType.SCENE_LOGIN :
				kProcStage = new StageLogin();
				break;
			case GkScene.SceneType.SCENE_CREATE_CHAR :
				kProcStage = new StageCreateChar();
				break;
			case GkScene.SceneType.SCENE_TREE_OF_LIFE :
				kProcStage = new StageTreeOfLife();
				break;
			case GkScene.SceneType.SCENE_VILLAGE :
				kProcStage = new StageVillage();
				break;
			case GkScene.SceneType.SCENE_DUNGEON :
				kProcStage = new StageDungeon();
				break;
			default :
				kProcStage = new StageEmpty();
				break;
		}
	}

	void SetEnterStage( ref SceneInfo pkSceneInfo ) {
		kProcStage.SetStageName( pkSceneInfo.GetSceneName() );
		kProcStage.Enter();

        Debug.LogWarning( "### Enter Stage : " + kProcStage.GetType().ToString() );

		GkUIManager.Instance.EnterStage();
	}

	bool IsChangedScene() {
		// The stage name is set in SetEnterStage, so before step 2 this compares against a name
		// this class has not yet set.
		if( SceneManager.GetActiveScene().name == kProcStage.GetStageName() ) {
			return true;
		}

		return false;
	}

	public void Update() {
		if( GkScene.IsCurScene( eNextStage ) == false ) {
			if( nStableCount > 0 ) {
				nStableCount--;
				return;
			}
			else {
				if( ChangeStage( eNextStage ) ) {
					nChanageStep++;
				}
				else {
					return;
				}
			}
		}

		// Rechecked only until the stage is both stable and changed; after that the scene name is
		// no longer compared.
		if( bStageStable == false || bChangedScene == false ) {
			bChangedScene = IsChangedScene();
		}

		if( bChangedScene ) {
			kProcStage.Update();
		}
	}

}
