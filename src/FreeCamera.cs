/*
 * Runs an orbit camera around a hidden pivot object, steered by mouse or touch. Update turns input
 * into target values for rotation, look-at point and distance, or spins the active sky instead.
 * FixedUpdate eases the real rotation, distance and pivot position toward those targets. It then
 * places the camera behind the pivot. Start must run first, since it creates the pivot that both
 * loops need.
 */
using UnityEngine;

public class FreeCamera : MonoBehaviour
{
	/// <summary>
	/// x holds yaw and y holds pitch, swapped from Vector3 euler order.
	/// </summary>
	private Vector2 euler;
	
	//----Controls------
	public float thetaSpeed			= 250f;
	public float phiSpeed 			= 120f;
	public float moveSpeed 			= 10f;
	public float zoomSpeed 			= 30f;
	public float moveBounds 		= 700f;

	public float rotateSmoothing 	= 0.5f;
	public float moveSmoothing 		= 0.7f;
	
	
	public float distance			= 2f;
	private Vector3 distanceVec		= new Vector3(0f, 0f, 0f);
	
	private Quaternion targetRot;
	private Vector3 targetLookAt;
	private float targetDist;
	
	private Transform target;
	
	public Rect paramInputBounds 	= new Rect(0f, 0f, 1f, 1f);
	/// <summary>
	/// Pixel rectangle built in Start, e.g. width 0.5 on a 1024-pixel camera gives 512.
	/// </summary>
	private Rect inputBounds;
	
	public bool iOS					= true;
	
	public void Start()
	{	
		Vector3 euls 	= transform.eulerAngles;
		euler.x 		= euls.y;
		euler.y 		= euls.x;
		
		inputBounds.x 		= camera.pixelWidth 	* paramInputBounds.x;
		inputBounds.y 		= camera.pixelHeight 	* paramInputBounds.y;
		inputBounds.width 	= camera.pixelWidth 	* paramInputBounds.width;
		inputBounds.height 	= camera.pixelHeight 	* paramInputBounds.height;
		
		GameObject targetGO = new GameObject("_FreeCameraTarget");
		target = targetGO.transform;
		
		target.position = new Vector3(0f, 2f, 0f);
		
		targetRot 		= transform.rotation;
		targetLookAt 	= target.position;
		targetDist 		= (transform.position - target.position).magnitude;
		
		// Overrides the rotation and distance just taken from the transform with a fixed default
		// view.
		Focus();
	}

	public void Update()
	{
		if(!target)
			return;
		
		float moveX			= 0f;
		float moveY			= 0f;
		
		if(Input.multiTouchEnabled)
		{
			if(Input.touchCount > 0)
			{
				// Touch deltas are in pixels, so 0.01 scales them near mouse-axis size.
				moveX = Input.GetTouch(0).deltaPosition.x	* 0.01f;
				moveY = Input.GetTouch(0).deltaPosition.y	* 0.01f;
			}
		}
		else
		{	
			moveX 			= Input.GetAxis("Mouse X");
			moveY 			= Input.GetAxis("Mouse Y");
		}
		
		bool oneFinger		= Input.GetMouseButton(0) || Input.touchCount == 1;
		bool twoFingers		= Input.GetMouseButton(1) || Input.touchCount == 2;
		bool threeFingers	= Input.GetMouseButton(2) || Input.touchCount == 3;
		bool fourFingers	= Input.touchCount >= 4;
		
		bool rotate			= oneFinger;
		bool rotateSky		= fourFingers || (oneFinger && (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)));
		bool pan			= threeFingers || (oneFinger && (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)));
		bool zoom			= twoFingers;
		
		// Checked before pan, zoom and rotate, so shift plus left button spins the sky and not the
		// camera.
		if(rotateSky)
		{
			moveX = moveX * thetaSpeed * 0.02f;
			
			Sky.activeSky.transform.Rotate (new Vector3(0f, moveX, 0f));
		}
		else if(pan)
		{
			// Pan the camera
		
			moveX = moveX * moveSpeed * 0.005f * targetDist;
			// Scaling by distance keeps screen motion even: delta 1, speed 10, distance 16 gives
			// 0.8 units.
			moveY = moveY * moveSpeed * 0.005f * targetDist;
			
			targetLookAt -= transform.up * moveY + transform.right * moveX;
		}
		else if(zoom)
		{
			// Zoom the camera
			
			moveY = moveY * zoomSpeed * 0.005f * targetDist;
			
			targetDist += moveY;
	
			// The 0.1 floor keeps the camera from reaching or passing the pivot.
			targetDist = Mathf.Max(0.1f, targetDist);
		}
		else if(rotate)
		{
			// Rotate the camera
			
			moveX = moveX * thetaSpeed * 0.02f;
			moveY = moveY * phiSpeed * 0.02f;
			
			euler.x += moveX;
		 	euler.y -= moveY;
		 		
			// Stopping short of ±90 avoids looking straight up or down.
			euler.y	= ClampAngle(euler.y, -89f, 89f);
			
			targetRot = Quaternion.Euler(euler.y, euler.x, 0f);
		}
		
		if(!Input.multiTouchEnabled)
		{
			// Scrolling up shrinks the distance, at 15 units per axis unit with default speed.
			targetDist	-= Input.GetAxis("Mouse ScrollWheel")* zoomSpeed * 0.5f;
			targetDist 	= Mathf.Max(0.1f, targetDist);
		}
	}
	
	public void Focus()
	{
		target.position = new Vector3(0f, 2f, 0f);
		targetLookAt	= target.position;
		targetDist		= 16f;
		
		euler.x 		= 25f;
		euler.y 		= 25f;			
		
		targetRot		= Quaternion.Euler(euler.y, euler.x, 0f);
	}
	
	// Update all the smoothed transitions between the targets and the actual 
	public void FixedUpdate()
	{
		// Each step closes a fixed share of the gap: 0.7 takes distance 2 toward 16 to 11.8.
		distance 				= moveSmoothing * targetDist + (1f - moveSmoothing) * distance;
		transform.rotation 		= Quaternion.Slerp(transform.rotation, targetRot, rotateSmoothing);
		target.position 		= Vector3.Lerp(target.position, targetLookAt, moveSmoothing);
		
		distanceVec.z			= distance;
		// Rotation times (0,0,d) is forward scaled by d, so the camera sits d behind the pivot.
		transform.position 		= target.position - transform.rotation * distanceVec;
	}
	
	static float ClampAngle(float angle, float min, float max)
	{
		// Only one turn is unwrapped before clamping.
		if (angle < -360f)
			angle += 360f;
		if (angle > 360f)
			angle -= 360f;
		return Mathf.Clamp(angle, min, max);
	}
}
