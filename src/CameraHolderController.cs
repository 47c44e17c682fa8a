/*
 * Spins this object about its vertical axis from a one-finger horizontal drag while
 * canRotateHolder is set. Update polls the touch every frame. A drag more than 50 pixels
 * horizontally from its origin rotates the object by that offset, and while the finger rests the
 * spin continues in the last direction. The first instance whose Start runs becomes the static
 * instance.
 */
using UnityEngine;

public class CameraHolderController : MonoBehaviour {

    private Vector2 startPosition = Vector2.zero;
    private Vector2 currentPosition;
    private Vector3 currVelocity;
    private int direction;
    private Vector2 stationaryPosition;
    public static CameraHolderController instance;

    public bool canRotateHolder;
    // Use this for initialization
    void Start () {
        if (instance == null) {
            instance = this;	
        }
	}
	
	// Update is called once per frame
	public void Update () {
		GetInput();
	}

    public void GetInput()
    {
        if (!canRotateHolder) return;
        // Only single-touch input is handled.
        if (Input.touchCount == 1)
        {
            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Began)
            {
                
                // A new touch resets both the drag origin and the last resting point.
                stationaryPosition = startPosition = touch.position;
                direction = 0;
            }

            if (touch.phase == TouchPhase.Moved)
            {
                // This is the offset from the drag origin, not the per-frame delta, so speed grows
                // with drag distance until Rotate clamps it.
                currVelocity = touch.position - startPosition;
                if (Mathf.Abs(currVelocity.x) > 50)
                {
                    Rotate(currVelocity.x);

                    if (currVelocity.x >= 0)
                    {
                        direction = 1;
                    }
                    else
                    {
                        direction = -1;
                    }
                }

                // Dragging more than 20 pixels back past the last resting point moves the drag
                // origin to that point and clears the direction, so turning the finger around
                // stops the spin.
                if (direction == 1)
                {
                    if (touch.position.x < (stationaryPosition.x - 20))
                    {
                        startPosition = stationaryPosition;
                        direction = 0;
                    }
                }

                else if (direction == -1)
                {
                    if (touch.position.x > (stationaryPosition.x + 20))
                    {
                        startPosition = stationaryPosition;
                        direction = 0;
                    }
                }
            }

            if (touch.phase == TouchPhase.Stationary)
            {
                stationaryPosition = touch.position;
                // While the finger rests, currVelocity keeps its last value, so rotation continues
                // at that rate.
                if (Mathf.Abs(currVelocity.x) > 50 && direction != 0)
                {
                    Rotate(currVelocity.x);
                }
            }

            if (touch.phase == TouchPhase.Ended)
            {
                direction = 0;
            }
        }
    }

    void Rotate(float d)
    {
        //d 150 및 -150으로 회전속도 제한
        d = Mathf.Clamp(d, -150f, 150f);
        Vector3 rot = transform.rotation.eulerAngles;
        // The turn per call is d times the fixed time step, whatever the real frame time, e.g. a
        // clamped 150 turns by 150 × fixedDeltaTime degrees per frame.
        rot.y += d * Time.fixedDeltaTime;
        transform.rotation = Quaternion.Euler(rot);
    }
}
