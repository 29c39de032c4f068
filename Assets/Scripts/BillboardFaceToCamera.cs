/*
 * Turns this object to share the camera's facing every frame. Whenever the cached camera is null,
 * it looks one up again instead of turning.
 */
using UnityEngine;

public class BillboardFaceToCamera : MonoBehaviour
{
	private Camera _target;
	
	void Start()
	{
		FindCameraTarget();
	}
	
	void Update()
	{
		if (_target == null)
		{
			FindCameraTarget();
		}
		else
		{
			FaceToCamera();
		}
	}
	
	void FindCameraTarget()
	{
		// Set a camera target
		_target = Camera.main;
		
		if (_target == null)
		{
			_target = Camera.current;
		}
	}
	
	/// <summary>
	/// Aims along the camera's forward rather than toward the camera, so billboards stay parallel
	/// to the view plane.
	/// </summary>
	void FaceToCamera()
	{
		// look at target with mirrored back & forward
		transform.LookAt(
			transform.position + _target.transform.rotation * Vector3.forward,
			_target.transform.rotation * Vector3.up
		);
	}
}
