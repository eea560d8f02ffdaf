/*
 * Shows the track as a 2D UI strip. FillObstacles finds tagged obstacle markers between the race's
 * start and end lanes, creates one indicator per marker at world z times worldToUiScale, and joins
 * stunt start and end pairs with a connector widget. Each LateUpdate shows or hides the strip,
 * sizes the win and fail-gradient zones for firstObstacle, and slides the element root by the
 * player's z so the strip scrolls with the player while opponent markers follow their distance to
 * the player. Stunt callbacks move, activate, fail or deactivate the linked indicators and play or
 * stop audio.
 */
using UnityEngine;
using System.Collections.Generic;

using System.Linq;

public class ObstacleIndicator : Singleton<ObstacleIndicator>
{
    [System.Serializable]
    public class AudioData
    {
        public AudioEvent stuntWin;
        public AudioEvent stuntStartHold;
    }

    [System.Serializable]
    public class StuntData
    {
        public GameObject stuntStartIndicatorPrefab;
        public GameObject stuntEndIndicatorPrefab;
        public GameObject stuntConnectorIndicatorPrefab;
    }

    public class ParticleData
    {
        public GameObject stuntActiveEffect;
        public GameObject stuntFailEffect;
        public GameObject jumpWinEffect;
        public GameObject jumpFailEffect;
    }
    /// <summary>
    /// When true, LateUpdate hides the strip even if race and game settings would show it.
    /// </summary>
    public bool forceHide = false;

    public AudioData audioData;

    public GameObject visualRoot;
    public GameObject obstacleElementRoot;
    UIWidget obstacleElementRootWidget;
    public GameObject staticElementsRoot;

    public ObstacleIndicatorVanishMark vanishMarkPrefab;
    public GameObject obstacleIndicatorPrefab;
    public GameObject opponentIndicatorPrefab;

    public UIWidget actionLineWidget;

    public StuntData stuntData;
    public GameObject winZone;
    public GameObject gradientZoneLeft;
    public GameObject gradientZoneRight;

    public ParticleData particleData;

    public bool initialized = false;

    /// <summary>
    /// Static, so it is shared by every instance and survives Reset; FillObstacles sets it only
    /// while it is still null, and both FillObstacles and LateUpdate size the action zone from it.
    /// </summary>
    public static ObstacleRootScript firstObstacle;

    public static string obstacleTag = "PlayerInteract";

    /// <summary>
    /// Paired by index with opponentsIndicatorElementList: LateUpdate moves the i-th indicator
    /// using the i-th transform, so both lists must stay the same length and order.
    /// </summary>
    public List<Transform> opponentsOnTrack = new List<Transform>();
    public List<GameObject> opponentsIndicatorElementList = new List<GameObject>();

    public List<Transform> obstaclesOnTrack = new List<Transform>();
    public List<GameObject> obstacleIndicatorElementList = new List<GameObject>();

    /// <summary>
    /// Converts world z distance into UI offset; at 100, one world unit along the track becomes 100
    /// units of widget offset.
    /// </summary>
    public float worldToUiScale = 100;

    public void ShowHideStuntIcons(bool status)
    {
    }

    /// <summary>
    /// Destroys every created indicator object before clearing its list, then hides the strip until
    /// initialized is set again; firstObstacle is left as it is.
    /// </summary>
    public void Reset()
    {
        opponentsOnTrack.Clear();
        for (int i = 0; i < opponentsIndicatorElementList.Count; ++i)
        {
            Destroy(opponentsIndicatorElementList[i].gameObject);
        }
        opponentsIndicatorElementList.Clear();

        obstaclesOnTrack.Clear();
        for (int i = 0; i < obstacleIndicatorElementList.Count; ++i)
        {
            Destroy(obstacleIndicatorElementList[i].gameObject);
        }
        obstacleIndicatorElementList.Clear();

        initialized = false;
        visualRoot.SetActive(false);
    }

    /// <summary>
    /// Collects objects tagged obstacleTag whose z lies between the start and end lanes, both ends
    /// included, sorted by z, and creates one indicator per object under the element root's widget.
    /// Stunt start and end markers use their own prefabs and are joined by a connector once both
    /// have been seen; afterwards the win zone is sized for firstObstacle.
    /// </summary>
    void FillObstacles()
    {
        // add all areas with given tag
        this.obstaclesOnTrack = Enumerable
            .Where(Enumerable.Select<GameObject, Transform>(GameObject.FindGameObjectsWithTag(obstacleTag), go => go.transform), go => go.transform.position.z >= Singleton<RaceManager>.Instance.startLanePosition.position.z && go.transform.position.z <= Singleton<RaceManager>.Instance.endLanePosition.position.z)
            .OrderBy(t => t.position.z).ToList<Transform>();

        // Hold the latest stunt start and end indicators until both exist; a second start before
        // an end replaces the first, and plain obstacles in between do not break the pair.
        GameObject startStuntElement = null;
        GameObject endStuntElement = null;

        for (int i = 0; i < this.obstaclesOnTrack.Count; ++i)
        {
            GameObject newObj = null;
            GameObject prefab = obstacleIndicatorPrefab;

            Transform obs = this.obstaclesOnTrack[i];
            ObstacleIndicatorType indicator = obs.GetComponent<ObstacleIndicatorType>();

            bool needStuntStartLinking = false;
            bool needStuntEndLinking = false;

            if (indicator)
            {
                if (indicator.type == ObstacleIndicatorType.EType.stuntStart)
                {
                    needStuntStartLinking = true;
                    prefab = stuntData.stuntStartIndicatorPrefab;
                }
                else if (indicator.type == ObstacleIndicatorType.EType.stuntEnd)
                {
                    needStuntEndLinking = true;
                    prefab = stuntData.stuntEndIndicatorPrefab;
                }
            }

            newObj = Instantiate(prefab) as GameObject;

            if (needStuntStartLinking)
            {
                startStuntElement = newObj;
            }
            else if (needStuntEndLinking)
            {
                endStuntElement = newObj;
            }
            
            // parent of that gameobject will do
            newObj.transform.parent = obstacleElementRootWidget.transform;
            // Scale and position are reset after reparenting so the prefab's own transform values
            // do not carry into the widget space.
            newObj.transform.localScale = Vector3.one;
            newObj.transform.localPosition = Vector3.zero;
            // place it along the track
            // from left border to the right
            // transform offset from start to
            Vector3 localPos = Vector3.zero;
            // Indicators sit at their absolute track position and LateUpdate shifts the whole root
            // by the player's z: at scale 100 an obstacle at z 12 gets x 1200, and with the player
            // at z 10 the root is at -1000, so it shows 200 units ahead.
            localPos.x = obs.transform.position.z * worldToUiScale;

            newObj.transform.localPosition = localPos;

            // set link
            ObstacleIndicatorElementScript script = newObj.GetComponent<ObstacleIndicatorElementScript>();

            if (script)
            {
                // The tagged object is a child of the area, so the link and the first-obstacle
                // lookup go through its parent.
                script.areaLink = obs.parent.gameObject;

                if (obs.parent.GetComponent<ObstacleChildScript>())
                {
                    ObstacleRootScript ors = obs.parent.GetComponent<ObstacleChildScript>().obstacleParent;
                    if (firstObstacle == null)
                    {
                        firstObstacle = ors;
                    }
                }
            }

            if (indicator)
            {
                // This back-link is what the stunt callbacks later use to reach the indicator.
                indicator.indicatorLink = script;
            }
            
            obstacleIndicatorElementList.Add(newObj);

            // add stunt connector
            if (startStuntElement && endStuntElement)
            {
                // The connector is parented to the start element and anchored from the start
                // element's right edge to the end element's left edge, top to the start and bottom
                // to the end; ResetAnchors and UpdateAnchors apply this at once.
                GameObject connector = Instantiate(stuntData.stuntConnectorIndicatorPrefab) as GameObject;

                connector.transform.parent = startStuntElement.transform;
                connector.transform.localPosition = Vector3.zero;
                connector.transform.localScale = Vector3.one;

                UIWidget connectorWidget = connector.GetComponent<UIWidget>();
                connectorWidget.leftAnchor.Set(startStuntElement.transform, 1.0f, 0.0f);
                connectorWidget.rightAnchor.Set(newObj.transform, 0.0f, 0.0f);

                connectorWidget.topAnchor.target = startStuntElement.transform;
                connectorWidget.bottomAnchor.target = newObj.transform;

                connectorWidget.ResetAnchors();
                connectorWidget.UpdateAnchors();

                // Cleared so the next start and end markers form a new pair.
                startStuntElement = null;
                endStuntElement = null;
            }
        }

        UpdateActionZone(firstObstacle);
    }

    /// <summary>
    /// Sizes the win zone and the two gradient zones from the obstacle's win and fail areas, and
    /// does nothing when ors is null. For a win area 3 world units deep at scale 100, offset is 1.5
    /// and the win zone's anchors become -150 and +150.
    /// </summary>
    public void UpdateActionZone(ObstacleRootScript ors)
    {
        ObstacleRootScript obstacle = ors;

        if( obstacle)
        {
            float offset = obstacle.winJumpArea.collider.bounds.size.z * 0.5f;

            UIWidget winWidget = winZone.GetComponent<UIWidget>();
            winWidget.leftAnchor.absolute = -(int)(offset * worldToUiScale);
            winWidget.rightAnchor.absolute = (int)(offset * worldToUiScale);

            winWidget.ResetAnchors();

            float rightGradientWidth = 0.0f;
            float leftGradientWidth = 0.0f;

            // Fail areas centered before the win area's z add their depth to the right gradient,
            // those at or after it to the left; the left zone extends negatively from its anchor
            // and the right one positively.
            for (int i = 0; i < obstacle.failAreas.Count; ++i)
            {
                float currOffset = obstacle.failAreas[i].transform.position.z;
                if (currOffset < obstacle.winJumpArea.transform.position.z)
                {
                    rightGradientWidth += obstacle.failAreas[i].collider.bounds.size.z;
                }
                else
                {
                    leftGradientWidth += obstacle.failAreas[i].collider.bounds.size.z;
                }

            }


            UIWidget lgradWidget = gradientZoneLeft.GetComponent<UIWidget>();
            lgradWidget.leftAnchor.absolute = -(int)(leftGradientWidth * worldToUiScale);
            lgradWidget.rightAnchor.absolute = 0;

            lgradWidget.ResetAnchors();

            UIWidget rgradWidget = gradientZoneRight.GetComponent<UIWidget>();
            rgradWidget.leftAnchor.absolute = 0;
            rgradWidget.rightAnchor.absolute = (int)(rightGradientWidth * worldToUiScale);

            rgradWidget.ResetAnchors();
        }
    }
  
    public void OnPlayerJumpInit(MonsterMain player)
    {
        ObstacleRootScript ors = player.monsterCollision.currentObstacleRoot;

        if (ors)
        {
        }
    }

    /// <summary>
    /// Moving the start indicator under staticElementsRoot takes it out of the element root that
    /// LateUpdate scrolls. Requires an ObstacleIndicatorType among the start area's children; both
    /// the win and hold sounds start here.
    /// </summary>
    public void OnActivateStunt(MonsterStuntAreaRoot area)
    {
        ObstacleIndicatorType t = area.startArea.GetComponentInChildren<ObstacleIndicatorType>();

        if (t.indicatorLink)
        {
            t.indicatorLink.transform.parent = staticElementsRoot.transform;
            t.indicatorLink.ActivateHold();
        }

        if (audioData.stuntWin)
        {
            audioData.stuntWin.Play();
        }

        if (audioData.stuntStartHold)
        {
            audioData.stuntStartHold.Play();
        }
    }

    public void OnFailStunt(MonsterStuntAreaRoot area)
    {
        // Both stunt markers are failed together, keyed on the start marker having a linked
        // indicator; the hold sound stops either way.
        ObstacleIndicatorType t = area.startArea.GetComponentInChildren<ObstacleIndicatorType>();

        if (t.indicatorLink)
        {
            t.indicatorLink.Fail();

            t = area.endArea.GetComponentInChildren<ObstacleIndicatorType>();
            t.indicatorLink.Fail();
        }

        if (audioData.stuntStartHold)
        {
            audioData.stuntStartHold.Stop(false);
        }
    }


    /// <summary>
    /// Mirrors OnActivateStunt for the end marker: it leaves the scrolling root, both markers are
    /// deactivated, the hold sound stops and the win sound plays.
    /// </summary>
    public void OnWinStunt(MonsterStuntAreaRoot area)
    {
        ObstacleIndicatorType t = area.endArea.GetComponentInChildren<ObstacleIndicatorType>();

        if (t.indicatorLink)
        {
            t.indicatorLink.transform.parent = staticElementsRoot.transform;
            t.indicatorLink.Deactivate();

            t = area.startArea.GetComponentInChildren<ObstacleIndicatorType>();
            t.indicatorLink.Deactivate();
        }

        if (audioData.stuntStartHold)
        {
            audioData.stuntStartHold.Stop(false);
        }

        if (audioData.stuntWin)
        {
            audioData.stuntWin.Play();
        }
    }

    // Use this for initialization
    void Start()
    {
        // Cached because FillObstacles parents new indicators to this widget; with no element root
        // it stays null.
        if (obstacleElementRoot)
        {
            obstacleElementRootWidget = obstacleElementRoot.GetComponent<UIWidget>();
        }

        // The strip starts hidden unless initialized was already set.
        if (!initialized)
        {
            Deactivate();
        }
    }

    public void Activate()
    {
        visualRoot.SetActive(true);
    }

    public void Deactivate()
    {
        visualRoot.SetActive(false);
    }

    /// <summary>
    /// LateUpdate runs after all Update calls. The strip is visible only when the race manager
    /// allows indicators, forceHide is off and the game manager's 2D indicator flag is on.
    /// </summary>
    void LateUpdate()
    {
        if (!initialized)
        {
            return;
        }

        if (Singleton<RaceManager>.Instance.CanShowIndicator && !forceHide && Singleton<GameManager>.Instance.obstacleIndicator2D)
        {
            Activate();
        }
        else
        {
            Deactivate();
        }

        UpdateActionZone(firstObstacle);

        if (obstacleElementRoot)
        {
            MonsterMain player = Singleton<RaceManager>.Instance.GetPlayerRacer();

            if (player)
            {
                Vector3 playerPosition = player.monsterMovement.newPosition;
                float currentPlayerPosition = playerPosition.z;

                float playerPositionUI = currentPlayerPosition * worldToUiScale;

                Vector3 widgetLocalPos = Vector3.zero;
                // The root moves opposite to the player so the element at the player's z lands at
                // the root's origin; at scale 100 with the player at z 25, the root sits at x
                // -2500.
                widgetLocalPos.x = -playerPositionUI;

                obstacleElementRoot.transform.localPosition = widgetLocalPos;

                // update monsters
                for (int i = 0; i < opponentsIndicatorElementList.Count; ++i)
                {
                    Transform opponentMonster = opponentsOnTrack[i];
                    GameObject opponentIndicator = opponentsIndicatorElementList[i];

                    Vector3 opponentLocalPos = Vector3.zero;
                    
                    // Opponents are placed by their distance from the player rather than by
                    // absolute z; an opponent 3 units ahead at scale 100 gets local x 300.
                    float positionsOffset = (opponentMonster.position.z - currentPlayerPosition);
                    opponentLocalPos.x = positionsOffset * worldToUiScale;

                    opponentIndicator.transform.localPosition = opponentLocalPos;
                }
            }
        }

    }
}
