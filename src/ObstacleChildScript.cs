/*
 * One trigger area of an obstacle: it forwards trigger enter and exit events to its parent
 * ObstacleRootScript and, in the scene view, draws gizmo jump curves from the ground under the
 * relevant edge plus a wire box for its collider. failJump marks areas that count as failed jumps;
 * the root collects them and the gizmos draw them in red.
 */
using UnityEngine;

public class ObstacleChildScript : MonoBehaviour
{
    public MonsterJumpComponent jumpPrefab;

    [HideInInspector]
    public ObstacleRootScript obstacleParent;

    public bool failJump = false;

    public int jumpType = 0;
    public float length;

    void OnTriggerEnter(Collider other)
    {
        obstacleParent.ProcessEnterTrigger(this, other);
    }

    void OnTriggerExit(Collider other)
    {
        obstacleParent.ProcessExitTrigger(this, other);

    }

    // Use this for initialization
    void Start()
    {
        if (obstacleParent == null)
        {
            obstacleParent = transform.parent.GetComponent<ObstacleRootScript>();
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnDrawGizmos()
    {

        RaycastHit rayhit;
        rayhit = new RaycastHit();

        if (jumpPrefab != null)
        {
            // if parent is null, try to fetch it
            if (obstacleParent == null)
            {
                obstacleParent = transform.parent.GetComponent<ObstacleRootScript>();
            }

            bool rayCastHit = false;
            Vector3 rayCastPoint = Vector3.zero;

            Gizmos.color = Color.green;

            // When the root jumps from its end area, every child with a jump prefab draws the
            // curve from the ground below the end area's rear edge, not from its own position; an
            // end area centered at z 40 and 6 deep starts the curve from z 37.
            if (obstacleParent && obstacleParent.jumpOnEnd && obstacleParent.endArea)
            {
                if (failJump)
                {
                    Gizmos.color = Color.red;
                }

                float offset = obstacleParent.endArea.collider.bounds.size.z * 0.5f;
                Vector3 finalpos = obstacleParent.endArea.transform.position;
                finalpos.z = finalpos.z - offset;

                if (MonsterUtility.RayCastTerrainGround(finalpos, 100, ref rayhit))
                {
                    rayCastHit = true;
                    rayCastPoint = rayhit.point;
                }

                if (rayCastHit)
                {
                    jumpPrefab.RenderCurve(rayCastPoint, transform.forward, failJump);
                }
            }
            else if (!failJump)
            {
                if (MonsterUtility.RayCastTerrainGround(transform.position, 100, ref rayhit))
                {
                    rayCastHit = true;
                    rayCastPoint = rayhit.point;
                }

                if (rayCastHit)
                {
                    jumpPrefab.RenderCurve(rayCastPoint, transform.forward, failJump);
                }
            }
            else
            {
                Gizmos.color = Color.red;

                // Fail areas draw two curves, one from each end of the collider along the forward
                // axis, using half the depth of its world bounds.
                float size = collider.bounds.extents.z;

                if (MonsterUtility.RayCastTerrainGround(transform.position - transform.forward * size, 100, ref rayhit))
                {
                    rayCastHit = true;
                    rayCastPoint = rayhit.point;
                }
                                
                if (rayCastHit)
                {
                    jumpPrefab.RenderCurve(rayCastPoint, transform.forward, failJump);
                }

                if (MonsterUtility.RayCastTerrainGround(transform.position + transform.forward * size, 100, ref rayhit))
                {
                    rayCastHit = true;
                    rayCastPoint = rayhit.point;
                }

                if (rayCastHit)
                {
                    jumpPrefab.RenderCurve(rayCastPoint, transform.forward, failJump);
                }

            }
        }


        if (collider)
        {
            // Draws the collider's world bounds size centered on the transform, whatever the jump
            // settings.
            Gizmos.DrawWireCube(transform.position, collider.bounds.size);
        }
    }
}
