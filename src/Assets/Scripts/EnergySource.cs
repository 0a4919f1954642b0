/*
 * Energy source for the Mechanics system, in two kinds, with state 0 or 1. A magnetite capsule can
 * always be used: inserting it costs one inventoryKey item and taking it back returns one, and the
 * capsule mesh and particles show while state is 1. A lever arm acts only while state is 0 and
 * only if inventoryKey is held, otherwise a dialog plays. GetActionNameKey picks the label key for
 * the current case.
 */
using UnityEngine;

public class EnergySource : Mechanics
{		
    public string inventoryKey;

    public enum EnergySourceType
    {
        MagnetiteCapsule, LeverArm
    }

    private Transform sourceGameObject;

    public EnergySourceType type;

	public override bool IsActionnable()
    {
        if (type == EnergySourceType.MagnetiteCapsule) {
            return true;
        }
        else return (state == 0);
    }
	
	public override void Action()
    {
        if (type == EnergySourceType.MagnetiteCapsule) {
            // A capsule switches when no key is needed, when it is being taken back, or when the
            // item is held.
            if (inventoryKey == null || state == 1 || SaveData.inventory.ContainsKey(inventoryKey))
                this.Switch();
            else {
                MasterManager.Get().GetComponent<DialogPlayer>().Play("energySource");
            }
        } else if (type == EnergySourceType.LeverArm) {
            if (SaveData.inventory.ContainsKey(inventoryKey)) {
                this.Switch();
            } else {
                MasterManager.Get().GetComponent<DialogPlayer>().Play("leverArmSource");
            }
        }
	}
	
	public override string GetActionNameKey()
    {
        if (type == EnergySourceType.MagnetiteCapsule) {
            if (state == 1)
                return "take";
            else return "activate";
        } else if (type == EnergySourceType.LeverArm) {
            if (SaveData.inventory.ContainsKey(inventoryKey))
                return "fix";
            else return "look";
        }

        return string.Empty;
	}

    public bool IsTakable() {
        return type == EnergySourceType.MagnetiteCapsule && inventoryKey != null && state == 1;
    }

    protected override void UpdateInternState(int triggerValue)
    {
        // A null key toggles without touching the inventory.
        if (inventoryKey == null) {
            state = 1 - state;
            return;
        }

        // Inserting spends one item; a count of 1 drops to 0 and the entry is removed, so
        // ContainsKey means at least one remains.
        if (SaveData.inventory.ContainsKey(inventoryKey) && state == 0)
        {
            state = 1 - state;
            SaveData.inventory[inventoryKey] -= 1;
            if(SaveData.inventory[inventoryKey]==0) {
                SaveData.inventory.Remove(inventoryKey);
            }
        }
        else if (state == 1)
        {
            // Taking back adds one, creating the entry if absent; in state 0 without the item
            // nothing changes.
            state = 1 -state;                
            if (!SaveData.inventory.ContainsKey(inventoryKey)) {
                SaveData.inventory[inventoryKey] = 1;
            } else {
                SaveData.inventory[inventoryKey] += 1;
            }
        }
    }

    protected override void ManageAnimations(string origin) {
        Debug.Log("EnergySource.ManageAnimations");
        if (type == EnergySourceType.MagnetiteCapsule) {
            if (state == 1) {
                sourceGameObject.GetComponentInChildren<SkinnedMeshRenderer>().enabled = true;
                sourceGameObject.GetComponentInChildren<ParticleSystem>().emissionRate = 10;
            } else {
                sourceGameObject.GetComponentInChildren<SkinnedMeshRenderer>().enabled = false;
                sourceGameObject.GetComponentInChildren<ParticleSystem>().emissionRate = 0;
            }
        }
    }

    void Awake () {
        if (type == EnergySourceType.MagnetiteCapsule) {
            // Only capsules look up the capsule child, which ManageAnimations uses.
            sourceGameObject = transform.Find("capsule");
        }
    }
}
