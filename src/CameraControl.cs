/*
 * Orbits the camera around target at a given distance, using yaw x and pitch y. On desktop these
 * come from the mouse, arrow keys and keys; on mobile they come from one-finger drags and
 * two-finger pinches. An optional orbit coroutine can run at start. LateUpdate rebuilds the
 * transform only when distance, x or y has changed since the last frame, clamping distance to a
 * range set per input mode. A mouse button or a touch clears the static animating flag, which ends
 * the orbit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CameraControl : MonoBehaviour
{
    public float distance;
    Quaternion rotation;
    Vector3 position;
    float x = 0.0f;
    float y = 0.0f;
    /// <summary>
    /// prevx, prevy and prevd hold the last frame's values for change detection; prevdistance is
    /// the pinch finger spacing, where 0 means no baseline yet.
    /// </summary>
    float prevx=0.0f;
    float prevy=0.0f;
    public Transform target;
    public static bool animating;
    float prevd=0.0f;
    float prevdistance;

    public virtual void Start()
    {
        Vector3 angles = transform.eulerAngles;
        x = angles.y;
        y = angles.x;
        // Starting zoom grows with the selection level, e.g. level 2 gives 30 + 15 = 45.
        distance=30f+UISettings.selectionLevel*7.5f;
        prevd=distance;
        if (UISettings.initialAnimation)
        {
            animating=true;
            StartCoroutine(Animate());
        }
    }

    public virtual void LateUpdate()
    {
        if (!PlayIntroSound.mobile)
        {
            if(Input.GetMouseButton(0) || Input.GetMouseButton(1))
            {
                animating=false;
            }
            if (Input.GetMouseButton(1) || Input.GetKey("space"))
            {
                x -= Input.GetAxis("Mouse X") * 1f;
                y += Input.GetAxis("Mouse Y") * 1f;
            }
            if(Input.GetKey("up")) y+=1f;
            if(Input.GetKey("down")) y-=1f;
            if(Input.GetKey("left")) x+=1f;
            if(Input.GetKey("right")) x-=1f;
            // Desktop pitch is kept between 30 and 90 degrees; touch and the orbit use 45 to 90.
            y = ClampAngle(y, 30, 90);
            if(Input.GetKey("a")) distance+=1f;
            // The z key zooms in unless a cmd key is held together with it.
            if(!(Input.GetKey("left cmd") || Input.GetKey("right cmd")) || !Input.GetKey("z"))
            {
                if(Input.GetKey("z")) distance-=1f;
            }
            if(Input.GetKey("c"))
            {
                x=0f;
                y=90f;
                distance=30f+UISettings.selectionLevel*7.5f;
            }
            // The scroll step is scaled by the current distance, so zoom speed is proportional to
            // how far out the camera is.
            distance += -(Input.GetAxis("Mouse ScrollWheel")*Time.deltaTime)*Mathf.Abs(distance);
            if (distance!=prevd || x!=prevx || y!=prevy)
            {
                // The distance clamp runs only when something changed, before the new pose is
                // built.
                if (distance>60f) distance=60f;
                if (distance<20f) distance=20f;
                rotation = Quaternion.Euler(y, x, 0);
                // Places the camera distance units behind target along the rotated view direction.
                position = rotation * new Vector3(0.0f, 0.0f, -distance) + target.position;
                transform.rotation = rotation;
                transform.position = position;
            }
        }
        else
        {
            if (Input.touchCount == 0)
            {
                prevdistance=0f;
            }
            else
            {
                animating=false;
                if (Input.touchCount == 1)
                {
                    if (Input.GetTouch(0).phase == TouchPhase.Moved)
                    {
                        Vector2 deltapos=Input.GetTouch(0).deltaPosition;
                        // Drag sensitivity scales with screen width: at width 1024 each pixel
                        // turns 0.1 degrees horizontally, and half that vertically.
                        float correction=Screen.width/10240f;
                        x+=deltapos.x*correction;
                        y-=deltapos.y*correction*0.5f;
                        y=ClampAngle(y, 45, 90);
                    }
                }
                if (Input.touchCount == 2)
                {
                    if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)
                    {
                        Vector2 touchZero = Input.GetTouch(0).position;
                        Vector2 touchOne = Input.GetTouch(1).position;
                        float newPrevDistance=(touchZero-touchOne).magnitude;
                        float deltaDistance=0f;
                        // The first frame of a pinch only records a baseline; after that,
                        // spreading the fingers 50 pixels apart reduces the distance by 1.
                        if (prevdistance!=0f)
                        {
                            deltaDistance=(newPrevDistance-prevdistance);
                            distance-=deltaDistance*0.02f;
                        }
                        prevdistance=newPrevDistance;
                    }
                }
            }
            if (distance!=prevd || x!=prevx || y!=prevy)
            {
                if (distance>45f) distance=45f;
                if (distance<15f) distance=15f;
                rotation = Quaternion.Euler(y, x, 0);
                position = rotation * new Vector3(0.0f, 0.0f, -distance) + target.position;
                transform.rotation = rotation;
                transform.position = position;
            }
        }
        prevx=x;
        prevy=y;
        prevd=distance;
    }

    /// <summary>
    /// Wraps at most one turn before clamping, e.g. 370 becomes 10 and is then clamped up to 30
    /// with min 30.
    /// </summary>
    public static float ClampAngle(float angle, float min, float max)
    {
        if (angle < -360)
            angle += 360;
        if (angle > 360)
            angle -= 360;
        return Mathf.Clamp(angle, min, max);
    }

    /// <summary>
    /// Each second turns yaw by 20 degrees and lowers pitch by 2 degrees until it reaches 45.
    /// Because x changes every frame, LateUpdate repositions the camera each frame while this runs.
    /// </summary>
    public virtual IEnumerator Animate()
    {
        while (animating)
        {
            y-=Time.deltaTime*2;
            y = ClampAngle(y, 45, 90);
            x-=Time.deltaTime*20;
            yield return null;
        }
    }
}
