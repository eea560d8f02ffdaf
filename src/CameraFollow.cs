/*
 * Moves this camera toward a side-on view of Target every LateUpdate, and first places Target at a
 * weighted point between Target1 and Target2. The desired pose sits Distance along Target's right
 * axis, raised by Height and shifted by CameraOffset in Target's local axes. Position and rotation
 * ease toward that pose at MoveSpeed and TurnSpeed. SetToTarget or Activate makes the next
 * LateUpdate snap there instead. With DebugEnabled, touch or mouse drags edit Height or
 * CameraOffset, and UpdateZoomInput turns a two-finger pinch into changes of Distance.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour {
    public GameObject Target;
    public GameObject Target1;
    public GameObject Target2;
    public float Distance = 10.0f;
    public float Height = 1.5f;
    public Vector3 TargetOffset = new Vector3(0,0,0);
    public Vector3 CameraOffset = new Vector3(0,0,0);
    public float MoveSpeed = 1.0f;
    public float TurnSpeed = 1.0f;
    public float ZoomFactor = 1.0f;
    /// <summary>
    /// Last touch or mouse position, kept between frames so each drag step is measured from the
    /// previous frame.
    /// </summary>
    private Vector2 previoustouch = new Vector2(0, 0); 
    private GameObject DebugTargetSphere;
    public Vector3 AngleAdd = new Vector3(0,0,0);
    public bool DebugEnabled;
    public int DebugMoveMode;
	public float rotate;
	private bool setToTarget;
	public bool test;
    //0: Height
    //otherwise: Position
    void Start() {
        DebugTargetSphere = GameObject.CreatePrimitive(PrimitiveType.Sphere);
        DebugTargetSphere.collider.enabled = false;
    }

    void UpdateDebug() {
        if (DebugEnabled) {
            if (Input.touchCount > 0)
            {
                // This local hides the MoveSpeed field, so drags use a fixed scale: a 100 pixel
                // drag changes the value by 1 unit.
                float MoveSpeed = 0.01f;
                Vector2 touchPos = Input.GetTouch(0).position;
                // On the first frame of a touch, only the reference point is recorded, so the
                // camera doesn't jump by the distance from the last touch.
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    previoustouch = touchPos;
                }
                else
                {
                    Vector2 delta = touchPos - previoustouch;
                    delta = delta * MoveSpeed;
                    // DebugMoveMode 0 drags Height with vertical motion, and any other value drags
                    // CameraOffset in x and y.
                    if (DebugMoveMode == 0)
                    {
                        Height += delta.y;
                    }
                    else
                    {
                        CameraOffset.x += delta.x;
                        CameraOffset.y += delta.y;
                    }
                    previoustouch = touchPos;
                }
            }
            else if (Input.mousePresent)
            {
                float MoveSpeed = 0.01f;
                // The press frame only records the start point, and movement is applied only while
                // the button stays held.
                if (Input.GetMouseButtonDown(0))
                {
                    previoustouch = Input.mousePosition;
                }
                else if (Input.GetMouseButton(0))
                {
                    // Input.mousePosition is a Vector3, and this assignment drops its z so the
                    // maths matches the touch path.
                    Vector2 touchPos = Input.mousePosition;
                    Vector2 delta = touchPos - previoustouch;
                    delta = delta * MoveSpeed;
                    if (DebugMoveMode == 0)
                    {
                        Height += delta.y;
                    }
                    else
                    {
                        CameraOffset.x += delta.x;
                        CameraOffset.y += delta.y;
                    }
                    previoustouch = touchPos;
                }
            }
        }
    }
   
    private bool bZooming = false;
    private Vector2 ZoomPos1, ZoomPos2;
   
    void UpdateZoomInput()
    {
        if (Input.touchCount == 2)
        {
            // The first frame with two touches only records both finger positions, so the next
            // frame has a baseline to compare against.
            if (!bZooming)
            {
                bZooming = true;
                ZoomPos1 = Input.GetTouch(0).position;
                ZoomPos2 = Input.GetTouch(1).position;
            }
            else
            {
                Vector2 touch1 = Input.GetTouch(0).position;
                Vector2 touch2 = Input.GetTouch(1).position;
                float OldDistance = Vector2.Distance(ZoomPos1, ZoomPos2);
                float CurrentDistance = Vector2.Distance(touch1, touch2);
                // The value is negative when the fingers spread apart, which increases Distance.
                // For example, old 200 and current 220 give -20, so Distance grows by 20 *
                // ZoomFactor * deltaTime.
                float dist = OldDistance - CurrentDistance;

                Distance += -dist * ZoomFactor * Time.deltaTime;
                ZoomPos1 = touch1;
                ZoomPos2 = touch2;
            }
        }
        else
        {
            // Leaving two-touch mode clears the flag, so the next pinch starts from new baselines.
            bZooming = false;
        }
    }
	
	public void SetToTarget(){
	
		// Only a flag is set here, and it is consumed and cleared by the next LateUpdate, which
		// snaps instead of easing.
		setToTarget = true;

		
	}
	
	public void Activate(){
		this.gameObject.SetActive(true);

		SetToTarget();
		// LateUpdate is called directly so the snap to the target pose happens as soon as the
		// camera is activated.
		LateUpdate();


		
	}
	
	public void Deactivate(){
		this.gameObject.SetActive(false);
	}
    
    void LateUpdate()
    {
        // Without Target1, the target is placed at (1,1,1).
        Vector3 messyTargetPos = new Vector3(1.0f,1.0f,1.0f);
        if(Target1 != null){
            // X and z are the midpoint of the two targets, and y weighs Target1 seven times as
            // much: with y values 8 and 0, (56 + 0) * 0.125 = 7.
            messyTargetPos = new Vector3((Target1.transform.position.x + Target2.transform.position.x)*0.5f, (Target1.transform.position.y*7.0f + Target2.transform.position.y)*0.125f, (Target1.transform.position.z + Target2.transform.position.z)*0.5f);
        }
        
        Target.transform.position = messyTargetPos;
        
        if (Target != null) {
            Vector3 targetPos = new Vector3();
            targetPos = Target.transform.position;
            Vector3 forward = Target.transform.forward;
            // The forward vector is flattened and renormalised, so TargetOffset.z moves along the
            // ground however far Target pitches.
            forward.y = 0.0f;
            forward.Normalize();
            targetPos = targetPos + forward * TargetOffset.z;
            targetPos = targetPos + Vector3.up * TargetOffset.y;
            targetPos = targetPos + Target.transform.right * TargetOffset.x;
            
            Vector3 pos = targetPos;
            // The camera sits along Target's right axis, which gives a side view. A negative
            // Distance puts it on the left side.
            pos = pos + Target.transform.right * Distance;
            pos.y = pos.y + Height;
            // TransformDirection turns CameraOffset from Target's local axes into world space, so
            // the offset turns with Target.
            pos = pos + Target.transform.TransformDirection(CameraOffset);
            
            
            Quaternion quatRot;
            
            // When snapping, the look direction is taken from the destination, because the current
            // position is about to be replaced.
            if(setToTarget){
				quatRot = Quaternion.LookRotation(targetPos - pos);

			} else {
				quatRot = Quaternion.LookRotation(targetPos - this.transform.position);

			}
            
            Quaternion angleAdder = Quaternion.Euler(AngleAdd);
            // AngleAdd is multiplied on the left, so it is applied as an extra rotation about
            // world axes after the look rotation.
            quatRot = angleAdder * quatRot;
            // A Lerp by deltaTime * MoveSpeed each frame gives an exponential approach. Once that
            // factor reaches 1, the camera lands on pos at once, because Lerp clamps.
            this.transform.position = Vector3.Lerp(this.transform.position, pos, Time.deltaTime * MoveSpeed);            
            this.transform.rotation = Quaternion.Slerp(this.transform.rotation, quatRot, Time.deltaTime * TurnSpeed);
            
			if(setToTarget){
				// This overwrites the eased values from the lines above, so a snap frame ends
				// exactly on the target pose.
				this.transform.position = pos;
				this.transform.rotation = quatRot;
				setToTarget = false;
			}

            if (DebugEnabled) {
                Debug.DrawLine(Target.transform.position, targetPos, Color.red);
                DebugTargetSphere.transform.position = targetPos;
                DebugTargetSphere.SetActive(true);
            }
            else if (DebugTargetSphere) {
                DebugTargetSphere.SetActive(false);
            }

        }

        // The debug edits run after this frame's placement, so they take effect on the next frame.
        UpdateDebug();
    }
	    
    
    
}
