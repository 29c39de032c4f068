
/// <summary>
/// Older, coarser scene order. Everything before MAIN is the start of the game (intro, checks,
/// login, character creation), where no game server connection is watched yet.
/// </summary>
public enum eSCENE
{
	NONE = 0,
	INTRO,
	SYSTEM_CHECK,
	LOGIN,
	CREATE_CHAR,
	MAIN,
	BATTLE,
}

/// <summary>
/// Holds the scene the stage machine is in. StageManager changes it in the last step of a stage
/// change, so everything else asks here which scene is running.
/// </summary>
public static class GkScene
{
	/// <summary>
	/// The scenes StageManager registers, in its order.
	/// </summary>
	public enum SceneType
	{
		SCENE_EMPTY = 0,
		SCENE_INTRO,
		SCENE_SYSTEM_CHECK,
		SCENE_LOGIN,
		SCENE_CREATE_CHAR,
		SCENE_TREE_OF_LIFE,
		SCENE_MY_ROOM,
		SCENE_VILLAGE,
		SCENE_DUNGEON,
		SCENE_BOSS_ROOM,
		SCENE_STAGE,
	}

	// StageManager starts on the empty stage, so the current scene starts there too.
	static SceneType eCurSceneType = SceneType.SCENE_EMPTY;

	public static void ChangeSceneType( SceneType target ) {
		eCurSceneType = target;
	}

	public static bool IsCurScene( SceneType eStageType ) {
		return eCurSceneType == eStageType;
	}

	/// <summary>
	/// The battle scenes are the ones StageManager loads additively: dungeon, boss room and stage.
	/// </summary>
	public static bool IsBattleScene() {
		switch( eCurSceneType ) {
			case SceneType.SCENE_DUNGEON :
			case SceneType.SCENE_BOSS_ROOM :
			case SceneType.SCENE_STAGE :
				return true;
		}
		return false;
	}

	/// <summary>
	/// The current scene in the coarser eSCENE order; the empty scene between two stages counts as
	/// NONE.
	/// </summary>
	public static eSCENE CurScene {
		get {
			switch( eCurSceneType ) {
				case SceneType.SCENE_INTRO :		return eSCENE.INTRO;
				case SceneType.SCENE_SYSTEM_CHECK :	return eSCENE.SYSTEM_CHECK;
				case SceneType.SCENE_LOGIN :		return eSCENE.LOGIN;
				case SceneType.SCENE_CREATE_CHAR :	return eSCENE.CREATE_CHAR;
				case SceneType.SCENE_TREE_OF_LIFE :
				case SceneType.SCENE_MY_ROOM :
				case SceneType.SCENE_VILLAGE :		return eSCENE.MAIN;
				case SceneType.SCENE_DUNGEON :
				case SceneType.SCENE_BOSS_ROOM :
				case SceneType.SCENE_STAGE :		return eSCENE.BATTLE;
			}
			return eSCENE.NONE;
		}
	}
}
