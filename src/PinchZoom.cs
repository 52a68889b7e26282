/*
 * Moves the object holding the camera from touch input: two fingers zoom along z, and any number
 * of fingers pan by the shift of their average position. It also tracks whether the current touch
 * is still a tap, which LocationCube checks before acting on a release. Positions are first mapped
 * to a centred space where the shorter screen side is one unit.
 */
using UnityEngine;

public class PinchZoom : MonoBehaviour
{
    public float perspectiveZoomSpeed = 0.5f;        // The rate of change of the field of view in perspective mode.
    public float orthoZoomSpeed = 0.5f;        // The rate of change of the orthographic size in orthographic mode.

    private Vector2 _touchZeroPrevPos;
    private Vector2 _touchOnePrevPos;
    private int _prevTouchCount;
    private Vector2 _prevEpicentre;
    private Vector2 _moveStart;
    /// <summary>
    /// True while the touch counts as a tap. It is set by lifting all fingers or starting a single
    /// touch, and cleared by a second finger or a move of more than 0.01 units.
    /// </summary>
    private bool _moveCanBreak;



    public bool IfMoveCanBreak()
    {
        return _moveCanBreak;
    }

    private Vector2 ScreenSpaceToNewSpace(Vector2 ss)
    {
        // On 1920x1080, (1500, 540) becomes (540, 0) / 1080 = (0.5, 0), so thresholds do not
        // depend on resolution.
        ss.x = ss.x - Screen.width / 2f;
        ss.y = ss.y - Screen.height / 2f;

        float unit = Mathf.Min(Screen.width, Screen.height);
        ss.x /= unit;
        ss.y /= unit;
        return ss;
    }
    void Update()
    {
        if(Input.touchCount == 0)
        {
            _moveCanBreak = true;
        }
        else if (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Began)
        {
            _moveCanBreak = true;
            _moveStart = ScreenSpaceToNewSpace(Input.GetTouch(0).position);
        }
        else if (Input.touchCount > 1)
        {
            _moveCanBreak = false;
        }
        else
        {
            Vector2 current = ScreenSpaceToNewSpace(Input.GetTouch(0).position);
            Vector2 moveDiff = current - _moveStart;
            if (moveDiff.magnitude > 0.01f)
            {
                _moveCanBreak = false;
            }
        }


        if (Input.touchCount >= 2)
        {
            // Store both touches.
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            Vector2 touchZeroScreenSpacePos = ScreenSpaceToNewSpace(touchZero.position);
            Vector2 touchOneScreenSpacePos = ScreenSpaceToNewSpace(touchOne.position);

            Vector2 touchZeroPrevPos = ScreenSpaceToNewSpace(touchZero.position - touchZero.deltaPosition);
            Vector2 touchOnePrevPos = ScreenSpaceToNewSpace(touchOne.position - touchOne.deltaPosition);

            float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            float touchDeltaMag = (touchZeroScreenSpacePos - touchOneScreenSpacePos).magnitude;

            // Find the difference in the distances between each frame.
            float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

            Debug.Log(deltaMagnitudeDiff);
            Vector3 newPos = transform.position;
            // Positive when the fingers move together. Scaling by -z keeps zoom proportional to
            // distance: at z = -10 a change of 0.05 gives -0.05 * 2 * 10 = -1, moving z to -11,
            // away from the scene. The clamp keeps z between -50 and -0.01.
            newPos.z += -deltaMagnitudeDiff * 2.0f*-transform.position.z;
            newPos.z = Mathf.Clamp(newPos.z, -50.0f, -0.01f);
            transform.position = newPos;
        }

        if (Input.touchCount == 0)
        {
            _prevTouchCount = 0;
            return;
        }

        Vector2 epicentrePos = Vector2.zero;
        for (int i = 0; i < Input.touchCount; i++)
        {
            epicentrePos += Input.GetTouch(i).position;
        }
        epicentrePos /= Input.touchCount;
        epicentrePos = ScreenSpaceToNewSpace(epicentrePos);

        // Panning only when the touch count matches the last frame avoids a jump when a finger is
        // added or lifted. Subtracting the move, scaled by distance, makes the view follow the
        // fingers.
        if (Input.touchCount == _prevTouchCount)
        {
            Vector2 epicentreMove = epicentrePos - _prevEpicentre;

            Vector3 newPos = transform.position;
            newPos.x -= epicentreMove.x * 0.75f* -transform.position.z;
            newPos.y -= epicentreMove.y * 0.75f * -transform.position.z;
            transform.position = newPos;
        }

        _prevTouchCount = Input.touchCount;
        _prevEpicentre = epicentrePos;
    }
}
