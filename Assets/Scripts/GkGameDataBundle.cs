/*
 * Component that stores one serialized GkGameDataAsset on a GameObject and exposes it read-only.
 */
using UnityEngine;

public class GkGameDataBundle : MonoBehaviour
{
	#region - [Bundle Class] -

	[SerializeField] 
	private GkGameDataAsset		_gameData = new GkGameDataAsset();
	
	public GkGameDataAsset GameDataAsset { get { return _gameData; } }
	
	#endregion
}
