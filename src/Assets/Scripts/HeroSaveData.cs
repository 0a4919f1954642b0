using UnityEngine;


/// <summary>
/// Mission is a value type: change it through missions[i] directly, as the loops below do, because
/// a copied local would leave the array untouched.
/// </summary>
[System.Serializable] // Make the structure appear in the editor

/// <summary>
/// Structure contenant les informations sur une mission.
/// </summary>
public struct Mission 
{
	public string name; //nom
	public int money; //récompense
	public bool enabled; //actif
	public bool done; //réussie
	public bool read; //connue (la quête a été donnée)
	public string avatar; //pnj associé à la mission (non utilisé)

	/// <summary>
	/// Initialise une mission
	/// </summary>
	/// <param name="_name">nom</param>
	/// <param name="_money">récompense</param>
	/// <param name="_avatar">avatar</param>
	public void Init(string _name, int _money, string _avatar){
		// Init also resets the enabled, done and read state, so calling it again restarts the
		// mission.
		name = _name;
		money = _money;
		avatar = _avatar;

		enabled = false;
		done = false;
		read = false;
	}
	
	/// <summary>
	/// Return a readable string with all public members
	/// </summary>
	/// <returns>
	/// The string.
	/// </returns>
	public override string ToString ()
	{
		// For example, "theEgg True False False" (name, enabled, read, done).
		return this.name+" "+this.enabled+" "+this.read+" "+this.done;
	}

}

[System.Serializable] // Make the structure appear in the editor

/// <summary>
/// Informations sur le héros (barre de vie, upgrades, etc.)
/// </summary>
public class HeroSaveData {
	public float life; //point de vie actuels
	public float lifeMax; //point de vie max
	public float climbForce; //point d'endurance actuel
	public float climbForceMax; //point d'endurance max
	public float swimForce; //point d'air actuel
	public float swimForceMax; //point d'air max
	public int money; //coquillages
	public bool swimEnabled; //plongée possible ?
	/// <summary>
	/// Sized by ItemName.Count, so there is one slot per enum value. Elements are written field by
	/// field without being created, which relies on Item being a value type; fields that are not
	/// set keep 0, false or null.
	/// </summary>
	public Item[] items = new Item[(int)ItemName.Count]; //items disponibles (pour l'utilisation les noms connus sont dans l'enum HUDManager.ItemName)
	/// <summary>
	/// initMissions fills exactly indices 0 to 29, so a new mission also needs a bigger array.
	/// </summary>
	public Mission[] missions = new Mission[30]; //missions en cours (il n'y en a pas 30 mais on a prévu de la place au cas où)
	
	/// <summary>
	/// Initialise le héros
	/// </summary>
	public HeroSaveData ()
	{
		// Every gauge starts full: life 5/5, climb 13/13, air 30/30.
		lifeMax = 5;
		life = lifeMax;
		climbForceMax = 13;
		climbForce = climbForceMax;

		swimForceMax = 30;
		swimForce = swimForceMax;

		money = 0;

		// I can't use a list here because Json can not serialize it

		items [(int)ItemName.Shovel].range = 4f;

		items [(int)ItemName.Bo].power = 2;
		items [(int)ItemName.Bo].enabled = false;
		items [(int)ItemName.Bo].charge = 1f;
		items [(int)ItemName.Bo].range = 4;
		// Bo, Stones, Grapple and Flute get ammo -1; the other items keep 0.
		items [(int)ItemName.Bo].ammo = -1;

		items [(int)ItemName.Arrow].range = 30f;
		items [(int)ItemName.Arrow].power = 5;
		items [(int)ItemName.Arrow].enabled = false;
		items [(int)ItemName.Arrow].charge = 0.35f;
		items [(int)ItemName.Arrow].prefab = "Prefabs/Items/arrowRoot";
		items [(int)ItemName.Arrow].v0 = 30f;

		items [(int)ItemName.Stones].range = 10f;
		items [(int)ItemName.Stones].enabled = false;
		items [(int)ItemName.Stones].charge = 0.35f;
		items [(int)ItemName.Stones].ammo = -1;
		items [(int)ItemName.Stones].prefab = "Prefabs/Items/slingStoneRoot";
		items [(int)ItemName.Stones].v0 = 20f;

		items [(int)ItemName.Grapple].range = 250f;
		items [(int)ItemName.Grapple].enabled = false;
		items [(int)ItemName.Grapple].charge = 0.5f;
		items [(int)ItemName.Grapple].ammo = -1;

		items [(int)ItemName.Bomb].range = 0.1f;
		items [(int)ItemName.Bomb].power = 20;
		items [(int)ItemName.Bomb].enabled = false;
		items [(int)ItemName.Bomb].charge = 0.35f;
		items [(int)ItemName.Bomb].prefab = "Prefabs/Items/bomb";
		items [(int)ItemName.Bomb].v0 = 15f;

		// RegenFruit ammo starts at 0 and becomes 4 on its first unlock in EnableItem.
		items [(int)ItemName.RegenFruit].range = 20f;
		items [(int)ItemName.RegenFruit].power = 0;
		items [(int)ItemName.RegenFruit].enabled = false;
		items [(int)ItemName.RegenFruit].charge = 0.35f;
		items [(int)ItemName.RegenFruit].prefab = "Prefabs/Items/regenFruitProjectile";
		items [(int)ItemName.RegenFruit].v0 = 20f;

		items [(int)ItemName.Flute].range = 15f;
		items [(int)ItemName.Flute].power = 0;
		items [(int)ItemName.Flute].enabled = false;
		items [(int)ItemName.Flute].charge = 0.5f;
		items [(int)ItemName.Flute].prefab = System.String.Empty;
		items [(int)ItemName.Flute].ammo = -1;
		items [(int)ItemName.Flute].v0 = 20f;

		items [(int)ItemName.MagneticArrow].range = 70f;
		items [(int)ItemName.MagneticArrow].power = 5;
		items [(int)ItemName.MagneticArrow].enabled = false;
		items [(int)ItemName.MagneticArrow].charge = 0.35f;
		items [(int)ItemName.MagneticArrow].prefab = "Prefabs/Items/magneticArrow";
		items [(int)ItemName.MagneticArrow].v0 = 40f;

		items [(int)ItemName.Apple].range = 0f;
		items [(int)ItemName.Apple].power = 0;
		items [(int)ItemName.Apple].enabled = false;
		items [(int)ItemName.Apple].charge = 0.5f;
		items [(int)ItemName.Apple].prefab = System.String.Empty;
		items [(int)ItemName.Apple].v0 = 0;
		
		initMissions ();
	}
	
	/// <summary>
	/// Initialise les quetes (missions)
	/// </summary>
	void initMissions ()
	{
		// Mission names are the lookup keys for every method below, so they must be unique.
		// IsMissionEnabled and IsMissionComplete read only the first match.
		missions [0].Init("theEgg", 50, "reno"); //lol qui a crée cette hiérarchie?? tous codés en 'dur'
		missions [1].Init("theBoDojo", 0, "masterJosh"); missions [2].Init("thePirateWarehouse", 80, string.Empty); missions [3].Init("catsEyes", 290, string.Empty); missions [4].Init("theCaptainsHat", 290, string.Empty); missions [5].Init("thePlan2", 300, string.Empty); missions [6].Init("thePlan3", 310, string.Empty); missions [7].Init("thePlan4", 320, string.Empty); missions [8].Init("thePlan5", 320, string.Empty); missions [9].Init("thePlan6", 320, string.Empty); missions [10].Init("plan10", 50, "reno"); missions [11].Init("plan11", 80, string.Empty); missions [12].Init("plan12", 290, string.Empty); missions [13].Init("plan13", 290, string.Empty); missions [14].Init("plan14", 290, string.Empty); missions [15].Init("plan15", 300, string.Empty); missions [16].Init("plan16", 310, string.Empty); missions [17].Init("plan17", 320, string.Empty); missions [18].Init("plan18", 320, string.Empty); missions [19].Init("plan19", 320, string.Empty); missions [20].Init("plan20", 50, "reno"); missions [21].Init("plan21", 80, string.Empty); missions [22].Init("plan22", 290, string.Empty); missions [23].Init("plan23", 290, string.Empty); missions [24].Init("plan24", 290, string.Empty); missions [25].Init("plan25", 300, string.Empty); missions [26].Init("plan26", 310, string.Empty); missions [27].Init("plan27", 320, string.Empty); missions [28].Init("plan28", 320, string.Empty); missions [29].Init("plan29", 320, string.Empty);
	}
	
	/// <summary>
	/// Pour activer une mission
	/// </summary>
	/// <param name="missionName">nom de la mission</param>
	public void EnableMission (string missionName)
	{
		// The loop does not stop at a match. An unknown or already enabled name changes nothing,
		// so the HUD is told only on first activation.
		for( int i = 0; i < missions.Length; i++ ) {
			if( missions[i].name == missionName && !missions[i].enabled ) {
				missions[i].enabled = true;
				HUDManager.Get().SetCurrentMission(i); // affiche la descriptions de la quête dans l'interface
			}
		}
	}
	
	/// <summary>
	/// Check if mission is enabled
	/// </summary>
	/// <returns>
	/// true if mission is enabled
	/// </returns>
	/// <param name='missionName'>
	/// Mission name.
	/// </param>
	public bool IsMissionEnabled (string missionName)
	{
		// An unknown name returns false.
		for( int i = 0; i < missions.Length; i++ ) {
			if( missions[i].name == missionName ) {
				return missions[i].enabled;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Check if mission is complete.
	/// </summary>
	/// <returns>
	/// true if mission is complete.
	/// </returns>
	/// <param name='missionName'>
	/// Mission name.
	/// </param>
	public bool IsMissionComplete (string missionName)
	{
		// An unknown name returns false.
		for( int i = 0; i < missions.Length; i++ ) {
			if( missions[i].name == missionName ) {
				return missions[i].done;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Completes a mission
	/// </summary>
	/// <param name='missionName'>
	/// Mission name.
	/// </param>
	public void MissionComplete (string missionName)
	{
		//on cherche la mission complétée
		for( int i = 0; i < missions.Length; i++ ) {
			//si on l'a trouvé
			if( missions[i].name == missionName && !missions[i].done ) {
				// The done check above keeps a second call from paying the reward twice.
				missions[i].done = true;
				// Marking it read keeps a completed mission out of HasUnreadMission.
				missions[i].read = true;
				NotificationManager.Get().AddNotif (MasterManager.Get().globalLocalization.GetLine ("missionComplete"));
				
				//logique de la récompense sous forme de plus ou moins de coquillages
				if( missions[i].money > 0 ) {
					this.money += missions[i].money;
					// The format "+#" turns 80 into "+80".
					NotificationManager.Get().AddNotif (MasterManager.Get().globalLocalization.GetLine ("money") + " " + missions[i].money.ToString("+#"));
				}
			}
		}
	}
	
	/// <summary>
	/// Check if there are new missions
	/// </summary>
	/// <returns>
	/// true if there are new missions
	/// </returns>
	public bool HasUnreadMission ()
	{
		for( int i = 0; i < missions.Length; i++ ) {
			// Unread means enabled but not yet read; in this file read is only set by
			// MissionComplete.
			if( missions[i].enabled && !missions[i].read ) {
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Pour débloquer un item
	/// </summary>
	/// <param name="itemString">nom de l'item</param>
	public void EnableItem (string itemString)
	{
		//on vérifie quel est le bon item (cela pourrait être fait avec un switch mais je ne le savais pas à l'époque)
		ItemName itemName = ItemName.None;
		// These keys do not always match the enum names ("slingshot" maps to Stones). An unmatched
		// string leaves ItemName.None.
		if( itemString == "bo" )
			itemName = ItemName.Bo;
		if( itemString == "slingshot" )
			itemName = ItemName.Stones;
		if( itemString == "arrow" )
			itemName = ItemName.Arrow;
		if( itemString == "grapple" )
			itemName = ItemName.Grapple;
		if( itemString == "regenFruit" )
			itemName = ItemName.RegenFruit;
		if( itemString == "flute" )
			itemName = ItemName.Flute;
		if( itemString == "magneticArrow" )
			itemName = ItemName.MagneticArrow;
		if( itemString == "bomb" )
			itemName = ItemName.Bomb;
		if( itemString == "conchShell" )
			itemName = ItemName.ConchShell;
		if( itemString == "magneticGauntlet" )
			itemName = ItemName.MagneticGauntlet;
		if( itemString == "fins" )
			itemName = ItemName.Fins;
		
		//si l'item n'a pas déjà été débloqué
		if( !items [(int)itemName].enabled ) {
			//affiche une animation pour montrer au joueur qu'il vient de débloquer un nouvel objet
			GameObject player = MasterManager.player;
			if( player ) {
				// The path is built from the raw string, for example "bo" gives
				// "Prefabs/Items/boItem".
				GameObject go = Utils.Instantiate ("Prefabs/Items/" + itemString + "Item", player.transform.position, Quaternion.identity);
				if( go ) {
					go.GetComponent<PickableItem>().registerDestruction = false;
					go.GetComponentInChildren<MeshRenderer>().enabled = false;
					// Only solid colliders are turned off; trigger colliders on the spawned item
					// stay active.
					Collider[] allColliders = go.GetComponentsInChildren<Collider>();
					foreach( Collider c in allColliders ) {
						if( !c.isTrigger ) {
							c.enabled = false;
						}
					}
				}
			}
		}
		
		// This must come after the enabled check above, otherwise every unlock would look already
		// done and the animation would never play.
		EnableItem (itemName);
		
	}
	
	/// <summary>
	/// Enables the item (you could also call the string version)
	/// </summary>
	/// <param name='i'>
	/// Item name.
	/// </param>
	public void EnableItem (ItemName i)
	{
		// The flag is set even if it is already true; each inventory entry below is added only
		// when missing, so repeated calls add nothing.
		items [(int)i].enabled = true;
		
		Debug.Log ("Enable Item " + i);
		
		//ce code ajoute un objet dans l'inventaire quand un objet est débloqué
		if( i == ItemName.Bo && !SaveData.inventory.ContainsKey ("bo") ) {
			SaveData.inventory.Add ("bo", 1);
		}
		if( i == ItemName.Arrow && !SaveData.inventory.ContainsKey ("bow") ) {
			SaveData.inventory.Add ("bow", 1);
		}
		if( i == ItemName.Stones && !SaveData.inventory.ContainsKey ("slingshot") ) {
			SaveData.inventory.Add ("slingshot", 1);
		}
		if( i == ItemName.Grapple && !SaveData.inventory.ContainsKey ("grapple") ) {
			SaveData.inventory.Add ("grapple", 1);
		}
		if( i == ItemName.RegenFruit && !SaveData.inventory.ContainsKey ("regenFruit") ) {
			SaveData.inventory.Add ("regenFruit", 1);
			// Runs only when the regenFruit key is first added, so the 4 are granted once.
			SaveData.hero.items [(int)ItemName.RegenFruit].ammo += 4;
		}
		if( i == ItemName.Bomb && !SaveData.inventory.ContainsKey ("bomb") ) {
			SaveData.inventory.Add ("bomb", 1);
		}
		if( i == ItemName.Flute && !SaveData.inventory.ContainsKey ("flute") ) {
			SaveData.inventory.Add ("flute", 1);
		}
		if( i == ItemName.MagneticArrow && !SaveData.inventory.ContainsKey ("magneticBow") ) {
			SaveData.inventory.Add ("magneticBow", 1);
		}
		if( i == ItemName.Apple && !SaveData.inventory.ContainsKey ("apple") ) {
			SaveData.inventory.Add ("apple", 1);
		}
		if( i == ItemName.ConchShell && !SaveData.inventory.ContainsKey ("conchShell") ) {
			SaveData.inventory.Add ("conchShell", 1);
		}
		if( i == ItemName.Fins && !SaveData.inventory.ContainsKey ("fins") ) {
			SaveData.inventory.Add ("fins", 1);
		}
		if( i == ItemName.MagneticGauntlet && !SaveData.inventory.ContainsKey ("magneticGauntlet") ) {
			SaveData.inventory.Add ("magneticGauntlet", 1);
		}
		
		// The save data changes whether or not a player object exists; only the held-item visuals
		// depend on it.
		if( MasterManager.player != null ) {
			MasterManager.playerControl.HideHeldItem (i);
			MasterManager.playerControl.UpdateGlobalAlpha ();
		}
	}
	
	/// <summary>
	/// Return a readable string with all public members
	/// </summary>
	/// <returns>
	/// The string.
	/// </returns>
	public override string ToString ()
	{
		// For example, "5/5 13/13 0".
		return "" + life + "/" + lifeMax + " " + climbForce + "/" + climbForceMax + " " + money;
	}
}
