/*
 * Moves a racer along its waypoint path each frame and drives its jumps from height curves blended
 * by speed. MonsterJump owns one jump's progress: CurveField sorts its curves by speed, picks the
 * two that bracket the racer's speed and blends them, and Update turns elapsed time into per-frame
 * forward and height deltas. MonsterMovement.UpdateComponent builds horizontal speed, raycasts for
 * ground, then passes the new position to UpdateHeightNew, which starts jumps on input
 * (DoJumpInit, then DoJumpActivate), follows the airborne curve and lands or crashes. heightState,
 * activeJumpSettings and jumpSettingsReady carry the state between these steps.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[System.Serializable]
[RequireComponent(typeof(MonsterStartRace))]
[RequireComponent(typeof(MonsterBoost))]
[RequireComponent(typeof(MonsterMain))]
public class MonsterJump {

    [System.Serializable]
    public class CurveValuePair : IComparable<CurveValuePair> {
        public AnimationCurve curve;
        public float value;
        public CurveValuePair() {
        }

        public int CompareTo(CurveValuePair cvp) {
            if (value == cvp.value) {
                return 0;
            }
            else {
                if (value > cvp.value) {
                    return 1;
                }
                else {
                    return -1;
                }
            }
        }
    }

    [System.Serializable]
    public class CurveField {
        public List<CurveValuePair> list;
        private float cachedValue;
        private CurveValuePair min;
        private CurveValuePair max;
        /// <summary>
        /// Shares the other field's list instead of copying it, so the Sort here also reorders the
        /// source's list. The bracket cache starts empty and is rebuilt on first use.
        /// </summary>
        public CurveField(CurveField other) {
            list = other.list;
            list.Sort();
            cachedValue = -1f;
            min = null;
            max = null;
        }

        public void Setup(float racerspeed) {
            list.Sort();
            SetCurves(racerspeed);
        }

        public float GetLow() {
            if (list == null || list.Count == 0) {
                return -1f;
            }
            return list[0].value;
        }

        public float GetHigh() {
            if (list == null || list.Count == 0) {
                return -1f;
            }
            return list[list.Count - 1].value;
        }

        /// <summary>
        /// Returns the largest last-key time across all curves, skipping curves that have no keys.
        /// An empty list gives 0.
        /// </summary>
        public float GetMaxTime() {
            float f = 0;
            for (int i = 0 ; i < list.Count ; ++i) {
                if (list[i].curve.keys.Length > 0) {
                    float f2 = list[i].curve.keys[list[i].curve.keys.Length - 1].time;
                    if (f2 > f) {
                        f = f2;
                    }
                }
            }
            return f;
        }

        /// <summary>
        /// Speeds are compared in unmodified units, so the racer speed is first divided by the
        /// global speed modifier. The bracket is rebuilt only when nothing is cached or when the
        /// speed has moved more than 1 unit from the cached speed. A cached 25 is reused for 25.8
        /// but not for 26.5.
        /// </summary>
        private void SetCurves(float racerspeed) {
            racerspeed /=  GameManager.Instance.globalModifiers.speedModifier;
            if (min == null || (max == null && list.Count > 1) || Mathf.Abs(cachedValue - racerspeed) > 1f) {
                int minindex = -1;
                int maxindex = -1;
                float lastvalue = 0f;
                // A single curve is used alone, and max stays null, which makes GetValue evaluate
                // min only.
                if (list.Count == 1) {
                    minindex = 0; //assuming !=null
                }
                else {
                    // A speed at or below the lowest entry, or above the highest, clamps min and
                    // max to that end entry.
                    if (list[0].value >= racerspeed) {
                        minindex = 0;
                        maxindex = minindex;
                    }
                    else
                        if (list[list.Count - 1].value < racerspeed) {
                            minindex = list.Count - 1;
                            maxindex = minindex;
                        }
                        else {
                            // Scans upward, keeping the last entry below the speed as min and
                            // stopping at the first entry at or above it. With values 10, 20, 30
                            // and speed 25, min becomes 20 and the loop breaks at 30.
                            for (int i = 0 ; i < list.Count ; ++i) {
                                if (list[i].value < racerspeed) {
                                    minindex = i;
                                }
                                if (list[i].value >= racerspeed) {
                                    maxindex = i;
                                }
                                if (lastvalue < racerspeed && list[i].value >= racerspeed) {
                                    break;
                                }
                                lastvalue = list[i].value;
                            }
                        }
                }
                cachedValue = racerspeed;
                min = list[minindex];
                if (maxindex > -1) {
                    max = list[maxindex];
                }
            }
        }

        public float GetValue(float time, float racerspeed) {
            if (list.Count == 0) {
                return 0f;
            }
            SetCurves(racerspeed);
            // Blending happens only when two different entries bracket the speed. Continuing the
            // example, speed 25 between 20 and 30 gives t = 0.5, halfway between the two curves'
            // heights.
            if (min != null && max != null && min != max) {
                float f1 = min.curve.Evaluate(time);
                float f2 = max.curve.Evaluate(time);
                float v = Mathf.Clamp((racerspeed / GameManager.Instance.globalModifiers.speedModifier), min.value, max.value);
                float t = 0f;
                if (max.value != min.value) {
                    t = (v - min.value) / (max.value - min.value);
                }
                // The signed difference is added, so the result lies between the min and max
                // curves, even when the max curve is lower.
                return f1 + (f2 - f1) * t;
            }
            else {
                return min.curve.Evaluate(time);
            }
        }
    }

    public CurveField jumpCurveField;
    [HideInInspector]
    public bool fail;
    [HideInInspector]
    public bool active;
    /// <summary>
    /// Progress along the curve's horizontal axis. Update advances it by dt times speed and clamps
    /// it at timeMax.
    /// </summary>
    public float timeCurrent = 0f;
    [HideInInspector]
    public float timeMax;


    [HideInInspector]
    public float userLength;
    [HideInInspector]
    public int userData;

    /// <summary>
    /// Rate at which timeCurrent advances. Setup sets it to the launch speed chosen in DoJumpInit,
    /// and Reset also uses it to pick the curves for the start height.
    /// </summary>
    [HideInInspector]
    public float speed = 1f;
    [HideInInspector]
    private float speedMin = 5f;
    [HideInInspector]
    private float speedMax = 100f;

    [HideInInspector]
    public Vector2 currentPos = new Vector2();
    [HideInInspector]
    public Vector2 previousPos = new Vector2();
    /// <summary>
    /// The last per-frame delta whose x and y were both non-zero. After the jump ends,
    /// UpdateHeightNew keeps moving the racer by this delta.
    /// </summary>
    [HideInInspector]
    public Vector2 lastValidDelta = new Vector2();

    /// <summary>
    /// Copies the per-jump state of a template jump. fail is not copied, so
    /// SelectJumpCurveFromCurrentObstacle sets it after the copy.
    /// </summary>
    public MonsterJump(MonsterJump other) {

        jumpCurveField = new CurveField(other.jumpCurveField);
        active = other.active;
        timeCurrent = other.timeCurrent;
        timeMax = other.timeMax;


        speed = other.speed;
        speedMin = other.speedMin;
        speedMax = other.speedMax;

        currentPos = other.currentPos;
        previousPos = other.previousPos;
        lastValidDelta = other.lastValidDelta;

        userLength = other.userLength;
        userData = other.userData;
    }

    public float GetLowSpeed() {
        return jumpCurveField.GetLow();
    }

    public float GetHighSpeed() {
        return jumpCurveField.GetHigh();
    }

    public float GetMaxTime() {
        if (jumpCurveField.list.Count > 0) {
            timeMax = jumpCurveField.GetMaxTime();
        }
        else {
            timeMax = -1f;
        }

        return timeMax;
    }

    /// <summary>
    /// Places the jump at startdistance along the curve without running it. previousPos equals
    /// currentPos, so the first Update measures its delta from this point.
    /// </summary>
    public void Reset(float startdistance) {

        active = false;
        timeCurrent = startdistance;
        currentPos.x = timeCurrent;
        currentPos.y = jumpCurveField.GetValue(timeCurrent, speed);
        previousPos = currentPos;

        GetMaxTime();
    }

    public void Setup(float racerspeed) {
        speed = racerspeed;
        if (jumpCurveField.list.Count > 0) {
            jumpCurveField.Setup(speed);
        }
    }

    public Vector3 Start(float startdistance) {
        Reset(startdistance);
        active = true;
        return currentPos;
    }

    public void End() {
        active = false;
    }

    /// <summary>
    /// Height is evaluated with blendparamvalue, the racer's current horizontal speed, while
    /// progress uses the launch speed. For example, speed 2 and dt 0.1 advance timeCurrent by 0.2
    /// per call. Reaching timeMax ends the jump within the same call, so the final delta is still
    /// returned. When inactive, the delta and both positions are zeroed.
    /// </summary>
    public void Update(ref Vector2 deltapos2d, float dt, float blendparamvalue) {

        if (active) {

            timeCurrent += dt * speed;
            if (timeCurrent >= timeMax) {
                timeCurrent = timeMax;
            }
            currentPos.x = timeCurrent;
            currentPos.y = jumpCurveField.GetValue(timeCurrent, blendparamvalue);
            deltapos2d.x = currentPos.x - previousPos.x;
            deltapos2d.y = currentPos.y - previousPos.y;

            previousPos = currentPos;

            if (deltapos2d.y != 0 && deltapos2d.x != 0) {
                lastValidDelta = deltapos2d;
            }

            if (timeCurrent == timeMax) {
                End();
            }
        }
        else {
            deltapos2d.x = 0f;
            deltapos2d.y = 0f;

            currentPos.x = 0f;
            currentPos.y = 0f;

            previousPos = currentPos;
        }
    }
}

public class MonsterMovement : MonsterComponent {

    public enum EHeightState {
        grounded,
        jumping,
        gliding,
        falling
    }

    /// <summary>
    /// Maps jump accuracy to a factor on horizontal speed at launch. DoJumpInit evaluates it at
    /// lastJumpAccuracy, which is -1 on a miss.
    /// </summary>
    public AnimationCurve jumpAccuracySpeedCurve;

    [HideInInspector]
    public MonsterBoost boost;
    public MonsterStartRace monsterStartRace;
    public MonsterStartRaceAcceleration monsterStartAcceleration;
    public bool jumpOnEnd;

    /// <summary>
    /// Counts down after landing. While it is above 0, the grounded height is blended toward the
    /// ground point instead of snapped to it.
    /// </summary>
    public float interpolateLandingYCurrentTime = 0f;
    public float interpolateLandingYMaxTime = 0.25f;
    /// <summary>
    /// Height above ground, measured at the body or the back wheel, at or below which a descending
    /// racer lands.
    /// </summary>
    private float heighttolandonground = 0.1f;

    public bool debugHorizontalMotionEnabled = true;
    public bool debugVerticalMotionEnabled = true;

    public float RotationSpeed = 2f;

    public Vector3 groundPoint = new Vector3(0f, 0f, 0f);

    public float accumulatedHorizontalSpeedWoBonuses = 0f;

    public float finalHorizontalSpeed = 0f;

    public float currentHeight;

    public EHeightState heightState = EHeightState.grounded;
    public float lastJumpAccuracy;

    public bool fallIfNoGround = true;

    [HideInInspector]
    public bool jumpSettingsReady = false;
    public MonsterJump activeJumpSettings;

    private Transform teleport = null;
    private RaycastHit rayhit = new RaycastHit();

    public Vector3 newPosition;
    public Vector3 frameMove;
    public float testHorizSpeed = -1f;

    /// <summary>
    /// Set by DoJumpActivate. While it is set, the next airborne pass of UpdateHeightNew skips its
    /// curve step and then clears the flag.
    /// </summary>
    private bool jumpJustActivated = false;

    /// <summary>
    /// While a teleport target is set, each update snaps position and rotation to it, cancels
    /// boost, and returns true so UpdateComponent does nothing else.
    /// </summary>
    private bool UpdateTeleport() {
        if (teleport) {
            boost.Deactivate();
            transform.position = teleport.position;
            transform.rotation = teleport.rotation;
            newPosition = teleport.position;
            return true;
        }
        return false;
    }

    public Vector3 backTireGroundPoint;
    public bool backTireGroundFound;

    public bool genericpressed = false;

    /// <summary>
    /// A fail flag is reported only while jump settings are prepared, so a finished or unstarted
    /// jump reads as no failure.
    /// </summary>
    public bool wasFailJump() {
        if (activeJumpSettings != null && jumpSettingsReady) {
            return activeJumpSettings.fail;
        }
        return false;
    }

    /// <summary>
    /// monsterStartRace is not fetched here, so it must already be assigned before Initialize runs.
    /// </summary>
    override public void Initialize(MonsterMain mm) {
        base.Initialize(mm);
        boost = GetComponent<MonsterBoost>();
        boost.Initialize(this.main);
        monsterStartAcceleration = GetComponent<MonsterStartRaceAcceleration>();
        monsterStartAcceleration.Initialize(this.main);
        monsterStartRace.Initialize(main);
    }

    public void Teleport(Transform t) {
        teleport = t;
    }

    /// <summary>
    /// Grounds the racer, sets its speed to the full maxRunSpeed rather than zero, drops any boost,
    /// and moves it to the waypoint start.
    /// </summary>
    public void ResetRace() {
        PutOnGround();
        accumulatedHorizontalSpeedWoBonuses = main.monsterStats.combinedStats.maxRunSpeed.value;
        boost.Deactivate();
        gameObject.transform.position = main.monsterWaypoint.GetInitialPosition();
    }

    public void OnObstacleEnd() {
        if (heightState == EHeightState.jumping || heightState == EHeightState.gliding) {
            heightState = EHeightState.falling;
        }
    }

    private void StartFall() {
        heightState = EHeightState.falling;
    }

    /// <summary>
    /// Starts the landing blend at its full length. With the 0.25 default, the height has moved a
    /// quarter of the way to the ground after about 0.0625 seconds.
    /// </summary>
    private void PutOnGround() {
        heightState = EHeightState.grounded;

        main.monsterVehicle.vehicle.SwitchRocketJumpEffect(false);

        interpolateLandingYCurrentTime = interpolateLandingYMaxTime;
    }

    public void SetJumpCurve(MonsterJump newjump, bool failonend) {
        activeJumpSettings = newjump;
    }

    /// <summary>
    /// Asks the current obstacle part for a jump that matches the speed in unmodified units, then
    /// installs a copy so that time, positions and fail stay per racer. If there is no obstacle
    /// part or no curve is returned, the previous activeJumpSettings stays in place.
    /// </summary>
    private void SelectJumpCurveFromCurrentObstacle() {

        ObstacleChildScript tracker = main.monsterCollision.currentObstacleChild;
        MonsterJump jumpcurve = null;
        bool currentObstacleFailure = false;
        //if an area is trigger, do it
        if (tracker) {
            jumpcurve = tracker.jumpPrefab.GetJumpCurve(accumulatedHorizontalSpeedWoBonuses / GameManager.Instance.globalModifiers.speedModifier);
            if (tracker.failJump) {
                currentObstacleFailure = true;
            }
        }

        if (jumpcurve != null) {
            if (activeJumpSettings != null) {
                activeJumpSettings.End();
            }
            MonsterJump mj = new MonsterJump(jumpcurve);
            activeJumpSettings = mj;
            activeJumpSettings.userLength = tracker.length;
            activeJumpSettings.userData = tracker.jumpType;
            if (currentObstacleFailure) {
                activeJumpSettings.fail = true;
            }
            else {
                activeJumpSettings.fail = false;
            }
        }
    }

    /// <summary>
    /// Needs activeJumpSettings prepared by DoJumpInit, and does nothing while that jump is
    /// running. jumpJustActivated is set before the grounded check, so even an airborne call makes
    /// the next airborne pass skip its curve step.
    /// </summary>
    public void DoJumpActivate(float startdistance) {
        if (activeJumpSettings != null && activeJumpSettings.active == true) {
            return;
        }
        jumpJustActivated = true;

        if (heightState != EHeightState.grounded) {
            return;
        }

        heightState = EHeightState.jumping;

        // The curve's x is distance along the track and becomes world z, while its y stays height.
        // Adding the obstacle's jump-off point keeps the racer's current world x.
        Vector3 newup = activeJumpSettings.Start(startdistance);
        newup.z = newup.x;
        newup.x = 0f;

        Vector3 jumpPoint = main.monsterCollision.currentObstacleRoot.GetJumpOffPointOnGround();
        jumpPoint.x = 0;

        Vector3 jumppointup = jumpPoint + newup;

        jumppointup.x = transform.position.x;
        transform.position = jumppointup;
    }

    /// <summary>
    /// Modifiers may replace the obstacle's accuracy, and any negative result becomes -1, the miss
    /// value. Only player racers report the press back to the obstacle.
    /// </summary>
    private float GetJumpAccuracy() {

        float accuracy = main.monsterCollision.currentObstacleRoot.GetAccuracy(main);
        accuracy = main.monsterModifiers.GetAccuracyModified(accuracy);

        if (main.controllerType == MonsterMain.ControllerType.Player) {
            main.monsterCollision.currentObstacleRoot.OnPress(accuracy);
        }

        if (accuracy < 0f) {
            return -1f;
        }

        return accuracy;
    }

    /// <summary>
    /// Prepares a jump once per takeoff. It runs only while grounded and not yet prepared, and
    /// jumpSettingsReady is cleared again when the curve ends or the racer lands. Player and
    /// playback racers scale launch speed by accuracy and modifiers: speed 40 with a curve factor
    /// of 0.9 gives 36, and an armed rocket jump makes it 43.2. Bots use their raw speed. After
    /// selection, activeJumpSettings must be non-null.
    /// </summary>
    public void DoJumpInit() {
        if (heightState != EHeightState.grounded) {
            return;
        }

        if (jumpSettingsReady) {
            return;
        }

        if (main.controllerType == MonsterMain.ControllerType.Player) {
            lastJumpAccuracy = GetJumpAccuracy();
            RaceManager.Instance.OnPlayerActionEvent(main, RaceManager.EPlayerActionEvent.eJump, lastJumpAccuracy);

            SelectJumpCurveFromCurrentObstacle();
            float minmaxspeedfinal = jumpAccuracySpeedCurve.Evaluate(lastJumpAccuracy);
            float finalspeed = accumulatedHorizontalSpeedWoBonuses * minmaxspeedfinal;

            finalspeed = main.monsterModifiers.GetJumpSpeedModified(finalspeed);

            activeJumpSettings.Setup(finalspeed);

            RaceRecorder.Instance.RecordMonsterEvent(RaceRecorder.RaceEventType.Jump, RaceManager.Instance.raceTimer, lastJumpAccuracy, finalspeed);

        }
        else
            if (main.controllerType == MonsterMain.ControllerType.Playback) {
                lastJumpAccuracy = GetJumpAccuracy();
                SelectJumpCurveFromCurrentObstacle();
                float minmaxspeedfinal = jumpAccuracySpeedCurve.Evaluate(lastJumpAccuracy);
                float finalspeed = accumulatedHorizontalSpeedWoBonuses * minmaxspeedfinal;
                finalspeed = main.monsterModifiers.GetJumpSpeedModified(finalspeed);
                activeJumpSettings.Setup(finalspeed);
            }
            else
                if (main.controllerType == MonsterMain.ControllerType.Bot) {
                    SelectJumpCurveFromCurrentObstacle();
                    activeJumpSettings.Setup(accumulatedHorizontalSpeedWoBonuses);
                }


        RaceManager.Instance.OnRacerJumpInit(main);

        if (activeJumpSettings.fail) {
            RaceManager.Instance.OnRacerMissJump(main);
            main.monsterAnimator.targetModel.transform.parent = transform;
        }

        jumpSettingsReady = true;
    }


    private void UpdateHeightNew(ref Vector3 newpos) {
        if (main.monsterCollision.inJumpArea && main.controllerType == MonsterMain.ControllerType.Player && main.monsterCollision.currentObstacleRoot != null) {
            MonsterTrackUIManager.Instance.SetCurrentAccuracy(main.monsterCollision.currentObstacleRoot.GetAccuracy(main));
        }

        // UpdateComponent zeroes newpos.y for its flat direction math, so the real height is
        // restored here before anything changes it.
        newpos.y = transform.position.y;

        currentHeight = transform.position.y - groundPoint.y;

        if (main.monsterInput.isInputBoost()) {
            boost.Activate();
        }

        if (heightState == EHeightState.grounded) {

            if (doHorizontalMove()) {

                // In cheat mode, the player jumps automatically on obstacles that are not fail
                // jumps. On fail jumps, cheat mode clears the press instead, so the player cannot
                // jump there.
                bool cheat = false;

                if (RaceManager.Instance.cheatMode && main.controllerType == MonsterMain.ControllerType.Player
                    && main.monsterCollision.inJumpArea && main.monsterCollision.currentObstacleChild) {
                    if (!main.monsterCollision.currentObstacleChild.failJump) {
                        cheat = true;
                    }
                    else {
                        main.monsterInput.inputActionDownFixed = false;
                    } 
                }

                if (main.monsterInput.inputActionDownFixed || cheat == true) {
                    if (main.monsterCollision.inJumpArea) {
                        DoJumpInit();
                        // With jumpOnEnd set, only preparation happens here, and DoJumpActivate
                        // has to be called separately.
                        if (!jumpOnEnd) {
                            DoJumpActivate(0f);
                        }
                    }
                }
            }

            // correct for differences from track
            if (interpolateLandingYCurrentTime > 0f) {
                // With the 0.25 default, when 0.125 remains intAmount is 0.5, so the height moves
                // halfway to the ground point this frame.
                float intAmount = 1f - (interpolateLandingYCurrentTime / interpolateLandingYMaxTime);
                newpos.y = Mathf.Lerp(newpos.y, groundPoint.y, intAmount);
                interpolateLandingYCurrentTime -= main.deltaTime;
            }
            else {
                newpos.y = groundPoint.y;
            }
            return;
        }


        // In the airborne step, the jump curve supplies the forward (z) and vertical deltas. After
        // the curve has ended, lastValidDelta keeps the racer moving at its last slope until it
        // lands.
        if (!jumpJustActivated) {

            if (heightState == EHeightState.jumping || heightState == EHeightState.falling || heightState == EHeightState.gliding) {
                Vector2 delta;
                delta = new Vector2();

                if (activeJumpSettings != null) {
                    activeJumpSettings.Update(ref delta, main.deltaTime, accumulatedHorizontalSpeedWoBonuses);
                    if (activeJumpSettings.active == false) {
                        // The jump is over, so a new one can be prepared. A failed jump crashes as
                        // soon as its curve runs out.
                        jumpSettingsReady = false;
                        delta = activeJumpSettings.lastValidDelta;
                        if (activeJumpSettings.fail == true) {
                            main.DoCrash();
                        }
                    }
                }
                else {
                    // With no jump settings, the racer sinks at 10 units per second, which is 0.2
                    // per frame at a delta time of 0.02.
                    delta.x = 0f;
                    delta.y = -10f * main.deltaTime;
                }

                newpos.z += delta.x;
                newpos.y += delta.y;

                currentHeight = transform.position.y - groundPoint.y;

                bool overridelanding = false;

                // The state follows the sign of the delta: falling when descending, jumping
                // otherwise. While descending, a back wheel within the landing height also counts
                // as landed.
                if (delta.y < 0) {
                    heightState = EHeightState.falling;
                    if (GetBackWheelHeight() <= heighttolandonground) {
                        overridelanding = true;
                    }
                }
                else {
                    heightState = EHeightState.jumping;
                }

                if ((currentHeight <= heighttolandonground) || overridelanding) {
                    // Landing requires a descending frame, so a takeoff close to the ground does
                    // not land at once. A fail jump that lands crashes.
                    if (delta.y < 0) {

                        if (activeJumpSettings != null) {
                            activeJumpSettings.End();
                            jumpSettingsReady = false;
                        }

                        PutOnGround();

                        if ((activeJumpSettings != null) && (activeJumpSettings.fail)) {
                            main.DoCrash();
                        }

                        RaceManager.Instance.OnRacerJumpFinished(main);
                    }
                }
            }
        }

        jumpJustActivated = false;

        //absolute ground force logic
        if (newpos.y < -100f) {
            newpos.y = -100f;
        }

    }

    public float GetJumpLength() {

        if (heightState != EHeightState.grounded) {
            if (activeJumpSettings != null) {
                return activeJumpSettings.userLength;
            }
        }
        return 0f;
    }

    public int GetJumpData() {

        if (heightState != EHeightState.grounded) {
            if (activeJumpSettings != null) {
                return activeJumpSettings.userData;
            }
        }
        return 0;
    }

    /// <summary>
    /// Waypoint motion runs only while no jump is active and the race is running. During a jump,
    /// forward motion comes from the curve alone.
    /// </summary>
    public bool doHorizontalMove() {
        if ((activeJumpSettings != null && activeJumpSettings.active == false) || activeJumpSettings == null) {
            if (debugHorizontalMotionEnabled && main.monsterState == MonsterMain.MonsterState.RaceRunning) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Records the start press only once, because Evaluate disarms monsterStartRace and later calls
    /// find it inactive. Speed is reset to 0, and start acceleration uses the multiplier; bots
    /// always get aiOverrideValue.
    /// </summary>
    public void SetStartMultiplier(float time) {
        if (monsterStartRace.Active) {
            accumulatedHorizontalSpeedWoBonuses = 0f;
            monsterStartRace.Evaluate(time);
            if (main.controllerType == MonsterMain.ControllerType.Bot) {
                monsterStartRace.Multiplier = monsterStartRace.aiOverrideValue;
            }
            monsterStartAcceleration.Activate(monsterStartRace.Multiplier);

            if (main.controllerType == MonsterMain.ControllerType.Player) {
                // With countdownMax 5 and tooLateTime 4, a press at time 1 or less shows the late
                // text, and a press at a higher time shows the early text.
                float tooLateTime = RaceManager.Instance.countdownMax - monsterStartRace.tooLateTime;
                if (time <= tooLateTime) {
                    UIManager.Instance.multiplierStartData[0] = UIManager.Instance.lateText;
                }
                else {
                    UIManager.Instance.multiplierStartData[0] = UIManager.Instance.earlyText;
                }
                RaceManager.Instance.OnPlayerActionEvent(main, RaceManager.EPlayerActionEvent.eStart, monsterStartRace.Multiplier);
                RaceRecorder.Instance.RecordMonsterStart(time);
            }
        }
    }

    public void DoCrash() {
        heightState = EHeightState.grounded;
        if (activeJumpSettings != null) {
            activeJumpSettings.End();
        }
        accumulatedHorizontalSpeedWoBonuses = 0f;
        finalHorizontalSpeed = 0f;
    }

    private Vector3 GetBackWheelNormal() {
        Vector3 normal = Vector3.zero;

        Vector3 backtirepoint = main.monsterVehicle.vehicle.backTireCenterTransform.position;
        Vector3 p = backtirepoint;
        if (MonsterUtility.RayCastTerrainGround(p, 100f, ref rayhit)) {
            normal = rayhit.normal;
        }

        return normal;
    }

    /// <summary>
    /// Returns 100, far above the landing height, when there is no back tire or no ground under it.
    /// In that case the back wheel cannot trigger a landing.
    /// </summary>
    private float GetBackWheelHeight() {
        if (main.monsterVehicle.vehicle.backTireCenterTransform == null) {
            return 100f;
        }
        Vector3 backtirepoint = main.monsterVehicle.vehicle.GetBackTireGroundPosition();
        if (MonsterUtility.RayCastTerrainGround(backtirepoint, 100f, ref rayhit)) {
            backTireGroundPoint = rayhit.point;
            backTireGroundFound = true;
        }
        else {
            backTireGroundFound = false;
            return 100f;
        }

        float diff = (backtirepoint.y - backTireGroundPoint.y);
        return diff;
    }

    /// <summary>
    /// Handles one press per generic area, since genericpressed blocks repeats. Leaving the area
    /// without pressing reports -1, a miss. With accuracySpeedBoost on, the boost is added to the
    /// user's base maxRunSpeed and the current speed jumps to the new maximum. Accuracy 0.8 with
    /// maxSpeedBoost 10 adds 8, while a miss gives -10, which is clamped to 0.
    /// </summary>
    public void GenericAreaPress(bool exiting) {

        if (genericpressed) {
            return;
        }
        genericpressed = true;

        float accuracy = -1f;
        if (!exiting) {
            accuracy = main.monsterCollision.currentGenericRoot.GetAccuracy(main);
            accuracy = main.monsterModifiers.GetAccuracyModified(accuracy);
        }
        main.monsterCollision.currentGenericRoot.OnPress(accuracy);

        RaceManager.Instance.OnPlayerActionEvent(main, RaceManager.EPlayerActionEvent.eBoostArea, accuracy);

        if (main.monsterCollision.currentGenericRoot.accuracySpeedBoost) {
            //calculate final speed based on data
            float maxSpeedBoost = accuracy * main.monsterCollision.currentGenericRoot.maxSpeedBoost;
            if (maxSpeedBoost < 0f) {
                maxSpeedBoost = 0f;
            }
            main.monsterStats.userStats.maxRunSpeed.value += maxSpeedBoost;
            main.monsterStats.CombineStats();
            accumulatedHorizontalSpeedWoBonuses = main.monsterStats.combinedStats.maxRunSpeed.value;
        }
    }

    public void GenericAreaUpdate() {
        if (main.monsterCollision.inGenericArea) {
            if (main.monsterInput.inputActionDownFixed) {
                GenericAreaPress(false);
            }
        }
    }

    /// <summary>
    /// The per-frame order is: teleport, generic area, boost and start acceleration, speed, ground
    /// raycast, height, rotation, then the physics move. Crashed racers and teleport frames skip
    /// all of it.
    /// </summary>
    override public void UpdateComponent() {

        if (main.monsterState == MonsterMain.MonsterState.RaceCrashed) {
            return;
        }

        bool teleported = UpdateTeleport();
        if (teleported) {
            return;
        }

        GenericAreaUpdate();

        MonsterStats combinedStats = main.monsterStats.combinedStats;

        boost.UpdateComponent();

        monsterStartAcceleration.UpdateComponent();

        Vector3 p = gameObject.transform.position;
        Vector3 p4 = p;
        Vector3 nextWayPoint = main.monsterWaypoint.GetTargetPosition(p);
        nextWayPoint.y = 0.0f;
        p.y = 0.0f;

        Vector3 moveDir = (nextWayPoint - p);
        moveDir.Normalize();

        float inputaccel = 0f;
        if (heightState == EHeightState.grounded) {
            inputaccel = combinedStats.acceleration.value;
        }
        else {
            inputaccel = 0f;
        }

        //determine start boost multiplier
        if (RaceManager.Instance.raceState == RaceManager.RaceState.Countdown) {
            if (main.controllerType == MonsterMain.ControllerType.Player) {
                if (!UIManager.Instance.m_CountdownActive) {
                    UIManager.Instance.m_CountdownActive = true;
                }
            }

            if (main.monsterInput.inputActionDownFixed) {
                // A countdown press counts only once countdownCurrent is below 90% of countdown,
                // for example under 2.7 with a countdown of 3.
                if (RaceManager.Instance.countdownCurrent < RaceManager.Instance.countdown * 0.9f) {
                    SetStartMultiplier(RaceManager.Instance.countdownCurrent);
                }
            }
        }

        float mult = monsterStartAcceleration.GetBoostedAccelerationMultiplier();
        if (monsterStartAcceleration.monsterComponentActive) {
            // The start boost scales acceleration by 1 + mult, so mult 0.5 turns 10 into 15.
            inputaccel += mult * inputaccel;
        }

        if (main.monsterState == MonsterMain.MonsterState.RaceRunning) {
            accumulatedHorizontalSpeedWoBonuses += main.deltaTime * inputaccel;
        }


        float maximumMovementSpeed = combinedStats.maxRunSpeed.value;

        // The clamp also keeps speed from going below 0. Boost is added after the clamp, so
        // finalHorizontalSpeed can exceed maxRunSpeed.
        accumulatedHorizontalSpeedWoBonuses = Mathf.Clamp(accumulatedHorizontalSpeedWoBonuses, 0f, maximumMovementSpeed);

        finalHorizontalSpeed = accumulatedHorizontalSpeedWoBonuses;
        finalHorizontalSpeed += boost.currentBoostSpeed;


        bool horzmove = doHorizontalMove();
        if (horzmove) {
            p4 = p + (moveDir * main.deltaTime * finalHorizontalSpeed);
        }
        else {
            p4 = p;
        }

        Vector3 p5 = p4;
        p5.y = this.transform.position.y;

        bool foundGround = false;
        // The ray starts at the new horizontal spot at the current height. Without ground, the
        // fallback is 100 below the flat point, or the racer's own position when fallIfNoGround is
        // off.
        if (MonsterUtility.RayCastTerrainGround(p5, 1000f, ref rayhit)) {
            groundPoint = rayhit.point;
            foundGround = true;
        }
        else
            if (fallIfNoGround) {
                groundPoint = p4;
                groundPoint.y += -100f;
            }
            else {
                groundPoint = this.gameObject.transform.position;
            }

        UpdateHeightNew(ref p4);


        if (!debugVerticalMotionEnabled) {
            p4.y = this.gameObject.transform.position.y;
        }

        Quaternion final = Quaternion.identity;
        if (foundGround) {
            if (heightState == EHeightState.grounded) {
                // The cross of the ground normal with the racer's left gives forward along the
                // slope, so grounded racers tilt to the terrain.
                Vector3 crossforward = Vector3.Cross(rayhit.normal, -this.gameObject.transform.right);

                final.SetLookRotation(crossforward, rayhit.normal);
            }
        }

        if ((moveDir.magnitude != 0f) && (main.monsterState == MonsterMain.MonsterState.RaceRunning ||
            main.monsterState == MonsterMain.MonsterState.RaceFinished)) {
            Quaternion target = Quaternion.identity;
            target.SetLookRotation(moveDir);
            target = final * target;

            //interpolate with current to do a lerping rotation for fun stuff
            if (main.monsterLoop.currentLoopSequenceArea) {
                // Inside a loop sequence area, rotation is forced to identity and the position is
                // not moved here.
                gameObject.transform.rotation = Quaternion.identity;
            }
            else {
                gameObject.rigidbody.MoveRotation(
                    Quaternion.Slerp(gameObject.transform.rotation, target, main.deltaTime * RotationSpeed));
            }
        }

        //record the frame move
        this.frameMove = p4 - gameObject.transform.position;
        if (main.controllerType == MonsterMain.ControllerType.Player) {
            RaceManager.Instance.LogPlayerFrameMove(this.frameMove);
        }

        if (this.main.monsterLoop.currentLoopSequenceArea) {
            return;
        }
        this.newPosition = p4;
        this.gameObject.rigidbody.MovePosition(this.newPosition);
    }
}
