/*
 * Runs the in-race HUD as a singleton. Initialize wires up child widgets and builds pooled score
 * popups, then hides the object. Each frame, Update drives the boost meter, the consumable group,
 * the countdown stages, and the pause and photo buttons. OnPlayerActionEvent and SpawnScorePrefab
 * take an accuracy value, which GetAccuracySettings maps to a band index in the start or jump
 * table; that index picks a color, a text term and a score tier. The tier selects a display from
 * Scoring's rotating pools, which Reset rewinds along with the countdown and the consumable icons.
 */
using UnityEngine;
using OBRIFEN;
using System.Collections.Generic;
public class UIManager : Singleton<UIManager> {
    [System.Serializable]
    public class StuntTextLocalization
    {
        public I2.Loc.Localize localization;
        public UILabel label;
        public string holdId;
        public string failId;
        public string winId;
    }
    /// <summary>
    /// Gates UpdateCountdown in Update; Reset clears it.
    /// </summary>
    public bool m_CountdownActive;

    public bool IsPaused
    {
        get
        {
            // Returns false when no pause screen has been assigned or found.
            return pauseScreen != null ? pauseScreen.paused : false;
        }
    }

    public MonsterPauseRace pauseScreen;
	public UIWidget m_HidableHUDElementsContainer;

	public I2.Loc.Localize tapToStartText;
	public UILabel tapToStartTextLabel;
    public MonsterMain playerMonsterMain;

    /// <summary>
    /// Indexed in step with the multiplier bands, so band i uses color[i]. It needs at least as
    /// many entries as the longest band table that can match.
    /// </summary>
    public Color32 [] color;


	public UISprite CountdownPrefab;

	/// <summary>
	/// Countdown stage from 0 to 4; each stage advances once, as set in UpdateCountdown.
	/// </summary>
	int CountDownTimer = 0;
   
    /// <summary>
    /// Filled once in Initialize from the consumable group, inactive icons included.
    /// </summary>
    public List<OBRIFEN.UIConsumableIcon> m_ConsumableIcons = new List<OBRIFEN.UIConsumableIcon>();


    public MonsterUIAccuracyDisplay accuracyDisplay;

    public Animator tutorialFinger;

    public PauseButton pauseButton;
    public TakeScreenshotButton photoButton;
    public UITweener screenshotFlashEffectTweener;

    [System.Serializable]
    public class Scoring
    {
        bool initialized = false;
        /// <summary>
        /// Values cast to int address the index array, and last gives that array its length of 5,
        /// so any new tier must go before last.
        /// </summary>
        public enum eType{
            miss = 0,
            good,
            excelent,
            perfect,
            superperfect,
            last
        }
        public GameObject missScorePrefab;
        public GameObject goodScorePrefab;
        public GameObject excelentScorePrefab;
        public GameObject perfectScorePrefab;
        public GameObject superPerfectScorePrefab;

        /// <summary>
        /// Length of the current run of consecutive superperfect scores; three in a row unlocks an
        /// achievement.
        /// </summary>
        public int m_SuperPerfectCounter = 
            0;
        
        /// <summary>
        /// Size of each tier's pool. GetPrefab cycles through this many displays, so a further
        /// popup of the same tier reuses the oldest one.
        /// </summary>
        public int maxpoolcount = 2;
        public List<MonsterUIScoreDisplay> missScorePrefabPool = new List<MonsterUIScoreDisplay>();
        public List<MonsterUIScoreDisplay> goodScorePrefabPool = new List<MonsterUIScoreDisplay>();
        public List<MonsterUIScoreDisplay> excelentScorePrefabPool = new List<MonsterUIScoreDisplay>();
		public List<MonsterUIScoreDisplay> perfectScorePrefabPool = new List<MonsterUIScoreDisplay>();
		public List<MonsterUIScoreDisplay> superPerfectScorePrefabPool = new List<MonsterUIScoreDisplay>();
        /// <summary>
        /// The next pool slot for each tier, advanced and wrapped in GetPrefab.
        /// </summary>
        public int[] index = new int[(int)eType.last];

		
		public List<MonsterUIScoreDisplay> scoreDisplayPrefabList = new List<MonsterUIScoreDisplay>();

        /// <summary>
        /// Builds the pools on first use. It then restarts the tweens and particles of every pooled
        /// display and clears the superperfect run.
        /// </summary>
        public void Reset(){
            if(!initialized){
                Initialize();
            }
            for(int i = 0;i < maxpoolcount;i++){
                if(missScorePrefabPool.Count > i){
                    missScorePrefabPool[i].Reset();
                }
                if(goodScorePrefabPool.Count > i){
                    goodScorePrefabPool[i].Reset();
                }
                if(excelentScorePrefabPool.Count > i){
                    excelentScorePrefabPool[i].Reset();
                }
                if(perfectScorePrefabPool.Count > i){
                    perfectScorePrefabPool[i].Reset();
                }
                if(superPerfectScorePrefabPool.Count > i){
                    superPerfectScorePrefabPool[i].Reset();
                }
            }
            m_SuperPerfectCounter = 0;
        }
        /// <summary>
        /// Clones the prefab under the UI manager and resets its scale to one after reparenting.
        /// The clone is pooled only if it carries a MonsterUIScoreDisplay, whose Initialize gathers
        /// its tweens and particles.
        /// </summary>
        void Add(GameObject prefab, List<MonsterUIScoreDisplay> arr){
            GameObject go = Instantiate(prefab) as GameObject;
            go.transform.parent = Singleton<UIManager>.Instance.transform;
            go.transform.localScale = Vector3.one;
            MonsterUIScoreDisplay scoreDisplay = go.GetComponent<MonsterUIScoreDisplay>();
            if(scoreDisplay){
                arr.Add(scoreDisplay);
                scoreDisplay.Initialize();
            }
        }
        
        /// <summary>
        /// Runs only once. Each of maxpoolcount rounds adds one instance per assigned tier prefab,
        /// so with a count of 2 each assigned tier gets two displays.
        /// </summary>
        public void Initialize(){
            if(initialized){
                return;
            }
            initialized = true;
            for(int i = 0;i < maxpoolcount;i++){
                if(missScorePrefab){
                    Add(missScorePrefab, missScorePrefabPool);
                }
                if(goodScorePrefab){
                    Add(goodScorePrefab, goodScorePrefabPool);
                }
                if(excelentScorePrefab){
                    Add(excelentScorePrefab, excelentScorePrefabPool);
                }
                if(perfectScorePrefab){
                    Add(perfectScorePrefab, perfectScorePrefabPool);
                }
                if(superPerfectScorePrefab){
                    Add(superPerfectScorePrefab, superPerfectScorePrefabPool);
                }
            }

        }
        /// <summary>
        /// Returns the display at the tier's current slot and moves the slot on; with maxpoolcount
        /// 2, successive calls give slots 0, 1, 0. It returns null when the tier has no prefab, and
        /// otherwise expects Initialize to have filled the pool.
        /// </summary>
        public MonsterUIScoreDisplay GetPrefab(eType type)
		{
            MonsterUIScoreDisplay x = null;
            int currType = (int)type;
            switch(type){
            case eType.miss:
                if(missScorePrefab == null){
                    x = null;
                }else{
                    x = missScorePrefabPool[index[currType]];
                }
                break;
            case eType.good:
                if(goodScorePrefab == null){
                    x = null;
                }else{
                    x = goodScorePrefabPool[index[currType]];
                }
                break;
            case eType.excelent:
                if(excelentScorePrefab == null){
                    x = null;
                }else{
                    x = excelentScorePrefabPool[index[currType]];
                }
                break;
            case eType.perfect:
                if(perfectScorePrefab == null){
                    x = null;
                }else{
                    x = perfectScorePrefabPool[index[currType]];
                }
                break;
            case eType.superperfect:
                if(superPerfectScorePrefab == null){
                    x = null;
                }else{
                    x = superPerfectScorePrefabPool[index[currType]];
                }
                break;
            default:
                break;
            }
            // The slot advances even when no display is returned.
            index[currType]++;
            if(index[currType] >= maxpoolcount){
                index[currType] = 0;
            }
            if(x != null){
                // Restarts the reused display's effects before the caller activates it.
                x.Reset();
            }
            return x;
		}
	}
    public Scoring scoring;


    /// <summary>
    /// Registers the HUD for the in-game menu state and looks among its children for any widgets
    /// not yet assigned. It then builds the score pools and leaves the HUD inactive.
    /// </summary>
    public void Initialize()
    {
        Singleton<MenuMainScript>.Instance.AddToToggleList(MenuMainScript.MenuState.InGame, gameObject);

        if (accuracyDisplay == null)
        {
            accuracyDisplay = GetComponentInChildren<MonsterUIAccuracyDisplay>();
        }
        if (accuracyDisplay)
        {
            accuracyDisplay.gameObject.SetActive(false);
        }

        if (pauseScreen == null)
        {
            // Inactive children are included; the first pause screen found is used and initialized
            // here.
            MonsterPauseRace[] mRace = transform.GetComponentsInChildren<MonsterPauseRace>(true);
            if (mRace.Length > 0)
            {
                pauseScreen = mRace[0];
                pauseScreen.Initialize();
            }
        }
        if (m_HidableHUDElementsContainer == null)
        {
            m_HidableHUDElementsContainer = Utility.FindObject<UIWidget>(transform, "HideableHUDContainer");
        }

        scoring.Initialize();

       

        if (pauseButton == null)
        {
            pauseButton = GetComponentInChildren<PauseButton>();
        }
        if (photoButton == null)
        {
            photoButton = GetComponentInChildren<TakeScreenshotButton>();
        }
        if (screenshotFlashEffectTweener == null)
        {
            Transform flashEffect = transform.FindChild("TakeScreenshotEffect");
            if (flashEffect != null)
            {
                screenshotFlashEffectTweener = flashEffect.GetComponent<UITweener>();
            }
        }
        // The Count check stops repeated Initialize calls from adding the icons twice.
        if(m_ConsumableGroup && m_ConsumableIcons.Count == 0){
            UIConsumableIcon[] icons = m_ConsumableGroup.GetComponentsInChildren<UIConsumableIcon>(true);
            m_ConsumableIcons.AddRange(icons);
            m_ConsumableIconsTable = Utility.FindObject<UITable>(m_ConsumableGroup.transform);
        }
        gameObject.SetActive(false);
    }
    public GameObject m_ConsumableGroup;
    public UITable m_ConsumableIconsTable;
    /// <summary>
    /// Refreshes each icon's count and shows its slot only when the item count is above zero;
    /// BoostRefill also needs boost to be unlocked on the player's racer. Does nothing when there
    /// is no player racer.
    /// </summary>
    public void UpdateConsumableIcons(){
        MonsterMain mm = Singleton<RaceManager>.Instance.GetPlayerRacer();
        if(mm == null){return;}
        for(int i = 0;i < m_ConsumableIcons.Count;i++){
            m_ConsumableIcons[i].UpdateCount();
            bool show = false;
            int n = Singleton<MonsterProfileManager>.Instance.activeProfile.playerInventory.GetItemCount(m_ConsumableIcons[i].m_Type);
            if(n > 0){
                if(m_ConsumableIcons[i].m_Type == PlayerInventory.Item.Type.BoostRefill){
                    if(mm.monsterStats.combinedStats.boostUnlocked.value > 0){
                        show = true;
                    }
                }else{
                    show = true;
                }            
            }
            // The icon itself is always enabled; visibility is set on its parent, which the table
            // lays out.
            m_ConsumableIcons[i].gameObject.SetActive(true);
            m_ConsumableIcons[i].transform.parent.gameObject.SetActive(show);
        }
        if(m_ConsumableIconsTable){
            m_ConsumableIconsTable.gameObject.SetActive(true);
            // Makes the table lay out again after slots have been shown or hidden.
            m_ConsumableIconsTable.repositionNow = true;
        }
    }

    /// <summary>
    /// Clears the race HUD state: the score pools and superperfect run, the countdown stage, the
    /// boost button, the accuracy display and the consumable icons, which UpdateConsumableIcons can
    /// enable again.
    /// </summary>
    public void Reset(bool startingrace){
        scoring.Reset();
        CountDownTimer = 0;
        m_CountdownActive = false;
        boostButton.Deactivate();
        accuracyDisplay.gameObject.SetActive(false);

        for(int i = 0;i < m_ConsumableIcons.Count;i++){
            m_ConsumableIcons[i].gameObject.SetActive(false);
        }
    }

    public void OnMonsterTrackUIInitialized()
    {
        if(accuracyDisplay){
            accuracyDisplay.Initialize();
        }
    }
    public void OnItemUsed(PlayerInventory.Item.Type type){
        // Every icon of the matching type is notified, not just the first one.
        for(int i = 0; i < m_ConsumableIcons.Count;i++){
            if(m_ConsumableIcons[i].m_Type == type){
                m_ConsumableIcons[i].OnItemUsed();
            }
        }
    }
    /// <summary>
    /// eStart uses the start bands; every other event type uses the jump bands.
    /// </summary>
    public void OnPlayerActionEvent(RaceManager.EPlayerActionEvent type, float value)
    {
        Color c;
        string txt;
        if(type == RaceManager.EPlayerActionEvent.eStart){
            GetAccuracySettings(multiplierStartData, value, out c, out txt);
            
        }else{
            GetAccuracySettings(multiplierJumpData, value, out c, out txt);
        }
        accuracyDisplay.Play(value, c, txt);
    }
    
    /// <summary>
    /// Turns an accuracy into a tier through the band index. For example, an accuracy inside the
    /// third band (index 2) gives excelent, no match (-1) or index 0 gives miss, and index 4 or
    /// more gives superperfect.
    /// </summary>
    public void SpawnScorePrefab(RaceManager.EPlayerActionEvent type, float accuracy, int score){

        int iScore;
        string txt = string.Empty;
        Color c = Color.white;
        if(type == RaceManager.EPlayerActionEvent.eStart){
            iScore = GetAccuracySettings(multiplierStartData, accuracy, out c, out txt);
        }else{
            iScore = GetAccuracySettings(multiplierJumpData, accuracy, out c, out txt);
        }
        
        Scoring.eType t = Scoring.eType.good;
        if(iScore <= 0){
            t = Scoring.eType.miss;
        }else if(iScore == 1){
            t = Scoring.eType.good;
        }else if(iScore == 2){
            t = Scoring.eType.excelent;
        }else if(iScore == 3){
            t = Scoring.eType.perfect;
        }else{
            t = Scoring.eType.superperfect;
        }
        // Any other tier breaks the run. From the third superperfect in a row onward, each further
        // one calls the unlock again.
        if(t == Scoring.eType.superperfect)
        {
            scoring.m_SuperPerfectCounter ++;
            if(scoring.m_SuperPerfectCounter >= 3)
            {
                Singleton<AchievementsManager>.Instance.UnlockAchievement("Achieve_SuperPerfect");
            }
        }
        else
        {
            scoring.m_SuperPerfectCounter = 0;
        }
        MonsterUIScoreDisplay prefab = scoring.GetPrefab(t);
        // Null when the tier has no prefab assigned; nothing is shown then.
        if(prefab == null){
            return;
        }
        prefab.gameObject.SetActive(true);
        // Anchored to the player indicator so the popup follows it, showing the raw score.
        prefab.Activate(Singleton<MonsterTrackUIManager>.Instance.playerIndicator.gameObject, score );

    }
    
    
    public void OnBoostButtonRelease()
    {
        boostButton.buttonDown = false;
    }
    public void OnBoostButtonDown()
    {
        boostButton.buttonDown = true;
    }
    /// <summary>
    /// Shows the consumable group whenever the race manager allows consumables; this check runs
    /// every frame.
    /// </summary>
    public void UpdateConsumableGroup(){
        if(m_ConsumableGroup){
            m_ConsumableGroup.SetActive(Singleton<RaceManager>.Instance.CanShowConsumables);
            
        }
    }
    // Update is called once per frame
    void Update()
    {
        // test
        if (Input.GetKeyDown(KeyCode.Pause) && pauseScreen != null)
        {
            pauseScreen.Pause();
        }

        UpdateBoostButton();

        UpdateConsumableGroup();
        if(m_CountdownActive){
            UpdateCountdown();
        }

        if (pauseButton)
        {
            bool bEnabled = true;
            // While the game is paused, the hideable HUD is hidden and the pause button goes with
            // it.
            if (GameManager.Instance.IsGamePaused())
            {
                m_HidableHUDElementsContainer.gameObject.SetActive(false);
                bEnabled = false;
            }
            else
            {
                m_HidableHUDElementsContainer.gameObject.SetActive(true);
                // Otherwise the button shows only if the race manager allows it and the race state
                // is before FinishLine; this comparison relies on the enum's order.
                if (!Singleton<RaceManager>.Instance.CanShowPauseButton() ||
                    Singleton<RaceManager>.Instance.raceState >= RaceManager.RaceState.FinishLine)
                {
                    bEnabled = false;
                }
            }

            pauseButton.gameObject.SetActive(bEnabled);
        }

        UpdatePhotoButton();
    }

    /// <summary>
    /// The photo button shows only when screenshots are not force-disabled, tutorial mode is off,
    /// and fewer screenshots exist than the allowed maximum.
    /// </summary>
    public void UpdatePhotoButton()
    {
        if (photoButton)
        {
            bool bActive = false;
            if (!Singleton<MonsterScreenshotManager>.Instance.forceDisable)
            {
                if (!Singleton<MonsterProfileManager>.Instance.activeProfile.tutorialProgression.tutorialModeActive)
                {

                    if (Singleton<ScreenshotManager>.Instance.screenshotList.Count <
                        Singleton<MonsterScreenshotManager>.Instance.maxScreenshots)
                    {
                        bActive = true;
                    }
                }
            }
            photoButton.gameObject.SetActive(bActive);
        }
    }
	
    void UpdateBoostButton()
    {
        // Without a group, the boost button is left untouched.
        if (boostButton.group == null)
        {
            return;
        }
        if (Singleton<RaceManager>.Instance.CanShowBoost)
        {
            boostButton.Activate();
        }
        else
        {
            boostButton.Deactivate();
        }

        if (boostButton.fillerTexture)
        {
            float val = 0.0f;
            if (playerMonsterMain)
            {
                // The display value runs from 0 to 100, so a value of 50 gives a fill of 0.5.
                val = playerMonsterMain.monsterMovement.boost.displayValue / 100.0f;
            }
            boostButton.fillerTexture.fillAmount = val;
            // Reaching full: only an exact 1.0, meaning a display value of 100, counts, and the
            // previous frame must have been below it.
            if (boostButton.previousValue < 1.0f &&
                val == 1.0f)
            {
                boostButton.backgroundTexture.spriteName = "BtnNitroGlow";
                boostButton.activateScaleTween.PlayForward();
                boostButton.activateAlphaTween.PlayForward();
                if (boostButton.boostParticles.isPaused)
                {
                    boostButton.boostParticles.Play();
                }
            }
            else if (boostButton.previousValue == 1.0f &&
                val < 1.0f)
            {
                // Leaving full: swap back to the empty sprite, play the reverse tweens, and pause
                // and clear the particles.
                boostButton.backgroundTexture.spriteName = "BtnNitroEmpty";
                boostButton.activateScaleBackTween.PlayForward();
                boostButton.activateAlphaBackTween.PlayForward();
                if (boostButton.boostParticles.isPlaying)
                {
                    boostButton.boostParticles.Pause();
                    boostButton.boostParticles.Clear();
                }
            }

            else if (val < 1f &&
                boostButton.boostParticles.isPlaying)
            {
                // On any other frame below full, particles that are still running are paused and
                // cleared as well.
                boostButton.boostParticles.Pause();
                boostButton.boostParticles.Clear();
            }

            // Kept for the next frame's edge checks.
            boostButton.previousValue = val;
        }
    }

    /// <summary>
    /// Steps CountDownTimer from 0 to 4 as countdownCurrent drops below 4.2, 2.8, 1.6 and 0.4. Each
    /// step shows sprites Countdown03 through Countdown00 in turn, with a tween and a sound.
    /// </summary>
    void UpdateCountdown()
    {
        float countdown = Singleton<RaceManager>.Instance.countdownCurrent;

        // Nothing runs without the tap-to-start label, and no stage advances while the tutorial
        // start pause is on.
        if(tapToStartTextLabel != null)
        {
            //do not start the countdown yet
            if (Singleton<TutorialManager>.Instance.startPause)
                return;
            // update this animation here
            if (countdown < 0.4f && CountDownTimer == 3)
            {
                // Only one stage can fire per frame. If countdown is already 0.3 while the stage
                // is 0, only the stage 0 branch matches, so the stages catch up one per frame.
                CountdownPrefab.spriteName = "Countdown00";
                UIPlayTween tween = CountdownPrefab.GetComponent<UIPlayTween>();
                tween.Play(true);
                CountDownTimer = 4;
                if (Singleton<RaceManager>.Instance.commonRaceAudio.AudCountDownGo)
                {
                    Singleton<RaceManager>.Instance.commonRaceAudio.AudCountDownGo.Play();
                }
            }
            else if (countdown < 1.6f && CountDownTimer == 2)
            {
                // On tutorial level 1, the hint finger appears at this stage at a fixed position.
                if (Singleton<RaceManager>.Instance.tutorialLevel == 1)
                {
                    tutorialFinger.gameObject.SetActive(true);
                    tutorialFinger.gameObject.transform.localPosition = new Vector3(585.6352f, -239.9699f, 0);
                }
               
               
                CountdownPrefab.spriteName = "Countdown01";
                UIPlayTween tween = CountdownPrefab.GetComponent<UIPlayTween>();
                tween.Play(true);
                CountDownTimer = 3;
                if (Singleton<RaceManager>.Instance.commonRaceAudio.AudCountDownOne)
                {
                    Singleton<RaceManager>.Instance.commonRaceAudio.AudCountDownOne.Play();
                }
            }
            else if (countdown < 2.8f && CountDownTimer == 1)
            {
                CountdownPrefab.spriteName = "Countdown02";
                UIPlayTween tween = CountdownPrefab.GetComponent<UIPlayTween>();
                tween.Play(true);
                CountDownTimer = 2;
                if (Singleton<RaceManager>.Instance.commonRaceAudio.AudCountDownTwo)
                {
                    Singleton<RaceManager>.Instance.commonRaceAudio.AudCountDownTwo.Play();
                }
            }
            else if (countdown < 4.2f && CountDownTimer == 0)
            {
                CountdownPrefab.spriteName = "Countdown03";
                UIPlayTween tween = CountdownPrefab.GetComponent<UIPlayTween>();
                // This first stage also enables the tween component and starts the tween on the
                // tap-to-start label.
                tween.enabled = true;
                tween.Play(true);
                CountDownTimer = 1;
                if (Singleton<RaceManager>.Instance.commonRaceAudio.AudCountDownThree)
                {
                    Singleton<RaceManager>.Instance.commonRaceAudio.AudCountDownThree.Play();
                }
                UIPlayTween taptostarttween = tapToStartTextLabel.GetComponent<UIPlayTween>();
                taptostarttween.Play(true);

            }

        }

    }

    public void ActivateScreenshotFlashEffect()
    {
        // Plays only if a flash tweener was assigned or found during Initialize.
        if (screenshotFlashEffectTweener)
        {
            screenshotFlashEffectTweener.PlayForward();
        }
    }
    /// <summary>
    /// Widgets and state of the boost button. Deactivate hides it and clears buttonDown, while
    /// Activate only shows it.
    /// </summary>
    [System.Serializable]
    public class BoostButton
    {
        public GameObject group;
        public UISprite backgroundTexture;
        public UISprite fillerTexture;
        public UITweener activateScaleTween;
        public UITweener activateScaleBackTween;
        public UITweener activateAlphaTween;
        public UITweener activateAlphaBackTween;
        public bool buttonDown = false;
        /// <summary>
        /// The fill from the last frame, used by UpdateBoostButton to detect reaching and leaving
        /// full.
        /// </summary>
        public float previousValue = 0.0f;
        public ParticleSystem boostParticles;

        public void Deactivate()
        {
            if (group)
            {
                group.SetActive(false);
            }
            buttonDown = false;
        }
        public void Activate()
        {
            if (group)
            {
                group.SetActive(true);
            }
        }
    }
    public BoostButton boostButton;

    /// <summary>
    /// An inclusive accuracy range from min to max, with the text term shown for it.
    /// </summary>
    [System.Serializable]
    public class MultiplierTextData
    {
        public float min;
        public float max;
        public string name = string.Empty;
    }
    public MultiplierTextData []multiplierStartData;
    public MultiplierTextData []multiplierJumpData;
    public MultiplierTextData lateText;
    public MultiplierTextData earlyText;
    //either multiplier or perfect
    public int GetAccuracySettings(MultiplierTextData[] mulData, float acc, out Color c, out string txt)
    {
        // Returns the index of the first band whose inclusive range holds acc, along with its name
        // and color[i]. For example, bands 0-0.5 and 0.5-1 with acc 0.5 give index 0. With no
        // match it returns -1, white and loc_nothing.
        c = Color.white;
        txt = "loc_nothing";
        for (int i = 0; i < mulData.Length; i++)
        {
            float min = mulData[i].min;
            float max = mulData[i].max;
            if (acc >= min && acc <= max)
            {
                    txt = mulData[i].name;
                    c = color[i];
                return i;
            }
        }
        return -1;
    }
}
