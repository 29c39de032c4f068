/*
 * Works out a character's head, center, bottom, name and forward anchor points from its
 * CapsuleCollider and hands out optional socket Transforms for weapons, back slots, shots and
 * bullets. The anchors and the picking collider stay zero or null until SetCharDummyPos runs. Shot
 * and bullet positions fall back to the stored forward offset when no dummy is assigned.
 */
using UnityEngine;

public class CharDummyPosition : MonoBehaviour
{
	public Transform pkWeapon1Dummy = null;
	public Transform pkWeapon2Dummy = null;
	public Transform pkBack1Dummy = null;
	public Transform pkBack2Dummy = null;
	public Transform pkShotDummy = null;
	public Transform pkBulletDummy = null;

	private CapsuleCollider pkPickingCollider = null;

	private Vector3 vHeadPos = Vector3.zero;
	private Vector3 vCenterPos = Vector3.zero;
	private Vector3 vBottomPos = Vector3.zero;
	private Vector3 vNamePos = Vector3.zero;
	private Vector3 vForwardPos = Vector3.zero;

	void Start()
	{

	}

	public void SetCharDummyPos(float nameheight)
	{
		this.pkPickingCollider = GetComponent<CapsuleCollider>( );
		if (null != this.pkPickingCollider)
		{
			// Head and bottom are the collider center plus or minus half its height, in unrotated
			// local units; center (0,1,0) with height 2 gives head (0,2,0) and bottom (0,0,0).
			this.vHeadPos = this.pkPickingCollider.center + Vector3.up * this.pkPickingCollider.height / 2.0f;
			this.vCenterPos = this.pkPickingCollider.center;
			this.vBottomPos = this.pkPickingCollider.center + Vector3.down * this.pkPickingCollider.height / 2.0f;
			this.vForwardPos = this.transform.forward;
			this.vForwardPos.Normalize();
			// The offset is one unit along the facing at setup time, plus center, plus one up, so
			// later turning does not update it.
			this.vForwardPos = this.vForwardPos+ this.vCenterPos + Vector3.up;

			// Only the x scale is used, so non-uniform y or z scale is not applied.
			float scale = this.transform.localScale.x;

			this.vHeadPos *= scale;
			this.vCenterPos *= scale;
			this.vBottomPos *= scale;

			this.vNamePos = this.vHeadPos + Vector3.up * nameheight;

			// Dividing undoes the scale on the name point alone: scale 2, head (0,4,0), nameheight
			// 0.5 gives (0,2.25,0).
			this.vNamePos /= scale;
			this.vForwardPos*= scale;
		}
	}

	public CapsuleCollider GetPickCollider()
	{
		return this.pkPickingCollider;
	}

	public Transform GetDummyWeapon1( )
	{
		return this.pkWeapon1Dummy;
	}

	public Transform GetDummyWeapon2()
	{
		return this.pkWeapon2Dummy;
	}
	public Transform GetDummyBack1()
	{
		return this.pkBack1Dummy;
	}
	public Transform GetDummyBack2()
	{
		return this.pkBack2Dummy;
	}

	public Vector3 GetShotPos()
	{
		// Without a dummy, the result is the world position plus the stored offset.
		if (null == this.pkShotDummy)
			return this.transform.position + vForwardPos;
		else 
			return this.pkShotDummy.position;
	}

	public Vector3 GetBulletPos()
	{
		if (null == this.pkBulletDummy)
			return this.transform.position + vForwardPos;
		else
			return this.pkBulletDummy.position;
	}

	public Vector3 GetHeadPos()
	{
		return vHeadPos;
	}

	public Vector3 GetCenterPos()
	{
		return vCenterPos;
	}

	public Vector3 GetBottomPos()
	{
		return vBottomPos;
	}

	public Vector3 GetNamePos()
	{
		return vNamePos;
	}

	public Vector3 GetForwardPos()
	{
		return vForwardPos;
	}
}
