
/// <summary>
/// Base of every stage StageManager runs. StageManager calls Enter once the scene is loaded,
/// Update each frame while the scene is active, then Leave and Dispose when the next stage
/// starts; Init and Release are the stage's own set-up and clean-up, called from its Enter and
/// Leave.
/// </summary>
public abstract class GkStage
{
	// Set by StageActionReady; stages that wait for their map keep calling it until this is true.
	protected bool bStageAction;

	string szStageName;

	protected GkStage() {
		bStageAction = false;
		szStageName = string.Empty;
	}

	protected virtual void Init() {
	}

	protected virtual void Release() {
	}

	public virtual void Enter() {
	}

	public virtual void Leave() {
	}

	/// <summary>
	/// Marks the stage ready for action; overrides call this once their own conditions are met.
	/// </summary>
	public virtual void StageActionReady() {
		bStageAction = true;
	}

	public virtual void Update() {
	}

	/// <summary>
	/// Called after Leave; the stage is not used again.
	/// </summary>
	public void Dispose() {
		bStageAction = false;
		szStageName = string.Empty;
	}

	/// <summary>
	/// The Unity scene name this stage runs in; StageManager compares it with the active scene.
	/// </summary>
	public void SetStageName( string sceneName ) {
		szStageName = sceneName;
	}

	public string GetStageName() {
		return szStageName;
	}
}

/// <summary>
/// The stage of scene types that have no stage class (empty, my room, boss room, stage): it does
/// nothing.
/// </summary>
public class StageEmpty : GkStage
{
}
