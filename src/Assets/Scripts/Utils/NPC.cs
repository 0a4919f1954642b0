using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Le fameux NPC
/// </summary>
public class NPC : MonoBehaviour
{
	public string npcName = System.String.Empty;
	public bool enableTrackPlayer = true; //le npc regarde le joueur
	private GameObject player; //le joueur
	private bool trackingPlayer; //mode suivi actif
	Quaternion initOrientation; //orienation initiale
	Quaternion goalOrientation; //orientation choisie
	
	Animator animator;
	
	public bool enableSpeakAnim; //si coché le npc prendra une animation spéciale pour parler au + (je crois)
	
	[System.Serializable]
	/// <summary>
	/// La classe qui stocke les animation possible
	/// </summary>
	public class PossibleTransition {
		public string transitionParam;
		public float proba;
	}
	
	public List<PossibleTransition> transitions = new List<PossibleTransition>();
	/// <summary>
	/// In seconds: the random animation flags are rolled at most once per second.
	/// </summary>
	float periodTransitions = 1f;
	
	GameObject skinnedMesh; //mesh qui bouge avec l'animation
	float lastTransitionTime; //dernière animation
	
	/// <summary>
	/// Only filled when npcName is "anays"; every use is behind the same name check.
	/// </summary>
	ParticleSystem[] anaisNotes; //notes de musiques d'Anays

	/// <summary>
	/// Initialisation simple
	/// </summary>
	void Init ()
	{
		player = GameObject.FindGameObjectWithTag ("Player");
		animator = GetComponentInChildren<Animator> ();
		// Requires a SkinnedMeshRenderer child that has a parent. That parent is what turns toward
		// the player.
		skinnedMesh = GetComponentInChildren<SkinnedMeshRenderer> ().transform.parent.gameObject;
		lastTransitionTime = Time.time;
		// The scene must contain "anaysMusicNotes", or Init throws for this NPC.
		if( npcName == "anays" )
			anaisNotes = GameObject.Find ("anaysMusicNotes").GetComponentsInChildren<ParticleSystem> ();
	}
	
	// Use this for initialization
	void Start ()
	{
		Init ();
		// The rest orientation is captured once here; call ReInitOrientation after moving the NPC.
		ReInitOrientation ();
	}
	
	/// <summary>
	/// orientation initiale
	/// </summary>
	public void ReInitOrientation ()
	{
		initOrientation = transform.rotation;
	}

	/// <summary>
	/// Indique si le pnj a un dialogue à proposer
	/// </summary>
	public bool IsSpeakable ()
	{
		// An empty key means nothing to say: unknown names, the Tutorial level, or reno outside
		// both islands.
		return GetStartDialogKey () != System.String.Empty;
	}

	/// <summary>
	/// renvoi si on a encore des dialogues pour le pnj qui est bien scripté... 
	/// </summary>
	/// <returns>
	/// dialogue name.
	/// </returns>
	string GetStartDialogKey ()
	{
		if( npcName == "reno" ) {
			// Reads the parent's name, so a reno NPC must have a parent.
			if( transform.parent.name.Contains ("zephyrIsland") ) { //zone de départ
				if( !SaveData.dialogs.ContainsKey ("renoHeroHomeStart") )
					return "renoHeroHomeStart";
				else
					return "renoHeroHomeStart2";
			}
			if( transform.parent.name.Contains ("eagleIsland") ) { //première ile d'un pnj => on scripte les dialogs longs au lieu d'utiliser le mot 'suite'
				// Finding the egg overrides both the start and follow-up dialogues.
				if( SaveData.story.ContainsKey ("griffonEggFound") ) { //si on a l'oeuf => il rentre à la maison
					return "WellDone";
				}
				if( !SaveData.dialogs.ContainsKey ("renoEagleIslandStart") )
					return "renoEagleIslandStart";
				else
					return "renoEagleIsland2";
			}
		} else if( npcName == "tal" ) {
			// The first unmet condition picks the line, so the order of these checks is the order
			// of the story.
			if( !SaveData.hero.IsMissionComplete ("theEgg") ) { //oeuf pas trouvé
				return "talBrokenPontoon";
			} else if( !SaveData.hero.items [(int)ItemName.Bo].enabled ) { //objet pas trouvé
				return "talFixedPontoon";
			} else if( !SaveData.dialogs.ContainsKey ("talReno4") ) { //mission 2 pas trouvé
				return "talDefault";
			} else if( !SaveData.dialogs.ContainsKey ("talTakening7") ) { //mission 3 pas donnée
				return "talSisterAndPackage";
			} else
				return "talDefault"; //retour des dialogues classiques
		} else if( npcName == "terry" ) {
			if( !SaveData.dialogs.ContainsKey ("earthIslandPostIntro") )
				return "earthIslandPostIntro";
			else
				return "earthIslandPost";
		} else if( npcName == "masterJosh" ) { //dans le donjon
			string levelName = Utils.GetCurrentLevel ();
			
			if( levelName.Contains ("Tutorial") )
				return System.String.Empty;
			
			//je donne une phrase spécifique par donjon
			if( levelName.Contains ("boDungeon") )
				return "masterJoshBoGetOut";
			
			if( levelName.Contains ("waterDungeon") ) {
				if( !SaveData.hero.items [(int)ItemName.Fins].enabled )
					return "tutoWaterGetFins1";
				
				return "tutoWaterGetOut1";
			}
			
			if( levelName.Contains ("slingshotDungeon") ) {
				if( !SaveData.hero.items [(int)ItemName.Stones].enabled )
					return "tutoSlingshotGetSlingshot1";
				
				return "tutoSlingshotGetOut1";
			}
			
			//on sort du donjon et on propose un dialog selon ce qu'il reste à apprendre
			
			if( MasterManager.demoRelease ) {
				if( !SaveData.hero.items [(int)ItemName.Bo].enabled )
					return "masterJoshTutorialSelect";
				else
					return "masterJoshNoMoreToLearn";
			} else {
				if( !SaveData.hero.items [(int)ItemName.Bo].enabled )
					return "masterJoshTutorialSelect";
				else if( !SaveData.story.ContainsKey ("scene020_globalAqualumsContestSeen") )
					return "masterJoshNoMoreToLearn";
				else if( !SaveData.hero.items [(int)ItemName.Bo].enabled || !SaveData.hero.items [(int)ItemName.Fins].enabled || !SaveData.hero.items [(int)ItemName.Stones].enabled )
					return "masterJoshTutorialSelect";
				else
					return "masterJoshNoMoreToLearn";
			}
		} else if( npcName == "iris" ) {
			if( !SaveData.dialogs.ContainsKey ("irisStart") ) //start
				return "irisStart";
			else
				return "iris10"; //suite
		} else if( npcName == "lia" ) {
			if( !SaveData.hero.IsMissionComplete ("thePirateWarehouse") ) { //on doit d'abor robort å lent
				if( !SaveData.dialogs.ContainsKey ("liaThanks") ) //start
					return "liaThanks";
				else
					return "liaWorking"; //suite
			} else {
				//quand mission réussie propose de donner la ceinture
				if( !SaveData.dialogs.ContainsKey ("liaBelt1") && !SaveData.dialogs.ContainsKey ("liaThanksAndBelt") ) {
					if( !SaveData.dialogs.ContainsKey ("liaThanks") )
						return "liaThanksAndBelt";
					else
						return "liaBelt1";
				} else {
					if( !SaveData.inventory.ContainsKey ("silkBelt") )
						return "liaWaitBelt";
					else
						return "liaThanksBelt";
				}
			}
		} else if( npcName == "garance" ) {
			if( !SaveData.dialogs.ContainsKey ("liaBelt1") && !SaveData.dialogs.ContainsKey ("liaThanksAndBelt") ) { //si rien n'est fait on montre un nouveau dialogue (pour montrer la ceinture à garance)
				return "garance1";
			} else {
				if( !SaveData.inventory.ContainsKey ("silkBelt") ) {
					return "garanceSellBelt"; //propose d'acheter la ceinture
				} else {
					if( !SaveData.dialogs.ContainsKey ("liaThanksBelt") )
						return "garanceHopeBeltOK"; //suite
					else
						return "garanceHeard"; //suite du dialogue accept la ceinture
				}
			}
		} else if( npcName == "oldFisherman" ) {
			// Needs at least 4 turtles: 3 still counts as false.
			bool turtle = (SaveData.animals.ContainsKey ("turtle") && SaveData.animals ["turtle"] >= 4);
			bool map = SaveData.story.ContainsKey ("pirateArenaMap");
			
			//suite en fonction de ce qu'il s'est passé
			if( (!map && !turtle) || !SaveData.dialogs.ContainsKey ("oldFisherman1") ) {
				if( !SaveData.dialogs.ContainsKey ("oldFisherman1") )
					return "oldFisherman1";
				else
					return "oldFishermanWaiting";
			} else if( map && !turtle ) {
				if( !SaveData.dialogs.ContainsKey ("oldFishermanMapOK") )
					return "oldFishermanMapOK";
				else
					return "oldFishermanMapOKWaiting";
			} else if( !map && turtle ) {
				if( !SaveData.dialogs.ContainsKey ("oldFishermanTurtleOK") )
					return "oldFishermanTurtleOK";
				else
					return "oldFishermanTurtleOKWaiting";
			} else {
				if( !SaveData.dialogs.ContainsKey ("oldFishermanTurtleMapOK") )
					return "oldFishermanTurtleMapOK";
				else
					return "oldFishermanTurtleMapOKWaiting";
			}
		} else if( npcName == "constructionPanel" ) {
			return "constructionPanel";
		} else if( npcName == "rodrig" ) {
			if( !SaveData.dialogs.ContainsKey ("rodrig0") )
				return "rodrig0";
			else
				return "rodrigBack";
		} else if( npcName == "anays" ) {
			// Checked from the last stage back, so the most advanced step reached wins.
			if( SaveData.dialogs.ContainsKey ("anaysFinal") ) {
				return "anaysFinalWait";
			}
			
			if( SaveData.dialogs.ContainsKey ("anaysKey") ) {
				if( SaveData.inventory.ContainsKey ("anaysRoomKey") ) {
					return "anaysFinal";
				} else {
					return "anaysKeyWait";
				}
			}

			if( SaveData.dialogs.ContainsKey ("anaysChocolate")  ) {
				if (SaveData.inventory.ContainsKey ("cookies")) {
					return "anaysKey";
				} else {
					return "anaysChocolateWait";
				}	
			}
			
			if( SaveData.dialogs.ContainsKey ("anaysDefault")  ) {
				if (SaveData.inventory.ContainsKey ("villaBook")) {
					return "anaysChocolate";
				} else {
					return "anaysBookWait";
				}
			}
			
			return "anaysDefault";
		}
		return System.String.Empty;
	}
	
	/// <summary>
	/// Parler au joueur (on affiche le dialogue suivant commençant par le dialogue [renvoyé par GetStartDialogKey()] )
	/// </summary>
	public void Speak ()
	{
		// The key is recomputed from the current save state each time the NPC speaks.
		MasterManager.dialogPlayer.Play (GetStartDialogKey ());
		
		if( npcName == "anays" ) {
			foreach( ParticleSystem p in anaisNotes ) {
				// The notes stop while speaking; StopSpeakToPlayer sets them back to 5.
				p.emissionRate = 0f;
			}
		}
	}
	
	/// <summary>
	/// Indique au npc de regarder le joueur, animation de dialogue active si sur le prefab => pas utile mais j'avais mis pour animé un personnage
	/// </summary>
	public void SpeakToPlayer ()
	{
		trackingPlayer = enableTrackPlayer;
		if (animator != null && enableSpeakAnim) {
			animator.SetBool ("IsSpeaking", true);
		}
	}
	
	/// <summary>
	/// Idem précédent mais il cesse de regarder le joueur
	/// </summary>
	public void StopSpeakToPlayer ()
	{
		trackingPlayer = false;
		if (animator != null && enableSpeakAnim) {
			animator.SetBool ("IsSpeaking", false);
		}
		
		if( npcName == "anays" ) {
			foreach( ParticleSystem p in anaisNotes ) {
				p.emissionRate = 5f;
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		//je mettait parfois en pause du dialogue dans le DialogPlayer => pour mettre l'affichage du NPC sur pause, on n'utilisait pas la valeur globale du staticc status de l'inGame
		if (GameManager.GetInGameState () != GameManager.InGameState.Dialog) {
			// Runs every frame outside Dialog, so tracking and the speaking animation only last
			// during a dialogue.
			StopSpeakToPlayer ();
		}
		
		//on recherche le joueur
		if( !player ) {
			// Retried each frame until a "Player"-tagged object exists. Each retry also resets
			// lastTransitionTime.
			Init ();
		}
		if( !player )
			return;
		
		//orientation vers le joueur en mode suivi ou non (idle)
		if( trackingPlayer ) {
			Vector3 toPlayer = player.transform.position - transform.position;
			// Height is dropped so the NPC only turns horizontally.
			toPlayer = new Vector3 (toPlayer.x, 0, toPlayer.z).normalized; 
			goalOrientation.SetLookRotation (toPlayer);
		} else {
			goalOrientation = initOrientation;
		}
		// Covers 10% of the remaining angle each frame.
		skinnedMesh.transform.rotation = Quaternion.Slerp (skinnedMesh.transform.rotation, goalOrientation, 0.1f);
		
		//animations aléatoires
		if( animator != null && Time.time > lastTransitionTime + periodTransitions ) {
			for( int i = 0; i < transitions.Count; i ++ ) {
				PossibleTransition t = transitions [i];
				float shoot = UnityEngine.Random.Range (0f, 1f);
				animator.SetBool (t.transitionParam, false);
				if( shoot <= t.proba ) {
					animator.SetBool (t.transitionParam, true);
				}
			}
			lastTransitionTime = Time.time;
		}
	}
}
