/*
 * Holds a racer's consumable effects and one-shot overrides that adjust a jump's accuracy and
 * launch speed. Toggle arms or disarms an effect based on the active profile's inventory count.
 * When the jump code asks for a modified value, an armed effect spends one item through Consume,
 * changes the value, and disarms itself once the stock runs out. Values set with
 * SetNextJumpOverride take priority over items and each applies to a single call.
 */
using UnityEngine;

public class MonsterModifiers : MonsterComponent {

    public bool m_SuperPerfectActive = false;
    public bool m_RocketJumpActive = false;
    private float m_RocketJumpSpeedMod = 1.2f;

    /// <summary>
    /// A value of -1 means no override. Any value above -1, zero included, is used by the next
    /// matching Get...Modified call and is then reset to -1.
    /// </summary>
    public float m_AccuracyOverride = -1f;
    public float m_SpeedOverride = -1f;

    override public void Initialize(MonsterMain mm) {
        base.Initialize(mm);
    }

    public void SetNextJumpOverride(float acc, float spd) {
        m_AccuracyOverride = acc;
        m_SpeedOverride = spd;
    }

    public void OnMonsterObjectBuilderDone() {

    }

    public void UpdateKeyboardControls() {
        if (Input.GetKeyDown(KeyCode.Q)) {
            main.ToggleConsumableAbility(OBRIFEN.PlayerInventory.Item.Type.RocketJump);
        }
        else if (Input.GetKeyDown(KeyCode.W)) {
            main.ToggleConsumableAbility(OBRIFEN.PlayerInventory.Item.Type.SuperPerfect);
        }
        else if (Input.GetKeyDown(KeyCode.E)) {
            main.ToggleConsumableAbility(OBRIFEN.PlayerInventory.Item.Type.BoostRefill);
        }
    }

    /// <summary>
    /// Removes one item from the active profile's inventory and notifies the UI only if the removal
    /// succeeded. Callers use the result to apply an effect only when an item was really spent.
    /// </summary>
    public bool Consume(OBRIFEN.PlayerInventory.Item.Type type) {
        bool b = MonsterProfileManager.Instance.activeProfile.playerInventory.UseItem(type);
        if (b) {
            UIManager.Instance.OnItemUsed(type);
        }
        return b;
    }

    /// <summary>
    /// With stock left, the flag flips, so a second toggle disarms the effect. With no stock, the
    /// flag is forced off, which is how the Get...Modified methods disarm an effect after its last
    /// item. Types other than SuperPerfect and RocketJump are ignored.
    /// </summary>
    public void Toggle(OBRIFEN.PlayerInventory.Item.Type type) {
        if (MonsterProfileManager.Instance.activeProfile.playerInventory.GetItemCount(type) > 0) {
            if (type == OBRIFEN.PlayerInventory.Item.Type.SuperPerfect) {
                m_SuperPerfectActive = !m_SuperPerfectActive;
            }
            else if (type == OBRIFEN.PlayerInventory.Item.Type.RocketJump) {
                m_RocketJumpActive = !m_RocketJumpActive;
            }
        }
        else {
            if (type == OBRIFEN.PlayerInventory.Item.Type.SuperPerfect) {
                m_SuperPerfectActive = false;
            }
            else if (type == OBRIFEN.PlayerInventory.Item.Type.RocketJump) {
                m_RocketJumpActive = false;
            }
        }
    }

    public float GetAccuracyModified(float acc) {
        float f = acc;
        if (acc < 0f) {
            //-1 is a miss
            return acc;
        }

        // This check comes after the miss test, so an override never turns a miss into a hit. It
        // comes before the item check, so an overridden jump spends no SuperPerfect item.
        if (m_AccuracyOverride > -1f) {
            f = m_AccuracyOverride;
            m_AccuracyOverride = -1f;
            return f;
        }

        if (m_SuperPerfectActive) {
            if (Consume(OBRIFEN.PlayerInventory.Item.Type.SuperPerfect)) {
                f = 1f;
                if (MonsterProfileManager.Instance.activeProfile.playerInventory.GetItemCount(OBRIFEN.PlayerInventory.Item.Type.SuperPerfect) <= 0) {
                    Toggle(OBRIFEN.PlayerInventory.Item.Type.SuperPerfect);
                }
            }
        }

        return f;
    }

    public void ActivateRocketJumpEffect() {
        main.monsterVehicle.vehicle.SwitchRocketJumpEffect(true);
    }

    public float GetJumpSpeedModified(float jumpSpeed) {
        float f = jumpSpeed;
        if (m_SpeedOverride > -1f) {
            f = m_SpeedOverride;
            m_SpeedOverride = -1f;
            return f;
        }

        if (m_RocketJumpActive) {
            if (Consume(OBRIFEN.PlayerInventory.Item.Type.RocketJump)) {
                ActivateRocketJumpEffect();
                // For example, a launch speed of 30 becomes 36 with the 1.2 multiplier.
                f *= m_RocketJumpSpeedMod;
                if (MonsterProfileManager.Instance.activeProfile.playerInventory.GetItemCount(OBRIFEN.PlayerInventory.Item.Type.RocketJump) <= 0) {
                    Toggle(OBRIFEN.PlayerInventory.Item.Type.RocketJump);
                }
            }
        }

        return f;
    }

    public override void UpdateComponent() {
    }
}
