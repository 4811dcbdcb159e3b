/*
 * For followTime seconds of unscaled time, places this UI object over a world point by projecting
 * it through GameCamera's viewport into UICamera's space, then snaps its local position to whole
 * units at z 0.
 */
using UnityEngine;

public class FollowSomeTime : MonoBehaviour
{
	public Camera UICamera;
	public Camera GameCamera;
	public Vector3 offset = Vector3.zero;
	public Transform Target;
	
	public Vector3 followPosition = Vector3.zero;
	public float followTime = 0;
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(followTime > 0)
		{
			// A zero followPosition counts as unset; the target's position is read once, so later
			// target movement isn't followed.
			if(followPosition == Vector3.zero && Target != null)
			{
				followPosition = Target.position;
			}
			if(followPosition == Vector3.zero)
			{
				return;
			}	
			Vector3 pos = GameCamera.WorldToViewportPoint(followPosition+offset);
			transform.position = UICamera.ViewportToWorldPoint(pos);
			pos = transform.localPosition;
            pos.x = Mathf.FloorToInt(pos.x);
			pos.y = Mathf.FloorToInt(pos.y);
            pos.z = 0;
		    transform.localPosition = pos;
            
			followTime -= Time.unscaledDeltaTime;
		}
	}
}
