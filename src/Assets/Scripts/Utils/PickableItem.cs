using UnityEngine;

public class PickableItem : MonoBehaviour {

	public string nameItem;
	public bool rotate;
	public bool inventoryAdd;
	public float scaleTaken = 1;
    public bool registerDestruction = true;
	
	void Start () {
		// Plain magnetite also flips upside down half the time, since Random.Range(0, 2) gives 0
		// or 1. Other items get only a random yaw.
		if (nameItem.ToLower().Contains("magnetite") && !nameItem.ToLower().Contains("capsule")) {
			transform.rotation = Quaternion.Euler(0, Random.Range(0, 360), Random.Range(0, 2) * 180);
		}
		else {
			transform.rotation = Quaternion.Euler(0, Random.Range(0, 360), 0);
		}
	}

	// Update is called once per frame
	void Update () {
		if (rotate) {
			// 30° per second about world up, since the spin is applied on the left.
			transform.rotation = Quaternion.Euler(0, Time.deltaTime * 30, 0) * transform.rotation;
		}
		if (transform.position.y < -2000) {
			Destroy(gameObject);
		}
	}

	void OnTriggerEnter(Collider other) {
		// Flowers cannot be collected until the "flowers" story key exists.
		if (nameItem.Contains("Flower") && !SaveData.story.ContainsKey("flowers")) return;
		
		// The enabled check plus disabling the colliders below make a second trigger on this item
		// do nothing.
		if (Utils.GetPlayer(other.gameObject) != null && GetComponent<Collider>().enabled) {
			Debug.Log("trigger enter " + other.gameObject.name);
			GameObject go = Utils.Instantiate(Resources.Load("Prefabs/Utils/takenItem"));
            // A MeshRenderer is preferred. Otherwise the skinned mesh's parent is passed to
            // TakenItem.
            MeshRenderer mesh = GetComponentInChildren<MeshRenderer>();
            if (mesh != null) {
                Debug.Log("create takenItem " + mesh.gameObject);
    			go.GetComponent<TakenItem>().SetMesh(mesh.gameObject, scaleTaken, nameItem);
            }
            else {
                GameObject meshPath = GetComponentInChildren<SkinnedMeshRenderer>().gameObject;
                Debug.Log("create skinned takenItem " + meshPath);
                go.GetComponent<TakenItem>().SetSkinnedMesh(meshPath.transform.parent.gameObject, scaleTaken, nameItem);
            }

			// The chime is for first finds only. This must run before the "Found" key is added
			// below.
			if (!SaveData.story.ContainsKey(nameItem + "Found")) {
                Utils.Instantiate("Prefabs/Sounds/chimeSound", transform.position, Quaternion.identity);
            }
            Utils.Instantiate("Prefabs/Sounds/magnetiteSound", transform.position, Quaternion.identity);
            
            foreach (Collider c in GetComponents<Collider>()) {
    			c.enabled = false;
            }
            
			// The particles are detached and their emission stopped, so they fade out and are
			// removed 10 s later instead of vanishing with the item.
			ParticleSystem ps = GetComponentInChildren<ParticleSystem>();
			if (ps != null) {
				ps.enableEmission = false;
				ps.transform.parent = null;
				Destroy(ps.gameObject, 10);
			}
			
			// Destroy is deferred to the end of the frame, so the code below still runs and the
			// object's full name is still available.
			Destroy(gameObject);
			
			if (registerDestruction) {
				// Registering the full name makes OnEnable remove the item on later loads.
				if (!SaveData.items.ContainsKey(Utils.GetFullName(gameObject)))
	        		SaveData.items.Add(Utils.GetFullName(gameObject), "destroy");
				Debug.Log("Adding destroy key " + Utils.GetFullName(gameObject));
			}
			
			// The first pickup of this name plays its dialog and records "<name>Found".
			if (!SaveData.story.ContainsKey(nameItem + "Found")) {
				MasterManager.Get().GetComponent<DialogPlayer>().Play(nameItem);
	        	SaveData.story.Add(nameItem + "Found", "found");
	        }
	        
	        if (nameItem == "magnetite") {
	        	SaveData.hero.money ++;
	        }
	        // "map_X" records story key "XMap".
	        if (nameItem.Length >= 4 && nameItem.Substring(0, 4) == "map_") {
	        	string[] s = nameItem.Split(new char[] {'_'});
	        	Debug.Log("Story Add " + s[1] + "Map");
	        	SaveData.story.Add(s[1] + "Map", "found");
	        }
	        if (nameItem == "blueMagnetite") {
	        	SaveData.hero.money += 10;
	        }
	        if (nameItem == "redMagnetite") {
	        	SaveData.hero.money += 20;
	        }
	        if (nameItem == "regenFruit") {
				// Clamped after adding. The caps are regen fruits 20, apples 10, arrows 100 and
				// bombs 20. For example, 98 arrows + 5 = 103, stored as 100.
				SaveData.hero.items[(int)ItemName.RegenFruits].ammo ++;
				SaveData.hero.items[(int)ItemName.RegenFruits].ammo = Mathf.Clamp(SaveData.hero.items[(int)ItemName.RegenFruits].ammo, 0, 20);
	        }
	        if (nameItem == "apple") {
				SaveData.hero.EnableItem(ItemName.Apple);
				SaveData.hero.items[(int)ItemName.Apple].ammo ++;
				SaveData.hero.items[(int)ItemName.Apple].ammo = Mathf.Clamp(SaveData.hero.items[(int)ItemName.Apple].ammo, 0, 10);
	        }
	        if (nameItem == "arrows") {
				SaveData.hero.items[(int)ItemName.Arrows].ammo += 5;
				SaveData.hero.items[(int)ItemName.Arrows].ammo = Mathf.Clamp(SaveData.hero.items[(int)ItemName.Arrows].ammo, 0, 100);
	        }
	        if (nameItem == "bomb") {
				SaveData.hero.items[(int)ItemName.Bombs].ammo ++;
				SaveData.hero.items[(int)ItemName.Bombs].ammo = Mathf.Clamp(SaveData.hero.items[(int)ItemName.Bombs].ammo, 0, 20);
		    }
	        if (nameItem == "magneticArrow") {
				SaveData.hero.items[(int)ItemName.MagneticArrows].ammo += 5;
				SaveData.hero.items[(int)ItemName.MagneticArrows].ammo = Mathf.Clamp(SaveData.hero.items[(int)ItemName.MagneticArrows].ammo, 0, 100);
	        }
	        // Picking up the bo or slingshot also assigns it to the primary or secondary control.
	        if (nameItem == "bo") {
				SaveData.hero.EnableItem(ItemName.Bo);
				SaveData.controls.primary = ItemName.Bo;
	        }
	        if (nameItem == "slingshot") {
				SaveData.hero.EnableItem(ItemName.Stones);
				SaveData.controls.secondary = ItemName.Stones;
			}
	        if (nameItem == "fins") {
				SaveData.hero.EnableItem(ItemName.Fins);
			}
			if (nameItem == "magneticGauntlet") {
				SaveData.hero.EnableItem(ItemName.MagneticGauntlet);
			}
			
	  		// Dictionary.Add throws if the key is already present.
	  		if (nameItem == "link") {
	  			Utils.Instantiate("Prefabs/Characters/reno", "zephyrIsland/frame_reno", "zephyrIslandGenerated");
				Utils.Instantiate("Prefabs/Vehicles/aeronef", "zephyrIsland/frame_aeronef", "zephyrIslandGenerated");
				SaveData.inventory.Add("link", 1);
	    	}
	    	if (nameItem == "griffonEgg") {
	    		SaveData.inventory.Add("griffonEgg", 1);
	    	}
	    	if (nameItem == "captainKey") {
				SaveData.inventory.Add("captainKey", 1);
			}
	    	if (nameItem == "robotKey") {
	    		SaveData.inventory.Add("robotKey", 1);
	    	}
	    	if (nameItem == "robotKey2") {
	    		SaveData.inventory.Add("robotKey2", 1);
	    	}
			if (nameItem == "magnetiteCapsule") {
				// Counted items: a missing key starts at 1, otherwise the count increments.
				if (!SaveData.inventory.ContainsKey(nameItem)) { SaveData.inventory[nameItem] = 1; }
				else SaveData.inventory[nameItem]++;
		    }
		    // inventoryAdd makes any item counted this way.
		    if (nameItem == "villaBook" || nameItem == "villaKey" || nameItem == "cookies" || inventoryAdd) {
				if (!SaveData.inventory.ContainsKey(nameItem)) { SaveData.inventory[nameItem] = 1; }
				else SaveData.inventory[nameItem]++;
		    }
		}
	}
	
	void OnEnable() {
		// Items already recorded as collected are removed as soon as they are enabled.
		if (SaveData.items.ContainsKey(Utils.GetFullName(gameObject))) { // disappear on trigger
			Destroy(gameObject);
		}
	}
	
	void OnDestroy() {
	}
}
