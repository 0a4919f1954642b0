// Stand-in for the free MeleeWeaponTrail script: holds whether the weapon trail emits; no trail is drawn (plain C#, written for this project).
using UnityEngine;

public class MeleeWeaponTrail : MonoBehaviour
{
	[SerializeField] bool _emit = true;

	public bool Emit
	{
		set { _emit = value; }
	}
}
