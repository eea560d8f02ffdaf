/*
 * Shows one consumable item type: its count read from the active profile's inventory, a press
 * effect when the item is used, and an active-state effect with toggle sounds. Pressing asks the
 * player's racer to toggle that item. Each frame the icon mirrors whether the racer has the item
 * active.
 */
using UnityEngine;

namespace OBRIFEN {
    public class UIConsumableIcon : MonoBehaviour {
        public PlayerInventory.Item.Type m_Type;
        public UILabel m_CountLabel;
        public ParticleSystem m_OnPressEffect;
        public GameObject m_OnActiveEffect;
        // Use this for initialization
        void Start () {
            UpdateCount();    
        }
        public void Activate(){
            
        }
        public void OnItemUsed(){
            if(m_OnPressEffect){
                // The effect object is switched on before Play so that its particles can be seen.
                m_OnPressEffect.gameObject.SetActive(true);
                m_OnPressEffect.Play();

                UpdateCount();
            }
        }
        public void UpdateCount()
        {
            if(m_CountLabel){
                // The count is read fresh from the active profile on each call and is not cached
                // here.
                m_CountLabel.text = Singleton<MonsterProfileManager>.Instance.activeProfile.playerInventory.GetItemCount(m_Type).ToString();
            }
        }
        public void OnPress(){
            MonsterMain mm = Singleton<RaceManager>.Instance.GetPlayerRacer();
            if(mm != null){
                mm.ToggleConsumableAbility(m_Type);
            }
        }
        void Update () {
            MonsterMain mm = Singleton<RaceManager>.Instance.GetPlayerRacer();
            if(mm){
                // Holds the previous frame's state, used to spot the frame on which the effect
                // turns on or off.
                bool pActive = m_OnActiveEffect.activeSelf;
                if(mm.IsItemActive(m_Type)){
                    m_OnActiveEffect.SetActive(true);
                }else{
                    m_OnActiveEffect.SetActive(false);
                }
                // Turning on: any deactivate sound is cut and the activate sound plays, once per
                // change rather than every frame.
                if(m_OnActiveEffect.activeSelf && !pActive){
                    if(Singleton<RaceManager>.Instance.commonRaceAudio.AudConsumableToggleDeactivate){
                        Singleton<RaceManager>.Instance.commonRaceAudio.AudConsumableToggleDeactivate.Stop(true);
                    }
                    if(Singleton<RaceManager>.Instance.commonRaceAudio.AudConsumableToggleActivate){
                        Singleton<RaceManager>.Instance.commonRaceAudio.AudConsumableToggleActivate.Play();
                    }
                    
                }
                // Turning off is the mirror case: the deactivate sound plays and the activate
                // sound is stopped.
                if(!m_OnActiveEffect.activeSelf && pActive){
                    if(Singleton<RaceManager>.Instance.commonRaceAudio.AudConsumableToggleDeactivate){
                        Singleton<RaceManager>.Instance.commonRaceAudio.AudConsumableToggleDeactivate.Play();
                    }
                    if(Singleton<RaceManager>.Instance.commonRaceAudio.AudConsumableToggleActivate){
                        Singleton<RaceManager>.Instance.commonRaceAudio.AudConsumableToggleActivate.Stop(true);
                    }
                    
                }
            }
        }
    }
}
