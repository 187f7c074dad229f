using System;
using UnityEngine;

/// <summary>
/// Sails from path[0] to the last point and back again, waiting 2 seconds at each end. path needs
/// at least two points.
/// </summary>
public class WorldMapShip : MonoBehaviour
{
    public int typeIndex;
    
    public Vector2[] path;

    private Transform shipTransform;
    private int pointIndex;

    private bool returning;

    private DateTime atPortDate;
    private bool atPort;

    private Trail trail;

    //===
    public void Start()
    {
        // Loads a prefab named "WorldMapShip" plus typeIndex, e.g. "WorldMapShip2", at the first
        // point.
        GameObject shipObject = (GameObject)GameObject.Instantiate(Resources.Load("WorldMapShip" + typeIndex), path[0], Quaternion.identity);
        shipObject.GetComponent<SpriteRenderer>().sortingOrder = 2;
        shipTransform = shipObject.transform;
        shipTransform.parent = transform;

        GameObject trailObject = (GameObject)GameObject.Instantiate(Resources.Load("Trail"), Vector3.zero, Quaternion.identity);
        trail = trailObject.GetComponent<Trail>();
        trail.Init("WorldMapShipTrail", 0.8f, new Vector2(0.0f, -10.0f), 3.5f);

        // Starts docked, so the first departure waits 2 seconds.
        atPort = true;
        atPortDate = DateTime.Now;
    }

    private void Update()
    {
        // if at port
        if (atPort)
        {
            // The wait uses wall-clock DateTime, so Time.timeScale does not affect it.
            if ((DateTime.Now - atPortDate).TotalSeconds < 2.0f)
            {
                return;
            }
            else
            {
                atPort = false;
            }
        }

        // travelling
        Vector2 destination = path[returning ? (pointIndex - 1) : (pointIndex + 1)];

        // At 10 units per second and 60 fps, one step is about 0.17 units, inside the 0.5 catch
        // radius.
        if (((Vector2)shipTransform.position - destination).magnitude < 0.5f)
        {
            // if point is near, target next point
            if (returning)
            {
                pointIndex--;
            }
            else
            {
                pointIndex++;
            }

            // Snaps exactly onto the waypoint so drift doesn't build up.
            shipTransform.position = path[pointIndex];

            // if at the end or the beginning, go back
            if ((returning && pointIndex == 0) || (!returning && pointIndex == path.Length - 1))
            {
                // Reverses at either end and docks again.
                returning = !returning;

                atPort = true;
                atPortDate = DateTime.Now;
            }
        }
        else
        {
            Vector2 position = path[pointIndex];
            Vector2 direction = destination - position;
            // Heading is from the last waypoint to the next, not from the ship, at a constant 10
            // units per second; a long frame stops on the waypoint instead of passing it.
            direction = direction.normalized * Mathf.Min(10.0f * Time.deltaTime, (destination - (Vector2)shipTransform.position).magnitude);
            shipTransform.position = (Vector2)shipTransform.position + direction;

            // flip sprite
            shipTransform.localScale = new Vector3(shipTransform.position.x > destination.x ? 1.0f : -1.0f, shipTransform.localScale.y, shipTransform.localScale.z);

            // trail
            trail.UpdateTrail(shipTransform.position, direction);
        }
    }
}
