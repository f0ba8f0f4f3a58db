/*
 * Rotates and optionally scales a 3D element from drag, pinch, mouse and scroll input while the
 * tk2d UI item on this object is held, and spins it slowly when idle. OnDown stores the pressing
 * finger and OnUp clears it. Update adds input into deltaInput, with yaw in x and pitch or roll in
 * y, builds toRotation from it, and eases the element's rotation and scale toward the targets
 * every frame. While the loader object is active, held input is thrown away.
 */
using UnityEngine;

public class Menu3DElementInputRotate : MonoBehaviour 
{
	/// <summary>
	/// This is the idle spin rate in degrees per second, added to yaw once resetTime passes with no
	/// press.
	/// </summary>
	private const float ROTATION_SPEED = 20f;
	public float resetTime = 3f;
	public float speed = 3f;
	public Transform element;
	public GameObject loader;
	public float limitY = 45f;
	public bool allowScale;
	private tk2dUITouch touchTk;
	/// <summary>
	/// A value of -1 means nothing is pressed, and all drag and pinch handling is skipped.
	/// </summary>
	private int fingerId;
	private tk2dUIItem button;
	private tk2dCamera guicamera;
	private Vector2 deltaInput;
	[HideInInspector]
	public float deltaScale;
	public Quaternion toRotation;
	private float lastTouchTime;
	[HideInInspector]
	public Vector3 scaleVelo;
	private float oldScaleTouchDistance;
	public bool forZAxis;
	public bool forHelmet;
	/// <summary>
	/// This is set while input is recent, so the first idle frame zeroes the tilt once before the
	/// spin starts.
	/// </summary>
	private bool m_DeltaReset;

	// Use this for initialization
	void Start () 
	{
		button = GetComponent<tk2dUIItem>();
		button.OnDownUIItem += OnDown;
		button.OnUpUIItem += OnUp;
		guicamera = tk2dCamera.Instance;
		fingerId = -1;
		toRotation = element.rotation;
		deltaInput = Vector2.zero;
		lastTouchTime = Time.time;
		deltaScale = 1f;
		oldScaleTouchDistance = 0;
	}

	void OnDown(tk2dUIItem item)
	{
		touchTk = item.Touch;
		fingerId = touchTk.fingerId;
	}

	void OnUp(tk2dUIItem item)
	{
		fingerId = -1;
		// The pinch ends with the touch, so the next one sets its own baseline.
		oldScaleTouchDistance = 0;
	}

	public void ResetDeltaInput()
	{
		deltaInput = Vector2.zero;
	}

	void Update()
	{
		if ( fingerId != -1 )
		{
			Vector2 sensitivity = Vector2.zero;
            if (SniperArena.inputType == SniperArena.InputType.mouse)
            {
				// With mouse input the sensitivity is fixed, giving 25/8 = 3.125 yaw degrees and
				// 25/16 = 1.5625 tilt degrees per axis unit.
				sensitivity.x = 25;
				sensitivity.y = 25;
                deltaInput.x -= Input.GetAxis("Mouse X") * (sensitivity.x / 8f);

				if(!forZAxis){ 
					// This tests the quaternion's y component, not an angle. For a mostly yaw
					// rotation, |y| of 0.71 or more means the element is turned past about 90
					// degrees, and then the sign of vertical drag is inverted.
					if(Mathf.Abs (toRotation.y) >= 0.71f && Mathf.Abs (toRotation.y) <= 1f){
						deltaInput.y -= Input.GetAxis("Mouse Y") * (sensitivity.y / 16f);
					}else{
						deltaInput.y += Input.GetAxis("Mouse Y") * (sensitivity.y / 16f);
					}
				}else{
					if(forHelmet){
						deltaInput.y += Input.GetAxis("Mouse Y") * (sensitivity.y / 16f);
					}else{
						// In roll mode without the helmet option, the sign of vertical drag also
						// depends on which half of the screen the pointer is on.
						if( Input.mousePosition.x <= Screen.width/2f ){
							if(Mathf.Abs (toRotation.y) >= 0.71f && Mathf.Abs (toRotation.y) <= 1f){
								deltaInput.y += Input.GetAxis("Mouse Y") * (sensitivity.y / 16f);
							}else{
								deltaInput.y -= Input.GetAxis("Mouse Y") * (sensitivity.y / 16f);
							}
						}else{
							if(Mathf.Abs (toRotation.y) >= 0.71f && Mathf.Abs (toRotation.y) <= 1f){
								deltaInput.y -= Input.GetAxis("Mouse Y") * (sensitivity.y / 16f);
							}else{
								deltaInput.y += Input.GetAxis("Mouse Y") * (sensitivity.y / 16f);	
							}
						}
					}
				}
            }
            if (SniperArena.inputType == SniperArena.InputType.touch)
            {
                if (Input.touchCount == 1)
                {
                    oldScaleTouchDistance = 0;
                    foreach (Touch t in Input.touches)
                    {
                        if (t.fingerId == fingerId)
                        {
                            Vector2 ld = Vector2.zero;
                            // The touch delta is rescaled from the touch's own time span to this
                            // frame's duration. When the touch's deltaTime is zero, the raw delta
                            // is used and no division happens.
                            if (t.deltaTime != 0)
                            {
                                ld = new Vector2(t.deltaPosition.x * (Time.deltaTime / t.deltaTime), t.deltaPosition.y * (Time.deltaTime / t.deltaTime));
                            }
                            else
                            {
                                ld = t.deltaPosition;
                            }
							// At a 2048x1536 target resolution both values equal 1, and they grow
							// as the target resolution gets smaller.
							sensitivity.x = 1 + (1 - (guicamera.TargetResolution.x * 100 / 2048 / 100));
							sensitivity.y = 1 + (1 - (guicamera.TargetResolution.y * 100 / 1536 / 100));
                            deltaInput.x -= ld.x * (sensitivity.x / 8f);

							if(!forZAxis){ 
								if(Mathf.Abs (toRotation.y) >= 0.71f && Mathf.Abs (toRotation.y) <= 1f){
									deltaInput.y -= ld.y * (sensitivity.y / 16f);
								}else{
									deltaInput.y += ld.y * (sensitivity.y / 16f);
								}
							}else{
								if(forHelmet){
									deltaInput.y += ld.y * (sensitivity.y / 16f);
								}else{ 
									if( t.position.x <= Screen.width/2f ){
										if(Mathf.Abs (toRotation.y) >= 0.71f && Mathf.Abs (toRotation.y) <= 1f){
											deltaInput.y += ld.y * (sensitivity.y / 16f);
										}else{
											deltaInput.y -= ld.y * (sensitivity.y / 16f);
										}
									}else{
										if(Mathf.Abs (toRotation.y) >= 0.71f && Mathf.Abs (toRotation.y) <= 1f){
											deltaInput.y -= ld.y * (sensitivity.y / 16f);
										}else{
											deltaInput.y += ld.y * (sensitivity.y / 16f);
										}
									}
								}
							}
                        }
                    }
                }
                else if (Input.touchCount == 2)
                {
                    if (allowScale)
                    {
                        Touch touchZero = Input.GetTouch(0);
                        Touch touchOne = Input.GetTouch(1);

                        float newTouchDistance = Vector2.Distance(touchZero.position, touchOne.position);

                        // The first frame of a pinch only records the baseline distance, so the
                        // scale does not change on that frame.
                        if (oldScaleTouchDistance == 0)
                            oldScaleTouchDistance = newTouchDistance;

                        // The scale moves 0.1 per frame in the pinch direction. It shrinks down to
                        // 1 and grows up to 3.
                        if (oldScaleTouchDistance - newTouchDistance > 0)
                            if ((deltaScale - 0.1f) >= 1f)
                                deltaScale -= 0.1f;
                        if (oldScaleTouchDistance - newTouchDistance < 0)
                            if ((deltaScale + 0.1f) <= 3f)
                                deltaScale += 0.1f;
                        oldScaleTouchDistance = newTouchDistance;
                    }
                }
            }
			// This is refreshed on every frame the press is held, so the idle timer counts from
			// release.
			lastTouchTime = Time.time;
			if ( loader.activeSelf )
				deltaInput = Vector2.zero;
		}
        if (allowScale && SniperArena.inputType == SniperArena.InputType.mouse)
        {
            // The scale grows by the wheel value the check tested, so it stays within 1 to 3.
            if ((deltaScale + Input.GetAxis("Mouse ScrollWheel")) >= 1f && (deltaScale + Input.GetAxis("Mouse ScrollWheel")) <= 3f)
                deltaScale += Input.GetAxis("Mouse ScrollWheel");
        }
		// Each frame of idle spin adds 20 times deltaTime to yaw, which is about 0.67 degrees per
		// frame at 30 frames per second.
		if( Time.time - lastTouchTime >= resetTime)
		{
			if( m_DeltaReset )
			{
				deltaInput.y = 0;
				m_DeltaReset = false;
			}
			else
				deltaInput.x += Time.deltaTime*ROTATION_SPEED;
		}
		else
		{
			m_DeltaReset = true;
		}

		// Tilt is limited to within limitY of zero, so the default value of 45 allows -45 to 45
		// degrees.
		deltaInput.y = Mathf.Clamp(deltaInput.y, -limitY, limitY);
		// A yaw of 360 and a yaw of -360 give the same orientation, so this wrap keeps x bounded
		// without changing the target rotation.
		if (deltaInput.x > 360) deltaInput.x=-360; if (deltaInput.x < -360) deltaInput.x=360;
		if( forZAxis )	
			toRotation = Quaternion.Euler(0, deltaInput.x, deltaInput.y);
		else
			toRotation = Quaternion.Euler(deltaInput.y, deltaInput.x, 0);
		// With speed 3 at 30 frames per second, the rotation moves about a tenth of the remaining
		// gap toward the target each frame.
		element.localRotation = Quaternion.Lerp(element.localRotation,toRotation,Time.deltaTime * speed);
		if( allowScale )
			element.localScale = Vector3.SmoothDamp(element.localScale,new Vector3(deltaScale,deltaScale,deltaScale),ref scaleVelo,speed * Time.deltaTime);
	}
}
