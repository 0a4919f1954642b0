/*
 * Runs one enemy character as a state machine stepped from FixedUpdate. Each physics step first
 * updates whether the player is seen and for how long, then calls the handler for the current
 * State. The handlers walk the rigidbody along Seeker paths, draw or stow weapons through animator
 * parameters, and change state through the Set...State methods. Each of those methods clears the
 * shared animator flags through InitState before setting its own. Hits arrive through SetDamage,
 * which stuns or knocks the character out. Knocked-out positions are written to SaveData.story and
 * read back in OnEnable, while the CheckOptim coroutine and pausing can skip the whole step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Ia : PausableMonoBehaviour {
	/// <summary>
	/// Sleep and Float count as knocked out (IsKO). Track, Shoot, Stunned, Fight, Block, Attack and
	/// MegaAttack count as alerted (IsAlerted). Normal and Wonder are neither.
	/// </summary>
	public enum State {
		Normal,
		Shoot,
		Track,
		Wonder,
		Sleep, // Knocked out,
		Fight,
		Attack,
		MegaAttack,
		Stunned,
		Float,
		Block
	}
	public enum IAType {
		Pirate,
		Robot,
		GuildWarrior
	};
	/// <summary>
	/// Each value is also an index into the weapon arrays and the integer written to the animator's
	/// GetWeaponNb and GetBackWeaponNb; Max sizes the arrays.
	/// </summary>
	public enum WeaponType {
		None=0,
		Anchor=1,
		Cimetar=2,
		Sword=3,
		Crossbow=4,
		RobotLaser=5,
		Cannon=6,
		Max=7
	}
	/// <summary>
	/// Set to 2 in Start; it places the speaker offset and sets the water depth test in
	/// OnTriggerStay.
	/// </summary>
	private float height;
	/// <summary>
	/// Set to 0.6 in Start; OnCollisionStay counts contacts up to this height above the pivot as
	/// ground.
	/// </summary>
	private float radius;
	private bool isGrounded = false;
	/// <summary>
	/// Position at the previous Move call, used to tell whether the body really advanced.
	/// </summary>
	private Vector3 lastPos;
	/// <summary>
	/// Velocity of the last hit; Stunned and Sleep keep turning to face against it.
	/// </summary>
	private Vector3 lastImpact;

	/* Pausable behavior */

	[HideInInspector]
	public bool keepCalm = false;
	/* /Pausable behavior */
	
	/* Editable properties */
	
	public bool lookOut = false;
	public Texture2D attackIcon;
	
	// Life
	public float lifeMax = 5;
	/// <summary>
	/// Shooting needs a nonzero value, and only positive counts go down, so -1 means unlimited.
	/// </summary>
	public int ammo = 10;
	public State initState = State.Normal;
	public IAType iaType = IAType.Pirate;

	// Visibility
	public float fixedUpdateTime = 0;
	/// <summary>
	/// Seconds of steady sight needed when the player is at full visibilityDistance; Normal scales
	/// this by the actual distance.
	/// </summary>
	float seenDelay = 2;
	/// <summary>
	/// Range for melee in Fight and Block, and the trigger range for IsPlayerTooNear outside
	/// Normal.
	/// </summary>
	float meleeDistance = 2;
	/// <summary>
	/// Length of the sight ray and radius of the surroundings scan.
	/// </summary>
	public float visibilityDistance = 30;
	
	// Norma
	float normalPathMaxDistance = 5;
	/// <summary>
	/// Speed passed to Move while patrolling; Track and Wonder use trackSpeed.
	/// </summary>
	float normalSpeed = 1;
	
	// Track
	float trackSpeed = 5;
	/// <summary>
	/// Number of rounds Wonder counts before it gives up and returns to Normal.
	/// </summary>
	int trackMaxTimes = 2;
	/// <summary>
	/// Seconds out of sight in Track before dropping to Wonder.
	/// </summary>
	public float trackMaxDelay = 20;
	
	// Stunned
	float stunnedVerticalSpeed = 3;
	/// <summary>
	/// Upward speed given on a blocked hit; an unblocked hit uses stunnedVerticalSpeed.
	/// </summary>
	float blockedVerticalSpeed = 2;
	
	// Wonder
	float wonderMaxDelay = 10;
	/// <summary>
	/// Half-width of the square in which Wonder picks another search point.
	/// </summary>
	float wonderRadius = 10;
	/// <summary>
	/// Wonder waits this many seconds at a reached point before searching again.
	/// </summary>
	float wonderWaitDelay = 4;
	
	// Fight
	float attackPeriod = 2;
	
	// Destroy
	float reinitDistanceCoeff = 8;

	// Newfeatures
	public WeaponType rangePref=WeaponType.Anchor;
	public WeaponType meleePref=WeaponType.Anchor;
	/// <summary>
	/// Weapon actually in hand. It changes only inside GetWeapon and InitWeapons, and indexes
	/// heldWeapon in FixedUpdate and SetAttackState.
	/// </summary>
	WeaponType selectedWeapon=WeaponType.None;
	/// <summary>
	/// Hand copies, kept at scale zero while stowed. For crossbow and laser this is the same object
	/// as the hung copy.
	/// </summary>
	GameObject[] heldWeapon = new GameObject[(int)WeaponType.Max];
	/// <summary>
	/// Copies shown on the body while the hand copy is hidden.
	/// </summary>
	GameObject[] hungWeapon = new GameObject[(int)WeaponType.Max];
	/// <summary>
	/// The "origin" child of each hand copy, used as the firing point in Shoot.
	/// </summary>
	Transform[] weaponShootOrigin = new Transform[(int)WeaponType.Max];
	/// <summary>
	/// For every weapon that exists this is the same "cachedWeaponOrigin" child of this object, so
	/// IsPlayerShootable can aim before a weapon is drawn.
	/// </summary>
	Transform[] cachedWeaponShootOrigin = new Transform[(int)WeaponType.Max];

	/* /Editable properties */
	
	/* Private properties */
	
	// Debug
	int nbTimesSeen;
	/// <summary>
	/// Seconds the player has been seen without a break; reset to 0 on any unseen step.
	/// </summary>
	float timeSeen;
	/// <summary>
	/// Seconds unseen; Wonder also writes it to time its waits.
	/// </summary>
	float timeNotSeen;
	bool seen;
	/// <summary>
	/// Value of seen on the previous step, so nbTimesSeen counts only rising edges.
	/// </summary>
	bool lastSeen;
	
	// Optimisation
    int randomFrameOffset;
	State state;
	/// <summary>
	/// Limits on the normalized look direction's parts along head.up and head.right, tested in
	/// IsInFieldOfView.
	/// </summary>
	float horizontalFov = 0.86f, verticalFov = 0.86f;
	float life;
	/// <summary>
	/// Starts at -10 so that any real hit number, or -1, passes the first repeat check in
	/// SetDamage.
	/// </summary>
	int lastHitNumber = -10;
	/// <summary>
	/// Search rounds done in the current Wonder; reset when entering Wonder or Track.
	/// </summary>
	int trackedTimes = 0;

	// Float
	Vector3 floatingRef;

	// Wonder
	Vector3 wonderPosition;

	// Path
	Vector3 positionInit;
	/// <summary>
	/// Waypoint parent. If empty, InitPaths looks for the nearest tagged path.
	/// </summary>
	public GameObject path;
	/// <summary>
	/// Waypoints in GetComponentsInChildren order, so element 0 is the path object itself.
	/// </summary>
	public Transform[] transforms;
	/// <summary>
	/// Current waypoint in transforms; Normal advances it modulo size.
	/// </summary>
	[HideInInspector] public int index;
	[HideInInspector] public int size;
    /// <summary>
    /// Full names of knocked-out bodies already reported by CheckSurroundings, so each one sends
    /// this enemy to Wonder only once.
    /// </summary>
    Dictionary<string, string> alreadySeen;
	
	// Path Finding
	bool navOK = false;
	float timeMoveOK = 0;
	/// <summary>
	/// Horizontal distance at which a path corner counts as reached.
	/// </summary>
	float nextWayPointDistance = 0.1f;
	/// <summary>
	/// Minimum seconds between path requests while Track chases a visible player.
	/// </summary>
	float trackingComputePathPeriod = 0.5f;
	
	// Other objects
	GameObject player;
	CharacterController controller;
	Animator animator;
	Seeker seeker;
	Path currentPath;
	/// <summary>
	/// Next corner to head for. onPathComplete sets it to 1, because corner 0 is the start point.
	/// </summary>
	int currentPathPoint;
	/// <summary>
	/// Time.time of the last good path, used to pace Track's new requests.
	/// </summary>
	float currentPathFoundTime;
	Transform head;
	/// <summary>
	/// Either +1 or -1, flipping head.forward when the head bone faces opposite the body.
	/// </summary>
	float headForwardCorrectionFactor = 1.0f;
	LineRenderer lineRenderer;
	WaterContact waterContact;
	Material mainMaterial;
		
	/* /Private properties */
	
	/* Editor values */
	public bool enableDrop = true;
	/// <summary>
	/// Ensures DropItems spawns at most one item even if several knockouts start it.
	/// </summary>
	bool itemDropped = false;
	

	/* /Editor values */


	/* Optimisation */
	bool optim = false;
	/// <summary>
	/// Beyond this distance from the player, CheckOptim sets optim and FixedUpdate skips all logic.
	/// </summary>
	float optimDistance = 70;

	/* /Optim */

	IEnumerator CheckOptim(int offset) {
		// Waits a fraction of a second set by offset, so enemies started together check on
		// different frames.
		yield return new WaitForSeconds((offset % 60) / 60f);
		// Checks once per second; optim flips only when the distance crosses optimDistance.
		while(true) {
			if(MasterManager.player != null) {
				float dist = Vector3.Distance(transform.position, MasterManager.player.transform.position);
				if(optim && dist <= optimDistance) {
					optim = false;
				} else if(!optim && dist > optimDistance) {
					optim = true;
				}
			}
			yield return new WaitForSeconds(1);
		}
	}

	/// <summary>
	/// Waits for the delay, then spawns one item at the position held at that moment.
	/// </summary>
	IEnumerator DropItems(float delay) {
		yield return new WaitForSeconds(delay);
		if(!itemDropped) {
			Utils.GenerateItem(transform.position);
			itemDropped = true;
		}
	}

	/// <summary>
	/// Seeker callback. A failed search clears the path, so the handlers fall back to their no-path
	/// branch.
	/// </summary>
	void onPathComplete (Path foundPath) {
		if (foundPath.error)
		{
			currentPath = null;
			Debug.Log("Path Finding Error : " + foundPath.errorLog);
		}
		else 
		{
			currentPath = foundPath;
			currentPathFoundTime = Time.time;
		}
		currentPathPoint = 1;
	}

	void ComputePath(Vector3 start, Vector3 end) {
		// A request made while the seeker is still busy is dropped, so callers may ask every step
		// without queuing work.
		if(seeker.IsDone()) {
			seeker.StartPath(start, end, onPathComplete);
		}
	}

	public bool Seen (){
		return seen;
	}
	
	public int NbTimesSeen () {
		return nbTimesSeen;
	}
	
	/// <summary>
	/// Uses hit number -1, which always passes the repeat check.
	/// </summary>
	public void SetDamage (float damage, Vector3 speed) {
		SetDamage(damage, speed, -1, string.Empty);
	}
	
	public void SetDamage (float damage, Vector3 speed, int hit, string origin) {
		// Repeats of the same nonnegative hit number are ignored, so one swing reaching several
		// colliders counts once.
		if(hit != lastHitNumber || hit == -1) {
			lastHitNumber = hit;
			Camera.main.GetComponent<MouseCameraControl>().SetBuzz(0.1f*Utils.PowerFromDistanceToCam(30,transform.position),0.5f);
			GameObject obj;
			obj = Utils.Instantiate(Resources.Load("Prefabs/Utils/SoundEcho"),transform.position + Vector3.up,Quaternion.identity);
			obj.GetComponent<SoundEcho>().radius = 5;
			Utils.Instantiate("Prefabs/Effects/Particles/hitBurst",transform.position+Vector3.up,Quaternion.identity);
		
			// ne perd pas de vie si protege
			if(animator.GetBool("IsBlocking") || iaType == IAType.GuildWarrior) {
				if(iaType == IAType.GuildWarrior) {
					// SetBlockState runs first, then SetStunnedState with block true replaces it.
					// The result is a Stunned state that shows IsBlocking and makes the smaller
					// hop.
					SetBlockState();
					if(Random.Range(0,10) == 0) {
						string cle = "warriorCantBeatMe"+Random.Range(0,3);
						GetComponent<Speaker>().ReplaceSentence(MasterManager.Get().globalLocalization.GetLine(cle),Color.red);
					}
				}
				Utils.Instantiate(Resources.Load("Prefabs/Effects/Particles/clingParticles"),transform.position + Vector3.up,Quaternion.identity);
				Utils.Instantiate(Resources.Load("Prefabs/Sounds/woodSound"),transform.position + Vector3.up,Quaternion.identity);
				SetStunnedState(speed,true);
				
			} else { 
				Debug.Log("damage speed "+speed);
				Debug.Log("damage force "+damage);
				// Robots take triple damage from a magneticArrow origin.
				if(iaType == IAType.Robot && origin == "magneticArrow") {
					damage *= 3;
				}
				// tue tout de suite
				if(!IsAlerted()) {
					damage = life;
				}
				life -= damage;


				if(life <= 0) {
					// A robot knocked out by a magneticArrow gets no knockback speed.
					if(iaType == IAType.Robot && origin == "magneticArrow") {
						speed = Vector3.zero;
					}
					SetSleepState(speed);
					float delay = 0;
					if(iaType == IAType.Robot) {
						// The drop waits 1.9 s for robots and happens at once for others.
						delay = 1.9f; // alien sound duration
					}
					if(enableDrop) {
						StartCoroutine(DropItems(delay));
					}
				} else {
					SetStunnedState(speed);	
				}
				// One star per whole point of damage, colored by the life level before that point
				// was lost. Example with lifeMax 5, life 2 after 2 damage: i=0 gives tmpLife 2,
				// which is not above 2.5, so Lerp(red, yellow, 0.8). i=1 gives tmpLife 3, so
				// Lerp(yellow, green, (0.6-0.5)*2 = 0.2).
				for(int i = 0; i < damage; i ++) {
					obj = Utils.Instantiate(Resources.Load("Prefabs/Effects/Particles/starParticle"),transform.position+2*Vector3.up,Quaternion.identity);
					ParticleSystem starParticleSystem = obj.GetComponent<ParticleSystem>();
					float tmpLife = life+i;
					if(tmpLife > lifeMax / 2) {
						starParticleSystem.startColor = Color.Lerp(Color.yellow,Color.green,((tmpLife/lifeMax)-0.5f)*2);
					} else {
						starParticleSystem.startColor = Color.Lerp(Color.red,Color.yellow,((tmpLife)/lifeMax)*2);
					}
				}

				// Any origin containing "boRoot" adds impact smoke and an extra hit sound.
				if(origin.Contains("boRoot")) {
					Utils.Instantiate(Resources.Load("Prefabs/Effects/Particles/Smoke/impactSmoke"),transform.position+Vector3.up,Quaternion.identity);
					Utils.Instantiate(Resources.Load("Prefabs/Utils/megaHitSound"),transform.position+Vector3.up,Quaternion.identity);
				}
			}
		}
	}
	
	public State GetState () {
		return state;
	}
	
	/// <summary>
	/// Called by each Set...State (SetMegaAttackState excepted) before it sets its own flags. It
	/// also drops the current path and resets drag, which undoes Float's value of 5.
	/// </summary>
	void InitState() {
		// Unset all parameters - ! meme ceux pas positionnes dans toutes les fonctions
		animator.SetBool("IsWalking",false);
		animator.SetBool("IsRunning",false);
		animator.SetBool("IsStunned",false);
		animator.SetBool("IsShooting",false);
		animator.SetBool("IsFalling",false);
		animator.SetInteger("AttackNumber",0);
		animator.SetBool("IsBlocking",false);
		currentPath = null;
		GetComponent<Rigidbody>().drag = 0;
		// Puts the speech point at head height; Sleep and Float move it afterwards.
		GetComponent<Speaker>().localOffset = height*Vector3.up;
	}
	
	void SetNormalState () {
		state = State.Normal;
		InitState();
		// Starts the idle loop at a random point, so idle enemies are out of step with one
		// another.
		animator.Play("idle",0,Random.Range(0.0f,1.0f));
		
		// Asks for a path back to the current waypoint; Normal follows it once the callback fills
		// currentPath.
		ComputePath(transform.position,transforms[index].position);
	}
	
	void SetShootState () {
		state = State.Shoot;
		InitState();
		
		lineRenderer.enabled = false;
		
		Debug.Log("Shooooooooot State");
	}
	
	public void SetWonderState (Vector3 position) {
		// A knocked-out body ignores alarms.
		if(IsKO(state)) {
			return;
		}
		if(state == State.Normal) {
			string key = "pirateWonder"+Random.Range(0,3);
			GetComponent<Speaker>().ReplaceSentence(MasterManager.Get().globalLocalization.GetLine(key),new Color(1,0.5f,0));
		}
		state = State.Wonder;
		InitState();
		
		lineRenderer.enabled = false;
		// The search point lies within one unit of the given position.
		Vector2 direction = Random.insideUnitCircle;
		wonderPosition = position + new Vector3(direction.x,0,direction.y);
		trackedTimes = 0;
		timeNotSeen = 0;
		
		ComputePath(transform.position,wonderPosition);
		Debug.Log("Set Wonder");
	}
	
	public void SetTrackState () {
		// Re-entering Track would restart its timers and path, so a repeat call is ignored.
		if(IsKO(state) || state == State.Track) {
			return;
		}
		
		if(state == State.Normal || state == State.Wonder) {
			string key = "pirateTrack"+Random.Range(0,3);
			GetComponent<Speaker>().ReplaceSentence(MasterManager.Get().globalLocalization.GetLine(key),Color.red);
		}
		state = State.Track; 
		InitState();
		// Clears any pending draw or put-back, so GetWeapon starts from the current selection.
		animator.SetInteger("GetWeaponNb",0);
		animator.SetInteger("GetBackWeaponNb",0);
		trackedTimes = 0;
		timeNotSeen = 0;
		lineRenderer.enabled = false;
		
		Debug.Log("Set Tracking State");
		ComputePath(transform.position,player.transform.position);
	}
	
	public void SetFightState () {
		state = State.Fight;
		InitState();
		
		lineRenderer.enabled = false;
		// Zero speed keeps the vertical velocity and stops horizontal motion.
		Move(Vector3.zero,0);
		Debug.Log("Set Fight State");
	}

	public void SetBlockState () {
		state = State.Block;
		InitState();
		animator.SetBool("IsBlocking",true);
		Move(Vector3.zero,0);
		lineRenderer.enabled = false;
	}
	
	public void SetAttackState () {
		state = State.Attack;
		Debug.Log("IA Attack");
		InitState();
		// InitState has just reset AttackNumber to 0, so this sets it to 1.
		animator.SetInteger ("AttackNumber",animator.GetInteger("AttackNumber")+1 );
		lineRenderer.enabled = false;
		// With selectedWeapon None this is the fist. The hitNumber bump marks a new swing, which
		// SetDamage's repeat check treats as a new hit.
		Weapon heldWeaponComp = heldWeapon[(int)selectedWeapon].GetComponent<Weapon>();
		if(heldWeaponComp) {
			heldWeaponComp.hitNumber++;
		}
	}

	public void SetMegaAttackState () {
		state = State.MegaAttack;
	}

	public void SetStunnedState (Vector3 impactSpeed) {
		SetStunnedState(impactSpeed,false);
	}
	

	public void SetStunnedState (Vector3 impactSpeed,bool block) {
		State oldState = state;
		Debug.Log("old "+oldState);
		state = State.Stunned;
		InitState();
		animator.SetBool("IsStunned",!block);
		animator.SetBool("IsBlocking",block);
		lineRenderer.enabled = false;
		
		lastImpact = impactSpeed;
		// Knockback keeps the impact's horizontal part but uses a fixed upward speed: 2 when
		// blocked, 3 otherwise.
		GetComponent<Rigidbody>().velocity = new Vector3(impactSpeed.x,block?blockedVerticalSpeed:stunnedVerticalSpeed,impactSpeed.z);
		if(!block) {
			string key = "pirateOuch"+Random.Range(0,3);
			GetComponent<Speaker>().ReplaceSentence(MasterManager.Get().globalLocalization.GetLine(key),Color.red);
		}
	}
	
	public void SetSleepState (Vector3 impactSpeed) {
		state = State.Sleep;
		InitState();
		if(iaType == IAType.Pirate) {
			animator.SetBool("IsFalling",true);
		} else {
			// Non-pirates explode and are destroyed after 2 seconds.
			GameObject obj = Utils.Instantiate("Prefabs/Effects/Particles/Explosion/robotExplosion",transform.position,Quaternion.identity);
			obj.GetComponent<TrackTransform>().target = transform;
			Destroy(gameObject,2);
		}
		lineRenderer.enabled = false;
		
		lastImpact = impactSpeed;
		GetComponent<Rigidbody>().velocity = new Vector3(impactSpeed.x,stunnedVerticalSpeed,impactSpeed.z);
		// Shrinks the capsule to 0.6 high and 0.3 wide around a point 0.3 above the pivot,
		// matching a body lying down.
		CapsuleCollider col = GetComponent<Collider>() as CapsuleCollider;
		col.radius = 0.3f;
		col.height = 0.6f;
		col.center = Vector3.up * 0.3f;

		life = 0;
		if(iaType != IAType.Robot) {
			GetComponent<Speaker>().localOffset = new Vector3(0,1,-1.2f);
		}
		if(iaType == IAType.Robot) {
			GetComponent<Speaker>().ReplaceSentence(MasterManager.Get().globalLocalization.GetLine("robotSleep"),Color.white);
		} else {
			GetComponent<Speaker>().ReplaceSentence(MasterManager.Get().globalLocalization.GetLine("pirateSleep"),Color.white);
		}
	
		// add to story
		SaveData.story[Utils.GetFullName(gameObject)] = string.Empty+transform.position.x.ToString("f5")+
																" "+transform.position.y.ToString("f5")+
																" "+transform.position.z.ToString("f5");
	}
	
	public void SetFloatState (Vector3 reference) {
		// OnTriggerStay calls this every step while deep in water, so a repeat returns at once.
		if(state == State.Float) {
			return;
		}
		state = State.Float;
		InitState();
		if(iaType == IAType.Pirate) {
			animator.SetBool("IsFloating",true);
			GetComponent<Speaker>().localOffset = new Vector3(0,1,-1.2f);
		} else {
			GameObject obj = Utils.Instantiate("Prefabs/Effects/Particles/Explosion/robotExplosion",transform.position,Quaternion.identity);
			obj.GetComponent<TrackTransform>().target = transform;
			Destroy(gameObject,2);
		}

		life = 0;
		// High drag damps the bobbing motion that Float creates.
		GetComponent<Rigidbody>().drag = 5;
		CapsuleCollider col = GetComponent<Collider>() as CapsuleCollider;
		col.radius = 0.3f;
		col.height = 0.6f;
		col.center = Vector3.up * 0.3f;
		lineRenderer.enabled = false;
		floatingRef = reference;
		
		// Ends with only the fist showing, as HideHeldWeapon shows it each time.
		HideAllHeldWeapons();
	}

	/// <summary>
	/// Visibility is done by scale: the hand copy goes to one and the back copy to zero. Drawing
	/// any real weapon also hides the fist and unselects it.
	/// </summary>
	void ShowHeldWeapon(WeaponType w) {
		if(heldWeapon[(int)w]) {
			heldWeapon[(int)w].transform.localScale = Vector3.one;
			heldWeapon[(int)w].GetComponent<Weapon>().selected = true;
		}
		if(hungWeapon[(int)w]) {
			hungWeapon[(int)w].transform.localScale =  Vector3.zero;
		}
		if(w != WeaponType.None) {
			if(heldWeapon[(int)WeaponType.None]) {
				heldWeapon[(int)WeaponType.None].transform.localScale = Vector3.zero;
				heldWeapon[(int)WeaponType.None].GetComponent<Weapon>().selected = false;
			}
		}
	}
	
	/// <summary>
	/// The reverse of ShowHeldWeapon, and the fist always comes back.
	/// </summary>
	void HideHeldWeapon(WeaponType w) {
		if(heldWeapon[(int)w]) {
			heldWeapon[(int)w].transform.localScale = Vector3.zero;
			heldWeapon[(int)w].GetComponent<Weapon>().selected = false;
		}
		if(hungWeapon[(int)w]) {
			hungWeapon[(int)w].transform.localScale =  Vector3.one;
		}
		if(heldWeapon[(int)WeaponType.None]) {
			heldWeapon[(int)WeaponType.None].transform.localScale = Vector3.one;
			heldWeapon[(int)WeaponType.None].GetComponent<Weapon>().selected = true;
		}
	}

	void HideAllHeldWeapons() {
		for(int i = 0; i < (int)WeaponType.Max; i ++) {
			HideHeldWeapon((WeaponType)i);
		}
	}
	
	// Returns true if correct weapon
	bool GetWeapon(WeaponType w) {
		// Switching happens in two steps and may take several calls. A different weapon already in
		// hand is first put back; only from None is the wanted weapon drawn. When hand and back
		// copies are the same object (crossbow, laser) the change is immediate. Otherwise the
		// number goes to the animator, and the swap happens in the block below when the
		// animation's GetWeapon curve signals it. Example: Anchor in hand, Normal wants None, so
		// GetBackWeaponNb becomes 1. Once the curve goes negative, the anchor is hidden and
		// selectedWeapon becomes None.
		if(selectedWeapon != w && selectedWeapon != WeaponType.None) {
			if(heldWeapon[(int)selectedWeapon] != hungWeapon[(int)selectedWeapon]) {
				animator.SetInteger("GetBackWeaponNb",(int) selectedWeapon);
			} else {
				selectedWeapon = WeaponType.None;
				animator.SetInteger("GetBackWeaponNb",0);
			}
		} else if(selectedWeapon != w) {
			if(heldWeapon[(int)w] != hungWeapon[(int)w]) {
				animator.SetInteger("GetWeaponNb",(int) w);
			} else {
				selectedWeapon = w;
				animator.SetInteger("GetWeaponNb",0);
			}
		}
		
		// A positive curve with a pending draw completes that draw; a negative curve with a
		// pending put-back completes the put-back.
		if(animator.GetFloat("GetWeapon") > 0 && animator.GetInteger("GetWeaponNb") != 0) {
			selectedWeapon = (WeaponType)animator.GetInteger("GetWeaponNb");
			ShowHeldWeapon(selectedWeapon);
			animator.SetInteger("GetWeaponNb",0);
			
		} else if(animator.GetFloat("GetWeapon") < 0 && animator.GetInteger("GetBackWeaponNb") != 0) {
			HideHeldWeapon(selectedWeapon);
			animator.SetInteger("GetBackWeaponNb",0);
			selectedWeapon = WeaponType.None;
		}
		// Callers only act once this returns true.
		return selectedWeapon == w; // pour eviter d'attaquer alors qu'on est toujours pas equipe
	}
	
	
	void InitWeapons() {
		// The hand attachment falls back from "handWeapon_r" to "hand_r" to "arm_r".
		Transform backWeaponAttachment = Utils.FindTransform(transform,"backWeapon");
		Transform heldWeaponAttachment = Utils.FindTransform(transform,"handWeapon_r");
		if(heldWeaponAttachment == null) {
			heldWeaponAttachment = Utils.FindTransform(transform,"hand_r");
		}
		if(heldWeaponAttachment == null) {
			heldWeaponAttachment = Utils.FindTransform(transform,"arm_r");
		}

		// The anchor is created if either preference uses it; the sword is created only for melee,
		// and crossbow and laser only for range.
		if(rangePref == WeaponType.Anchor || meleePref == WeaponType.Anchor) {	
			hungWeapon[(int)WeaponType.Anchor] = Utils.Instantiate(Resources.Load("Prefabs/Items/anchorRoot"));
			hungWeapon[(int)WeaponType.Anchor].transform.parent = backWeaponAttachment;
			hungWeapon[(int)WeaponType.Anchor].transform.localRotation = Quaternion.Euler(0,90,90);
			hungWeapon[(int)WeaponType.Anchor].transform.localPosition = Vector3.zero;
			// Only the back copy loses its collider; the hand copy keeps its own.
			DestroyImmediate(hungWeapon[(int)WeaponType.Anchor].GetComponent<Collider>());
			
			heldWeapon[(int)WeaponType.Anchor] = Utils.Instantiate(Resources.Load("Prefabs/Items/anchorRoot"));
			heldWeapon[(int)WeaponType.Anchor].transform.parent = heldWeaponAttachment;
			heldWeapon[(int)WeaponType.Anchor].transform.localPosition = new Vector3(0,0,0);
			heldWeapon[(int)WeaponType.Anchor].transform.localRotation = Quaternion.Euler(0,90,90);
			// The hand copy starts hidden until GetWeapon draws it.
			heldWeapon[(int)WeaponType.Anchor].transform.localScale = Vector3.zero;
		}
		
		if(rangePref == WeaponType.Cannon || meleePref == WeaponType.Cannon) {
			hungWeapon[(int)WeaponType.Cannon] = Utils.Instantiate(Resources.Load("Prefabs/Items/cannonWeapon"));
			hungWeapon[(int)WeaponType.Cannon].transform.parent = backWeaponAttachment;
			hungWeapon[(int)WeaponType.Cannon].transform.localRotation = Quaternion.Euler(0,90,90);
			hungWeapon[(int)WeaponType.Cannon].transform.localPosition = Vector3.zero;
			DestroyImmediate(hungWeapon[(int)WeaponType.Cannon].GetComponent<Collider>());

			heldWeapon[(int)WeaponType.Cannon] = Utils.Instantiate(Resources.Load("Prefabs/Items/cannonWeapon"));
			heldWeapon[(int)WeaponType.Cannon].transform.parent = heldWeaponAttachment;
			heldWeapon[(int)WeaponType.Cannon].transform.localPosition = new Vector3(0,0,0);
			heldWeapon[(int)WeaponType.Cannon].transform.localRotation = Quaternion.Euler(0,90,90);
			heldWeapon[(int)WeaponType.Cannon].transform.localScale = Vector3.zero;

		}
		
		if(meleePref == WeaponType.Sword) {
			hungWeapon[(int)WeaponType.Sword] = Utils.Instantiate(Resources.Load("Prefabs/Items/guardSword"));
			hungWeapon[(int)WeaponType.Sword].transform.parent = backWeaponAttachment;
			hungWeapon[(int)WeaponType.Sword].transform.localRotation = Quaternion.Euler(0,90,90);
			hungWeapon[(int)WeaponType.Sword].transform.localPosition = Vector3.zero;
			DestroyImmediate(hungWeapon[(int)WeaponType.Sword].GetComponent<Collider>());

			heldWeapon[(int)WeaponType.Sword] = Utils.Instantiate(Resources.Load("Prefabs/Items/guardSword"));
			heldWeapon[(int)WeaponType.Sword].transform.parent = heldWeaponAttachment;
			heldWeapon[(int)WeaponType.Sword].transform.localPosition = new Vector3(0,0,0);
			heldWeapon[(int)WeaponType.Sword].transform.localRotation = Quaternion.Euler(0,90,90);
			heldWeapon[(int)WeaponType.Sword].transform.localScale = Vector3.zero;
		}
		
		if(rangePref == WeaponType.Crossbow) {
			hungWeapon[(int)WeaponType.Crossbow] = Utils.Instantiate(Resources.Load("Prefabs/Items/crossbow"));
			hungWeapon[(int)WeaponType.Crossbow].transform.parent = Utils.FindTransform(transform,"lowerArm_l");
			hungWeapon[(int)WeaponType.Crossbow].transform.localRotation = Quaternion.Euler(0,90,90);
			hungWeapon[(int)WeaponType.Crossbow].transform.localPosition = Vector3.zero;
			DestroyImmediate(hungWeapon[(int)WeaponType.Crossbow].GetComponent<Collider>());
			
			// Hand and back share one object, which GetWeapon treats as needing no draw animation.
			heldWeapon[(int)WeaponType.Crossbow] = hungWeapon[(int)WeaponType.Crossbow];
		}

		if(rangePref == WeaponType.RobotLaser) {
			hungWeapon[(int)WeaponType.RobotLaser] = Utils.Instantiate(Resources.Load("Prefabs/Items/robotLaser"));
			hungWeapon[(int)WeaponType.RobotLaser].transform.parent = Utils.FindTransform(transform,"arm_l");
			hungWeapon[(int)WeaponType.RobotLaser].transform.localRotation = Quaternion.Euler(0,90,90);
			hungWeapon[(int)WeaponType.RobotLaser].transform.localPosition = Vector3.zero;
			
			heldWeapon[(int)WeaponType.RobotLaser] = hungWeapon[(int)WeaponType.RobotLaser];
		}
	
		// The fist always exists at index None and starts visible.
		heldWeapon[(int)WeaponType.None] = Utils.Instantiate(Resources.Load("Prefabs/Items/fistRoot"));
		heldWeapon[(int)WeaponType.None].transform.parent = heldWeaponAttachment;
		heldWeapon[(int)WeaponType.None].transform.localPosition = new Vector3(-0.25f,0,0);
		heldWeapon[(int)WeaponType.None].transform.localEulerAngles = Vector3.zero;
		heldWeapon[(int)WeaponType.None].transform.localScale = Vector3.one ;

		// Only weapons that exist get origins; the rest stay null, which IsPlayerShootable and
		// Shoot index without checking.
		for(int i = 0; i < (int)WeaponType.Max; i++) {
			if(heldWeapon[i] != null) {
				weaponShootOrigin[i] = heldWeapon[i].transform.Find("origin");
				cachedWeaponShootOrigin[i] = transform.Find("cachedWeaponOrigin");
			} else {
				weaponShootOrigin[i] = null;
				cachedWeaponShootOrigin[i] = null;
			}
		}

		selectedWeapon = WeaponType.None;
		ShowHeldWeapon(WeaponType.None);
	}

	/// <summary>
	/// Without an assigned path, it takes the nearest "Path"-tagged object within
	/// normalPathMaxDistance. It compares squared distances, 5 becoming 25.
	/// </summary>
	void InitPaths() {
		index = 0;
		if(!path) {
			GameObject[] paths = GameObject.FindGameObjectsWithTag("Path");
			GameObject closestPath = null;
			float minD = normalPathMaxDistance * normalPathMaxDistance;
			Vector3 position = transform.position;
			foreach(GameObject p in paths) {
				Vector3 diff = p.transform.position - position; 
				float curDistance = diff.sqrMagnitude;
				if(curDistance < minD ){
					closestPath = p;
					minD = curDistance;
				}
			}
			
			// path trouve donc on determine le chemin index le + proche
			if(closestPath) {
				// on suppose que le chemin est orda 
				if(closestPath.transform.parent != null && closestPath.transform.parent.tag == "Path") {
					path = closestPath.transform.parent.gameObject;
				} else {
					path = closestPath;
				}
				Transform[] trans = path.GetComponentsInChildren<Transform>();
				int number = 0;
				foreach(Transform t in trans) {
					if(t.gameObject == closestPath) {
						index = number;
					}
					number++;
				}
			}
		}
		
		if(path) {
			transforms = path.GetComponentsInChildren<Transform>();
			size = transforms.Length;
			// The enemy is moved onto its starting waypoint.
			transform.position = transforms[index].position;
		} else {
			// With no path found, a one-point path is created at the current spot. Normal then
			// just turns to that point's forward direction.
			GameObject obj = Object.Instantiate(Resources.Load("Prefabs/Utils/path"), transform.position, transform.rotation) as GameObject;
			obj.transform.parent = transform.root;
			Transform pathRoot = obj.transform;
			transforms = new Transform[1];
			transforms[0] = pathRoot;
			size = transforms.Length;
			index = 0;
		}

	}
	
	public void LevelEditorInit() {
		InitPaths();
	}

	
	// Use this for initialization
	void Start () {
		// Raised 0.1 before the spawn point is recorded in positionInit, which CheckReinit uses.
		transform.position += Vector3.up * 0.1f;
		positionInit = transform.position;
		if(!player) {
			player = MasterManager.player;
		}
		// Built here and used as the sight line that Normal draws.
		lineRenderer = gameObject.AddComponent<LineRenderer>();
		lineRenderer.material = (Material) Resources.Load("Materials/sightLine");
		mainMaterial = GetComponentInChildren<SkinnedMeshRenderer>().material;
		alreadySeen = new Dictionary<string, string>();
		height = 2;
		radius = 0.6f;
		GetComponent<Rigidbody>().freezeRotation = true;
		animator = GetComponentInChildren<Animator>();
		head = Utils.FindTransform(transform,"head");
		// The sign of the dot product is +1 when the head bone faces the body's forward and -1
		// when it faces backward.
		headForwardCorrectionFactor = Mathf.Sign(Vector3.Dot(head.forward,transform.forward));

		waterContact = GetComponent<WaterContact>();
		
		randomFrameOffset = Random.Range(0,60);
		
		// InitWeapons and the initial Set call need animator, head and seeker, so they come last.
		life = lifeMax;
		if(lookOut) {
			ammo = -1;
			visibilityDistance*=1.5f;
		}
		seeker = GetComponent<Seeker>();
		InitWeapons();
		// OnEnable runs before Start and may already have changed initState to Sleep for a saved
		// knockout.
		if(initState == State.Normal) {
			SetNormalState();
		} else if(initState == State.Sleep) {
			SetSleepState(Vector3.zero);
		}
	}
	
	void OnEnable () {
		// A recorded robot is removed for good. A recorded pirate is moved back to its saved spot
		// and starts asleep.
		if(SaveData.story.ContainsKey(Utils.GetFullName(gameObject))) {
			if(iaType == IAType.Robot) {
				Destroy(gameObject);
			} else {
				string[] pos3 = SaveData.story[Utils.GetFullName(gameObject)].Split(' ');
				transform.position = new Vector3(float.Parse(pos3[0]),float.Parse(pos3[1]),float.Parse(pos3[2])); 
				initState = State.Sleep;
			}
		}
		// The instance ID only staggers the coroutine's first check.
		StartCoroutine(CheckOptim(GetInstanceID()));
	}
	
	bool IsInFieldOfView (Vector3 pos) {
		Vector3 direction = pos - head.position;
		// Adding three units along head forward before normalizing narrows the angular test.
		// Example: a target straight ahead has zero parts along up and right, so it passes.
		Vector3 headDirection = direction + headForwardCorrectionFactor * head.forward * 3;
		headDirection.Normalize();
		bool inSight = 	Mathf.Abs(Vector3.Dot(headDirection,head.up))<horizontalFov && 
						Mathf.Abs(Vector3.Dot(headDirection, head.right))<verticalFov && 
						  Vector3.Dot(direction,headForwardCorrectionFactor* head.forward)>0;
		return inSight;
	}

	bool IsPlayerShootable (int weapon) {
		// Aims at 90% of the player's controller height. The target counts only if the first thing
		// hit within the weapon's range is on the player layer.
		Vector3 aimOffset = player.GetComponent<CharacterController>().height*Vector3.up*0.9f;
		Vector3 aimPoint = player.transform.position + aimOffset;
		Vector3 origin = cachedWeaponShootOrigin[weapon].position;
		Vector3 dir = aimPoint - origin;
		dir.Normalize();
		RaycastHit hit;
		float dist = heldWeapon[weapon].GetComponent<Weapon>().range;
		bool raycastReachedSomething = Physics.Raycast(origin,dir,out hit,dist, Utils.iaShootMask);

		if(raycastReachedSomething) {
			Debug.DrawLine(hit.point,hit.point + hit.normal * 10,Color.magenta,2);
		}
		return raycastReachedSomething && hit.collider.gameObject.layer == Utils.playerLayerNumber;
	}

	bool IsPlayerVisible () {
		// An invisible player is never seen.
		if(MasterManager.playerControl.invisible) {
			return false;
		}
		RaycastHit hit;
		// Casts from just under the top of this collider to 75% of the player's height. The player
		// must be the first hit within visibilityDistance and must also be in the field of view.
		Vector3 start = GetComponent<Collider>().bounds.center + Vector3.up*(GetComponent<Collider>().bounds.extents.y-0.1f);
		Vector3 target = player.transform.position + MasterManager.playerCharacterController.height*0.75f*Vector3.up;
		Debug.DrawLine(start, target,Color.red);
		Vector3 direction = target - start;
		if(Physics.Raycast(start,direction,out hit,visibilityDistance, Utils.iaPlayerVisibilityMask)) {
			return hit.collider.gameObject.layer == Utils.playerLayerNumber && IsInFieldOfView(target);
		}
		return false;
	}

	bool IsPlayerTooNear() {
		// The limit is 1.5 in Normal and meleeDistance (2) in any other state.
		float dist = meleeDistance;
		if(state == State.Normal) {
			dist = 1.5f;
		}
		return Vector3.Distance(transform.position,player.transform.position)<dist;
	}

	public bool IsKO () {
		return IsKO(state);
	}
	
	public bool IsAlerted () {
		return IsAlerted(state);
	}

	bool IsKO (State state) {
		return state == State.Sleep || state == State.Float;
	}
	
	bool IsAlerted (State state) {
		return state == State.Track || state == State.Shoot || state == State.Stunned ||
				state == State.Fight || state == State.Block || state == State.Attack || state == State.MegaAttack;
	}

	// return true if we found something
	bool CheckSurroundings(out GameObject go, out State goState) {
		// detector
		go = null;
		goState = State.Normal;
		// Looks at colliders on the detect mask within sight range, each expected to carry an Ia.
		// Others that are neither knocked out nor alerted are skipped. The rest need a clear ray
		// that hits that same collider, plus the field of view. A knocked-out body is reported
		// once per name through alreadySeen; an alerted one each time it is seen.
		Collider[] colliders = Physics.OverlapSphere(transform.position,visibilityDistance,Utils.iaCheckSurroundingsDetectMask);
		Vector3 start = GetComponent<Collider>().bounds.center + Vector3.up*(GetComponent<Collider>().bounds.extents.y-0.1f);
		foreach(Collider c in colliders) {
			goState = c.GetComponent<Ia>().GetState();
			if(!IsKO(goState) && !IsAlerted(goState)) {
				continue;
			}
			Vector3 target = c.bounds.center; 
			Vector3 dir = target - start;
			RaycastHit hit;		
			bool rayCastReached = Physics.Raycast(start,dir,out hit,visibilityDistance, Utils.iaCheckSurroundingsVisibilityMask);
			if(rayCastReached && hit.collider == c && IsInFieldOfView(target)) {
				if(IsKO(goState) && !alreadySeen.ContainsKey(Utils.GetFullName(c.gameObject))) {
					go = c.gameObject;
					alreadySeen.Add(Utils.GetFullName(c.gameObject),"seen");
					return true;
				} else if(IsAlerted(goState)) {
					go = c.gameObject;
					return true;
				}
			}
		}
		return false;
	}
	
	void SmoothOrient (Vector3 direction) {
		// Only the horizontal part counts. Each call turns halfway toward it, and near-zero
		// directions are ignored.
		direction = new Vector3(direction.x,0,direction.z);
		if(direction.magnitude > 0.01f) {
			Quaternion dirOrient = Quaternion.LookRotation(direction);
			GetComponent<Rigidbody>().MoveRotation(Quaternion.Slerp(transform.rotation,dirOrient,0.5f));
		}
	}
	
	
	bool IsNear (Vector3 point) {
		return IsNear(point,nextWayPointDistance);
	}
	
	/// <summary>
	/// A point is near when within radius horizontally and within 2 units vertically.
	/// </summary>
	bool IsNear (Vector3 point,float radius) {
		Vector3 relative = transform.position - point;
		return new Vector3(relative.x,0,relative.z).magnitude < radius && Mathf.Abs(relative.y) < 2.0f;
	}

	bool IsNearXZ (Vector3 point) {
		return IsNearXZ(point,nextWayPointDistance);
	}
	
	bool IsNearXZ (Vector3 point,float radius) {
		Vector3 relative = transform.position - point;
		relative = new Vector3(relative.x,0,relative.z);
		return relative.magnitude < radius;
	}

	/// <summary>
	/// Sets horizontal velocity to speed along dir's flat direction and keeps gravity's vertical
	/// part. Turning eases in at 5 per second.
	/// </summary>
	bool Move (Vector3 dir, float speed) {
		Vector3 velocity = new Vector3(dir.x,0,dir.z);
		velocity = velocity.normalized * speed;
		GetComponent<Rigidbody>().velocity = new Vector3(velocity.x,GetComponent<Rigidbody>().velocity.y, velocity.z);
		if(velocity.magnitude > 0) {
			Quaternion dirOrient = Quaternion.LookRotation(velocity);
			transform.rotation = Quaternion.Slerp(transform.rotation,dirOrient,5*Time.deltaTime);
		}
		// Reports movement only if the body moved more than a tenth of the distance expected this
		// step. Example: speed 5 with a step of 0.02 s gives a threshold of 0.01.
		bool moving = (transform.position - lastPos).magnitude > 0.1f * speed * Time.deltaTime;
		lastPos = transform.position;
		
		return moving;
	}
	
	void CheckReinit() {
		// Destroys the enemy when it is more than visibilityDistance*8 from the player and both
		// its current and starting positions are behind the camera. With a sight range of 30 that
		// is 240 units.
		if(Vector3.Distance(transform.position,player.transform.position) > visibilityDistance * reinitDistanceCoeff && 
		   Vector3.Dot(Camera.main.transform.forward,transform.position - Camera.main.transform.position) < 0 && 
		   Vector3.Dot(Camera.main.transform.forward,positionInit - Camera.main.transform.position) < 0) {
			Destroy(gameObject);
		}		
	}
	
	void Normal () {
		// Stows any drawn weapon while patrolling.
		GetWeapon(WeaponType.None);
		// && binds tighter than ||. The enemy stands and faces the waypoint when a one-point path
		// has been reached, or while a weapon is still in hand.
		if(size == 1 && IsNear(transforms[index].position) || selectedWeapon != WeaponType.None) {
			// circle
			SmoothOrient(transforms[index].forward);
			animator.SetBool("IsWalking",false);
		} else {
			if(currentPath == null) {
				//end of path
				animator.SetBool("IsWalking",false);
			} else if(currentPathPoint < currentPath.vectorPath.Count) {
				if(Move(currentPath.vectorPath[currentPathPoint] - transform.position,normalSpeed)) {
					animator.SetBool("IsWalking",true);
				} else {
					animator.SetBool("IsWalking",false);
				}
				if(IsNearXZ(currentPath.vectorPath[currentPathPoint])) {
					currentPathPoint++;
					if(currentPathPoint >= currentPath.vectorPath.Count) {
						// After the last corner it moves to the next waypoint, wrapping around.
						// With size 4, index 3 goes back to 0.
						index = (index+1)%size;
						ComputePath(transform.position,transforms[index].position);
					}
				}
			}
			
			Debug.DrawLine(transform.position + Vector3.up,transforms[index].position + Vector3.up,Color.cyan);
			Debug.DrawLine(transforms[index].position,transforms[index].position+2*Vector3.up,Color.green);
			if(currentPath != null) {
				for(int i = 0; i < currentPath.vectorPath.Count - 1; i ++) {
					Debug.DrawLine(currentPath.vectorPath[i]+Vector3.up*0.2f,currentPath.vectorPath[i+1]+Vector3.up*0.2f,Color.cyan);
				}
			}
		}
		// Seen
		float delay = seenDelay/visibilityDistance * Vector3.Distance(player.transform.position,transform.position);
		if(seen && timeSeen < delay) {
			Color c = Color.red;
			c = Color.Lerp(Color.green,Color.red,timeSeen / delay);
			Vector3 start = GetComponent<Collider>().bounds.center + new Vector3(0,GetComponent<Collider>().bounds.extents.y-0.1f,0);
			Vector3 target = player.transform.position + MasterManager.playerCharacterController.height*0.75f*Vector3.up;
			lineRenderer.enabled = true;
			lineRenderer.SetVertexCount(2);
			lineRenderer.SetColors(c,c);
			lineRenderer.SetWidth(0.1f,0.1f);
			lineRenderer.SetPosition(0,start);
			lineRenderer.SetPosition(1,target);
		} else {
			lineRenderer.enabled = false;
		}
		
		if(timeSeen > delay) {
			SetTrackState();
		} else if(IsPlayerTooNear()) {
			SetFightState();
		} else {
			GameObject goSurround;
			State goSurroundState;
			// The surroundings scan runs once every 60 frames on this enemy's own frame slot. A
			// knocked-out body sends it to Wonder at that body; an alerted ally sends it to Track.
			if(Time.frameCount % 60 == randomFrameOffset && CheckSurroundings(out goSurround, out goSurroundState)) {
				if(IsKO(goSurroundState)) {
					SetWonderState(goSurround.transform.position);
				} else {
					SetTrackState();
				}
			}
		}
	}
	
	void Track () {
		// Nothing happens until the melee weapon is in hand.
		if(GetWeapon(meleePref)) {
			if(currentPath == null || currentPath.GetTotalLength() < 0.1f) {
				animator.SetBool("IsRunning",false);
			} else if(currentPathPoint < currentPath.vectorPath.Count) {
				if(Move(currentPath.vectorPath[currentPathPoint] - transform.position,trackSpeed)) {
					animator.SetBool("IsRunning",true);
				} else {
					animator.SetBool("IsRunning",false);
				}
				if(IsNearXZ(currentPath.vectorPath[currentPathPoint])) {
					currentPathPoint++;
					if(currentPathPoint == currentPath.vectorPath.Count) {
						Move(Vector3.zero,0);
					}
				}
			} else {
				// All corners are used up, so a path to the player's current spot is requested.
				ComputePath(transform.position,player.transform.position);
			}
			if(!animator.GetBool("IsRunning")) {
				SmoothOrient(player.transform.position - transform.position);
			}
			
			// Standing within 10 units of the player, the enemy raises its guard.
			if(!animator.GetBool("IsRunning") && Vector3.Distance(player.transform.position,transform.position) < 10) {
				animator.SetBool("IsBlocking",true);
			} else {
				animator.SetBool("IsBlocking",false);
			}

			if(seen) {
				// Shooting is preferred whenever ammo remains and there is a clear line of fire.
				// Otherwise it closes to melee, or asks for a new path at most once per
				// trackingComputePathPeriod while more than 2 away.
				if(ammo!= 0 && IsPlayerShootable((int)rangePref)) {
					SetShootState();
				} else if(IsNear(player.transform.position,meleeDistance)) {
					SetFightState();
				} else if(Vector3.Distance(transform.position,player.transform.position) > 2 && 
				          Time.time > currentPathFoundTime + trackingComputePathPeriod) {
					ComputePath(transform.position,player.transform.position);	
				}
			}
			// After trackMaxDelay unseen it starts searching around where it stands.
			if(timeNotSeen > trackMaxDelay) {
				SetWonderState(transform.position);
			}
		}
	}

	void Shoot () {
		// equip weapon
		if(GetWeapon(rangePref)) {
			animator.SetBool("IsShooting",true);
	
			if(seen) {
				transform.LookAt(new Vector3(player.transform.position.x, transform.position.y,player.transform.position.z));
			} else {
				SetTrackState();
			}

			// Each step it fires only while the player is seen and shootable. Otherwise it returns
			// to Track, and a positive ammo count drops only when the weapon reports a shot.
			if(seen && ammo != 0 && IsPlayerShootable((int)rangePref)) {
				Vector3 origin =  weaponShootOrigin[(int)selectedWeapon].position;
				float targetHeight = player.GetComponent<CharacterController>().height*0.8f;
				
				bool hasShot = heldWeapon[(int)selectedWeapon].GetComponent<Weapon>().
								Shoot(origin,player.transform.position+Vector3.up*targetHeight);
				if(ammo > 0 && hasShot) {
						ammo--;
				}
			} else {
				SetTrackState();
			}
		}
	}
	
	void Wonder () {
		if(currentPath == null) {
			// invalid path
			animator.SetBool("IsRunning",false);
		} else if(currentPathPoint < currentPath.vectorPath.Count) {
			// While walking, timeNotSeen is pinned at wonderMaxDelay - wonderWaitDelay = 6. After
			// arrival FixedUpdate raises it, so the wait lasts about 4 seconds.
			timeNotSeen = wonderMaxDelay - wonderWaitDelay;
			if(Move(currentPath.vectorPath[currentPathPoint] - transform.position,trackSpeed)) {
				animator.SetBool("IsRunning",true);
			} else {
				animator.SetBool("IsRunning",false);
			}
			if(IsNearXZ(currentPath.vectorPath[currentPathPoint])) {
				currentPathPoint++;
				if(currentPathPoint == currentPath.vectorPath.Count) {
					Move(Vector3.zero,0);
				}
			}
		} else if(timeNotSeen <= wonderMaxDelay) {
			animator.SetBool("IsRunning",false);
		} else {
			// Trace with trackMaxTimes 2. The first overrun gives trackedTimes 1 and a new point
			// within ±10 of wonderPosition, and timeNotSeen goes back to 6. The second overrun
			// gives trackedTimes 2 with no new path, and the check below returns to Normal.
			trackedTimes ++;
			if(trackedTimes < trackMaxTimes) {
				float radiusX = Random.Range(-wonderRadius,wonderRadius);
				float radiusZ = Random.Range(-wonderRadius,wonderRadius);
				ComputePath(transform.position,wonderPosition+new Vector3(radiusX,0,radiusZ));
				timeNotSeen = wonderMaxDelay - wonderWaitDelay;
			}
		}
		if(seen && ammo!= 0 && IsPlayerShootable((int)rangePref)) {
			SetShootState();
		} else if(IsPlayerTooNear()) {
			SetFightState();
		} else if(seen) {
			SetTrackState();
		} else if(timeNotSeen > wonderMaxDelay || trackedTimes >= trackMaxTimes) {
			SetNormalState();
		}
	}
	
	void Fight () {
		if(GetWeapon(meleePref)) {
			if(!IsNear(player.transform.position,meleeDistance)) {
				SetTrackState();
			} else {
				SmoothOrient(player.transform.position - transform.position);	
				// Each step attacks with chance deltaTime/attackPeriod. With a step of 0.02 s and
				// a period of 2 that is 0.01, about one attack every 2 seconds.
				if(selectedWeapon == meleePref && Random.Range(0,1.0f) < Time.deltaTime/attackPeriod) {
					SetAttackState();
				}
				// Blocks with chance deltaTime/0.3, so guarding comes far more often than
				// attacking.
				if(selectedWeapon == meleePref && Random.Range(0,1.0f) < (Time.deltaTime/0.3f)) {
					SetBlockState();
				}
			}
		}
	}

	void Block () {
		GetWeapon(meleePref);
		if(!IsNear(player.transform.position,meleeDistance)) {
			SetTrackState();
		} else {
			SmoothOrient(player.transform.position - transform.position);	
			if(selectedWeapon == meleePref && Random.Range(0,1.0f) < Time.deltaTime/attackPeriod) {
				SetAttackState();
			}
			// Drops the guard back to Fight with chance deltaTime/2 each step.
			if(selectedWeapon == meleePref && Random.Range(0,1.0f) < (Time.deltaTime/2)) {
				SetFightState();
			}
		}
	}
	
	void Attack () { // equip weapon
		if(GetWeapon(meleePref)) {
			SmoothOrient(player.transform.position - transform.position);	
			// The attack ends when the animation's AttackEnd curve turns positive.
			if(selectedWeapon != meleePref || animator.GetFloat("AttackEnd") > 0) {
				SetFightState();
			}
		}
	}
	
	void Stunned () {
		SmoothOrient(-lastImpact);
		// isGrounded comes from OnCollisionStay in the previous physics step, since FixedUpdate
		// clears it at the end of each step.
		if(isGrounded) {
			SetFightState();
		}
	}
	
	void Sleep () {
		SmoothOrient(-lastImpact);
		// Sleep talk happens with chance deltaTime/10 per step.
		if(Random.Range(0,1.0f) < (Time.deltaTime/10)) {
			if(iaType == IAType.Robot) {
				GetComponent<Speaker>().ReplaceSentence(MasterManager.Get().globalLocalization.GetLine("robotSleep"),Color.white);
			} else {
				GetComponent<Speaker>().ReplaceSentence(MasterManager.Get().globalLocalization.GetLine("pirateSleep"),Color.white);
			}
		}
		// The position is resaved once every 60 frames, on a frame slot set by the instance ID, so
		// a body that drifts is restored where it ended.
		if(Time.frameCount % 60 == Mathf.Abs(GetInstanceID() % 60)) {
			SaveData.story[Utils.GetFullName(gameObject)] = string.Empty+transform.position.x.ToString("f5")+
															" "+transform.position.y.ToString("f5")+
															" "+transform.position.z.ToString("f5");
		}

		CheckReinit();
	}

	void Float () {
		float depthRatio = (transform.position.y - (floatingRef.y+0.2f));
		depthRatio = Mathf.Clamp(depthRatio,-1,0);
		
		GetComponent<Rigidbody>().AddForce(Physics.gravity*depthRatio/0.5f);
		if(Random.Range(0,1.0f) < (Time.deltaTime/10)) {
			string key = "robotFloat";
			if(iaType == IAType.Pirate) {
				key = "pirateFloat"+Random.Range(0,3);
			}
			GetComponent<Speaker>().ReplaceSentence(MasterManager.Get().globalLocalization.GetLine(key),new Color(0.5f,0.5f,1));
		}
		CheckReinit();
	}

	protected override void Pause() {
		// Freezes animation and physics, keeping the velocity so Unpause can restore it.
		animator.speed = 0;
		beforePauseVelocity = GetComponent<Rigidbody>().velocity;
		GetComponent<Rigidbody>().isKinematic = true;
	}

	protected override void Unpause() {
		animator.speed = 1;
		GetComponent<Rigidbody>().isKinematic = false;
		GetComponent<Rigidbody>().velocity = beforePauseVelocity;
	}

	void FixedUpdate () {
		float preTime = Time.realtimeSinceStartup;

		// Wait until player available
		if(MasterManager.player == null) {
			return;
		} 
		player = MasterManager.player;
		// Far enemies skip everything below, including state handlers and visibility.
		if(optim) {
			return;
		}

		CheckPause(MasterManager.playerPause());

		if(MasterManager.playerPause()) {
			return;
		}
		
		// The held weapon is marked selected only while attacking or shooting.
		heldWeapon[(int)selectedWeapon].GetComponent<Weapon>().selected = (state == State.Attack || state == State.Shoot);

		// Knocked-out enemies stop updating seen and the timers.
		if (!IsKO()) {
			seen = IsPlayerVisible();
			if(lookOut) {
				seen = seen && IsPlayerShootable((int)rangePref);
			}
			if(seen) {
				
				if(!lastSeen) {
					nbTimesSeen++;
				}
				
				timeSeen += Time.deltaTime;
				timeNotSeen = 0;
			} else {
				
				timeSeen = 0;
				timeNotSeen += Time.deltaTime;
			}
			
			lastSeen = seen;
		}
		
		// keepCalm runs after detection, so it overrides whatever was just measured.
		if(keepCalm) {
			if(state != State.Normal)
				SetNormalState();
			seen = false;
			lastSeen = false;
			timeSeen = 0;
			timeNotSeen = 100;
		}

		if(state == State.Normal) {
			Normal();
		} else if(state == State.Track) {
			Track();
		} else if(state == State.Shoot) {
			Shoot();
		} else if(state == State.Wonder) {
			Wonder();
		} else if(state == State.Fight) {
			Fight();
		} else if(state == State.Block) {
			Block();
		} else if(state == State.Attack) {
			Attack();
		} else if(state == State.Stunned) {
			Stunned();
		} else if(state == State.Sleep) {
			Sleep();
		} else if(state == State.Float) {
			Float();
		}
		
		// water
		float archimedNeed = 1;
		// A sleeping body passes 0 as its last water parameter, and a floating one passes false as
		// its first flag.
		if(state == State.Sleep) {
			archimedNeed = 0;
		}
		if(waterContact) {
			waterContact.SetParams(state != State.Float, false, GetComponent<Rigidbody>().velocity,archimedNeed);
		}
		// Cleared after use so that only this step's collision callbacks can set it again.
		isGrounded = false;
		fixedUpdateTime = Time.realtimeSinceStartup - preTime;
		// Robots blend their emissive color 5% per step toward blue (calm or knocked out), orange
		// (Wonder) or red (alert).
		if(iaType == IAType.Robot) {
			Color c = Color.red;
			if(state == State.Normal || state == State.Sleep || state == State.Float) {
				c = Color.blue;
			} else if(state == State.Wonder) {
				c = new Color(1,0.5f,0,1);
			}
			Color emissive = mainMaterial.GetColor("_EmissiveColor");
			emissive = Color.Lerp(emissive,c,0.05f);
			mainMaterial.SetColor("_EmissiveColor", emissive);
		}
	}


	void OnTriggerStay(Collider other) {
		if(other.tag == "Water") {
			// The enemy floats once its pivot is more than half its height (1 unit) below the
			// water trigger's origin.
			if(transform.position.y < other.transform.position.y - height/2) {
				SetFloatState(other.transform.position);
			}
		}
	}
	
	void OnTriggerExit(Collider other) {
		// Leaving the water while floating turns into Sleep with no knockback.
		if(other.tag == "Water" && state == State.Float) {
			SetSleepState(Vector3.zero);
		}
	}
	
	void OnCollisionStay(Collision collision) {
		foreach(ContactPoint c in collision.contacts) {
			// A contact counts as ground when it is at or below pivot plus radius, its normal
			// points up, the body is not rising, and the other collider is not the player.
			if(c.point.y <= transform.position.y + radius) {
				if(c.normal.y > 0) {
					if(GetComponent<Rigidbody>().velocity.y <= 0.01f && Utils.GetPlayer(collision.collider.gameObject) == null) {
						isGrounded = true;
					}
				}
			}
			Debug.DrawRay(c.point,2*c.normal,Color.red,2);
		}
	}
}
