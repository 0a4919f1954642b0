/*
 * Base class for linked devices, each holding an integer state and a power flag. Power is derived
 * from the states of its inputs, then state is updated, both are saved, animations run only when
 * state changed, and outputs are notified after propagationDelay. Player calls enter through
 * Trigger and always propagate, while notified outputs go through NotifyChange and propagate only
 * when enablePropagation is set. Subclasses plug into this fixed sequence by overriding
 * CheckInputs, UpdateInternState and ManageAnimations.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Mechanics : MonoBehaviour {
	public int state;
	protected int lastState;
	public int isPowered;
	protected int lastIsPowered;
	[Header ("Generic Mechanics Parameters")]
	public List<GameObject> inputs = new List<GameObject>();
	public List<GameObject> outputs = new List<GameObject>();
	public List<GameObject> cameras = new List<GameObject>();
	public List<GameObject> gameObjects = new List<GameObject>();
	/// <summary>
	/// Number of states; the default UpdateInternState wraps state into 0..maxState-1.
	/// </summary>
	protected int maxState = 2;
	public bool enablePropagation = true;
	public bool enableSave = true;
	public float propagationDelay;
	public bool enableTriggerPropagation;

	public bool IsPowered() {
		return isPowered != 0 ? true : false;
	}
	
	public virtual bool IsActionnable() {
		return false;
	}
	
	public virtual void Action() {
	}
	
	public virtual string GetActionNameKey() { return string.Empty; }
	
	public void Switch() {
		Trigger(1);
	}
	
	public bool HasInputs() {
		return inputs.Count > 0 ? true : false;
	}
	
	public void Trigger () {
		Trigger(1);
	}
	
	public void TriggerUp() {
		Trigger(1);
	}
	
	/// <summary>
	/// Only TriggerDown steps backwards; Switch, Trigger and TriggerUp all step forward by one.
	/// </summary>
	public void TriggerDown() {
		Trigger(-1);
	}
	
	public void Trigger (int triggerValue) {
		// Previous values are kept so overrides can compare old and new, as Discrete platforms do
		// with lastIsPowered.
		lastIsPowered = isPowered;
		CheckInputs();
		lastState = state;
		UpdateInternState(triggerValue);
		SaveState();
		if (state != lastState) {
			ManageAnimations("player");
		}
		ForcePropagate("player");
	}
	
	private void NotifyChange(string origin) {
		lastIsPowered = isPowered;
		CheckInputs();
		lastState = state;
		// Notifications pass 0, so the default update leaves state as is; only subclasses that
		// derive state from power react.
		UpdateInternState(0);
		SaveState();
		if (state != lastState) {
			ManageAnimations(origin);
		}
		SafePropagate(origin);
	}
	
	protected virtual void CheckInputs() {
		// Powered only if every input has a nonzero state; with no inputs it stays 1. Every input
		// must carry a Mechanics component.
		isPowered = 1;
		foreach (GameObject input in inputs) {
			if (input.GetComponent<Mechanics>().state == 0) {
				isPowered = 0;
			}
		}
	}
	
	protected virtual void UpdateInternState(int triggerValue) {
		// Unpowered objects ignore triggers.
		if (isPowered != 0) {
			// With maxState 2, state 1 plus 1 gives 2 and wraps to 0; state 0 minus 1 gives -1 and
			// becomes 1.
			state += triggerValue;
			if (state >= maxState) {
				state -= maxState;
			}
			if (state < 0) {
				state += maxState;
			}
			Debug.Log(state);
		}
	}
	
	protected virtual void ManageAnimations(string origin) {}
	
	private void ForcePropagate(string origin) {
		StartCoroutine(ForcePropagateCoroutine(origin));
	}
	
	private IEnumerator ForcePropagateCoroutine(string origin) {
		yield return new WaitForSeconds(propagationDelay);
		
		foreach (GameObject output in outputs) {
			// Inactive outputs are not notified, but each one adds a one-second pause before the
			// next output.
			if (output.activeSelf) {
				output.GetComponent<Mechanics>().NotifyChange(origin);
			}
			else {
				yield return new WaitForSeconds(1);
			}
		}
	}
	
	private void SafePropagate(string origin) {
		if (enablePropagation) {
			ForcePropagate(origin);
		}
	}
	
	protected void SaveState() {
		if (!enableSave) return;
		
		SaveData.mechanics[Utils.GetFullName(gameObject)] = state;
        // Power is stored under the full name plus "Powered", beside the state key.
        SaveData.mechanics[Utils.GetFullName(gameObject) + "Powered"] = isPowered;
	}

	protected virtual void OnEnable() {
		string id = Utils.GetFullName(gameObject);
        if (SaveData.mechanics.ContainsKey(id)) {
            state = SaveData.mechanics[id];
        }
		lastState = state;
		
		id = Utils.GetFullName(gameObject) + "Powered";
		if (SaveData.mechanics.ContainsKey(id)) {
            isPowered = SaveData.mechanics[id];
        }
		else if (inputs.Count == 0) {
			isPowered = 1;
		}
		lastIsPowered = isPowered;
		
		// After restoring saved values, visuals are refreshed with origin "enable" and outputs
		// notified if allowed.
		ManageAnimations("enable");
		SafePropagate("enable");
	}

    /// <summary>
    /// Returns the camera nearest to the player, keeping the earlier one on ties, or null when the
    /// list is empty.
    /// </summary>
    public GameObject GetCamera() {
        if (cameras.Count > 0) {
            GameObject c = cameras[0];
            for (int i = 1; i < cameras.Count; i++) {
                if (Vector3.Distance(MasterManager.player.transform.position, cameras[i].transform.position) < 
                    Vector3.Distance(MasterManager.player.transform.position, c.transform.position)) {
                    c = cameras[i];
                }
            }
            return c;
        }
        return null;
    }
}
