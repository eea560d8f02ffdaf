/*
 * Coordinates the trigger areas of one jump obstacle. Start gathers the child areas, picks the
 * farthest along z as the end area, collects fail areas, finds the win area by a tagged child,
 * links the listed stunt areas back to this jump and registers with the track UI manager. Child
 * areas forward their triggers here, and the methods turn them into obstacle enter and exit calls
 * on the monster, report jump accuracy and measure positions against the end area's rear edge.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObstacleRootScript : OBRIFEN.InputArea
{
    [HideInInspector]
    public List<ObstacleChildScript> obstacleAreas = new List<ObstacleChildScript>();

    [HideInInspector]
    public List<ObstacleChildScript> failAreas = new List<ObstacleChildScript>();

    [HideInInspector]
    public ObstacleChildScript endArea;
    [HideInInspector]
    public ObstacleChildScript winJumpArea;
    [HideInInspector]
    public float winJumpAreaSize;

    [HideInInspector]
    public MonsterTrackUIManager.Monster3DCurveVisualization uiCurve;

    [HideInInspector]
    public bool jumpOnEnd = true;
    /// <summary>
    /// Hit buffer reused by GetJumpOffPointOnGround's raycast.
    /// </summary>
    RaycastHit rayhit = default(RaycastHit);

    public List<MonsterStuntAreaRoot> linkedStuntList;

    const string jumpGizmoIcon = "Obstacle/TexJumpIcon.png";

    public override void Initialize3DVisualization()
    {
        userInterfaceElement = Singleton<MonsterTrackUIManager>.Instance.BuildJumpUIElement(this);
    }

    /// <summary>
    /// Signed z distance from pos to the end area's rear edge, its center minus half its depth:
    /// negative before it, positive past it. With the end area centered at z 50 and 4 deep, the
    /// edge is z 48 and a pos at z 47 gives -1.
    /// </summary>
    public float GetDistanceFromEndEdge(Vector3 pos)
    {
        float offset = endArea.collider.bounds.size.z * 0.5f;
        Vector3 finalpos = endArea.transform.position;
        finalpos.z = finalpos.z - offset;

        return pos.z - finalpos.z;
    }

    /// <summary>
    /// Falls back to the end area's center when the terrain raycast from the rear edge finds no
    /// ground.
    /// </summary>
    public Vector3 GetJumpOffPointOnGround()
    {
        Vector3 res = endArea.transform.position;

        float offset = endArea.collider.bounds.size.z * 0.5f;
        Vector3 finalpos = endArea.transform.position;
        finalpos.z = finalpos.z - offset;

        if (MonsterUtility.RayCastTerrainGround(finalpos, 100, ref rayhit))
        {
            res = rayhit.point;
        }

        return res;
    }

    public bool isPlayerInJumpArea()
    {
        MonsterMain mm = Singleton<RaceManager>.Instance.GetPlayerRacer();

        if (mm && mm.monsterCollision.currentObstacleChild == winJumpArea)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns -1 when the monster's current area is not the win area, even in cheat mode, because
    /// that check comes first; cheat mode then gives full accuracy, otherwise the helper measures
    /// the monster's position within the win collider.
    /// </summary>
    public override float GetAccuracy(MonsterMain mm)
    {
        if (mm.monsterCollision.currentObstacleChild != winJumpArea)
        {
            return -1.0f;
        }

        if (Singleton<RaceManager>.Instance.cheatMode)
        {
            return 1.0f;
        }

        float acc = MonsterUtility.GetAreaAccuracy(winJumpArea.gameObject.collider, mm.transform);

        return acc;
    }

    /// <summary>
    /// The first area, in obstacleAreas order, with a direct child tagged with the UI manager's
    /// obstacle tag becomes the win area; if none matches, winJumpArea keeps its previous value.
    /// </summary>
    void FindJumpCenterAndArea()
    {
        for (int i = 0; i < obstacleAreas.Count; ++i)
        {
            for (int j = 0; j < obstacleAreas[i].transform.childCount; ++j)
            {
                if (obstacleAreas[i].transform.GetChild(j).tag == MonsterTrackUIManager.m_ObstacleTag)
                {
                    winJumpArea = obstacleAreas[i];
                    return;
                }
            }
        }
    }

    // Use this for initialization
    public override void Start()
    {
        // Cleared first so calling Start again rebuilds the lists instead of appending to them.
        obstacleAreas.Clear();
        failAreas.Clear();

        obstacleAreas.AddRange(GetComponentsInChildren<ObstacleChildScript>());

        // Starting at -100 means a child more than 100 units behind the root never becomes the end
        // area; the strict comparison keeps the first of equal offsets.
        float maxOffset = -100.0f;

        for (int i = 0; i < obstacleAreas.Count; ++i)
        {
            ObstacleChildScript obs = obstacleAreas[i];

            float offset = obs.transform.position.z - transform.position.z;

            if (offset > maxOffset)
            {
                endArea = obs;
                maxOffset = offset;
            }

            // Only collected here; ObstacleIndicator reads these to size its gradient zones.
            if (obs.failJump)
            {
                failAreas.Add(obs);
            }
        }

        FindJumpCenterAndArea();

        for (int i = 0; i < linkedStuntList.Count; ++i)
        {
            MonsterStuntAreaRoot m = linkedStuntList[i];
            m.jumpLink = this;
        }

        if (winJumpArea)
        {
            // Half the win area's world depth, the distance from its center to either z edge.
            winJumpAreaSize = winJumpArea.gameObject.collider.bounds.size.z / 2.0f;
        }

        if (Singleton<MonsterTrackUIManager>.Instance)
        {
            Singleton<MonsterTrackUIManager>.Instance.RegisterJump(this);
        }
    }

    // Update is called once per frame
    public override void Update()
    {
    }

    /// <summary>
    /// Only monsters are handled. Leaving the end area reports an exit; leaving the win area
    /// reports an enter and immediate exit of the end area, so the monster counts as having passed
    /// the end even without touching it. Exits from other areas are ignored.
    /// </summary>
    public void ProcessExitTrigger(ObstacleChildScript child, Collider other)
    {

        MonsterCollision mc = other.GetComponent<MonsterCollision>();

        // ignore all other triggers which are not monster
        if (!mc)
        {
            return;
        }

        if (child == endArea)
        {
            mc.OnObstacleAreaExit(child);
        }
        else if (child == winJumpArea)
        {
            mc.OnObstacleAreaEnter(endArea);
            mc.OnObstacleAreaExit(endArea);
        }
    }

    /// <summary>
    /// Non-monster colliders matter only on the end area, and only when their parent object carries
    /// a ChaseObstacle, which is then notified; monsters get an enter for every area.
    /// </summary>
    public void ProcessEnterTrigger(ObstacleChildScript child, Collider other)
    {
        MonsterCollision mc = other.GetComponent<MonsterCollision>();

        // ignore all other triggers which are not monster
        if (!mc)
        {
            ChaseObstacle chaseObs;

            if (child != endArea)
            {
                return;
            }
            chaseObs = other.transform.parent.gameObject.GetComponent<ChaseObstacle>();
            if (chaseObs == null)
            {
                return;
            }
            chaseObs.OnObstacleEnter(child);
            return;
        }

        mc.OnObstacleAreaEnter(child);

        // hack to make each race end on a jump
        if( child == endArea )
        {
            mc.OnObstacleAreaExit(child);
        }
    }

    public void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, jumpGizmoIcon, false);
    }
}
