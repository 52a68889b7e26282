/*
 * Repositions this object from a two-finger touch gesture by crossing lines drawn through each
 * finger's starting world point. Update records each touch's start, keyed by finger id, as the
 * touch begins. Once two or more touches are down, it turns the first two into current world
 * points and passes them with their ids to PinchZoomPoints. That method solves the geometry first
 * in the x–z plane and then in the y–z plane, using RotateVector and
 * GetIntersectionPointCoordinates. It moves the transform only when both solutions exist.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PinchZoom1D : MonoBehaviour
{
    /// <summary>
    /// Keyed by Touch.fingerId; an entry is written when a touch begins, overwritten when the same
    /// id begins again, and never removed here.
    /// </summary>
    public Dictionary<int, Vector2> _touchStartScreenPoints;
    /// <summary>
    /// World point of each finger at its start, which PinchZoomPoints reads as that finger's fixed
    /// anchor.
    /// </summary>
    public Dictionary<int, Vector3> _touchStartWorldPoints;

    void Start()
    {
        _touchStartScreenPoints = new Dictionary<int, Vector2>();
        _touchStartWorldPoints = new Dictionary<int, Vector3>();
    }

    // Update is called once per frame
    void Update()
    {
        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch touch = Input.GetTouch(i);

            if (touch.phase == TouchPhase.Began)
            {
                _touchStartScreenPoints[touch.fingerId] = touch.position;
                // Using minus the camera's z as the depth places the point on the plane z = 0 when
                // the camera sits on the negative z side looking along +z; for example, camera z =
                // -10 gives depth 10.
                Vector3 touchPosition = new Vector3(touch.position.x, touch.position.y, -Camera.main.transform.position.z);
                _touchStartWorldPoints[touch.fingerId] = Camera.main.ScreenToWorldPoint(touchPosition);
            }
        }
        // Starts are recorded above this block, so a finger that begins in this frame already has
        // its anchor when it is looked up. Only the first two touches take part.
        if (Input.touchCount >= 2)
        {
            Touch touch0 = Input.GetTouch(0);
            Touch touch1 = Input.GetTouch(1);

            Vector3 touchPosition0 = new Vector3(touch0.position.x, touch0.position.y, -Camera.main.transform.position.z);
            Vector3 touchPosition1 = new Vector3(touch1.position.x, touch1.position.y, -Camera.main.transform.position.z);

            Vector3 worldpoint1 = Camera.main.ScreenToWorldPoint(touchPosition0);
            Vector3 worldpoint2 = Camera.main.ScreenToWorldPoint(touchPosition1);

            PinchZoomPoints(touch0.fingerId, worldpoint1, touch1.fingerId, worldpoint2);
        }
    }

    private void PinchZoomPoints(int start1, Vector3 worldpoint1, int start2, Vector3 worldpoint2)
    {
        Vector3 cameraPosition = Camera.main.transform.position;
        // Both ids must have been recorded as beginning by Update; the dictionary indexer throws
        // KeyNotFoundException otherwise.
        Vector3 worldStart1 = _touchStartWorldPoints[start1];
        Vector3 worldStart2 = _touchStartWorldPoints[start2];
        // The first pass works in the x–z plane, storing z in each vector's y component.
        Vector2 p11 = new Vector2(worldStart1.x, worldStart1.z);
        Vector2 p21 = new Vector2(worldStart2.x, worldStart2.z);
        Vector2 p12 = new Vector2(worldpoint1.x, worldpoint1.z);
        Vector2 p22 = new Vector2(worldpoint2.x, worldpoint2.z);
        Vector2 cameraPosition1 = new Vector2(cameraPosition.x, cameraPosition.z);

        // Slope from the camera to the current point in this plane, with camera z as the drop:
        // camera (0, -10) and point x = 5 give 10 / 5 = 2, and Atan(2) ≈ 1.107 rad. With a nonzero
        // camera z, an x equal to the camera's gives infinity, and Atan returns ±π/2.
        float slope1 = -cameraPosition1.y / (p12.x - cameraPosition1.x);
        float slope2 = -cameraPosition1.y / (p22.x - cameraPosition1.x);

        float angleToRotate1 = Mathf.Atan(slope1);
        float angleToRotate2 = Mathf.Atan(slope2);
        Debug.Log(angleToRotate1);
        Debug.Log(angleToRotate2);
        bool foundPoint1 = false;
        // Each line runs through a finger's start point in the direction of that finger's current
        // ray angle, since rotating (1, 0) by an angle gives (cos, sin); the crossing supplies the
        // new x and z.
        Vector2 intersectPoint1 = GetIntersectionPointCoordinates(p11, p11 + RotateVector(Vector2.right, angleToRotate1), p21, p21 + RotateVector(Vector2.right, angleToRotate2), out foundPoint1);
        if (!foundPoint1)
        {
            return;
        }

        // The second pass repeats the same steps in the y–z plane to get y.
        Vector2 p11e = new Vector2(worldStart1.y, worldStart1.z);
        Vector2 p21e = new Vector2(worldStart2.y, worldStart2.z);
        Vector2 p12e = new Vector2(worldpoint1.y, worldpoint1.z);
        Vector2 p22e = new Vector2(worldpoint2.y, worldpoint2.z);
        Vector2 cameraPosition1e = new Vector2(cameraPosition.y, cameraPosition.z);


        float slope1e = -cameraPosition1e.y / (p12e.x - cameraPosition1e.x);
        float slope2e = -cameraPosition1e.y / (p22e.x - cameraPosition1e.x);

        float angleToRotate1e = Mathf.Atan(slope1e);
        float angleToRotate2e = Mathf.Atan(slope2e);
        Debug.Log(angleToRotate1e);
        Debug.Log(angleToRotate2e);

        bool foundPoint1e = false;
        Vector2 intersectPoint1e = GetIntersectionPointCoordinates(p11e, p11e + RotateVector(Vector2.right, angleToRotate1e), p21e, p21e + RotateVector(Vector2.right, angleToRotate2e), out foundPoint1e);
        if (!foundPoint1e)
        {
            return;
        }
        Vector3 newPosition = transform.position;
        newPosition.x = intersectPoint1.x;
        newPosition.y = intersectPoint1e.x;
        // Each pass yields its own z; the smaller is kept.
        newPosition.z = Mathf.Min(intersectPoint1.y, intersectPoint1e.y);

        transform.position = newPosition;
    }

    /// <summary>
    /// Counterclockwise rotation by delta radians; for example, (1, 0) rotated by π/2 gives about
    /// (0, 1).
    /// </summary>
    public Vector2 RotateVector(Vector2 v, float delta)
    {
        return new Vector2(
            v.x * Mathf.Cos(delta) - v.y * Mathf.Sin(delta),
            v.x * Mathf.Sin(delta) + v.y * Mathf.Cos(delta)
        );
    }

    /// <summary>
    /// Intersects the infinite line through A1 and A2 with the one through B1 and B2, reporting
    /// through found whether they meet.
    /// </summary>
    public Vector2 GetIntersectionPointCoordinates(Vector2 A1, Vector2 A2, Vector2 B1, Vector2 B2, out bool found)
    {
        // 2D cross product of the two directions; zero means the lines are parallel or a direction
        // has zero length.
        float tmp = (B2.x - B1.x) * (A2.y - A1.y) - (B2.y - B1.y) * (A2.x - A1.x);

        if (tmp == 0)
        {
            // No solution!
            found = false;
            return Vector2.zero;
        }

        // mu is the position along B's line, 0 at B1 and 1 at B2; for example, A (0,0)-(1,1) and B
        // (0,1)-(1,0) give tmp = 2, mu = 0.5 and the point (0.5, 0.5).
        float mu = ((A1.x - B1.x) * (A2.y - A1.y) - (A1.y - B1.y) * (A2.x - A1.x)) / tmp;
        found = true;
        return new Vector2(
            B1.x + (B2.x - B1.x) * mu,
            B1.y + (B2.y - B1.y) * mu
        );
    }

}
