/*
 * Controls the player character as a state machine over State, and reads and writes life, climb
 * force, swim force and owned items in SaveData.hero. Update turns button presses into item
 * actions, or into the contextual action that OnTriggerStay offers. FixedUpdate carries the player
 * with its platform and calls Move, which runs the current state's routine; it then updates
 * auto-aim, camera and transparency. Each routine moves through CharacterMove, which clears the
 * contact frames that OnControllerColliderHit fills again during controller.Move, so transition
 * tests see only the latest step. Set...State methods enter a state through CleanState, and
 * climbing chooses moves from a table of probe points checked in batches.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainCharacterControl : MonoBehaviour
{
 

    //variables  transform pour climb
    private float climbTime;
    /// <summary>
    /// Distance covered so far in the current climb move. ClimbMove divides it by the
    /// start-to-objective distance to get a 0 to 1 progress value, and ClimbWait and
    /// SetClimbingState2 reset it to zero before a new move starts.
    /// </summary>
    private float climbDist;
    /// <summary>
    /// Current climb speed. During a Move it closes 15% of the gap to climbSpeedMax each step (0,
    /// 0.75, 1.39, ...); ToClimb, GetUp and GetDown moves use a fixed 8 instead.
    /// </summary>
    private float climbSpeed;
    private float climbSpeedMax = 5;

    /// <summary>
    /// Probe table, filled once by ReinitClimbPoints. Each entry keeps a test offset in
    /// climbReference space and the result of its latest check, and the order of the entries
    /// decides which probe wins within a direction.
    /// </summary>
    private List<ClimbPointInfo> climbPointInfo = new List<ClimbPointInfo>();

    /// <summary>
    /// Index of the next probe that CheckNextClimbPoint evaluates. ReinitClimbPoints sets it back
    /// to 0, and GetBestIndexFromDirection only considers entries below it, so a probe only counts
    /// once it has been checked again.
    /// </summary>
    int climbIndex;
    /// <summary>
    /// Index of the probe chosen by ClimbWait; it is assigned inside the branch conditions
    /// themselves.
    /// </summary>
    int bestI;
    /// <summary>
    /// Wall contact at the start of a climb move; ClimbMove uses its distance from the start point
    /// to push the mesh toward the wall.
    /// </summary>
    Vector3 climbStartContact;
    /// <summary>
    /// Wall contact of the climb target. GetBestIndexFromDirection measures probe contacts from it,
    /// and ClimbMove uses it for the mesh offset at the end of a move.
    /// </summary>
    Vector3 climbObjectiveContact;
    /// <summary>
    /// Tag copied from the chosen probe. A value containing "flip" makes ClimbMove turn through a
    /// sideways heading halfway through the move, and "flipl" reverses that heading.
    /// </summary>
    string climbObjectiveTag;
    /// <summary>
    /// Helper object created once by SetClimbingState2 and then reused. Its transform sits at the
    /// climb objective, faces horizontally into the wall, and is the frame in which probe offsets
    /// and normals are given.
    /// </summary>
    private GameObject climbReference;
    private Transform climbReferenceTransform;

    //indique si le player à le droit d'être controlé
    [HideInInspector]
    public bool enableMove = true;

    //indique si le player à le droit d'utiliser les items
    [HideInInspector]
    public bool enableAct = true;

    //indique si le player à le droit de sauter? Est-ce utilisé par d'autres classes?
    [HideInInspector]
    public bool enableJump = true;

    /// <summary>
    /// climbStartLimit and climbEndLimit sort surfaces by normal.y: 0.5 and above is walkable, from
    /// -0.5 up to just under 0.5 is climbable, and below -0.5 is a roof. For example, a 45° slope
    /// has normal.y of about 0.71, so it counts as walkable.
    /// </summary>
    [HideInInspector]
    private float climbStartLimit = 0.5f;
    private float climbEndLimit = -0.5f;

    /// <summary>
    /// Climb force regained per second by RefillClimbForce; swimForceReloadSpeed does the same for
    /// RefillSwimForce.
    /// </summary>
    private float climbForceReloadSpeed = 20f;
    private float swimForceReloadSpeed = 20f;

    //hauteur à laquelle le player saute quand il s'accroche
    private float climbJump = 0.5f;

    /// <summary>
    /// Extra length added to the downward sphere cast in Slide, on top of the 0.5 already added
    /// there.
    /// </summary>
    private float marginValue = 0.1f;

    //temps après une chute pendant lequel on ne s'accroche pas
    private float timeInAirBeforeClimb = 0.15f;

    //distance minimale à laquelle il faut check le sol lors d'un climb down jump
    private float climbDownJumpToEarth = 1.5f;
    /// <summary>
    /// Seconds a state must have lasted, counted from timeAtStateStart, before Run or Slide accept
    /// a jump.
    /// </summary>
    private float timeBeforeJump = 0.2f;

    //Temps avant lequel les Force (ClimbForce et SwimForce) se retremplissent quand ils le peuvent
    private float timeBeforeForceRefill = 0.2f;

    //vitesse du player en course à pied
    private float runSpeed = 6f;

    /// <summary>
    /// Speed that Run uses while crouched, in place of runSpeed.
    /// </summary>
    private float crouchSpeed = 2f;

    //vitesse du player en course à pied avec la flute
    private float fluteSpeed = 2f;

    //vitesse d'orientation
    private float smoothOrientSpeed = 0.2f;

    //vitesse du player en slide
    private float slidePower = 20f;

    /// <summary>
    /// Upward speed given by SetJumpState with impulse. Jumps from Swim or Climb use 1.2 times this
    /// value, which is 6, and SetEjectState with impulse uses it unchanged.
    /// </summary>
    private float jumpSpeed = 5f;

    //durée de stun après être touché
    private float stunnedDelay = 0.3f;

    //durée en l'air avant d'être considéré en saut. Utilisé pour la transition animation de saut
    private float timeInAirBeforeJump = 0.5f;

    //vitesse du player en nage
    private float swimSpeed = 3f;

    //pourcentage haut de l'écran utilisé pour le targetting
    private float targetHeightCoeff = 0.45f;

    //direction choisie par le player. (long de vecteur <= 1)
    private Vector3 inputDirection = Vector3.zero;

    //temps quand il y a changement pour un nouvel état
    private float timeAtStateStart = 0;

    //temps écoulé en l'air
    private float timeInAir = 0;

    //direction actuelle de déplacement
    public Vector3 moveDirection = Vector3.zero;

    //normale du terrain actuellement en course
    private Vector3 runNormal = Vector3.up;

    //position au dernier sol
    private Vector3 lastGroundPosition;
    //rotation a du dernier sol
    private Quaternion lastGroundRotation;
    //temps depuis le denrier sol
    private float timeSinceLastGround;

    //booléen indiquant si on est dans une zone dangereuse. Correspond aux Zones qui peuvent avoir le tag unsafeZone
    private bool isInUnsafeZone;

    //temps du dernir pas
    private float lastStepEchoTime = 0f;

    //force appliquée après un saut contre un mur = (Slide ^ Jump)
    private Vector3 moveDirectionImpulse = Vector3.zero;

    //Etat précédent
    private State lastState = State.Run;

    //durée d'immobilité après un stun ou un eject
    private float stunnedTime;

    //État actuel
    private State state;

    //États principaux du personnages. 
    //Run est l'état pour toutes les utilisations au sol: runs, saut, sorts pendant la course, combos, ...
    //Climb réunit les deux états liés à l'accrochage: wait et move
    //Slide correspond à l'escalade de pente trop raide
    //Jump correspond au saut de l'aviateur
    //Eject correspond à l'état jeté au sol, différent de jump par la durée d'immobilité après atterissage
    //Slash correspond au combo avec le bo
    //Stunned correspond à l'état touché
    //Swim correspond à la nage, depuis les poses debout
    //Graple correspond au lancer de grapin
    //Drown correspond au noyé
    //Turtle correspond à la nage sous-marine
    //Landing correspond à l'atterissage après une longue chute qui fait animation
    //CutsceneFullControl correspond à un contrôle entier de la cam dans des moments pré-déterminés, où elle est précisément contrôlée
    public enum State
    {
        /// <summary>
        /// Move has a branch for every value except CutsceneFullControl; for that state FixedUpdate
        /// only updates the camera and returns before calling Move.
        /// </summary>
        Run, Climb, Slide, Jump, Eject, Slash, Stunned, Swim, Graple, Drown, Turtle, Landing, CutsceneFullControl
    };

    //États de la state Climb. 
    //Wait correspond à l'état accroché à un mur où il attent le mouvement du joueur
    //Move correspond à l'état où il bouge d'un point d'arrivée à un point de départ pour se décrocher,
    //comme pour passer un coin ou descendre d'où il était accroché
    private enum ClimbState { Wait, Move, GetUp, GetDown, Jump, ToClimb };

    //états complémentaires
    private ClimbState climbState = ClimbState.Wait;



    /// <summary>
    /// Feet position at the end of the current climb, get-up, get-down or grapple move. ClimbMove
    /// and Grappling interpolate transform.position from climbStartPoint toward it.
    /// </summary>
    private Vector3 climbObjectivePoint;

    private Vector3 climbObjectiveNormal;
    /// <summary>
    /// Feet position at the start of the current move; ClimbWait refreshes it on every step while
    /// waiting.
    /// </summary>
    private Vector3 climbStartPoint;

    /// <summary>
    /// Facing at the start of a move, stored as -transform.forward so ClimbMove can rebuild the
    /// start rotation the same way it builds the objective rotation.
    /// </summary>
    private Vector3 climbStartNormal;

    private Vector3 climbLastPosition;

    /// <summary>
    /// Time the current move began; Grappling computes its progress from the time elapsed since
    /// then.
    /// </summary>
    private float climbStartTime;

    #region private variables

    //structure servant à stocker les justifications de contact
    private struct Frame
    {
        //point de contact
        public Vector3 forward, up, right;
        /// <summary>
        /// World position of the contact. ComputeContactFrame sets forward to -normal, so forward
        /// points into the touched surface.
        /// </summary>
        public Vector3 point;

        //éventuel contact
        public bool contact;

        //normale du contact
        public Vector3 normal;
    }

    //booléens servant aux transitions entre animation
    private bool jumpInMove = false;
    /// <summary>
    /// jumpInMove and crouchInMove store a jump or crouch press made during a climb move; the next
    /// ClimbWait acts on it and then clears it.
    /// </summary>
    private bool crouchInMove = false;

    /// <summary>
    /// Makes ClimbTransition hand over to ClimbTransition2; the inline test after that check only
    /// runs when this flag is false.
    /// </summary>
    private bool useNewClimb = true;

    //gameobject servant pour la musique de la flûte
    private GameObject currentFluteMusicZone = null;

    //transform de l'objet autoaim
    private Transform autoAimTarget;

    //direction si autoaim trouvée
    private Vector3 autoAimDirection = Vector3.zero;
    //position si autoaim trouvée
    private Vector3 autoAimPosition;

    /// <summary>
    /// Set by SetNextSlash during a swing. SetSlashState then raises AttackNumber by one instead of
    /// restarting at 1, and EndSlash starts the queued swing.
    /// </summary>
    private bool nextSlash = false;

    /// <summary>
    /// Weapon component of the held bo. Its selected flag is turned on for swings and off by
    /// CleanState, and its hitNumber is renewed for each swing.
    /// </summary>
    private Weapon boContact;

    /// <summary>
    /// Seconds since the bo was last used, increased in Move. Once it passes 3 with the bo still
    /// selected, Run requests the GetItem animation.
    /// </summary>
    private float timeSinceLastSlash = 0f;

    /// <summary>
    /// Seconds each item's button has been held, indexed by ItemName. ActionYes increases it,
    /// ActionNo and firing reset it, and it is compared with the item's charge time.
    /// </summary>
    private float[] timeSinceDown = new float[(int)ItemName.Count];
    /// <summary>
    /// Value of timeSinceDown from the previous ActionYes call; it lets the code find the single
    /// step in which an item first passes its charge time.
    /// </summary>
    private float[] lastTimeSinceDown = new float[(int)ItemName.Count];

    /// <summary>
    /// Transform of the water the player is in. Its y gives the surface level used by Swim, Drown
    /// and the splash effects.
    /// </summary>
    private Transform swimRefTransform = null;

    private float timeSinceLastSwimSound;

    /// <summary>
    /// Component on the same object; at the end of every Move it receives the state, velocity and
    /// input strength.
    /// </summary>
    private WaterContact waterContact;

    /// <summary>
    /// Makes the one-time drowning effects (Utils.BackUp, the life loss, the bubbles) run only once
    /// per drowning; CleanState clears it.
    /// </summary>
    private bool hasDrown = false;

    //booléen indiquant si on est dans un area noTurtleZone
    private bool isInNoTurtleZone;

    /// <summary>
    /// Alpha applied by the last SetGlobalAlpha call. A shader swap only happens when the new alpha
    /// crosses 0.99 compared with this value.
    /// </summary>
    private float lastAlpha;
    #endregion

    //temps d'atterissage réglant la transition avec RunState
    private float timeSinceLanding = 0f;
    //En fonction de la zoom de la caméra, elle s'assombrit ou s'éclaircit
    private float globalAlphaFactor = 1f;

    //true si l'on est invisible
    public bool invisible = false;

    //plateforme sur laquelle le player est
    private Transform activePlatform;
    //point de contact entre la plateforme et le player SANS rotation du player
    private Vector3 activeLocalPlatformPoint;
    //point de contact entre la plateforme et le player AVEC rotation du player
    private Vector3 activeGlobalPlatformPoint;
    //rotation de la plateforme SANS rotation du player
    private Quaternion activeLocalPlatformRotation;
    //rotation de la plateforme AVEC rotation du player
    private Quaternion activeGlobalPlatformRotation;

    /// <summary>
    /// speaking and speakingGoal are set by ContextualAction for Speak and Look. While the in-game
    /// state is Dialog, Run turns the player toward speakingGoal; leaving Dialog clears speaking.
    /// </summary>
    private bool speaking = false;
    private Vector3 speakingGoal = Vector3.zero;

    //action actuellement disponible pour le player comme changer de niveau, sauvegarder, ...
    [HideInInspector]
    public Action action;

    //objet avec lequel le player interagit
    [HideInInspector]
    public GameObject actionObject;

    //liste des collisions pour la frame actuelle
    private List<ControllerColliderHit> contactHits = new List<ControllerColliderHit>();
    /// <summary>
    /// Frames built from this step's collisions; CharacterMove clears the list before each
    /// controller.Move.
    /// </summary>
    private List<Frame> contactFrames = new List<Frame>();

    //dernière collison de la frame actuelle
    private ControllerColliderHit lastContactHit;
    //dernière frame de la liste des frames
    private Frame lastContactFrame;
    //nombre de contact
    private int nbContacts = 0;

    //flags après contact permettant de savoir si il est au sol ou en l'air alors qu'il assez près du sol pour avoir tombé
    private CollisionFlags contactFlags;

    //permet de registrer le dernier point de contact
    private Frame lastGroundFrame, lastWallFrame, lastUnderFrame;

    /// <summary>
    /// Colliders that belong to lastGroundFrame, lastWallFrame and lastUnderFrame.
    /// lastGroundCollider becomes the active platform, and lastUnderCollider is checked for lava.
    /// </summary>
    private Collider lastGroundCollider, lastWallCollider, lastUnderCollider;

    //reference vers l'animator
    private Animator animator;

    //reference vers le CharacterController du player
    private CharacterController controller;

    //reference vers la caméra
    private GameObject mainCamera;

    //reference à la ligne du grappling
    private LineRenderer lineRenderer;

    //refernce au meshe du player à orienter en sens contraire lors de la visée pour profiter de l'avance de l'orientation de la caméra
    [HideInInspector]
    public Transform meshTransform;

    /// <summary>
    /// Hand bones found in Start. The claws are parented to them, and Grappling draws its line from
    /// the right hand.
    /// </summary>
    private Transform rightHandTransform, leftHandTransform;
    public Transform rightFootTransform, leftFootTransform;

    //reference de la main sur laquelle va se mettre le bo
    private Transform leftHandWeaponTransform;

    //reference de la main sur laquelle va se mettre le grappin
    private Transform rightHandWeaponTransform;


    [HideInInspector]
    public Transform boWeaponTransform;

    //tableau contenant Les items posés dans les mains du player
    private GameObject[] heldItem = new GameObject[(int)ItemName.Count];

    //tableau contenant les items accrochés au ceinture du player
    private GameObject[] hungItem = new GameObject[(int)ItemName.Count];

    /// <summary>
    /// Mesh renderers under the "hero" child, gathered once in Start; SetGlobalAlpha changes their
    /// materials.
    /// </summary>
    private MeshRenderer[] renderers;

    /// <summary>
    /// Skinned renderers under the "hero" child, gathered once in Start for SetGlobalAlpha.
    /// </summary>
    private SkinnedMeshRenderer[] skinnedMeshRenderers;

    private ControlManager controlManager;
    private GameObject ripples;

    private GameObject runSplashes;

    /// <summary>
    /// Particle systems under "runSmoke"; SetRunSmokeRate scales their emission with speed.
    /// </summary>
    private ParticleSystem[] smokeParticleSystems;

    /// <summary>
    /// Particle systems under "musicNotes", switched on while the flute is played.
    /// </summary>
    private ParticleSystem[] musicParticleSystems;

    /// <summary>
    /// Marker that Refresh3DGUI places above the auto-aim target; it is hidden by scaling it to
    /// zero.
    /// </summary>
    private GameObject autoAim;

    /// <summary>
    /// Reticle textures indexed by ItemName; OnGUI draws the one for the selected item.
    /// </summary>
    public Texture[] targetTextures = new Texture[(int)ItemName.Count];

    /// <summary>
    /// The ...DownDuringPlay flags record that a press began while in Play. Update clears them
    /// whenever the game is outside Play or paused, so a button held through a menu does nothing
    /// afterward until it is pressed again.
    /// </summary>
    private bool fire1DownDuringPlay = false;
    private bool fire2DownDuringPlay = false;
    private bool fire3DownDuringPlay = false;
    private bool jumpDownDuringPlay = false;
    /// <summary>
    /// jumpDown and crouchDown catch a press seen in Update and stay set until the end of the next
    /// FixedUpdate, so a press that falls between two physics steps is not lost.
    /// </summary>
    private bool jumpDown = false;
    private bool crouchDownDuringPlay = false;
    private bool crouchDown = false;

    /// <summary>
    /// Item currently shown in hand, or None when nothing is held.
    /// </summary>
    private ItemName selectedItem;

    /// <summary>
    /// Muzzle position set by Aim, taken from the item's "ammoPoint" child when it has one;
    /// projectiles spawn here.
    /// </summary>
    private Vector3 weapon = Vector3.zero;
    /// <summary>
    /// Normalized direction from weapon to the aim point. It stays zero until Aim runs and is reset
    /// to zero by ActionNo, and ActionUp only fires when it is non-zero.
    /// </summary>
    private Vector3 weapon2target = Vector3.zero;
    /// <summary>
    /// targetPoint, targetNormal and targetContact hold the climb position that Aim finds for the
    /// grapple; ActionUp passes them to SetGrapleState.
    /// </summary>
    private Vector3 targetPoint = Vector3.zero;
    private Vector3 targetNormal = Vector3.zero;
    private Vector3 targetContact = Vector3.zero;

    private bool isOnExit = false;

    /// <summary>
    /// lastMusicTime and musicDelay keep flute echoes at least 0.2 seconds apart.
    /// </summary>
    float lastMusicTime = -1f;
    float musicDelay = 0.2f;

    /// <summary>
    /// Set by Aim to one of three values: the distance to what the weapon ray hits, the item's
    /// range when nothing is hit, or -1 when the path is blocked or the grapple target cannot be
    /// used. OnGUI colors the reticle from it.
    /// </summary>
    float weaponDistance = 0f;
    /// <summary>
    /// True while a ranged item other than the bo and flute is being aimed. OnGUI then draws the
    /// reticle, and Refresh3DGUI may dim the player.
    /// </summary>
    bool showTarget = false;

    //réglage flux
    Vector3 localForce = Vector3.zero;
    /// <summary>
    /// Sum of wind-flow forces for this physics step, added by OnTriggerStay. CharacterMove eases
    /// localForce toward it and then clears it, so a flow only acts while its trigger is being
    /// touched.
    /// </summary>
    Vector3 globalForce = Vector3.zero;
    /// <summary>
    /// Gravity multiplier used by every state. CharacterMove eases it toward gravityPowerGoal,
    /// which resets to 1 each step unless a vertical flow sets it to 0.
    /// </summary>
    float gravityPower = 1f;
    float gravityPowerGoal = 1f;
    #region public methods

    //obtient l'energy actuelle
    public float GetLife()
    {
        // These getters read SaveData.hero directly, so they return whatever was last written
        // there, including changes made by climbing, swimming or damage in this class.
        return SaveData.hero.life;
    }

    //obtient la capacité de magie maximale
    public float GetLifeMax()
    {
        return SaveData.hero.lifeMax;
    }

    //obtient le mana actuel
    public float GetClimbForce()
    {
        return SaveData.hero.climbForce;
    }

    //obtient la capacité de mana maximale
    public float GetClimbForceMax()
    {
        return SaveData.hero.climbForceMax;
    }
    //obtient le mana de nage actuel
    public float GetSwimForce()
    {
        return SaveData.hero.swimForce;
    }

    //obtient la capacité maximale
    public float GetSwimForceMax()
    {
        return SaveData.hero.swimForceMax;
    }

    //obtient l'état on exit
    public bool GetIsOnExit()
    {
        return this.isOnExit;
    }

    //obtient l'état actuel du character
    public State GetState()
    {
        return this.state;
    }

    //obtient la position au dernier contact de sol
    public Vector3 GetLastGroundPosition()
    {
        return lastGroundPosition;
    }

    //obtient la rotation au dernier contact de sol
    public Quaternion GetLastGroundRotation()
    {
        return lastGroundRotation;
    }

    //réinitialise l'action disponible
    public void ReInitAction()
    {
        // Clears the contextual action. CharacterMove also does this every step, before
        // OnTriggerStay can offer a new action.
        actionObject = null;
        action = Action.None;
    }

    /// <summary>
    /// Blocking only counts in Run, Slide, Jump, Eject, Stunned and CutsceneFullControl; every
    /// other state is excluded here.
    /// </summary>
    private bool StateEnablesBlocking(State s)
    {
        return (s != State.Climb && s != State.Slash && s != State.Swim && s != State.Graple && s != State.Landing && s != State.Turtle && s != State.Drown);
    }

    /// <summary>
    /// Id of the last accepted hit. A repeat of the same id is ignored, except for -1, which never
    /// counts as a repeat.
    /// </summary>
    int lastHitNumber = -10;
    float lastHitTime = 0f;
    //appellée quand le joueur est touché
    public void Damage(float damage, Vector3 impact, int hit, string origin)
    {
        // Hits are ignored outside the Game state, outside Play and LinkMenu, and while the player
        // is paused.
        if (GameManager.GetGameState() != GameManager.GameState.Game || (GameManager.GetInGameState() != GameManager.InGameState.Play && GameManager.GetInGameState() != GameManager.InGameState.LinkMenu) || MasterManager.playerPause())
        {
            return;
        }

        if ((hit == lastHitNumber) && hit != -1)
        {
            return;
        }

        // Any hit within 1.5 seconds of the last accepted one is dropped. For example, after a hit
        // at 10.0, a hit at 11.2 is ignored and a hit at 11.6 goes through.
        if (Time.time <= lastHitTime + 1.5f)
        {
            return;
        }

        Debug.Log("Hit " + hit + " at " + Time.time);
        //on aura pas de double contact, les coups seront espacés d'au moins 1.5 sec
        lastHitTime = Time.time;
        lastHitNumber = hit;

        MouseCameraControl mc = mainCamera.GetComponent<MouseCameraControl>();

        mc.SetBuzz(0.1f, 0.5f);

        // Every accepted hit, blocked or not, spawns a sound echo of radius 5 at chest height and
        // a burst at the top of the capsule.
        GameObject soundEcho = Utils.Instantiate(Resources.Load("Prefabs/Utils/SoundEcho"), transform.position + Vector3.up, Quaternion.identity);

        soundEcho.GetComponent<SoundEcho>().radius = 5f;

        Utils.Instantiate("Prefabs/Effects/Particles/hitBurst", transform.position + Vector3.up * controller.height, Quaternion.identity);

        // A block needs all of the following: the Block button held, a state allowed by
        // StateEnablesBlocking, the climbing gauntlet owned, and an origin other than "kraken".
        if (MasterManager.input.GetButton("Block") && StateEnablesBlocking(state) && SaveData.hero.items[(int)ItemName.ClimbingGauntlet].enabled && origin != "kraken")
        {
            // The shield faces back toward where the hit came from, using only the horizontal part
            // of the impact.
            Quaternion rot = Quaternion.LookRotation(-(Vector3.ProjectOnPlane(impact, Vector3.up)));
            Utils.Instantiate("Prefabs/Items/magneticShield", transform.position + Vector3.up, rot);

            // Origins containing "lava" or "boss" still show the shield, but then fall through to
            // the normal damage path.
            if (!origin.Contains("lava") && !origin.Contains("boss"))
            {
                Utils.Instantiate("Prefabs/Effects/Particles/clingParticles", transform.position + Vector3.up, Quaternion.identity);
                Utils.Instantiate("Prefabs/Sounds/woodSound", transform.position + Vector3.up * controller.height, Quaternion.identity);
                // A blocked hit costs no life. It only stuns with block set, which lowers the
                // ejection height to 1.5.
                SetStunnedState(impact, true);
                return;
            }
        }
        mc.SetBlur(3f);

        // When the origin name contains "anchorRoot" or "fistRoot", heavy impact smoke and sound
        // are added on top of the normal effects.
        if (origin.Contains("anchorRoot") || origin.Contains("fistRoot"))
        {
            Utils.Instantiate("Prefabs/Effects/Particles/Smoke/impactSmoke", transform.position + Vector3.up, Quaternion.identity);
            Utils.Instantiate("Prefabs/Utils/megaHitSound", transform.position + Vector3.up, Quaternion.identity);
        }

        // Life is lowered before the stun, so SetStunnedState sees a life of 0 and throws a beaten
        // player 1.5 times harder.
        SaveData.hero.life -= damage;

        //evite une vie négative
        if (SaveData.hero.life <= 0f)
        {
            SaveData.hero.life = 0f;
        }

        SetStunnedState(impact, false, origin);
    }

    //trouve l'objet où se téléporter et le place le player
    public void SetPosition(string objectName)
    {
        // Finds the target object by name with GameObject.Find and uses both its position and its
        // rotation.
        GameObject newPosObject = GameObject.Find(objectName);
        SetPosition(newPosObject.transform.position, newPosObject.transform.rotation);
    }

    //le player change de position en gérant les crashs possibles
    public void SetPosition(Vector3 newPos)
    {
        
        // This single-vector overload resets the rotation to identity.
        SetPosition(newPos, Quaternion.identity);
    }
    //le player change de position en gérant les crashs possibles
    public void SetPosition(Vector3 newPos, Quaternion newOrient)
    {
        transform.position = newPos;
        transform.rotation = newOrient;
        Debug.Log("Set Player Pos To " + newPos);
        // Clearing the platform stops FixedUpdate from carrying the player along with the platform
        // it stood on before the teleport.
        activePlatform = null;

        moveDirection = Vector3.zero;

        //init camera by describing behind hero
        mainCamera.GetComponent<MouseCameraControl>().InitPosition();

        // SetRunState does nothing when the player is already in Run. The zero-input Move below
        // then runs one Run step, which settles the player on the ground and refreshes contacts at
        // the new position.
        SetRunState();
        Move(0f, 0f,0f, 0f, false, false, false, false);
        waterContact.ReinitDryTime();
    }

    #endregion

    #region start

    // Use this for initialization
    void Start()
    {
        // Start resolves the components, children and bones that the rest of the class uses
        // without further checks.
        controller = GetComponent<CharacterController>();
        animator = GetComponentInChildren<Animator>();
        // Sets animator layer 1 to full weight from the start.
        animator.SetLayerWeight(1, 1f);
        mainCamera = GameObject.FindGameObjectWithTag("MainCamera");

        GameObject controlManagerObject = GameObject.FindGameObjectWithTag("ControlManager");
        // The ControlManager may not be found here; FixedUpdate tries again through
        // ControlManager.Get.
        if (controlManagerObject)
            controlManager = controlManagerObject.GetComponent<ControlManager>();

        // The "hero" child holds the visible mesh. Move turns it separately from the root, so the
        // mesh lags behind turns driven by the camera.
        meshTransform = transform.Find("hero");

        //grappling line
        lineRenderer = this.gameObject.AddComponent<LineRenderer>();
        lineRenderer.material = (Material)Resources.Load("Materials/rail");
        lineRenderer.enabled = false;

        moveDirection = Vector3.zero;
        runNormal = Vector3.up;
        lastGroundPosition = transform.position;
        lastGroundRotation = transform.rotation;

        smokeParticleSystems = transform.Find("runSmoke").GetComponentsInChildren<ParticleSystem>();
        // Run smoke starts with zero emission; the states set the rate each step.
        SetRunSmokeRate(0);

        musicParticleSystems = transform.Find("musicNotes").GetComponentsInChildren<ParticleSystem>();
        DisableNotes();

        waterContact = this.GetComponent<WaterContact>();

        //recupere les références des mains et leur meshe is existe
        rightHandTransform = transform.Find("hero/heroArmature/root/spine1/spine2/spine3/shoulder_r/upperArm_r/lowerArm_r/hand_r");
        leftHandTransform = transform.Find("hero/heroArmature/root/spine1/spine2/spine3/shoulder_l/upperArm_l/lowerArm_l/hand_l");
        leftHandWeaponTransform = transform.Find("hero/heroArmature/root/spine1/spine2/spine3/shoulder_l/upperArm_l/lowerArm_l/hand_l/weapon_l");
        rightHandWeaponTransform = transform.Find("hero/heroArmature/root/spine1/spine2/spine3/shoulder_r/upperArm_r/lowerArm_r/hand_r/weapon_r");

        // The foot bones are public fields, so other components can read them.
        rightFootTransform = transform.Find("hero/heroArmature/root/spine1/hip_r/upperLeg_r/lowerLeg_r/foot_r");
        leftFootTransform = transform.Find("hero/heroArmature/root/spine1/hip_l/upperLeg_l/lowerLeg_l/foot_l");

        //prepare les conteneurs d'items d'armes pour être activés et désactivés (visibles pendant la visée ou le slash)
        heldItem[(int)ItemName.Bo] = Utils.Instantiate("Prefabs/Items/boRoot");
        Utils.SetBoneParent(heldItem[(int)ItemName.Bo].transform, rightHandWeaponTransform);
        boWeaponTransform = heldItem[(int)ItemName.Bo].transform;

        heldItem[(int)ItemName.Arrow] = Utils.Instantiate("Prefabs/Items/bowRoot");
        Utils.SetBoneParent(heldItem[(int)ItemName.Arrow].transform, leftHandWeaponTransform);

        heldItem[(int)ItemName.Stones] = Utils.Instantiate("Prefabs/Items/slingRoot");
        Utils.SetBoneParent(heldItem[(int)ItemName.Stones].transform, leftHandWeaponTransform);

        heldItem[(int)ItemName.Grapple] = Utils.Instantiate("Prefabs/Items/grapple");
        Utils.SetBoneParent(heldItem[(int)ItemName.Grapple].transform, rightHandWeaponTransform);

        heldItem[(int)ItemName.Bomb] = Utils.Instantiate("Prefabs/Items/bombInHand");
        Utils.SetBoneParent(heldItem[(int)ItemName.Bomb].transform, rightHandWeaponTransform);

        heldItem[(int)ItemName.RegenFruit] = Utils.Instantiate("Prefabs/Items/regenFruitInHand");
        Utils.SetBoneParent(heldItem[(int)ItemName.RegenFruit].transform, rightHandWeaponTransform);

        heldItem[(int)ItemName.Flute] = Utils.Instantiate("Prefabs/Items/flute");
        Utils.SetBoneParent(heldItem[(int)ItemName.Flute].transform, leftHandWeaponTransform);
        // The flute is activated here, but HideAllHeldItems below still scales it to zero until it
        // is shown.
        heldItem[(int)ItemName.Flute].SetActive(true);

        heldItem[(int)ItemName.MagneticArrow] = Utils.Instantiate("Prefabs/Items/magnetiteBow");
        Utils.SetBoneParent(heldItem[(int)ItemName.MagneticArrow].transform, leftHandWeaponTransform);

        //on récupère les Weapon dans l'objet heldItem[(int)ItemName.Bo] car son collider doit s'activer et se désactiver en permanence
        //contrairement aux autres runes dont les contacts sont indépendants de la main
        boContact = heldItem[(int)ItemName.Bo].GetComponentInChildren<Weapon>();
        // Starting bo stats. Slash overwrites damage, impact power and collider size on every
        // step, based on the attack number.
        boContact.damage = 1;
        boContact.impactPower = 3f;
        boContact.selected = false;

        //porte dos, qui se rajoute au backBo 
        Transform refPos = transform.Find("hero/heroArmature/root/spine1/spine2/spine3/backBo");
        // Only the bo has a hung version, attached to the backBo bone. HideHeldItem shows it when
        // the bo is owned and not in hand.
        hungItem[(int)ItemName.Bo] = Utils.Instantiate("Prefabs/Items/backBoRoot");
        Utils.SetBoneParent(hungItem[(int)ItemName.Bo].transform, refPos);

        // Hides every held item at start and shows the hung items the hero owns.
        HideAllHeldItems();

        //problème de chargement au démarrage
        GameObject claw = Utils.Instantiate("Prefabs/Items/claw");
        // The claws are attached permanently to the hand bones and are not part of the item
        // arrays.
        Utils.SetBoneParent(claw.transform, leftHandTransform);
        claw = Utils.Instantiate("Prefabs/Items/rightclaw");
        Utils.SetBoneParent(claw.transform, rightHandTransform);

        autoAim = Utils.Instantiate("Prefabs/Utils/autoAim");
        // Zero scale keeps the auto-aim marker hidden until Refresh3DGUI finds a target.
        autoAim.transform.localScale = Vector3.zero;

        renderers = transform.Find("hero").GetComponentsInChildren<MeshRenderer>();
        skinnedMeshRenderers = transform.Find("hero").GetComponentsInChildren<SkinnedMeshRenderer>();
    }

    #endregion

    #region held/hung item scale (visual)

    //affiche l'objet tenu en main et cache celui accroché
    private void ShowHeldItem(ItemName i)
    {
        // Items the hero does not own are never shown, but their hung copy is still hidden below.
        if (heldItem[(int)i] && SaveData.hero.items[(int)i].enabled)
        {
            // Particle emission and the selected flag only change when the item goes from hidden
            // to shown, which is detected by its scale being below 0.99.
            if (heldItem[(int)i].transform.localScale.x < 0.99f)
            {
                heldItem[(int)i].transform.localScale = Vector3.one;
                foreach(ParticleSystem ps in heldItem[(int)i].GetComponentsInChildren<ParticleSystem>())
                {
                    ps.enableEmission = true;
                }
                Weapon wpn = heldItem[(int)i].GetComponent<Weapon>();
                if (wpn)
                {
                    wpn.selected = true;
                }
                //change le prefab en visé
            }
        }
        // The hung copy is hidden whenever the item is put in hand, whether it is owned or not.
        if (hungItem[(int)i])
        {
            hungItem[(int)i].transform.localScale = Vector3.zero;
            //cache le prefab des armes accrochés au player
        }
    }

    //cache l'objet tenu en main
    public void HideHeldItem(ItemName i)
    {
        // Hiding sets the scale to zero, stops the item's particles and deselects its Weapon, if
        // it has one.
        if (heldItem[(int)i])
        {
            heldItem[(int)i].transform.localScale = Vector3.zero;
            //change le prefab en dans le dos
            foreach (ParticleSystem ps in heldItem[(int)i].GetComponentsInChildren<ParticleSystem>())
            {
                ps.enableEmission = false;
            }
            
            Weapon wpn = heldItem[(int)i].GetComponent<Weapon>();
            if (wpn)
            {
                wpn.selected = false;
            }
        }
        // The hung copy comes back only for owned items; for other items it stays at zero scale.
        if (hungItem[(int)i] && SaveData.hero.items[(int)i].enabled)
        {
            //affiche le prefab des armes accrochées
            hungItem[(int)i].transform.localScale = Vector3.one;
        }
        else if (hungItem[(int)i])
        {
            hungItem[(int)i].transform.localScale = Vector3.zero;
        }
    }

    //cache tout les objets d'armes
    private void HideAllHeldItems()
    {
        // Visits every ItemName index below Count, hiding each held item and refreshing each hung
        // one.
        for (int i = 0; i < ((int)ItemName.Count); i++)
        {
            HideHeldItem((ItemName)i);
        }
    }

    /// <summary>
    /// Works like HideAllHeldItems but leaves the item at the given index untouched.
    /// </summary>
    private void HideAllHeldItemsExcept(int item)
    {
        for (int i = 0; i < ((int)ItemName.Count); i++)
        {
            if (i != item)
            {
                HideHeldItem((ItemName)i);
            }
        }
    }

    /// <summary>
    /// Clears the selected item, hides everything held, and clears the GetItem animator flag that
    /// Run sets after 3 idle seconds with the bo.
    /// </summary>
    public void GetBackBo()
    {
        Debug.Log("Get Back Bo Event!!!");
        HideAllHeldItems();
        selectedItem = ItemName.None;
        animator.SetBool("GetItem", false);
    }
    #endregion

    #region state methods

    //remet à zéro les paramètres communs aux états
    private void CleanState()
    {
        // Called when any state is entered. It resets every animator flag the states use, so the
        // new state starts from neutral animation parameters.
        animator.SetBool("IsClimbing", false);
        animator.SetBool("IsClimbMoving", false);
        animator.SetBool("IsClimbMovingRight", false);
        animator.SetBool("IsClimbMovingLeft", false);
        animator.SetBool("IsClimbMovingDown", false);
        animator.SetBool("IsClimbMovingUp", false);
        animator.SetBool("IsJumping", false);
        animator.SetBool("IsStunned", false);
        animator.SetBool("IsRunning", false);
        animator.SetInteger("IsAimingNb", 0);
        animator.SetBool("IsGrapling", false);
        animator.SetBool("IsSwimming", false);
        animator.SetBool("IsFloating", false);
        animator.SetBool("IsBlocking", false);
        animator.SetBool("IsCrouching", false);
        animator.SetBool("IsLanding", false);
        animator.SetBool("IsSliding", false);
        animator.SetInteger("CutsceneAnim", 0);
        animator.SetBool("IsClimbClawing", false);
        animator.SetInteger("ClawMove", 0);

        // Resets the hold timers of the bo and both assigned items and puts away any aimed item,
        // so no charge or aim carries into the next state.
        ActionNo(ItemName.Bo);
        ActionNo(SaveData.controls.secondary);
        ActionNo(SaveData.controls.tertiary);

        //on ne garde que la rotation autour de l'axe vertical
        Vector3 euler = meshTransform.rotation.eulerAngles;
        Quaternion correction = Quaternion.Euler(0f, euler.y, 0f);
        meshTransform.rotation = correction;

        // While riding the turtle, the player is parented to one of its bones. Leaving any state
        // unparents the player and registers the turtle's top object with TeleportUtils.
        if (transform.parent != null)
        {
            TeleportUtils.AddToTeleportList(Utils.GetTopParent(transform.parent.gameObject));
            transform.parent = null;
        }

        // Hides all climb probe markers.
        ClearClimbInfoVisuals();
        lineRenderer.enabled = false;
        boContact.selected = false;
        // Climb moves switch the controller off so they can set the position directly; every state
        // change switches it back on.
        controller.enabled = true;
        hasDrown = false;
        // StandUp restores the 1.6 capsule. SetClimbingState2 and SetRunState shrink it again
        // afterward when needed.
        StandUp();
        SetRunSmokeRate(0f);
        DisableNotes();
        foreach (MeleeWeaponTrail trail in heldItem[(int)ItemName.Bo].GetComponentsInChildren<MeleeWeaponTrail>())
        {
            trail.Emit = false;
        }
        // All state timers (jump delay, force refill delay, landing, eject duration) are measured
        // from this time.
        timeAtStateStart = Time.time;
    }

    public void SetRunState()
    {
        // When already in Run nothing is changed, including timeAtStateStart, so calling this
        // again does not restart Run's timers.
        if (state == State.Run)
        {
            return;
        }
        State previousState = state;
        state = State.Run;
        CleanState();
        animator.SetInteger("AttackNumber", 0);
        // Coming down from Jump creates landing smoke and, unless Block is held, a step sound
        // echo.
        if (previousState == State.Jump)
        {
            CreateJumpSmoke(moveDirection.y);
            if (!MasterManager.input.GetButton("Block"))
            {
                CreateStepEcho(transform);
            }
        }
        timeInAir = 0f;
        // Horizontal speed is dropped on entering Run; only the vertical speed carries into the
        // first Run step.
        moveDirection = Vector3.up * moveDirection.y;
        EnableRunSmoke();
        Debug.Log(Time.time + " Set Run");

        // If there is no room for a 1.65 capsule, the player enters Run already crouched.
        bool mandatoryCrouch = IsCrouchMandatory(transform.position);
        if (mandatoryCrouch)
        {
            Crouch();
        }
        Debug.Log("End set run" + transform.position.ToString("f6"));
    }

    public void SetCutSceneStartState()
    {
        // Airborne, knocked-back, landing and turtle states are left alone so they can finish. Any
        // other state, including Run, is forced into a neutral Run with zero velocity.
        if (state != State.Turtle && state != State.Eject && state != State.Stunned && state != State.Jump && state != State.Landing)
        {
            state = State.Run;
            CleanState();
            animator.SetInteger("AttackNumber", 0);
            timeInAir = 0f;
            moveDirection = Vector3.zero;
            EnableRunSmoke();
            Debug.Log(Time.time + " Set Cutscene Init");
        }
    }

    public void SetCutsceneFullControlState()
    {
        // Unlike SetCutSceneStartState, this always sets the state to CutsceneFullControl, even
        // when the previous state was left alone.
        SetCutSceneStartState();
        activePlatform = null;
        state = State.CutsceneFullControl;
    }

    private void SetClimbingState(Vector3 point, Vector3 normal, Vector3 contact)
    {
        SetClimbingState2(point, normal, contact, null);
    }

    /// <summary>
    /// Reuses the climb fields: the pull runs from the current position to the grapple's climb
    /// point and ends by entering Climb there.
    /// </summary>
    private void SetGrapleState(Vector3 point, Vector3 normal, Vector3 contact)
    {
        if (state == State.Graple)
        {
            return;
        }
        CleanState();
        state = State.Graple;
        animator.SetInteger("AttackNumber", 0);
        animator.SetBool("IsGrapling", true);
        climbState = ClimbState.Move;
        climbStartPoint = transform.position;
        climbStartNormal = -transform.forward;
        climbObjectivePoint = point;
        climbObjectiveNormal = normal;
        climbObjectiveContact = contact;
        climbStartTime = Time.time;
        climbTime = 0f;
        timeInAir = 0f;
        moveDirection = Vector3.zero;
        Debug.Log("Set Graple");
        activePlatform = null;
    }

    private void SetSlideState()
    {
        if (state == State.Slide)
        {
            return;
        }
        state = State.Slide;
        CleanState();
        animator.SetInteger("AttackNumber", 0);
        animator.SetBool("IsSliding", true);
        timeInAir = 0f;

        //direction de la pente
        Vector3 slideDirection = -Vector3.up - Vector3.Dot(-Vector3.up, lastWallFrame.normal) * lastWallFrame.normal;
        // slideDirection is straight down with its component along the normal removed, which gives
        // the downhill direction along the slope. For a normal of (0.917, 0.4, 0) it is (0.367,
        // -0.84, 0), which scaled to 20 becomes about (8, -18.3, 0).
        moveDirection = slideDirection.normalized * slidePower;
        Debug.Log("Set Slide");
    }

    public void SetJumpState(Vector3 direction)
    {
        SetJumpState(direction, true);
    }

    /// <summary>
    /// Nothing happens when already in Jump. Without impulse the current velocity is kept, which is
    /// how falls and knockbacks turn into jumps.
    /// </summary>
    public void SetJumpState(Vector3 direction, bool impulse)
    {
        if (state == State.Jump)
        {
            return;
        }
        // lastState lets Jump tell ClimbTransition whether the jump started from a wall.
        lastState = state;
        if (impulse)
        {
            // Jumps from water or from a wall start at 1.2 × jumpSpeed = 6 upward, all others at
            // 5. The horizontal part comes from direction.
            if (state == State.Swim)
            {
                moveDirection = new Vector3(direction.x, 1.2f * jumpSpeed, direction.z);
            }
            else if (state == State.Climb)
            {
                moveDirection = new Vector3(direction.x, 1.2f * jumpSpeed, direction.z);
            }
            else
            {
                moveDirection = new Vector3(direction.x, jumpSpeed, direction.z);
            }
        }

        // Only a jump out of Slide keeps its velocity as an impulse, which Jump fades to zero over
        // the first second.
        if (state == State.Slide)
        {
            moveDirectionImpulse = moveDirection;
        }
        else
        {
            moveDirectionImpulse = Vector3.zero;
        }

        // state still holds the previous value here, so the smoke and the splash depend on where
        // the jump started.
        if (state == State.Run)
        {
            CreateJumpSmoke(moveDirection.y);
        }

        if (state == State.Swim)
        {
            Vector3 splashPosition = new Vector3(transform.position.x, swimRefTransform.position.y, transform.position.z);
            Utils.Instantiate("Prefabs/Effects/Particles/Water/littleWaterSplashDroplets", splashPosition, Quaternion.identity);
        }

        // The state is set before CleanState, and IsJumping is set after it, because CleanState
        // clears IsJumping.
        state = State.Jump;
        CleanState();
        animator.SetInteger("AttackNumber", 0);
        animator.SetBool("IsJumping", true);
        // Removes the mesh offset toward the wall that climbing applies.
        meshTransform.localPosition = Vector3.zero;
        timeInAir = 0f;
        Debug.Log("Set Jump " + moveDirection.y);
        activePlatform = null;
    }

    /// <summary>
    /// _stunTime is a duration. Eject switches to Jump after that many seconds, unless it has
    /// landed, started sliding or grabbed a wall before then.
    /// </summary>
    public void SetEjectState(Vector3 direction, bool impulse, float _stunTime)
    {
        if (state == State.Eject)
        {
            return;
        }
        // With impulse the player is thrown up at jumpSpeed; without it, the vertical speed given
        // in direction is kept.
        moveDirection = new Vector3(direction.x, impulse ? jumpSpeed : direction.y, direction.z);

        if (state == State.Run)
        {
            CreateJumpSmoke(moveDirection.y);
        }

        State previousState = state;
        state = State.Eject;
        CleanState();

        // When ejected from a wall, the player is moved to the position returned by the capsule
        // back cast away from the wall, so the knockback does not start inside the wall.
        if (previousState == State.Climb)
        {
            Vector3 safePos;
            if (!GetBackSafePosition(transform.position, -transform.forward, out safePos))
            {
                Debug.DrawLine(transform.position, -transform.forward * 4f, Color.red, 100f);
                Debug.LogError("Eject from climb can't find safe pos! This shouldn't happen!");
            }
            transform.position = safePos;
        }

        animator.SetInteger("AttackNumber", 0);
        animator.SetBool("IsJumping", true);
        timeInAir = 0f;
        stunnedTime = _stunTime;
        Debug.Log("Set Eject");
        activePlatform = null;
    }

    public void SetEjectState(Vector3 direction)
    {
        SetEjectState(direction, true);
    }

    /// <summary>
    /// The default eject lasts 1.2 seconds before it turns into a plain jump.
    /// </summary>
    public void SetEjectState(Vector3 direction, bool impulse)
    {
        SetEjectState(direction, impulse, 1.2f);
    }

    public void SetLandingState()
    {
        if (state == State.Landing)
        {
            return;
        }
        state = State.Landing;
        Utils.Instantiate("Prefabs/Effects/Particles/Smoke/landingSmoke", transform.position + 0.7f * Vector3.up, Quaternion.identity);
        mainCamera.GetComponent<MouseCameraControl>().SetBuzz(0.1f, 0.5f);
        CleanState();
        animator.SetInteger("AttackNumber", 0);
        animator.SetBool("IsLanding", true);
        CreateJumpSmoke(10f);
        if (!MasterManager.input.GetButton("Block"))
        {
            CreateStepEcho(transform);
        }
        timeInAir = 0f;
        timeSinceLanding = 0f;
        // Only the vertical part of the wind force is removed, so a flow cannot lift the player
        // during the landing pose.
        localForce -= localForce.y * Vector3.up;
        Debug.Log("Set Landing");
    }

    /// <summary>
    /// There is no early return, so calling this during a swing restarts Slash with the next attack
    /// number.
    /// </summary>
    public void SetSlashState()
    {
        state = State.Slash;
        CleanState();
        if (nextSlash)
        {
            // A queued swing adds one to AttackNumber, so a third press in time gives 3; without a
            // queued swing the combo starts again at 1.
            animator.SetInteger("AttackNumber", animator.GetInteger("AttackNumber") + 1);
        }
        else
        {
            animator.SetInteger("AttackNumber", 1);
        }

        // The swing heads for the auto-aim target if one is found. Otherwise it follows the stick
        // when the stick is past 0.1, or goes straight ahead. It reaches as far as the selected
        // item's range.
        autoAimTarget = FindAutoTarget(MasterManager.input.GetAxis("Vertical"), MasterManager.input.GetAxis("Horizontal"));
        Vector3 inputDir = GetDirectionFromCamera(MasterManager.input.GetAxis("Vertical"), MasterManager.input.GetAxis("Horizontal"));
        if (autoAimTarget == null)
        {
            if (inputDir.magnitude > 0.1f)
            {
                autoAimDirection = inputDir;
            }
            else
            {
                autoAimDirection = transform.forward;
            }
            autoAimPosition = transform.position + autoAimDirection * SaveData.hero.items[(int)selectedItem].range;
        }
        else
        {
            autoAimDirection = (autoAimTarget.position - transform.position).normalized;
            autoAimPosition = autoAimTarget.position;
        }

        nextSlash = false;
        timeSinceLastSlash = 0f;
        // Each swing gets a new hit number, wrapped before int.MaxValue, so the Weapon can tell
        // one swing from the next.
        boContact.hitNumber = (boContact.hitNumber + 1) % int.MaxValue;
        boContact.selected = true;
        EnableRunSmoke();
        Utils.Instantiate("Prefabs/Utils/swooshSound", transform.position, Quaternion.identity);
        Debug.Log(Time.time + " Set Slash " + animator.GetInteger("AttackNumber"));
    }

    public void SetMegaAttackState()
    {
        state = State.Slash;
        CleanState();
        // AttackNumber 100 marks the charged attack; Slash enlarges the bo collider and raises its
        // damage for this value.
        animator.SetInteger("AttackNumber", 100);
        Debug.Log("Mega Attack !");
        autoAimDirection = transform.forward;
        autoAimPosition = transform.position + transform.forward * SaveData.hero.items[(int)selectedItem].range;
        nextSlash = false;
        boContact.hitNumber = (boContact.hitNumber + 1) % int.MaxValue;
        boContact.selected = true;
        EnableRunSmoke();
        Utils.Instantiate("Prefabs/Utils/swooshSound", transform.position, Quaternion.identity);
        Utils.Instantiate("Prefabs/Utils/fireSound", transform.position, Quaternion.identity);
        Debug.Log(Time.time + " Set MegaAttack " + animator.GetInteger("AttackNumber"));
        Camera.main.GetComponent<MouseCameraControl>().SetBuzz(0.1f, 0.5f);
    }

    public void SetNextSlash()
    {
        Debug.Log(Time.time + " Next Slash");
        nextSlash = true;
    }

    public void SetStunnedState(Vector3 impactSpeed)
    {
        SetStunnedState(impactSpeed, false, string.Empty);
    }

    public void SetStunnedState(Vector3 impactSpeed, bool block)
    {
        SetStunnedState(impactSpeed, block, string.Empty);
    }

    /// <summary>
    /// There is no early return, so a new hit during Stunned restarts the stun. Here stunnedTime
    /// holds a timestamp that Stunned compares with Time.time, not a duration as in Eject.
    /// </summary>
    public void SetStunnedState(Vector3 impactSpeed, bool block, string origin)
    {
        State previousState = state;
        state = State.Stunned;
        CleanState();
        animator.SetInteger("AttackNumber", 0);

        // When hit on a wall, the player is pushed back off the wall by the capsule back cast and
        // shows the stunned pose.
        if (previousState == State.Climb)
        {
            Vector3 safePos;
            if (!GetBackSafePosition(transform.position, -transform.forward, out safePos))
            {
                Debug.LogError("Stunned from climb can't find safe pos! This shouldn't happen!");
            }
            transform.position = safePos;
            animator.SetBool("IsStunned", true);
        }
        else
        {
            // Without headroom the player just crouches. Otherwise a blocked hit shows the
            // fight-idle pose and an unblocked hit the stunned pose, and both raise IsBlocking.
            bool mandatoryCrouch = IsCrouchMandatory(transform.position);
            if (mandatoryCrouch)
            {
                Crouch();
            }
            else
            {
                animator.SetBool("IsStunned", !block);
                animator.SetBool("IsFightIdle", block);
                animator.SetBool("IsBlocking", true);
            }
        }

        timeInAir = 0f;
        stunnedTime = Time.time;

        //hauteur de l'éjection
        float ejectHeight = 3f;
        // Ejection height depends on the cause: 3 by default, 1.5 when blocked, 5 for lava, 7 for
        // a tentacle and 30 for the kraken. The kraken and tentacle cases also move stunnedTime 10
        // or 5 seconds into the future.
        if (block)
        {
            ejectHeight = 1.5f;
        }
        if (origin == "lavaZone" || origin == "lavaWave")
        {
            ejectHeight = 5f;
        }
        if (origin == "kraken")
        {
            stunnedTime = Time.time + 10f;
            ejectHeight = 30f;
        }
        else if (origin == "krakenTentacle")
        {
            stunnedTime = Time.time + 5f;
            ejectHeight = 7f;
        }

        // The horizontal part of the impact is kept and the height replaces its vertical part. A
        // blocked impact of (2, 0, -1) gives (2, 1.5, -1), and at zero life this becomes (3, 2.25,
        // -1.5).
        moveDirection = new Vector3(impactSpeed.x, ejectHeight, impactSpeed.z);
        if (SaveData.hero.life <= 0f)
        {
            moveDirection *= 1.5f;
        }
        Debug.Log("Set Stunned");
        activePlatform = null;
    }

    public void SetSwimState(Transform reference)
    {
        // While still moving up after a jump, eject or stun, the water is ignored, so leaping out
        // of the water is not undone straight away.
        if (state == State.Jump && moveDirection.y >= 0f)
        {
            return;
        }
        if (state == State.Eject && moveDirection.y >= 0f)
        {
            return;
        }
        if (state == State.Stunned && moveDirection.y >= 0f)
        {
            return;
        }
        // Without the hat, entering water leads directly to drowning.
        if (!SaveData.hero.items[(int)ItemName.Hat].enabled)
        {
            SetDrownState(reference);
            return;
        }
        if (state == State.Swim)
        {
            return;
        }
        state = State.Swim;
        CleanState();
        animator.SetBool("IsFloating", true);
        animator.SetInteger("AttackNumber", 0);
        HideAllHeldItems();
        selectedItem = ItemName.None;
        swimRefTransform = reference;
        Debug.Log("Set Swim");
        activePlatform = null;
    }

    /// <summary>
    /// Riding the turtle also needs the hat; without it the player drowns.
    /// </summary>
    public void SetTurtleState(Transform reference)
    {
        if (!SaveData.hero.items[(int)ItemName.Hat].enabled)
        {
            SetDrownState(reference);
            return;
        }
        if (state == State.Turtle)
        {
            return;
        }
        state = State.Turtle;
        CleanState();
        animator.SetInteger("AttackNumber", 0);
        HideAllHeldItems();
        selectedItem = ItemName.None;
        swimRefTransform = reference;
        Debug.Log("Set Turtle");

        Instantiate(Resources.Load("Prefabs/Sounds/conchSound"), transform.position, Quaternion.identity);
        // The turtle spawns 0.45 below the player, and the player is parented to the turtle's
        // spine bone. From then on the turtle carries the player, until CleanState unparents it on
        // the next state change.
        GameObject turtle = (GameObject)Instantiate(Resources.Load("Prefabs/Animals/turtle"), transform.position - Vector3.up * 0.45f, Quaternion.identity);
        transform.parent = turtle.transform.Find("turtle/turtleArmature/root/spine");
        activePlatform = null;

        // The turtle introduction dialog plays only while its key is missing from
        // SaveData.dialogs.
        if (!SaveData.dialogs.ContainsKey("talTurtle1"))
        {
            MasterManager.dialogPlayer.Play("talTurtle1");
        }
    }

    public void SetDrownState(Transform reference)
    {
        if (state == State.Drown)
        {
            return;
        }
        state = State.Drown;
        CleanState();
        animator.SetBool("IsFloating", true);
        animator.SetInteger("AttackNumber", 0);
        HideAllHeldItems();
        selectedItem = ItemName.None;
        swimRefTransform = reference;
        Debug.Log("Set Drown");
        activePlatform = null;
    }

    /// <summary>
    /// The parameter is not used; the smoke always spawns 0.25 above the feet.
    /// </summary>
    private void CreateJumpSmoke(float moveDirectionY)
    {
        Utils.Instantiate("Prefabs/Effects/Particles/Smoke/jumpSmoke", transform.position + Vector3.up * 0.25f, Quaternion.identity);
    }

    public void EnableRunSmoke()
    {
        foreach (ParticleSystem ps in smokeParticleSystems)
        {
            ps.enableEmission = true;
        }
    }

    public void DisableRunSmoke()
    {
        foreach (ParticleSystem ps in smokeParticleSystems)
        {
            ps.enableEmission = false;
        }
    }

    /// <summary>
    /// Emission is 20 per unit of the factor, so a factor of 1.2 gives 24 particles per second.
    /// </summary>
    public void SetRunSmokeRate(float f)
    {
        foreach (ParticleSystem ps in smokeParticleSystems)
        {
            ps.emissionRate = 20f * f;
        }
    }

    public void EnableNotes()
    {
        foreach (ParticleSystem ps in musicParticleSystems)
        {
            ps.enableEmission = true;
        }
    }

    public void DisableNotes()
    {
        foreach (ParticleSystem ps in musicParticleSystems)
        {
            ps.enableEmission = false;
        }
    }

    /// <summary>
    /// The echo is parented to the given transform, so it follows the player.
    /// </summary>
    private void CreateStepEcho(Transform t)
    {
        GameObject stepEcho = Utils.Instantiate("Prefabs/Utils/stepSoundEcho", t.position, Quaternion.identity);
        stepEcho.GetComponent<SoundEcho>().radius = 4f;
        stepEcho.transform.parent = t;
    }

    //transitions entre états

    private bool SlideTransition(Vector3 position)
    {
        if (RunTransition(position))
        {
            return false;
        }
        if (moveDirection.y > 0f)
        {
            return false;
        }
        // A slide needs no walkable ground contact, no upward motion, and a wall contact whose
        // normal points slightly up. lastWallFrame only holds climbable normals, so this means
        // normal.y between 0.01 and 0.5: a slope too steep to walk on.
        if (lastWallFrame.contact && lastWallFrame.normal.y > 0.01f)
        {
            Debug.Log("Slide transition ! " + lastWallFrame.normal.ToString("f7"));
            Debug.DrawRay(lastWallFrame.point, lastWallFrame.normal * 4f, Color.magenta, 5f);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Ends a slide on any walkable ground contact while the player is not moving up.
    /// </summary>
    private bool SlideToRunTransition(Vector3 position)
    {
        if (moveDirection.y > 0f)
        {
            return false;
        }
        if (lastGroundFrame.contact)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Ground counts as reached when the player is not moving up and either a walkable contact was
    /// made, or there is a contact under the feet and LargeRunTransition finds walkable ground
    /// nearby.
    /// </summary>
    private bool RunTransition(Vector3 position)
    {
        if (moveDirection.y > 0f)
        {
            return false;
        }
        if (lastGroundFrame.contact)
        {
            return true;
        }
        if (lastUnderFrame.contact && LargeRunTransition(position))
        {
            return true;
        }
        return false;
    }

    //cherche un sol marchable sous le player et autour de lui
    private bool LargeRunTransition(Vector3 position)
    {
        RaycastHit hit;
        // One ray is cast down from one radius above the position, then four more offset by one
        // radius to the right, front, left and back. With a radius of 0.3, each ray is 0.9 long
        // and reaches 0.6 below the feet.
        float rayLength = controller.radius * 3f;
        if (Physics.Raycast(position + transform.up * controller.radius, -transform.up, out hit, rayLength, Utils.playerContactMoveMask) && IsWalkable(hit.normal))
        {
            return true;
        }

        float radiusCoeff = 1f;
        int nbRays = 4;
        for (int r = 0; r < nbRays; r++)
        {
            float angle = r * 2 * Mathf.PI / nbRays;
            Vector3 offset = radiusCoeff * controller.radius * (transform.forward * Mathf.Sin(angle) + transform.right * Mathf.Cos(angle));
            Debug.DrawRay(position + transform.up * controller.radius + offset, -transform.up, Color.cyan, 3f);
            if (Physics.Raycast(position + transform.up * controller.radius + offset, -transform.up, out hit, rayLength, Utils.playerContactMoveMask) && IsWalkable(hit.normal))
            {
                return true;
            }
        }
        return false;
    }

    private bool ClimbTransition(Vector3 point, Vector3 direction, out Vector3 objectivePoint, out Vector3 objectiveNormal, out Vector3 objectiveContact)
    {
        return ClimbTransition(point, direction, out objectivePoint, out objectiveNormal, out objectiveContact, false);
    }

    /// <summary>
    /// With useNewClimb set, the test goes to ClimbTransition2, whose out values come from
    /// CheckFinalClimbPosition.
    /// </summary>
    private bool ClimbTransition(Vector3 point, Vector3 direction, out Vector3 objectivePoint, out Vector3 objectiveNormal, out Vector3 objectiveContact, bool fromClimb)
    {
        if (useNewClimb)
        {
            return ClimbTransition2(point, direction, out objectivePoint, out objectiveNormal, out objectiveContact, fromClimb);
        }
        objectivePoint = Vector3.zero;
        objectiveNormal = Vector3.zero;
        objectiveContact = Vector3.zero;

        bool falling = moveDirection.y < 0f;
        return nbContacts > 0 && lastContactHit.gameObject.tag == "Climbable" && SaveData.hero.climbForce > 0f && falling && timeInAir > timeInAirBeforeClimb
            && IsClimbable(-lastContactFrame.forward) && CheckFinalClimbPosition(point, direction, out objectivePoint, out objectiveNormal);
    }

    #endregion

    /// <summary>
    /// Scale 0 hides every probe marker.
    /// </summary>
    private void ClearClimbInfoVisuals()
    {
        for (int i = 0; i < climbPointInfo.Count; i++)
        {
            this.SetClimbInfo(i, Vector3.zero, Vector3.forward, 0f);
        }
    }
    /// <summary>
    /// While waiting on a wall, shows at full scale the probe that GetBestIndexFromDirection would
    /// pick for each of the four directions and hides all the others.
    /// </summary>
    private void UpdateClimbInfoVisuals()
    {
        for(int i = 0; i<climbPointInfo.Count; i++)
        {
            this.SetClimbInfo(i, Vector3.zero, Vector3.forward, 0f);
        }
        if (climbState != ClimbState.Wait) { return; }

        for (int d = 0; d < 4; d++)
        {
            int dirIndex = this.GetBestIndexFromDirection(d);
            if (dirIndex != -1)
            {
                this.SetClimbInfo(dirIndex, climbPointInfo[dirIndex].contact, climbPointInfo[dirIndex].normal, 1f);
            }
        }
    }

    private void UpdateClimbInfoIHMVisuals()
    {
    }
    #region climb methods

    /// <summary>
    /// Called when grabbing a wall from a jump, eject or grapple. CleanState runs first and stands
    /// the player up; then the capsule is set to 0.8 tall with its center 0.8 up, and the separate
    /// heroCollider capsule is made to match.
    /// </summary>
    private void SetClimbingState2(Vector3 point, Vector3 normal, Vector3 contact, Transform t)
    {
        CleanState();
        state = State.Climb;
        animator.SetInteger("AttackNumber", 0);
        animator.SetBool("IsCrouching", true);
        animator.SetBool("IsClimbMoving", true);

        controller.height = 0.8f;
        controller.center = 0.8f * Vector3.up;
        transform.Find("heroCollider").GetComponent<CapsuleCollider>().height = controller.height;
        transform.Find("heroCollider").GetComponent<CapsuleCollider>().center = controller.center;

        // ToClimb moves the player from its current position to the objective at speed 8, then
        // switches to Wait.
        climbState = ClimbState.ToClimb;
        climbStartPoint = transform.position;
        climbStartContact = transform.position;
        climbStartNormal = -transform.forward;
        climbObjectivePoint = point;
        climbObjectiveNormal = normal;
        climbObjectiveContact = contact;
        climbStartTime = Time.time;
        climbTime = 0f;
        climbDist = 0f;
        crouchInMove = false;
        jumpInMove = false;

        HideAllHeldItems();
        selectedItem = ItemName.None;

        // ReinitClimbPoints only resets the probes; the actual checks run later in ClimbMove,
        // after climbReferenceTransform below has been placed.
        ReinitClimbPoints();

        //référentiel des points de test
        if (climbReference == null)
        {
            climbReference = new GameObject("climbReference");
        }
        climbReferenceTransform = climbReference.transform;
        climbReferenceTransform.position = climbObjectivePoint;
        // -n + n.y·up keeps only the horizontal part of -n, so the reference looks horizontally
        // into the wall. A normal of (0, 0.3, -0.95) gives a facing of (0, 0, 0.95).
        climbReferenceTransform.rotation = Quaternion.LookRotation(-climbObjectiveNormal + climbObjectiveNormal.y * Vector3.up);

        timeInAir = 0f;
        moveDirection = Vector3.zero;
        localForce = Vector3.zero;
        globalForce = Vector3.zero;
        Debug.Log("Set Climb 2");
        activePlatform = null;
    }

    //renvoie la meilleure indexe pour le climbInfoPoints parmis ceux valides
    //index est trié en fonction de la direction et de la distance

    private int GetBestIndexFromDirection(int d)
    {
        // First recomputes every probe's projections relative to the current objective contact. It
        // then returns the first checked probe, in table order, that is marked ok and matches
        // direction d (0 up, 1 right, 2 down, 3 left, as ClimbWait uses them), or -1 if there is
        // none.
        for(int i = 0; i<climbPointInfo.Count; i++)
        {
            Vector3 testDirection = climbPointInfo[i].contact - climbObjectiveContact;
            climbPointInfo[i].projections = new Vector4(Vector3.Dot(testDirection.normalized, transform.up),
                                                        Vector3.Dot(testDirection.normalized, transform.right),
                                                        testDirection.magnitude,
                                                        (climbPointInfo[i].point - transform.position).magnitude);
        }
        // For sideways directions, a Move probe also needs its contact within 0.9 of the current
        // contact, so a contact 1.2 away is skipped. Get-up and get-down probes, and up or down
        // moves, have no such limit.
        int testMode = d % 2;

        for (int i = 0; i < climbIndex; i++)
        {
            bool condition = true;
            if(climbPointInfo[i].testType == ClimbState.GetUp || climbPointInfo[i].testType == ClimbState.GetDown)
            {
                condition = true;
            }
            else if (testMode == 1)
            {
                condition = climbPointInfo[i].projections[2] < 0.9f;
            }
            if (climbPointInfo[i].testDirection == d &&  climbPointInfo[i].ok && condition)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns the direction code unchanged.
    /// </summary>
    private int GetDirIndexFromCam(int i)
    {
        return i;
    }
    /// <summary>
    /// Runs on each step while hanging. It refreshes the probes, reads the stick, and then either
    /// stays, lets go, jumps, or starts a move toward the best probe in the pressed direction.
    /// </summary>
    private void ClimbWait(float vertical, float horizontal, bool jump, bool crouch)
    {
        jump = jump || jumpInMove;
        crouch = crouch || crouchInMove;
        jumpInMove = false;
        crouchInMove = false;
        
        animator.SetBool("IsClimbMoving", false);
        animator.SetBool("IsClimbMovingDown", false);
        animator.SetBool("IsClimbMovingUp", false);
        
        animator.SetBool("IsCrouching", true);
        animator.SetBool("IsClimbClawing", true);

        // The current pose becomes the start of whatever move is chosen below; the mesh contact
        // point is taken 0.8 above the mesh.
        climbStartPoint = transform.position;
        climbStartNormal = -transform.forward;
        climbStartContact = meshTransform.position + 0.8f * Vector3.up;
        climbStartTime = Time.time;
        climbTime = 0f;
        climbDist = 0f;

        //refresh climb info
        CheckNextClimbPoints();

        // With stick values under 0.5 on both axes and no button pressed, the player keeps hanging
        // still.
        if (Mathf.Abs(horizontal) < 0.5f && Mathf.Abs(vertical) < 0.5f && !jump && !crouch)
        {
            //mover reste immobile
            animator.SetInteger("ClawMove", 0);
            climbSpeed = 0f;
            return;
        }
        //s'il n'est pas energisé, il ne peut pas faire de pas de côté
        if (SaveData.hero.climbForce == 0)
        {
            horizontal = 0f;

        }

        // Only the stronger axis is kept, then snapped to ±1: a stick of (h 0.7, v 0.6) becomes a
        // move to the right. A tie goes to horizontal.
        if (Mathf.Abs(horizontal) >= Mathf.Abs(vertical))
        {
            vertical = 0f;
        }
        else
        {
            horizontal = 0f;
        }
        if (Mathf.Abs(horizontal) > 0.5f)
        {
            horizontal = Mathf.Sign(horizontal);
        }
        if (Mathf.Abs(vertical) > 0.5f)
        {
            vertical = Mathf.Sign(vertical);
        }

        if (jump || crouch)
        {
            
            // Crouch lets go: the player is thrown backward from the wall with no upward impulse
            // and a 0.2 second eject. Jump costs 2 climb force and starts a wall jump.
            if (crouch)
            {
                meshTransform.localPosition = Vector3.zero;
                SetEjectState(-transform.forward, false, 0.2f);
            }
            else
            {
                Debug.Log("Jump");
                SaveData.hero.climbForce = Mathf.Clamp(SaveData.hero.climbForce - 2, 0f, SaveData.hero.climbForceMax);
                //gestion en fonction de la current position
                SetJumpState(Vector3.zero);
            }
            animator.SetInteger("ClawMove", 0);
            climbSpeed = 0f;

            return;
        }



        // Branch order sets the priority: dropping to the ground below, then right, left, down and
        // up moves, then climbing onto a ledge. Each test takes the best probe for its direction
        // and checks the probe's type.
        if (vertical < 0.0f && (bestI = GetBestIndexFromDirection(2)) != -1 && climbPointInfo[bestI].testType == ClimbState.GetDown)
        {
            climbObjectiveNormal = -transform.forward;
            climbObjectivePoint = climbPointInfo[bestI].point;
            animator.SetInteger("ClawMove", 0);
            climbState = ClimbState.GetDown;
            // The controller is off during scripted moves, so ClimbMove can set transform.position
            // directly; ClimbMove turns it back on when the move arrives.
            controller.enabled = false;
            Debug.Log("down ground");
        }

        else if (SaveData.hero.climbForce > 0f && horizontal > 0.0f && (bestI = GetBestIndexFromDirection(GetDirIndexFromCam(1))) != -1 && climbPointInfo[bestI].testType == ClimbState.Move)
        {
            climbState = ClimbState.Move;

            // Restarting the probe checks makes the results get recomputed around the new
            // objective, where the reference is moved just below.
            ReinitClimbPoints();

            animator.SetInteger("ClawMove", 2);
            controller.enabled = false;

            climbObjectivePoint = climbPointInfo[bestI].point;
            climbObjectiveNormal = climbPointInfo[bestI].normal;
            climbObjectiveContact = climbPointInfo[bestI].contact;
            
            climbObjectiveTag = climbPointInfo[bestI].testTag;
            climbReferenceTransform.position = climbObjectivePoint;
            climbReferenceTransform.rotation = Quaternion.LookRotation(-climbObjectiveNormal + climbObjectiveNormal.y * Vector3.up);
        }
        else if (SaveData.hero.climbForce > 0f && horizontal < 0.0f && (bestI = GetBestIndexFromDirection(GetDirIndexFromCam(3))) != -1 && climbPointInfo[bestI].testType == ClimbState.Move)
        {
            climbState = ClimbState.Move;
            ReinitClimbPoints();
            
            animator.SetInteger("ClawMove", 4);
            controller.enabled = false;
            
            climbObjectivePoint = climbPointInfo[bestI].point;
            climbObjectiveNormal = climbPointInfo[bestI].normal;
            climbObjectiveContact = climbPointInfo[bestI].contact;
            climbObjectiveTag = climbPointInfo[bestI].testTag;

            climbReferenceTransform.position = climbObjectivePoint;
            climbReferenceTransform.rotation = Quaternion.LookRotation(-climbObjectiveNormal + climbObjectiveNormal.y * Vector3.up);
        }
        else if (SaveData.hero.climbForce > 0f && vertical < 0.0f && (bestI = GetBestIndexFromDirection(2)) != -1 && climbPointInfo[bestI].testType == ClimbState.Move)
        {
            climbState = ClimbState.Move;
            ReinitClimbPoints();
            
            climbObjectivePoint = climbPointInfo[bestI].point;
            climbObjectiveNormal = climbPointInfo[bestI].normal;
            climbObjectiveContact = climbPointInfo[bestI].contact;
            climbObjectiveTag = climbPointInfo[bestI].testTag;

            climbReferenceTransform.position = climbObjectivePoint;
            climbReferenceTransform.rotation = Quaternion.LookRotation(-climbObjectiveNormal + climbObjectiveNormal.y * Vector3.up);

            animator.SetInteger("ClawMove", 3);
            controller.enabled = false;
        }
        else if (SaveData.hero.climbForce > 0f && vertical > 0.0f && (bestI = GetBestIndexFromDirection(0)) != -1 && climbPointInfo[bestI].testType == ClimbState.Move)
        {
            climbState = ClimbState.Move;
            ReinitClimbPoints();

            climbObjectivePoint = climbPointInfo[bestI].point;
            climbObjectiveNormal = climbPointInfo[bestI].normal;
            climbObjectiveContact = climbPointInfo[bestI].contact;
            climbObjectiveTag = climbPointInfo[bestI].testTag;

            climbReferenceTransform.position = climbObjectivePoint;
            climbReferenceTransform.rotation = Quaternion.LookRotation(-climbObjectiveNormal + climbObjectiveNormal.y * Vector3.up);

            animator.SetInteger("ClawMove", 1);
            controller.enabled = false;
        }
        //the pos is still allowed
        else if (SaveData.hero.climbForce > 0f && horizontal > 0.0f && (bestI = GetBestIndexFromDirection(GetDirIndexFromCam(1))) != -1 && climbPointInfo[bestI].testType == ClimbState.Move)
        {
            climbState = ClimbState.Move;
            ReinitClimbPoints();
            
            animator.SetInteger("ClawMove", 2);
            
            climbObjectivePoint = climbPointInfo[bestI].point;
            climbObjectiveNormal = climbPointInfo[bestI].normal;
            climbObjectiveContact = climbPointInfo[bestI].contact;
            climbObjectiveTag = climbPointInfo[bestI].testTag;

            climbReferenceTransform.position = climbObjectivePoint;
            climbReferenceTransform.rotation = Quaternion.LookRotation(-climbObjectiveNormal + climbObjectiveNormal.y * Vector3.up);
            
            controller.enabled = false;

        }
        else if (SaveData.hero.climbForce > 0f && horizontal < 0.0f && (bestI = GetBestIndexFromDirection(GetDirIndexFromCam(3))) != -1 && climbPointInfo[bestI].testType == ClimbState.Move)
        {
            climbState = ClimbState.Move;
            ReinitClimbPoints();

            animator.SetInteger("ClawMove", 4);
            
            climbObjectivePoint = climbPointInfo[bestI].point;
            climbObjectiveNormal = climbPointInfo[bestI].normal;
            climbObjectiveContact = climbPointInfo[bestI].contact;
            climbObjectiveTag = climbPointInfo[bestI].testTag;

            climbReferenceTransform.position = climbObjectivePoint;
            climbReferenceTransform.rotation = Quaternion.LookRotation(-climbObjectiveNormal + climbObjectiveNormal.y * Vector3.up);
            controller.enabled = false;
        }
        else if (vertical > 0.0f && (bestI = GetBestIndexFromDirection(0))!=-1 && climbPointInfo[bestI].testType == ClimbState.GetUp)
        {
            // A ledge above with room to stand lets the player climb up; IsClimbClawing is cleared
            // for the get-up animation.
            climbObjectiveNormal = -transform.forward;
			climbObjectivePoint = climbPointInfo[bestI].point;
			climbState = ClimbState.GetUp;
            ReinitClimbPoints();

            controller.enabled = false;
            animator.SetBool("IsCrouching", true);
            animator.SetBool("IsClimbClawing", false);
            animator.SetInteger("ClawMove", 0);
            climbSpeed = 0f;
            Debug.Log("Remonte! :D");
        }
        else
        {
            animator.SetBool("IsClimbMoving", false);        
            animator.SetInteger("ClawMove", 0);
            climbSpeed = 0f;
        }
    }

    //déplace le player du point de départ au point d'arrivée
    private void ClimbMove(float vertical, float horizontal, bool jump, bool crouch)
    {
        // Runs on each climb step. It moves the player from climbStartPoint to climbObjectivePoint
        // by distance travelled, turns it and offsets the mesh along the way, then handles
        // arrival. Smoke only shows while a claw move animation is playing.
        if (animator.GetInteger("ClawMove") != 0)
        {
            SetRunSmokeRate(1f);
        }
        else
        {
            SetRunSmokeRate(0f);
        }

        if (climbState == ClimbState.Wait)
        {
            return;
        }

        // Probes keep being checked while moving, so results around the new objective are ready
        // when the move ends.
        if (climbState == ClimbState.Move || climbState == ClimbState.ToClimb)
        {
            CheckNextClimbPoints();
        }

        //les appuis pendant le mouvement sont gardés pour le prochain wait
        if (jump)
        {
            jumpInMove = true;
        }
        if (crouch)
        {
            crouchInMove = true;
        }

        climbTime += Time.deltaTime;
        if (climbState == ClimbState.Move)
        {
            climbSpeed = Mathf.Lerp(climbSpeed, climbSpeedMax, 0.15f);
        }
        else
        {
            climbSpeed = 8f;
        }
        climbDist += Time.deltaTime * climbSpeed;

        // Progress is the distance covered divided by the full distance, clamped to 1. For
        // example, after 0.4 of a 1.6 move the player is a quarter of the way.
        float fullDist = (climbStartPoint - climbObjectivePoint).magnitude;
        float proportionnalDist = climbDist / fullDist;
        proportionnalDist = Mathf.Clamp(proportionnalDist, 0f, 1f);

        Vector3 objectiveNormalProj = new Vector3(climbObjectiveNormal.x, 0f, climbObjectiveNormal.z);
        objectiveNormalProj.Normalize();
        Vector3 startNormalProj = new Vector3(climbStartNormal.x, 0f, climbStartNormal.z);
        startNormalProj.Normalize();

        Quaternion startRotation = Quaternion.LookRotation(-startNormalProj, Vector3.up);
        Quaternion objectiveRotation = Quaternion.LookRotation(-objectiveNormalProj, Vector3.up);

        if (climbObjectiveTag != null && climbObjectiveTag.Contains("flip"))
        {
            //rotation intermédiaire lors du passage d'un coin
            Quaternion flipRotation;
            // The intermediate heading is horizontal and perpendicular to the move. The first half
            // of the move turns toward it and the second half turns from it to the final facing;
            // "flipl" uses the opposite perpendicular.
            Vector3 flipDirection = Vector3.Cross(climbObjectivePoint - climbStartPoint, Vector3.up);
            if (climbObjectiveTag == "flipl")
            {
                flipDirection *= -1f;
            }
            flipRotation = Quaternion.LookRotation(flipDirection, Vector3.up);
            if (proportionnalDist < 0.5f)
            {
                transform.rotation = Quaternion.Slerp(startRotation, flipRotation, proportionnalDist * 2f);
            }
            else
            {
                transform.rotation = Quaternion.Slerp(flipRotation, objectiveRotation, (proportionnalDist - 0.5f) * 2f);
            }
        }
        else
        {
            // Without a flip tag, the facing turns from start to objective in a single slerp.
            transform.rotation = Quaternion.Slerp(startRotation, objectiveRotation, proportionnalDist);
        }

        Vector3 startMeshOffset = Vector3.zero;
        Vector3 objectiveMeshOffset = Vector3.zero;
        if (climbState == ClimbState.Move || climbState == ClimbState.ToClimb)
        {
            // The mesh is pushed forward in local space by the distance between each contact and
            // the point 0.8 above the matching feet position, blended by progress, so the hands
            // reach the wall.
            startMeshOffset = (climbStartContact - climbStartPoint - Vector3.up * 0.8f).magnitude * Vector3.forward;
            objectiveMeshOffset = (climbObjectiveContact - climbObjectivePoint - Vector3.up * 0.8f).magnitude * Vector3.forward;
        }

        transform.position = climbStartPoint + (climbObjectivePoint - climbStartPoint) * proportionnalDist;
        meshTransform.localPosition = Vector3.Lerp(startMeshOffset, objectiveMeshOffset, proportionnalDist);

        bool arrived = proportionnalDist >= 1f;
        if (climbState == ClimbState.Move)
        {
            // Sideways, up and down moves count as arrived one step early, when the next step
            // would pass the full distance, so they do not crawl at the end.
            arrived = climbDist + Time.deltaTime * climbSpeed > fullDist;
        }

        if (arrived)
        {
            controller.enabled = true;
            if (climbState == ClimbState.Move || climbState == ClimbState.ToClimb)
            {
                climbState = ClimbState.Wait;
                // Arriving from a move or from the grab costs climb force equal to the straight
                // distance moved (0.5 for a 0.5 step), clamped between 0 and the maximum.
                SaveData.hero.climbForce = Mathf.Clamp(SaveData.hero.climbForce - (climbObjectivePoint - climbStartPoint).magnitude, 0f, SaveData.hero.climbForceMax);
            }
            else if (climbState == ClimbState.Jump)
            {
                Debug.Log("Jump");
                SaveData.hero.climbForce = Mathf.Clamp(SaveData.hero.climbForce - 2, 0f, SaveData.hero.climbForceMax);
                SetJumpState(Vector3.zero);
            }
            else
            {
                // Getting up or down ends the climb in a crouched Run.
                SetRunState();
                Crouch();
            }
        }
    }

    /// <summary>
    /// Each climb step clamps climb force at 0 and refills swim force. It runs ClimbWait only while
    /// waiting and then runs ClimbMove, so a move chosen by ClimbWait starts in the same step.
    /// </summary>
    private void Climb2(float vertical, float horizontal, bool jump, bool crouch)
    {
        if (SaveData.hero.climbForce <= 0f)
        {
            SaveData.hero.climbForce = 0f;
        }
        RefillSwimForce();

        if (climbState == ClimbState.Wait)
        {
            ClimbWait(vertical, horizontal, jump, crouch);
        }
        ClimbMove(vertical, horizontal, jump, crouch);
    }

    /// <summary>
    /// Grabbing needs a contact this step on a collider tagged "Climbable", climb force left, more
    /// than 0.15 seconds in the air, a climbable normal on the latest contact, and a free climb
    /// position from CheckFinalClimbPosition.
    /// </summary>
    private bool ClimbTransition2(Vector3 point, Vector3 direction, out Vector3 objectivePoint, out Vector3 objectiveNormal, out Vector3 objectiveContact, bool fromClimb)
    {
        objectivePoint = Vector3.zero;
        objectiveNormal = Vector3.zero;
        objectiveContact = Vector3.zero;

        bool falling = moveDirection.y < 0f;
        // Downward speed is only required when fromClimb is true, that is, for a jump that started
        // on a wall, so a wall jump cannot regrab on the way up.
        if (!fromClimb)
        {
            falling = true;
        }

        return nbContacts > 0 && lastContactHit.gameObject.tag == "Climbable" && SaveData.hero.climbForce > 0f && falling && timeInAir > timeInAirBeforeClimb
            && IsClimbable(-lastContactFrame.forward) && CheckFinalClimbPosition(point, direction, out objectivePoint, out objectiveNormal, out objectiveContact, fromClimb);
    }

    /// <summary>
    /// Creates the marker for a probe the first time it is needed, then places it, scales it and
    /// turns it to face against the normal. Its color goes from red at scale 0 to blue at scale 1.
    /// </summary>
    private void SetClimbInfo(int index, Vector3 position, Vector3 normal, float scale)
    {
        if(climbPointInfo[index].info == null)
        {
            climbPointInfo[index].info = Utils.Instantiate("Prefabs/Utils/climbInfo");
        }
        climbPointInfo[index].info.transform.position = position;
        climbPointInfo[index].info.transform.localScale = scale * Vector3.one;
        // A zero normal leaves the marker's rotation as it was.
        if (normal != Vector3.zero)
        {

            climbPointInfo[index].info.transform.rotation = Quaternion.LookRotation(-normal);
        }
        climbPointInfo[index].info.GetComponentInChildren<MeshRenderer>().material.SetColor("_MainColor", Color.Lerp(Color.red, Color.blue, scale));
    }

    /// <summary>
    /// Builds the 40 probes only the first time, so climbRadiusOffset uses the radius at that
    /// moment. Every call restarts the checks at index 0 and hides the markers. Offsets are in
    /// climbReference space: x to the right, y up, z forward into the wall.
    /// </summary>
    private void ReinitClimbPoints()
    {
        climbIndex = 0;
        float climbRadiusOffset = controller.radius;
        if (climbPointInfo.Count == 0)
        {
            climbPointInfo = new List<ClimbPointInfo>();

            // Probe for dropping to the ground below the current point.
            climbPointInfo.Add(new ClimbPointInfo(Vector3.zero,Vector3.zero,2,ClimbState.GetDown));

            // Rays cast sideways from the current point and from points 0.5, 1 and 1.5 back from
            // the wall, to find a wall to the right or left.
            climbPointInfo.Add(new ClimbPointInfo(Vector3.zero, Vector3.right, 1, ClimbState.Move));
            climbPointInfo.Add(new ClimbPointInfo(Vector3.zero, -Vector3.right, 3, ClimbState.Move));
            
            climbPointInfo.Add(new ClimbPointInfo(-Vector3.forward * 0.5f,Vector3.right,1,ClimbState.Move));
            climbPointInfo.Add(new ClimbPointInfo(-Vector3.forward * 1f, Vector3.right, 1, ClimbState.Move));
            climbPointInfo.Add(new ClimbPointInfo(-Vector3.forward * 1.5f, Vector3.right, 1, ClimbState.Move));
            
            climbPointInfo.Add(new ClimbPointInfo(-Vector3.forward * 0.5f, -Vector3.right, 3, ClimbState.Move));
            climbPointInfo.Add(new ClimbPointInfo(-Vector3.forward * 1f, -Vector3.right, 3, ClimbState.Move));
            climbPointInfo.Add(new ClimbPointInfo(-Vector3.forward * 1.5f, -Vector3.right, 3, ClimbState.Move));
            
            // Rays cast into the wall from 0.25, 0.5 and 1 to the right or left, for plain
            // sideways steps along the same face.
            climbPointInfo.Add(new ClimbPointInfo(Vector3.right * 0.25f, Vector3.forward, 1, ClimbState.Move));
            climbPointInfo.Add(new ClimbPointInfo(Vector3.right * 0.5f, Vector3.forward, 1, ClimbState.Move));
            climbPointInfo.Add(new ClimbPointInfo(Vector3.right * 1f, Vector3.forward, 1, ClimbState.Move));
            climbPointInfo.Add(new ClimbPointInfo(-Vector3.right * 0.25f, Vector3.forward, 3, ClimbState.Move));
            climbPointInfo.Add(new ClimbPointInfo(-Vector3.right * 0.5f, Vector3.forward, 3, ClimbState.Move));
            climbPointInfo.Add(new ClimbPointInfo(-Vector3.right * 1f, Vector3.forward, 3, ClimbState.Move));

            // Points 1.5 plus one radius to the side and from 0.25 to 1.5 beyond the wall plane,
            // casting back toward the player's side, to find a face that wraps around an outer
            // corner.
            climbPointInfo.Add(new ClimbPointInfo(new Vector3(1.5f+climbRadiusOffset, 0f, climbRadiusOffset+0.25f), -Vector3.right, 1, ClimbState.Move));
            climbPointInfo.Add(new ClimbPointInfo(new Vector3(1.5f+climbRadiusOffset, 0f, climbRadiusOffset+0.5f), -Vector3.right, 1, ClimbState.Move));
            climbPointInfo.Add(new ClimbPointInfo(new Vector3(1.5f+climbRadiusOffset, 0f, climbRadiusOffset+0.75f), -Vector3.right, 1, ClimbState.Move));
            climbPointInfo.Add(new ClimbPointInfo(new Vector3(1.5f+climbRadiusOffset, 0f, climbRadiusOffset+1f), -Vector3.right, 1, ClimbState.Move));
            climbPointInfo.Add(new ClimbPointInfo(new Vector3(1.5f+climbRadiusOffset, 0f, climbRadiusOffset+1.25f), -Vector3.right, 1, ClimbState.Move));
            climbPointInfo.Add(new ClimbPointInfo(new Vector3(1.5f+climbRadiusOffset, 0f, climbRadiusOffset+1.50f), -Vector3.right, 1, ClimbState.Move));

            climbPointInfo.Add(new ClimbPointInfo(new Vector3(-1.5f-climbRadiusOffset, 0f, climbRadiusOffset+0.25f), Vector3.right, 3, ClimbState.Move));
            climbPointInfo.Add(new ClimbPointInfo(new Vector3(-1.5f-climbRadiusOffset, 0f, climbRadiusOffset+0.5f), Vector3.right, 3, ClimbState.Move));
            climbPointInfo.Add(new ClimbPointInfo(new Vector3(-1.5f-climbRadiusOffset, 0f, climbRadiusOffset+0.75f), Vector3.right, 3, ClimbState.Move));
            climbPointInfo.Add(new ClimbPointInfo(new Vector3(-1.5f-climbRadiusOffset, 0f, climbRadiusOffset+1f), Vector3.right, 3, ClimbState.Move));
            climbPointInfo.Add(new ClimbPointInfo(new Vector3(-1.5f-climbRadiusOffset, 0f, climbRadiusOffset+1.25f), Vector3.right, 3, ClimbState.Move));
            climbPointInfo.Add(new ClimbPointInfo(new Vector3(-1.5f-climbRadiusOffset, 0f, climbRadiusOffset+1.50f), Vector3.right, 3, ClimbState.Move));

            // A point 2 beyond the wall casting back toward the player finds the far face of a
            // thin wall. The two entries differ in side and tag, which decide the turning side in
            // ClimbMove and the arc in CheckNextClimbPoint.
            climbPointInfo.Add(new ClimbPointInfo(Vector3.forward * (2),-Vector3.forward,1,ClimbState.Move, "flipr"));
            climbPointInfo.Add(new ClimbPointInfo(Vector3.forward * (2), - Vector3.forward, 3, ClimbState.Move, "flipl"));

            // Rays into the wall from 0.25, 0.5 and 1 above and below, for moves up and down the
            // same face.
            climbPointInfo.Add(new ClimbPointInfo(Vector3.up*0.25f, Vector3.forward, 0, ClimbState.Move));
            climbPointInfo.Add(new ClimbPointInfo(Vector3.up * 0.5f, Vector3.forward, 0, ClimbState.Move));
            climbPointInfo.Add(new ClimbPointInfo(Vector3.up * 1f, Vector3.forward, 0, ClimbState.Move));
            climbPointInfo.Add(new ClimbPointInfo(-Vector3.up * 0.25f, Vector3.forward, 2, ClimbState.Move));
            climbPointInfo.Add(new ClimbPointInfo(-Vector3.up * 0.5f, Vector3.forward, 2, ClimbState.Move));
            climbPointInfo.Add(new ClimbPointInfo(-Vector3.up * 1f, Vector3.forward, 2, ClimbState.Move));

            // Get-up probes at the current point and further in and higher, up to 1 forward and
            // 0.5 up.
            climbPointInfo.Add(new ClimbPointInfo(Vector3.zero, Vector3.zero, 0, ClimbState.GetUp));

            climbPointInfo.Add(new ClimbPointInfo(Vector3.forward * 0.25f, Vector3.zero, 0, ClimbState.GetUp));
            climbPointInfo.Add(new ClimbPointInfo(Vector3.forward * 0.5f, Vector3.zero, 0, ClimbState.GetUp));
            climbPointInfo.Add(new ClimbPointInfo(Vector3.forward * 0.75f+Vector3.up*0.25f, Vector3.zero, 0, ClimbState.GetUp));
            climbPointInfo.Add(new ClimbPointInfo(Vector3.forward * 1f + Vector3.up*0.5f, Vector3.zero, 0, ClimbState.GetUp));

        }

        for (int i = 0; i < climbPointInfo.Count; i++)
        {
            this.SetClimbInfo(i, Vector3.zero, Vector3.forward, 0);
        }
    }

    /// <summary>
    /// Checks up to 14 probes per call, so with 40 probes a full pass takes three calls after each
    /// reset.
    /// </summary>
    private void CheckNextClimbPoints() {

        for(int i = 0; i < 14; i++)
        {
            this.CheckNextClimbPoint();
           
        }
    }


    /// <summary>
    /// Tests one probe. It turns the probe's offset and normal into world space through
    /// climbReference, stores the point, normal and contact it finds and whether the probe is
    /// usable, then moves on to the next index. Failed probes store their zeroed values too.
    /// </summary>
    private void CheckNextClimbPoint()
    {
        if (climbIndex >= climbPointInfo.Count) { return; }
        Vector3 temporaryObjectivePoint = Vector3.zero;
        Vector3 temporaryObjectiveNormal =Vector3.zero;
        Vector3 temporaryObjectiveContact = Vector3.zero;
       
        //transformation vers les référentiels des testpoints
        Vector3 tempTestCoord = climbReferenceTransform.TransformPoint(climbPointInfo[climbIndex].testOffset);
        Vector3 tempTestNormal = climbReferenceTransform.TransformDirection(climbPointInfo[climbIndex].testNormal);


        bool result = false;

        //directions considérées comme mouvantes
        if (climbPointInfo[climbIndex].testType == ClimbState.Move)
        {
            if(climbPointInfo[climbIndex].testDirection % 2 == 1)
            {

                Debug.DrawRay(tempTestCoord , tempTestNormal * 0.5f, Color.red, 5f);
            }

            // fromClimb is true here, so the final sphere test shrinks by 0.01 and touching the
            // current wall does not make the probe fail.
            result = CheckFinalClimbPosition(tempTestCoord, tempTestNormal, out temporaryObjectivePoint, out temporaryObjectiveNormal, out temporaryObjectiveContact, true);

            

            if (result && climbPointInfo[climbIndex].testDirection % 2 == 1)
            {
                Debug.DrawRay(tempTestCoord + tempTestNormal * 0.5f, tempTestNormal * 0.5f, Color.cyan, 5f);
            }

            //il faut de l'énergie pour se déplacer
            result = result && SaveData.hero.climbForce > 0f;
            
            // For up and down probes, the target must stay within 0.6 of the reference along its
            // forward axis, so a vertical move cannot land on a face much nearer to or further
            // from the player.
            if (state == State.Climb && climbPointInfo[climbIndex].testType == ClimbState.Move && climbPointInfo[climbIndex].testDirection % 2 == 0)
            {
                float objDistCenterX = Vector3.Dot(climbReferenceTransform.forward, temporaryObjectivePoint - climbReferenceTransform.position);
                if (Mathf.Abs(objDistCenterX) > 0.6f) {
                    result = false;
                }
            }

      
            
            //l'objectif est autorisé de par le raycast qui suppose que l'objectif t'appartient au mur
            //la trajectoire doit être libre, en arc s'il s'agit d'un flip
            if (climbPointInfo[climbIndex].testTag.Contains("flip"))
            {
                // Flip moves need a free arc, whose parameter is 0.3 for right (direction 1) and
                // -0.3 for left (direction 3). Other moves need a free straight path from the
                // reference to the target.
                result = result && Utils.CheckFlipTrajectory(climbReferenceTransform.position, temporaryObjectivePoint, -0.3f*(climbPointInfo[climbIndex].testDirection-2), Utils.playerClimbMask);
            }
            else
            {
                result = result && Utils.CheckTrajectory(climbReferenceTransform.position, climbReferenceTransform.forward, temporaryObjectivePoint, Utils.playerClimbMask);

            }

            if (result && climbPointInfo[climbIndex].testDirection % 2 == 1)
            {
                Debug.DrawRay(tempTestCoord + tempTestNormal, tempTestNormal *0.5f, Color.white, 5f);
            }
        }
        //directions considérées comme immobiles
        else
        {
            // Get-up and get-down probes report an upward normal unless GroundAbove returns the
            // ground's normal, and they use the found point as their contact.
            temporaryObjectiveNormal = Vector3.up;
            if (climbPointInfo[climbIndex].testType == ClimbState.GetDown)
            {
                result = GroundBelow(tempTestCoord, out temporaryObjectivePoint);
            }
            else if (climbPointInfo[climbIndex].testType == ClimbState.GetUp) {

                // Getting up needs three things: no roof above the probe, walkable ground with
                // standing room above it, and a free path from the reference.
                result = !RoofAboveHead(tempTestCoord) && GroundAbove(tempTestCoord, out temporaryObjectivePoint, out temporaryObjectiveNormal);
                result = result && Utils.CheckTrajectory(climbReferenceTransform.position, climbReferenceTransform.forward, temporaryObjectivePoint, Utils.playerClimbMask);

            }
            temporaryObjectiveContact = temporaryObjectivePoint;
        }
       
        climbPointInfo[climbIndex].point = temporaryObjectivePoint;
        climbPointInfo[climbIndex].normal = temporaryObjectiveNormal;
        climbPointInfo[climbIndex].contact = temporaryObjectiveContact;
        climbPointInfo[climbIndex].ok = result;
        //update
        climbIndex++;

        
    }

    /// <summary>
    /// Returns the result of Utils.CapsuleBackCast, given 1.25 times the controller radius, the
    /// direction and fixed values; safePos is its output.
    /// </summary>
    bool GetBackSafePosition(Vector3 position, Vector3 direction, out Vector3 safePos)
    {
        return Utils.CapsuleBackCast(position, direction, controller.radius * 1.25f, 1.6f, 0.1f, 8, out safePos, Utils.playerClimbMask);
    }

    bool CheckFinalClimbPosition(Vector3 position, Vector3 direction, out Vector3 correctedPosition, out Vector3 correctedNormal)
    {
        // This overload assumes the check comes from the wall and discards the contact point.
        return CheckFinalClimbPosition(position, direction, out correctedPosition, out correctedNormal, true);
    }

    bool CheckFinalClimbPosition(Vector3 position, Vector3 direction, out Vector3 correctedPosition, out Vector3 correctedNormal, bool fromClimb)
    {
        Vector3 _;
        return CheckFinalClimbPosition(position, direction, out correctedPosition, out correctedNormal, out _, fromClimb);
    }

    /// <summary>
    /// Decides whether the player can hang on a wall found by casting from position along
    /// direction, and where. It returns false without the climbing gauntlet.
    /// </summary>
    bool CheckFinalClimbPosition(Vector3 position, Vector3 direction, out Vector3 correctedPosition, out Vector3 correctedNormal, out Vector3 contactPoint, bool fromClimb)
    {
        float standRadius = controller.height;
        float bodyRadius = controller.radius;

        correctedPosition = Vector3.zero;
        correctedNormal = Vector3.zero;
        contactPoint = Vector3.zero;

        if (!SaveData.hero.items[(int)ItemName.ClimbingGauntlet].enabled)
        {
            return false;
        }

        bool faceConstaint, wallConstraint;

        //to reach the edge of a way I need more reach for climbing the edge
        RaycastHit hit;

        //raycast 1 : Première ressource pour connaitre la direction générale
        //raycast 2 : Seconde ressource pour connaitre la normale de l'arête grimpable

        faceConstaint = Physics.Raycast(position + 0.8f * Vector3.up, direction, out hit, 4f, Utils.playerClimbMask);

            // The first ray starts 0.8 above position and must hit a collider tagged "Climbable"
            // within 4.
            if (!faceConstaint||!hit.collider.CompareTag("Climbable"))
            {
                return false;
            }

        RaycastHit hit2;
        // newDirection is the horizontal part of the wall normal and is not normalized again.
        Vector3 newDirection = hit.normal - hit.normal.y * Vector3.up;
        //the control zone must be 10cm bigger than 0.8 in the direction of the wall, 0.8/sqrt(3) because normal is 0.8, 0.8 for standRadius being 1.6 and not 0.05 for 10 cm. -0.55 is to compensate the offset when it crosses an edge 
        float raycastTestDist = 0.8f / Mathf.Sqrt(3) + 0.1f;
        // The second ray starts 0.55 lower, pushed about 0.562 out from the wall, and casts back;
        // its hit must lie within 0.562 horizontally of the first hit, meaning the face continues
        // below the grip. For a flat wall with normal (0, 0, -1) hit at (0, 2, 5), it starts at
        // (0, 1.45, 4.44) and hits (0, 1.45, 5), a gap of 0.
        wallConstraint = Physics.Raycast(hit.point - 0.55f * Vector3.up + newDirection*raycastTestDist, -newDirection, out hit2, 4f, Utils.playerClimbMask);

        if(!wallConstraint)
        {
            return false;
        }

        Vector3 projDiffP = hit.point - hit2.point;
        projDiffP -= (projDiffP.y) * Vector3.up;
        if(Mathf.Abs(projDiffP.magnitude) > raycastTestDist)
        {
            return false;
        }
        correctedNormal = hit.normal;
        Vector3 normalProj = new Vector3(hit.normal.x, 0f, hit.normal.z);
        normalProj.Normalize();
        contactPoint = hit.point;
        // The feet hang 0.8 below the grip point and are then moved back from the wall by the
        // capsule back cast.
        correctedPosition = hit.point - 0.8f * Vector3.up;
        if (!IsClimbable(hit.normal))
        {
            return false;
        }

        Vector3 backSafePos;
        if (!GetBackSafePosition(correctedPosition, normalProj, out backSafePos))
        {
            return false;
        }
        correctedPosition = backSafePos;
        // Finally, a sphere at hand height must be free of the climb and water layers. When
        // checking from the wall it is 0.01 smaller, so contact with the current wall does not
        // make it fail.
        if (Physics.CheckSphere(correctedPosition + Vector3.up * 0.8f, fromClimb? (bodyRadius - 0.01f) : bodyRadius, Utils.playerClimbWaterTest))
        {
            return false;
        }

     
        return true;
    }

    /// <summary>
    /// Looks for a ledge to stand on above a get-up probe by casting a sphere down from high above,
    /// one radius in front of the probe.
    /// </summary>
    bool GroundAbove(Vector3 position, out Vector3 getUpPosition, out Vector3 normal)
    {
        getUpPosition = Vector3.zero;
        normal = Vector3.up;


        //c'est la dimension z
        Vector3 origin = position + transform.forward * controller.radius;

        //jusqu'ici on a height2 + 0.1 de controller.height 
        origin += (controller.radius * (2 * Mathf.Sqrt(3) + 1) + (climbJump + 0.1f)) * (Vector3.up);
        RaycastHit hit;
        // With a radius of 0.3, the cast starts 0.3 × (2√3 + 1) + 0.6 ≈ 1.94 above the probe and
        // reaches 1 further, 2.94 in total.
        float rayHeight = controller.radius * (2 * Mathf.Sqrt(3) + 1) + (climbJump + 0.1f) + 1f;
        Debug.DrawRay(origin, -transform.up * rayHeight, Color.green, 5f);
        Vector3 spherePoint;
        bool rayResult = Utils.RaySphereCast(origin, controller.radius, -transform.up, out hit, out spherePoint, rayHeight, Utils.playerClimbMask);
        if (rayResult)
        {
            // The standing point is the sphere's contact position minus one radius. It needs
            // walkable ground and 0.85 of standing room, which is enough for a crouch.
            getUpPosition = spherePoint - Vector3.up * controller.radius;
            Debug.DrawRay(getUpPosition, transform.up * 0.1f,Color.black,5f);
            normal = hit.normal;
        }
        else
        {
            return false;
        }


        bool more = IsStandUpPosOK(getUpPosition, 0.85f );
        if (more) {
            Debug.DrawRay(getUpPosition, transform.right * 0.1f, Color.red, 5f);
        }
        if (IsWalkable(hit.normal)) {
            Debug.DrawRay(getUpPosition, transform.forward * 0.1f, Color.blue, 5f);
        }
        return more && IsWalkable(hit.normal);
    }

    /// <summary>
    /// Casts along the mesh's up axis, lengthened by 1/up.y so its vertical reach equals distY.
    /// Only hits whose normal points down past -0.5 count as a roof.
    /// </summary>
    bool RoofAboveHead(Vector3 position, float distY)
    {
        RaycastHit hit;
        bool roofConstraint = Physics.Raycast(position, meshTransform.up, out hit, distY/meshTransform.up.y, Utils.playerClimbMask);
        Debug.DrawLine(position, position + distY * transform.up, Color.magenta,2f);
        return roofConstraint && IsRoof(hit.normal);
    }

    bool RoofAboveHead(Vector3 position)
    {
        // The default reach is the climb hop plus the controller height, 0.5 + 0.8 = 1.3 while
        // climbing.
        return RoofAboveHead(position, climbJump + controller.height);
    }
    //renvoie false si le point en dessous n'est pas possible
    bool GroundBelow(Vector3 position, out Vector3 belowPosition)
    {
        // First moves back from the wall, then casts a sphere down over 1.5 plus one radius.
        // belowPosition is written even when the cast fails, and only walkable ground counts.
        belowPosition = Vector3.zero;
        Vector3 backSafePos;
        if(!GetBackSafePosition(position, -climbReferenceTransform.forward, out backSafePos))
        {
            return false;
        }
        Vector3 getDownPosition;
        RaycastHit hit;

        bool rayResult;
        float rayLength = climbDownJumpToEarth + controller.radius;

        Debug.DrawRay(backSafePos + controller.radius * Vector3.up, -Vector3.up * rayLength, Color.cyan, 10f);
        rayResult = Utils.RaySphereCast(backSafePos + controller.radius * Vector3.up, controller.radius, -transform.up, out hit, out getDownPosition, rayLength, Utils.playerClimbMask);
        belowPosition = getDownPosition - controller.radius * Vector3.up;
        return rayResult && IsWalkable(hit.normal);
    }

    #endregion
 

    #region method used to complet variables

    //method used to compute a frame from a contact point and his normal direction
    private void ComputeContactFrame(Vector3 point, Vector3 normal, out Frame frame)
    {
        // Builds an orthonormal frame with forward pointing into the surface. Walls and roofs use
        // world up as the hint, so right runs horizontally along them; walkable ground uses the
        // player's forward as the hint.
        if(!IsWalkable(normal))
        {
            frame.up = Vector3.up;
        }
        else
        {
            frame.up = transform.forward;
        }
        frame.forward = -normal;
        // Two cross products make right and up perpendicular to forward and to each other.
        frame.right = Vector3.Cross(frame.up, frame.forward);
        frame.right.Normalize();
        frame.up = Vector3.Cross(frame.forward, frame.right);
        frame.up.Normalize();
        frame.point = point;
        frame.normal = normal;
        frame.contact = true;
    }

    //methods used to display a frame from 4 vectors, thus unity's vectors can be replaced
    private void DisplayContactFrame(Vector3 position, Vector3 right, Vector3 forward, Vector3 up)
    {
        // Draws the frame with the grapple's line renderer as a 5-point polyline through the
        // point, along right, back along forward, and up.
        lineRenderer.enabled = true;
        lineRenderer.SetVertexCount(5);
        lineRenderer.SetColors(Color.red, Color.green);
        lineRenderer.SetWidth(0.2f, 0.2f);
        lineRenderer.SetPosition(0, position + right);
        lineRenderer.SetPosition(1, position);
        lineRenderer.SetPosition(2, position - forward);
        lineRenderer.SetPosition(3, position);
        lineRenderer.SetPosition(4, position + up);
    }

    //used to display from a Frame data structure
    private void DisplayContactFrame(Frame frame)
    {
        DisplayContactFrame(frame.point, frame.right, frame.forward, frame.up);
    }

    #endregion


    #region private methods

    //family of methods for moving and orienting the player (and thus the camera also)

    //return the direction relative to camera orientation
    private Vector3 GetDirectionFromCamera(float vertical, float horizontal)
    {
        // The camera axes are flattened onto the ground, so looking up or down does not change the
        // run direction.
        Vector3 forwardDirection = new Vector3(mainCamera.transform.forward.x, 0f, mainCamera.transform.forward.z);
        forwardDirection.Normalize();
        Vector3 rightDirection = new Vector3(mainCamera.transform.right.x, 0f, mainCamera.transform.right.z);
        rightDirection.Normalize();

        Vector3 direction = vertical * forwardDirection + horizontal * rightDirection;

        // Diagonal input is capped at length 1, so (1, 1) gives about 0.707 on each axis; small
        // inputs keep their size.
        if (direction.sqrMagnitude > 1f)
        {
            direction.Normalize();
        }
        return direction;
    }


    //move player to direction and return collision flags underlying contacts
    private CollisionFlags CharacterMove(Vector3 direction)
    {

        // Air time only grows when the controller is on, the last step had no ground contact, and
        // no ground lies within 0.2 below.
        bool rayOk = Physics.Raycast(transform.position, -Vector3.up, 0.2f, Utils.playerContactMoveMask);

        if (controller.enabled && !lastGroundFrame.contact && !rayOk)
        {
            timeInAir += Time.deltaTime;
        }
        else
        {
            timeInAir = 0f;
        }

        // Contact data is cleared before controller.Move, during which OnControllerColliderHit
        // fills it again, so afterward it describes only this step's collisions.
        nbContacts = 0;
        lastContactFrame.contact = false;
        lastWallFrame.contact = false;
        lastGroundFrame.contact = false;
        lastUnderFrame.contact = false;

        contactHits.Clear();
        contactFrames.Clear();

        // The action and zone flags are cleared each step and set again by OnTriggerStay while the
        // player stays inside a trigger.
        action = Action.None;
        actionObject = null;

        isInUnsafeZone = false;
        isInNoTurtleZone = false;

        // With gravityPower at 0 the vertical speed eases toward 0; at 1 it is unchanged. Gravity
        // and wind both ease at a rate of 2 per second.
        gravityPower = Mathf.Lerp(gravityPower, gravityPowerGoal, 2f* Time.deltaTime);
        moveDirection = Vector3.Lerp(moveDirection, moveDirection-moveDirection.y * Vector3.up * (1f-gravityPower), 2 * Time.deltaTime);
        localForce = Vector3.Lerp(localForce, globalForce, 2 * Time.deltaTime);
        // Flows must renew globalForce and gravityPowerGoal on every step; otherwise the wind
        // fades and gravity returns.
        globalForce = Vector3.zero;
        gravityPowerGoal = 1f;
        if (controller.enabled)
        {
            // Wind is added as a displacement on top of the state's own movement. If the
            // controller is off nothing moves and the previous flags are returned.
            contactFlags = controller.Move(direction + localForce*Time.deltaTime);
        }

        return contactFlags;
    }

    //smoly orients player toward direction 
    private void CharacterSmoothOrient(Vector3 direction)
    {
        // Turns 20% of the way toward direction per call, then keeps only the yaw. A zero or
        // vertical direction only levels the player.
        direction.Normalize();

        //turns player toward direction computed smoothly
        if (direction.x != 0 || direction.z != 0)
        {//c'est une quaternion interpolable du joueur
            Quaternion targetRotation;
            targetRotation = new Quaternion();


            //direction en quaternion
            targetRotation.SetLookRotation(direction);


            //avec une quaternion d'interpolation
            transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, smoothOrientSpeed);
        }

        //on corrige la rotation ne gardant que deux dimensions
        Vector3 euler = transform.rotation.eulerAngles;
        Quaternion correction = Quaternion.Euler(0, euler.y, 0);
        transform.rotation = correction;
    }

    //renvoie si la normale est walkable
    private bool IsWalkable(Vector3 normal)
    {
        return normal.y >= climbStartLimit;
    }

    private bool IsClimbable(Vector3 normal)
    {
        return normal.y < climbStartLimit && normal.y >= climbEndLimit;
    }

    private bool IsRoof(Vector3 normal)
    {
        return normal.y < climbEndLimit;
    }

    //modifie la direction en fonction de l'éventuelle pente
    private Vector3 CorrectDirection(Vector3 direction)
    {
        // Adjusts a run direction to the slope under the player. It uses a normal smoothed by 20%
        // per call, taken from a 0.5 ray cast down from 0.1 above the feet.
        RaycastHit hit;
        Vector3 currentNormal = Vector3.up;
        //teste situation pas finale
        bool groundHit = Physics.Raycast(transform.position + Vector3.up * 0.1f, -Vector3.up, out hit, 0.5f,
            Utils.playerContactMoveMask);
        if (groundHit)
        {
            currentNormal = hit.normal;
        }
        runNormal = Vector3.Lerp(runNormal, currentNormal, 0.2f);
        runNormal.Normalize();

        Vector3 correctedDirection = direction;


        // A positive dot means moving downhill. The direction is projected onto the slope and
        // scaled so its horizontal length matches the input, so on a 30° slope (0, 0, -1) becomes
        // about (0, -0.58, -1).
        if (groundHit && Vector3.Dot(runNormal, direction) > 0.1f && IsWalkable(runNormal))
        {
            correctedDirection -= runNormal * Vector3.Dot(direction, runNormal);


            float lenth = direction.magnitude;
            float xzLength = new Vector3(correctedDirection.x, 0f, correctedDirection.z).magnitude;
            correctedDirection *= lenth / xzLength;

        }
        else if (groundHit && (Vector3.Dot(runNormal, direction) < -0.1f) && IsWalkable(runNormal))
        {
            // Moving uphill keeps the original direction but shortens it by the horizontal share
            // of the projection: (0, 0, 1) up a 30° slope becomes (0, 0, 0.75), which slows the
            // climb. Near-flat cases, where the dot is within ±0.1, are left unchanged.
            Vector3 normal = runNormal;
            Vector3 projection = normal * Vector3.Dot(direction, normal);

            correctedDirection -= projection;

            float lenth = direction.magnitude;
            float xzLength = new Vector3(correctedDirection.x, 0f, correctedDirection.z).magnitude;

            correctedDirection = direction * (xzLength / lenth);
        }

        return correctedDirection;
    }

    /// <summary>
    /// The position is free if a capsule of the controller radius, from the point up to the
    /// controller height, touches nothing on the crouch layers.
    /// </summary>
    private bool IsStandUpPosOK(Vector3 point)
    {
        Vector3 point0 = point + Vector3.up * controller.radius;
        Vector3 point1 = point + Vector3.up * (controller.height - controller.radius);


        bool roofConstraint = Physics.CheckCapsule(point0, point1, controller.radius, Utils.playerContactCrouchMask);
        return !roofConstraint;
    }

    private bool IsStandUpPosOK(Vector3 point, float height)
    {
        Vector3 point0 = point + Vector3.up * controller.radius;
        Vector3 point1 = point + Vector3.up * (height - controller.radius);


        bool roofConstraint = Physics.CheckCapsule(point0, point1, controller.radius, Utils.playerContactCrouchMask);
        return !roofConstraint;
    }

    private bool IsCrouchMandatory(Vector3 point)
    {
        // Tests a 1.65 tall capsule raised by 0.031, so the floor under the feet does not count;
        // crouching is forced when this capsule is blocked.
        return !IsStandUpPosOK(point + 0.031f * Vector3.up, 1.65f);
    }


    //renvoie true si un des gardes en scène a le status d'attaquable (il n'est pas sphère pour l'instant 
    //pour facilité le calcul et est jugé attaquable à courte distance du player
    bool IsFightMode()
    {
        // Searches every guard on each call. A guard within 30 that is alerted and closer than 5,
        // or any guard in the Shoot state within 30, puts the player in fight mode.
        GameObject[] guards = GameObject.FindGameObjectsWithTag("Guard");

        foreach (GameObject g in guards)
        {
            if (Vector3.Distance(g.transform.position, transform.position) < 30f)
            {
                Ia guard = g.GetComponent<Ia>();
                if (guard == null)
                {
                    continue;
                }
                if (guard.IsAlerted() && Vector3.Distance(transform.position, g.transform.position) < 5f)
                {
                    return true;
                }
                else if (guard.GetState() == Ia.State.Shoot)
                {
                    return true;
                }
            }
        }
        return false;

    }

    //vrai si c'est pas déjà le cas
    private bool Crouch()
    {
        // Returns true only on the step the capsule changes from standing to 0.8 tall. The center
        // moves to 0.4 and the player is lifted by 0.005.
        if (Mathf.Abs(controller.height - 0.8f) > 0.005f)
        {
            controller.height = 0.8f;
            controller.center = Vector3.up * controller.height * 0.5f;
            transform.Find("heroCollider").GetComponent<CapsuleCollider>().height = controller.height;
            transform.Find("heroCollider").GetComponent<CapsuleCollider>().center = controller.center;
            animator.SetBool("IsCrouching", true);
            transform.position += 0.005f * Vector3.up;
            Debug.Log("Crouch !");
            return true;
        }
        else
        {
            return false;
        }
    }

    private bool StandUp()
    {
        // Returns true only on the step the height changes back to 1.6.
        if (Mathf.Abs(controller.height - 1.6f) > 0.005f)
        {
            controller.height = 1.6f;
            controller.center = Vector3.up * controller.height * 0.5f;
            transform.Find("heroCollider").GetComponent<CapsuleCollider>().height = controller.height;
            transform.Find("heroCollider").GetComponent<CapsuleCollider>().center = controller.center;
            animator.SetBool("IsCrouching", false);
            Debug.Log("Stand Up !");
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Ground movement for one step. Velocity is rebuilt from input when grounded, the last ground
    /// pose is refreshed, crouch, flute and facing are handled, then the move is made and the jump,
    /// slide and fall checks run.
    /// </summary>
    private void Run(float verticalRaw, float horizontalRaw, bool jump, bool CrouchDown)
    {
        if(lastGroundFrame.contact)
        {
            moveDirection = Vector3.zero;
            //met à jour position héro au sol * si on est sur un rigidbody et que controller est toujours au sol
            RaycastHit groundHit;


            // The last ground pose is saved at most every 0.5 seconds, and only on a static
            // platform, with walkable ground within 0.2, outside unsafe zones.
            if (timeSinceLastGround > 0.5f && activePlatform && Utils.isStatic(activePlatform) && Physics.Raycast(transform.position + transform.up * 0.1f, -transform.up, out groundHit, 0.2f, Utils.playerContactMoveMask)
                && IsWalkable(groundHit.normal) && !isInUnsafeZone)
            {
                lastGroundPosition = transform.position;
                lastGroundRotation = transform.rotation; 
                timeSinceLastGround = 0f;
            }
        }
        else
        {
            moveDirection = new Vector3(0f, moveDirection.y, 0f);
        }


        RefillClimbForce();
        RefillSwimForce();

        Debug.DrawRay(lastGroundPosition, Vector3.up * 2f, Color.yellow, 3f);

        //fight or not
        bool fight = IsFightMode();
        //crouch or not
        bool mandatoryCrouch = IsCrouchMandatory(transform.position);

        // The crouch button only requests a crouch while jumping is enabled; missing headroom
        // forces a crouch regardless.
        bool crouch = (CrouchDown && enableJump);

        if(mandatoryCrouch)
        {
            crouch = true;
        }
        
        
        float speed = runSpeed;

        bool hasCrouched = false;
        // A requested crouch is ignored in fight mode, while aiming, or while Fire2 is held; a
        // forced crouch always applies.
        if ((!fight && crouch && (animator.GetInteger("IsAimingNb") == 0) && !MasterManager.input.GetButton("Fire2")) || mandatoryCrouch)
        {
            hasCrouched = Crouch();
            speed = crouchSpeed;
        }
        else
        {
            hasCrouched = StandUp();
        }


        if (IsPlayingFlute())
        {
            speed = fluteSpeed;
            //handles fluteMusic
            PlayFlute();

        }
        else
        {
            ClearFlute();
        }


        // Fight idle needs fight mode, a requested crouch, enough headroom and the gauntlet.
        animator.SetBool("IsFightIdle", fight && crouch && (!mandatoryCrouch) && SaveData.hero.items[(int)ItemName.ClimbingGauntlet].enabled);
        


        // After more than 3 seconds without a swing, standing, not crouched and not fighting, with
        // the bo selected, the GetItem animation is requested.
        if (!fight && !animator.GetBool("IsCrouching") && selectedItem == ItemName.Bo && timeSinceLastSlash > 3f && !animator.GetBool("IsRunning"))
        {
            
            animator.SetBool("GetItem", true);

        }
        
        animator.SetBool("IsRunning", verticalRaw != 0.0f || horizontalRaw != 0.0f || inputDirection.magnitude > 0.35f);


        // At full run speed (6) the smoke factor is 1.2, which is 24 particles per second, plus
        // any wind.
        SetRunSmokeRate((inputDirection.magnitude * speed + localForce.magnitude) * 0.2f);


        if (inputDirection.magnitude*speed > 5f && Time.time > lastStepEchoTime +0.8f)
        {
            lastStepEchoTime = Time.time;
        }

        Vector3 correctedMoveDirection = CorrectDirection(inputDirection);


        // Full input on flat ground adds 6 per second of horizontal speed. Gravity is then added
        // each step, so vertical speed builds up in the air and is reset on the next grounded
        // step.
        moveDirection += speed * correctedMoveDirection;



        moveDirection += gravityPower * Physics.gravity * Time.deltaTime;

        // On the step the capsule changes size, the player does not move at all.
        if(hasCrouched)
        {
            moveDirection = Vector3.zero;
        }

        Vector3 directionToFace = inputDirection;
        // While aiming a ranged item, or standing in fight idle, the player faces the aim point
        // instead of the stick direction, ignoring height.
        if (animator.GetInteger("IsAimingNb") != 0 && animator.GetInteger("IsAimingNb") != (int)ItemName.Flute || (animator.GetBool("IsFightIdle") && !animator.GetBool("IsRunning")))
        {
            directionToFace = GetCurrentTargetPosition() - transform.position;
            directionToFace -= directionToFace.y * Vector3.up;
        }

        if(GameManager.GetInGameState() != GameManager.InGameState.Dialog)
        {
            speaking = false;
        }
        if(speaking)
        {
            Vector3 dif = speakingGoal - transform.position;
            directionToFace = new Vector3(dif.x, 0.0f, dif.z).normalized;
        }

        CharacterSmoothOrient(directionToFace);

        CharacterMove(moveDirection * Time.deltaTime);

        //if is on a reliable run floor
        if (lastUnderFrame.contact)
        {
            // With ground under the feet, the player jumps when allowed (after 0.2 seconds in Run
            // and with headroom), or starts sliding when on a steep slope with no walkable ground
            // around.
            if (enableJump && jump && (Time.time - timeAtStateStart) > timeBeforeJump && !mandatoryCrouch)
            {
                SetJumpState(moveDirection);
            }
            else if (SlideTransition(transform.position)&&!LargeRunTransition(transform.position))
            {
                SetSlideState();
            }
            
        }
        //provide more chances to jump while not being on the ground
        else if (LargeRunTransition(transform.position))
        {
            // Near walkable ground found by the wider rays, a jump is still allowed without direct
            // contact.
            if (enableJump && jump && (Time.time - timeAtStateStart) > timeBeforeJump && !mandatoryCrouch)
            {
                SetJumpState(moveDirection);
            }
        }
        else if (timeInAir > timeInAirBeforeJump && moveDirection.y < 0f)
        {
            // More than 0.5 seconds in the air while falling turns Run into Jump without impulse,
            // keeping the fall speed.
            SetJumpState(moveDirection, false);
        }

    }

    /// <summary>
    /// Sliding step: finds the slope under the player, lets gravity pull along it, lets the stick
    /// steer sideways, caps the speed, then checks for jump, ground and fall.
    /// </summary>
    private void Slide(float horizontal, bool jump)
    {
        RaycastHit hit;

        bool hitBool;

        float slideLength = controller.height - controller.radius + marginValue + 0.5f;


        // A sphere is cast down from the top sphere of the capsule; a hit is refined with a short
        // ray along its normal to get the exact face normal.
        hitBool = Physics.SphereCast(transform.position + (controller.height - controller.radius) * Vector3.up,
            controller.radius, -Vector3.up, out hit, slideLength, Utils.playerContactMoveMask);
        if (hitBool)
        {
            Physics.Raycast(hit.point + 0.1f * hit.normal, -hit.normal, out hit, 0.2f, Utils.playerContactMoveMask);
            Debug.DrawRay(hit.point, hit.normal, Color.magenta, 10f);
        }


        //gravity differs if wall
        Vector3 gravity = gravityPower * Physics.gravity;
        // On a wall contact, the part of gravity pressing into the slope is removed, so the pull
        // runs along the surface.
        if (lastWallFrame.contact)
        {
            gravity -= Vector3.Dot(gravityPower * Physics.gravity, hit.normal) * hit.normal;
        }

        moveDirection += gravity * Time.deltaTime;


        //we can move
        //slide with constraints
        if (hitBool && !IsWalkable(hit.normal))
        {
            Vector3 camRightProject = new Vector3(mainCamera.transform.right.x, 0.0f, mainCamera.transform.right.z);
            // The stick direction is flipped when the camera's right and the contact frame's right
            // point in opposite ways, so pushing right steers toward the right of the screen.
            float directionFactor = -horizontal* Mathf.Sign(Vector3.Dot(camRightProject, lastContactFrame.right));
            //eléments de calcul de la pente
            Vector3 slideRight = Vector3.Cross(Vector3.up, hit.normal);
            slideRight.Normalize();

            // The sideways speed is split off, nudged by 0.3 × stick, clamped to 30% of the
            // remaining speed, damped, and then added back.
            float mvt = Vector3.Dot(slideRight, moveDirection);
            moveDirection -= mvt * slideRight;
            float maxMvt = moveDirection.magnitude*0.3f;
            mvt += directionFactor*0.3f;
            mvt = Mathf.Clamp(mvt, -maxMvt, maxMvt);
            //pour ceux qui veulent partir acceleration vers la gauche ou la droite
            mvt = Mathf.Lerp(mvt, 0f, 2f * Time.deltaTime);

            moveDirection = moveDirection + slideRight * mvt;


        }
        //let gravity operate

        if (moveDirection.magnitude > slidePower)
        {
            // Speed is capped at slidePower, which is 20.
            moveDirection = moveDirection.normalized * slidePower;
        }
        Debug.Log("move "+moveDirection+" "+moveDirection.magnitude);
        SetRunSmokeRate(runSpeed * 0.5f);

        // Above 15 units per second, after half a second of sliding, the camera field of view
        // widens to 85.
        if (moveDirection.magnitude > 0.75f * slidePower && (Time.time - timeAtStateStart) > 0.5f)
        {
            Camera.main.GetComponent<MouseCameraControl>().SetFov(85f, 0.1f);
        }

        CharacterSmoothOrient(moveDirection);

        CharacterMove(moveDirection * Time.deltaTime);


        // A jump needs the slope found below and at least 0.2 seconds in Slide.
        if (hitBool && enableJump && jump && (Time.time - timeAtStateStart) > timeBeforeJump)
        {
            SetJumpState(moveDirection);
        }

        //else if causes problem where detection is too weak
        else if (SlideToRunTransition(transform.position))
        {
            // Reaching ground after more than 0.3 seconds of sliding plays a landing; shorter
            // slides go straight to Run.
            if ((Time.time - timeAtStateStart) > 0.3f)
            {
                SetLandingState();
            }
            else
            {
                SetRunState();
            }

        }
        else if (timeInAir > timeInAirBeforeJump &&  !hitBool)
        {
            // With no slope below and more than 0.5 seconds in the air, the slide turns into a
            // fall.
            Debug.Log("Fall Jump");
            SetJumpState(moveDirection, false);
        }
    }

    /// <summary>
    /// Pulls the player in a straight line toward the grapple's climb point at 50 units per second
    /// and grabs the wall on arrival.
    /// </summary>
    private void Grappling()
    {
        //calcule et utilise les composantes directionnelles de mouvement


        Vector3 fullDist = (climbObjectivePoint - climbStartPoint);
        float dist = fullDist.magnitude;


        //time to arrive with a constant speed
        float climbVelocity = 50f;


        // Progress depends only on elapsed time, so a 10 pull takes 0.2 seconds.
        float proportionnalTime = ((Time.time - climbStartTime) * climbVelocity) / dist;

        proportionnalTime = Mathf.Clamp(proportionnalTime, 0.0f, 1.0f);

        Vector3 lineDirection = fullDist.normalized;
        Vector3 rightProject = Vector3.Cross(Vector3.up, lineDirection);

        Vector3 upProject = Vector3.Cross(lineDirection, rightProject);

        // The mesh is pitched along the line, with its up perpendicular to the line in the
        // vertical plane.
        Quaternion newQuat = Quaternion.LookRotation(lineDirection, upProject);
        meshTransform.rotation = Quaternion.Slerp(meshTransform.rotation, newQuat, 1.0f);


        transform.position = climbStartPoint + (climbObjectivePoint - climbStartPoint) * proportionnalTime;

        //display debug
        lineRenderer.enabled = true;
        lineRenderer.SetPosition(0, rightHandTransform.position);
        lineRenderer.SetPosition(1, climbObjectivePoint);
        lineRenderer.SetColors(Color.magenta, Color.blue);
        lineRenderer.SetVertexCount(2);
        lineRenderer.SetWidth(0.2f, 0.2f);
        lineRenderer.material.mainTextureScale = new Vector2((rightHandTransform.position - climbObjectivePoint).magnitude, 1f);


        if (Camera.main != null)
        {
            Camera.main.GetComponent<MouseCameraControl>().SetFov(85f, 0.1f);

        }
        else
        {
            Debug.LogError("Camera.main null? dans maincharacter.cs");
        }

        // Speed trail particles spawn at about 5 per second on average.
        if (Random.Range(0f, 1f) < Time.deltaTime * 5f)
        {
            GameObject particle = Utils.Instantiate(Resources.Load("Prefabs/Effects/speedTrailParticle"));
            particle.transform.position = transform.position + Random.Range(-4f, 4f) * transform.up + Random.Range(-4f, 4f) * transform.right + Random.Range(3f, 6f) * transform.forward;
            particle.GetComponent<SpeedTrailParticle>().target = transform;
        }
        if (proportionnalTime >= 1.0f)
        {
            // The controller is switched back on before the wall is grabbed.
            controller.enabled = true;
            SetClimbingState(climbObjectivePoint, climbObjectiveNormal, climbObjectiveContact);
        }
    }

    /// <summary>
    /// Air step. Horizontal speed is rebuilt each step from the stick plus the fading slide
    /// impulse, and vertical speed keeps accumulating gravity. Then a wall grab, a landing and a
    /// slide are tested, in that order.
    /// </summary>
    private void Jump(float vertical, float horizontal)
    {
        Vector3 directionFromCamera = GetDirectionFromCamera(vertical, horizontal);
        Vector3 flyDirection = new Vector3(moveDirection.x, 0, moveDirection.z);

        Vector3 impulseReference = moveDirectionImpulse - Vector3.up * moveDirectionImpulse.y;
        // The impulse fades linearly to zero over the first second after the jump began.
        Vector3 impulseDirection = Vector3.Lerp(impulseReference, Vector3.zero, Time.time - timeAtStateStart);
        flyDirection = impulseDirection + directionFromCamera * runSpeed;
        float capMaxVerticalSpeed = 30f;

        // Only when the last move hit a ceiling and nothing else is the vertical speed set to -1;
        // otherwise it is clamped to ±30.
        if (contactFlags == CollisionFlags.Above)
        {
            moveDirection = -1f * Vector3.up;
            Debug.Log("up contact ");

        }
        else
        {
            moveDirection = new Vector3(0f, Mathf.Clamp(moveDirection.y, -capMaxVerticalSpeed, capMaxVerticalSpeed), 0f);
        }
        //we consider jump as default state, if no transition, it continues to be in this mode
        moveDirection += gravityPower * Physics.gravity * Time.deltaTime;
        //jumps toward direction from the starting point of jump

        moveDirection += flyDirection;

        CharacterSmoothOrient(moveDirection);
        CharacterMove(moveDirection * Time.deltaTime);

        //increments the speed while flying
        if (Time.time > timeAtStateStart + 1.0f)
        {
            // After one second in the air, the camera widens and speed trails appear.
            if (Camera.main != null)
            {
                Camera.main.GetComponent<MouseCameraControl>().SetFov(85f, 0.1f);

            }
            else
            {
                Debug.LogError("Camera.main null? dans maincharacter.cs");
            }
            if (Random.Range(0f, 1f) < Time.deltaTime * 5f)
            {
                GameObject particle = Utils.Instantiate(Resources.Load("Prefabs/Effects/speedTrailParticle"));
                particle.transform.position = transform.position + Random.Range(-8f, 0f) * transform.up + Random.Range(-4f, 4f) * transform.right + Random.Range(-4f, 4f) * transform.forward;
                particle.GetComponent<SpeedTrailParticle>().target = transform;
            }
        }

        //while jumping and touching a climbable wall, the player clings to it
        if (ClimbTransition(transform.position, transform.forward, out climbObjectivePoint, out climbObjectiveNormal, out climbObjectiveContact, lastState == State.Climb))
        {
            // A jump that started from a wall passes fromClimb as true, so regrabbing requires
            // moving downward.
            SetClimbingState(climbObjectivePoint, climbObjectiveNormal, climbObjectiveContact);
        }
        //and transitions to RunState where it touches the ground
        else if (RunTransition(transform.position))
        {
            // A fall longer than 1.5 seconds, or faster than 10 downward, ends with the landing
            // pose. With Unity's default gravity and a jump at 5, that speed is reached about 1.5
            // seconds after takeoff.
            if ((Time.time - timeAtStateStart) > 1.5f || moveDirection.y < -10f)
            {
                SetLandingState();
            }
            else
            {
                SetRunState();
            }
        }
        //mais aussi à SlideState si on est dans une colline
        else if (SlideTransition(transform.position))
        {
            SetSlideState();
        }



    }

    /// <summary>
    /// Keeps the player still for 0.8 seconds, then returns to Run; holding Block shows the
    /// crouched landing.
    /// </summary>
    private void Landing()
    {
        timeSinceLanding += Time.deltaTime;
        moveDirection = Vector3.zero;
        animator.SetBool("IsCrouching", MasterManager.input.GetButton("Block"));
        SetRunSmokeRate(localForce.magnitude*0.2f);
        CharacterSmoothOrient(moveDirection);
        CharacterMove(moveDirection * Time.deltaTime);
        if (timeSinceLanding > 0.8f)
        {
            SetRunState();
        }
    }
    /// <summary>
    /// Knockback step. Gravity acts and the player turns along its motion. On contact it switches
    /// to climb, Run or slide; otherwise it switches to Jump once the eject duration is over.
    /// </summary>
    private void Eject()
    {
        moveDirection += gravityPower * Physics.gravity * Time.deltaTime;

        CharacterSmoothOrient(moveDirection);

        CharacterMove(moveDirection * Time.deltaTime);

        // This call does not pass fromClimb, so falling is not required to grab a wall.
        if (ClimbTransition(transform.position, transform.forward, out climbObjectivePoint, out climbObjectiveNormal, out climbObjectiveContact))
        {
            SetClimbingState(climbObjectivePoint, climbObjectiveNormal, climbObjectiveContact);
        }
        else if (RunTransition(transform.position))
        {
            SetRunState();
        }
        //mais aussi à SlideState si on est dans une colline
        else if (SlideTransition(transform.position))
        {
            SetSlideState();
        }
        else if (Time.time > timeAtStateStart + stunnedTime)
        {
            SetJumpState(moveDirection, false);
        }
    }

    /// <summary>
    /// Bo attack step: selects the bo, glides toward the auto-aim position, and sets the bo's
    /// damage and size from the attack number.
    /// </summary>
    private void Slash()
    {
        if (selectedItem != ItemName.Bo)
        {

            HideHeldItem(selectedItem);
            selectedItem = ItemName.Bo;
            ShowHeldItem(selectedItem);
        }

        if (lastUnderFrame.contact)
        {
            moveDirection = Vector3.zero;
        }
        Vector3 directionWithoutY = new Vector3(autoAimDirection.x, 0f, autoAimDirection.z);

        SetRunSmokeRate(autoAimDirection.magnitude);

        directionWithoutY.Normalize();
        Vector3 correctedMoveDirection = CorrectDirection(directionWithoutY);
        Vector3 difWithPosWithoutY = transform.position - autoAimPosition;
        difWithPosWithoutY -= difWithPosWithoutY.y * Vector3.up;

        if (difWithPosWithoutY.magnitude > 0.05f)
        {
            // Speed toward the aim point is twice the horizontal distance: 1.5 away gives 3,
            // slowing as the player closes in, and the glide stops within 0.05.
            moveDirection = difWithPosWithoutY.magnitude * 2f * correctedMoveDirection + moveDirection.y * Vector3.up;
        }
        else
        {
            moveDirection = new Vector3(0f, moveDirection.y, 0f);
        }

        moveDirection += gravityPower * Physics.gravity * Time.deltaTime;

        CharacterSmoothOrient(directionWithoutY);


        CharacterMove(moveDirection * Time.deltaTime);
        // The charged attack (100) uses a 1.3 × 2.5 × 1.3 box, impact 6 and damage 5. Regular
        // swings use 0.9 × 1.2 × 0.9, impact 3 and damage equal to the attack number, so the third
        // hit of a combo deals 3. Trails show while the AttackHitR curve is positive.
        if(animator.GetInteger("AttackNumber") == 100)
        {
            heldItem[(int)ItemName.Bo].GetComponent<BoxCollider>().size = new Vector3(1.3f, 2.5f, 1.3f);
            heldItem[(int)ItemName.Bo].GetComponent<Weapon>().impactPower = 6f;
            heldItem[(int)ItemName.Bo].GetComponent<Weapon>().damage = 5;
            foreach (MeleeWeaponTrail trail in heldItem[(int)ItemName.Bo].GetComponentsInChildren<MeleeWeaponTrail>())
            {
                trail.Emit = (animator.GetFloat("AttackHitR") > 0f);
            }
        }
        else
        {
            heldItem[(int)ItemName.Bo].GetComponent<BoxCollider>().size = new Vector3(0.9f, 1.2f, 0.9f);
            heldItem[(int)ItemName.Bo].GetComponent<Weapon>().impactPower = 3f;
            heldItem[(int)ItemName.Bo].GetComponent<Weapon>().damage = animator.GetInteger("AttackNumber");
            heldItem[(int)ItemName.Bo].GetComponent<MeleeWeaponTrail>().Emit = (animator.GetFloat("AttackHitR") > 0f);
        }




    }

    /// <summary>
    /// Ends a swing. More than 0.5 seconds of falling turns into a jump, a queued swing starts the
    /// next one, and otherwise the player returns to Run.
    /// </summary>
    public void EndSlash()
    {
        if (state == State.Slash)
        {
            Debug.Log(Time.time + " End Attack");
            foreach (MeleeWeaponTrail trail in heldItem[(int)ItemName.Bo].GetComponentsInChildren<MeleeWeaponTrail>())
            {
                trail.Emit = false;
            }
            if (timeInAir > timeInAirBeforeJump && moveDirection.y < 0f)
            {
                SetJumpState(moveDirection, false);
            }
            else if (nextSlash)
            {
                SetSlashState();
            }
            else
            {
                SetRunState();
            }
        }
    }
    /// <summary>
    /// Stunned step: the player stops once grounded and not rising, and otherwise falls; it faces
    /// away from its motion.
    /// </summary>
    private void Stunned()
    {
        if (lastUnderFrame.contact && moveDirection.y <= 0)
        {
            moveDirection = Vector3.zero;
        }
        else
        {
            moveDirection += gravityPower * Physics.gravity * Time.deltaTime;
        }

        CharacterMove(moveDirection * Time.deltaTime);

        CharacterSmoothOrient(-moveDirection);

        // Recovery comes 0.3 seconds after stunnedTime, and only with life left. At exactly 0 life
        // the sleeping pose is shown and the stun does not end here.
        if (Time.time > (stunnedTime + stunnedDelay) && SaveData.hero.life > 0f)
        {
            SetRunState();
        }
        //si vraiment le joueur était KO
        else if (SaveData.hero.life == 0f)
        {
            animator.SetBool("IsSleeping", true);
        }
    }

    /// <summary>
    /// Refilling starts 0.2 seconds after the state began; at 20 per second, half a second restores
    /// 10.
    /// </summary>
    private void RefillClimbForce()
    {
        if (Time.time - timeAtStateStart > timeBeforeForceRefill)
        {
            SaveData.hero.climbForce += climbForceReloadSpeed * Time.deltaTime;
            if (SaveData.hero.climbForce > SaveData.hero.climbForceMax)
            {
                SaveData.hero.climbForce = SaveData.hero.climbForceMax;
            }
        }

    }

    private void RefillSwimForce()
    {
        if (Time.time - timeAtStateStart > timeBeforeForceRefill)
        {
            SaveData.hero.swimForce = Mathf.Clamp(SaveData.hero.swimForce + swimForceReloadSpeed * Time.deltaTime, 0f, SaveData.hero.swimForceMax);
        }
    }

    /// <summary>
    /// Water step. Vertical speed is kept, swim force drains and buoyancy depends on depth; then
    /// the jump, shore and drown checks run.
    /// </summary>
    private void Swim(bool jump, float verticalRaw, float horizontalRaw)
    {
        if (lastUnderFrame.contact)
        {
            moveDirection = Vector3.zero;
        }
        else
        {
            moveDirection = new Vector3(0f, moveDirection.y, 0f);
        }

        // immersion is 0 when the feet are 0.45 below the surface and negative deeper down. Below
        // -2, the player is pushed up at 0.5.
        float immersion = transform.position.y - (swimRefTransform.position.y - 0.45f);
        if (immersion < -2f)
        {
            moveDirection = Vector3.up * 0.5f;
        }

        // Swim force drains by one unit per second while in Play.
        if (GameManager.GetGameState() == GameManager.GameState.Game && GameManager.GetInGameState() == GameManager.InGameState.Play)
        {
            SaveData.hero.swimForce = Mathf.Clamp(SaveData.hero.swimForce - Time.deltaTime, 0f, SaveData.hero.swimForceMax);
        }

        // Without the hat, the drowning effects start once and input is ignored.
        if (!SaveData.hero.items[(int)ItemName.Hat].enabled)
        {
            if (!hasDrown)
            {
                hasDrown = true;
                StartCoroutine(Utils.BackUp());
                Utils.Instantiate("Prefabs/Effects/Particles/bubbles", new Vector3(transform.position.x, swimRefTransform.position.y, transform.position.z), Quaternion.identity);
            }

            inputDirection = Vector3.zero;
            jump = false;

        }

        //on commence à 0 m (pied) on termine à 2.5m de plus (la tete)
        float depthCoeff = 1.33333333333f;
        // After 0.2 seconds, an extra gravity term scaled by 1.333 × immersion, clamped to -1..0,
        // pushes up. It cancels gravity at immersion -0.75, so the player floats with its feet
        // about 1.2 below the surface. Speed is also damped by 7% each step.
        immersion = Mathf.Clamp(immersion, -1f, 0f);


        moveDirection += gravityPower * Physics.gravity * Time.deltaTime;
        if (Time.time > timeAtStateStart + 0.2f)
        {
            moveDirection += gravityPower * Physics.gravity * Time.deltaTime * (depthCoeff * immersion);
            moveDirection *= 0.93f;
        }



        RefillClimbForce();

        bool isSwimming = verticalRaw != 0.0f || horizontalRaw != 0.0f || inputDirection.magnitude > 0.35f;
        animator.SetBool("IsSwimming", isSwimming);

        timeSinceLastSwimSound += Time.deltaTime;
        if (isSwimming && timeSinceLastSwimSound > 0.8f)
        {
            timeSinceLastSwimSound = 0f;
        }

        moveDirection += swimSpeed * inputDirection;

        CharacterSmoothOrient(inputDirection);

        CharacterMove(moveDirection * Time.deltaTime);

        // Jumping out needs the hat (otherwise jump was cleared above), immersion above -0.9, and
        // no fast sinking.
        if (enableJump && jump && immersion > -0.9f && moveDirection.y >= -0.1f)
        {
            SetJumpState(moveDirection, true);
        }

        if (RunTransition(transform.position))
        {
            // Touching ground leads to Run only once the player is less than 0.65 × height below
            // the surface, which is 1.04 for a standing capsule.
            if (transform.position.y > swimRefTransform.position.y - controller.height * 0.65f)
            {
                SetRunState();
            }

        }

        // When swim force runs out, swimming turns into drowning.
        if (SaveData.hero.swimForce <= 0f)
        {
            SetDrownState(swimRefTransform);
        }

    }

    /// <summary>
    /// Drowning step. On the first step Utils.BackUp starts, one life is lost, and bubbles show if
    /// life remains. The body then sinks until it is a full height below the surface and stops
    /// there; nothing here leaves the state.
    /// </summary>
    private void Drown(bool jump)
    {
        if (!hasDrown)
        {
            hasDrown = true;
            StartCoroutine(Utils.BackUp());
            SaveData.hero.life--;
            if (SaveData.hero.life > 0)
            {
                Utils.Instantiate("Prefabs/Effects/Particles/bubbles", new Vector3(transform.position.x, swimRefTransform.position.y, transform.position.z), Quaternion.identity);
            }
        }


        //si au moins 1m à partir du sol au dessus de l'eau
        if (transform.position.y > swimRefTransform.position.y - controller.height)
        {
            moveDirection = new Vector3(0f, moveDirection.y, 0f);
            moveDirection += gravityPower * Physics.gravity * Time.deltaTime;
        }
        else
        {
            moveDirection = Vector3.zero;
        }

        CharacterSmoothOrient(Vector3.zero);

        // The position is set directly, not through the controller, so no collisions are
        // processed.
        transform.position += moveDirection * Time.deltaTime;
        //descend ou éventuellement flotte tel une crêpe

    }

    /// <summary>
    /// Riding step. The turtle carries the player through the parent link, so this step only
    /// handles the flute, refills, the crouch pose, facing, and jumping off.
    /// </summary>
    private void Turtle(bool jump, float verticalRaw, float horizontalRaw)
    {


        if (IsPlayingFlute())
        {
            PlayFlute();

        }
        else
        {
            ClearFlute();
        }

        RefillClimbForce();
        RefillSwimForce();

        animator.SetBool("IsCrouching", MasterManager.input.GetButton("Block"));

        //orientation

        Vector3 directionToFace = inputDirection;
        if (animator.GetInteger("IsAimingNb") != 0 || animator.GetBool("IsFightIdle"))
        {
            directionToFace = GetCurrentTargetPosition() - transform.position;
            directionToFace -= directionToFace.y * Vector3.up;
        }

        CharacterSmoothOrient(directionToFace);

        //if player hits the turtle jumps 
        if (jump)
        {
            // Jumping off uses half of the turtle's move direction as horizontal speed.
            SetJumpState(Utils.GetTopParent(gameObject).GetComponent<TurtleControl>().GetMoveDirection()/2f);
        }
    }


    //global move gestion
    private void Move(float vertical, float horizontal, float verticalRaw, float horizontalRaw, bool jumpDown, bool crouchDown, bool jump, bool crouch)
    {

        // Runs once per physics step, and once from SetPosition. It updates timers and the
        // camera-relative input, calls the routine for the current state, then turns the mesh,
        // checks teleports and updates the water component.
        timeSinceLastSlash += Time.deltaTime;
        timeSinceLastGround += Time.deltaTime;
        inputDirection = GetDirectionFromCamera(vertical, horizontal);
        //on distingue deux types des moves: mobiles au véritable sol ou mobile au sol encore autorisé (transitions)
        //cas RunState, SlideState

        if (state == State.Slide)
        {
            Slide(horizontal, jump);
        }
        else if (state == State.Run)
        {
            Run(verticalRaw, horizontalRaw,jump, crouch);
        }
        else if (state == State.Jump)
        {
            Jump(vertical, horizontal);
        }
        else if (state == State.Eject)
        {
            Eject();
        }
        else if (state == State.Climb)
        {
            Climb2(verticalRaw, horizontalRaw, jumpDown, crouchDown);
        }
        else if (state == State.Graple)
        {
            Grappling();
        }
        else if (state == State.Slash)
        {
            Slash();
        }
        else if (state == State.Stunned)
        {
            Stunned();
        }
        else if (state == State.Swim)
        {
            Swim(jump, verticalRaw, horizontalRaw);
        }
        else if (state == State.Drown)
        {
            Drown(jump);
        }
        else if(state == State.Turtle)
        {
            Turtle(jump, verticalRaw, horizontalRaw);
        }
        else if(state == State.Landing)
        {
            Landing();
        }
        //orientation of meshe in the direction of the running move
        if (state != State.Climb)
        {
            // Outside climbing, the mesh turns 5% per step toward the root's facing, so it lags
            // behind turns.
            Quaternion heroTargetRotation = Quaternion.LookRotation(transform.forward);
            //target rotation slowed down for camera to take advantage in front
            meshTransform.rotation = Quaternion.Slerp(meshTransform.rotation, heroTargetRotation, 0.05f);
        }
        TeleportUtils.CheckTeleport();

        waterContact.SetParams(state == State.Run, state == State.Jump, moveDirection, inputDirection.magnitude);
    }

    /// <summary>
    /// Runs the action that OnTriggerStay offered, when Fire1 is pressed; the primary item's hold
    /// timer is reset first.
    /// </summary>
    private void ContextualAction()
    {
        Debug.Log("Contextual Action!");
        timeSinceDown[(int)SaveData.controls.primary] = 0f;
        //cas save
        if (action == Action.Save)
        {
            Debug.Log("Run Save Menu");
            
            if (!SaveData.story.ContainsKey("firstSaveDone"))
            {
                SaveData.story.Add("firstSaveDone", "Done");
            }
            mainCamera.GetComponent<MouseCameraControl>().TakeScreenshot();
            MenuManager.Get().RunSaveMenu();
        }

        if (action == Action.Speak)
        {
            // The NPC component is read from the trigger's parent object.
            NPC npc = actionObject.transform.parent.gameObject.GetComponent<NPC>();
            npc.Speak();
            npc.SpeakToPlayer();
            speaking = true;
            speakingGoal = npc.transform.position;
        }

        if (action == Action.Look)
        {
            Text text = actionObject.transform.parent.gameObject.GetComponent<Text>();
            text.Look();
            speaking = true;
            speakingGoal = text.transform.position;
        }


        if (action == Action.OpenDoor)
        {
            Door door = actionObject.GetComponent<Door>();
            // A door with inputs cannot be opened by hand; a dialog plays instead.
            if (door.HasInputs())
            {
                MasterManager.Get().GetComponent<DialogPlayer>().Play("closedDoor");
            }
            else
            {
                door.Switch();
            }
        }

        if (action == Action.OpenSwitch)
        {
            Switch switchObject = actionObject.GetComponent<Switch>();
            // A switch works only when it is powered and either has no key or has its key in the
            // inventory.
            if (!switchObject.IsPowered())
            {
                MasterManager.Get().GetComponent<DialogPlayer>().Play("offSwitch");
            }
            else if (switchObject.key == string.Empty || SaveData.inventory.ContainsKey(switchObject.key))
            {
                switchObject.Switch();
            }
            else
            {
                MasterManager.Get().GetComponent<DialogPlayer>().Play("keySwitch");
            }
        }

        //interactable indexe
        if (action == Action.ActivateEnergySource)
        {
            actionObject.GetComponent<EnergySource>().Action();
        }

        if (action == Action.OpenChest)
        {
            Chest chestObject = actionObject.transform.parent.gameObject.GetComponent<Chest>();
            // Only chests without a key are opened here.
            if (chestObject.key == string.Empty)
            {
                chestObject.Open();
            }

        }

        if (action == Action.Turtle)
        {
            SetTurtleState(swimRefTransform);
        }


        if (action == Action.LoadLevel)
        {
            LevelLoader levelLoader = actionObject.GetComponent<LevelLoader>();
            StoryManager.Get().LoadLevel(levelLoader.levelName, levelLoader.id);
        }
    }

    /// <summary>
    /// Aiming is allowed when standing still in Run, when riding the turtle, or after 0.7 seconds
    /// of a jump.
    /// </summary>
    private bool IsAimingEnabled()
    {
        return (state == State.Run && !animator.GetBool("IsRunning")) || state == MainCharacterControl.State.Turtle || (state == MainCharacterControl.State.Jump && (Time.time - timeAtStateStart) > 0.7f);
    }

    //renvoie si le player vise déjà par l'un des boutons correspondants aux outils
    public bool IsAiming()
    {
        // Also reports aiming while Fire2 or Fire3 is held for an assigned item, before the aim
        // animation has started.
        bool isAimingKeyDownButNotItem = (fire2DownDuringPlay && MasterManager.input.GetButton("Fire2") && SaveData.controls.secondary != ItemName.None) || (fire3DownDuringPlay && MasterManager.input.GetButton("Fire3") && SaveData.controls.tertiary != ItemName.None);
        return (animator.GetInteger("IsAimingNb") != 0) || isAimingKeyDownButNotItem;
    }

    /// <summary>
    /// Runs on each step while the flute is played. It spawns echoes and trails, keeps a music zone
    /// around the player, and applies the effect of the selected song.
    /// </summary>
    private void PlayFlute()
    {
        if (lastMusicTime + musicDelay < Time.time)
        {

            GameObject musicEcho;
            musicEcho = Utils.Instantiate("Prefabs/Utils/musicEcho", transform.position + controller.height * Vector3.up * 0.8f, Quaternion.identity);
            musicEcho.GetComponent<MusicEcho>().type = SaveData.controls.music.ToString();


            Utils.Instantiate("Prefabs/Effects/musicTrail", transform.position + controller.height * Vector3.up * 0.8f, Random.rotationUniform);
            lastMusicTime = Time.time;
        }

        //instanciate
        if (currentFluteMusicZone != null && (currentFluteMusicZone.GetComponent<MusicZone>().music == null || currentFluteMusicZone.GetComponent<MusicZone>().music.name == "music" + SaveData.controls.music))
        {
            //do nothing

           
        }
        else {
            // The music zone is replaced when it is missing or plays a clip other than the
            // selected song's; a zone with no clip is kept.
            if (currentFluteMusicZone != null)
                Object.DestroyImmediate(currentFluteMusicZone);
            currentFluteMusicZone = Utils.Instantiate("Prefabs/Utils/musicZone", transform.position, Quaternion.identity);
            currentFluteMusicZone.transform.localScale = Vector3.one * 10f;
            MusicZone musicZoneControl = currentFluteMusicZone.GetComponent<MusicZone>();
            Debug.Log("selected Music : " + SaveData.controls.music);
            musicZoneControl.music = (AudioClip)Resources.Load("Musics/Flute/music" + SaveData.controls.music);
            musicZoneControl.priority = 10;
        }

        //reinit
        currentFluteMusicZone.transform.position = transform.position;

        
            // The DayNight song advances the normalized time of day by 0.1 per second; the other
            // songs act on nearby objects every 60th frame.
            if (SaveData.controls.music == MusicName.DayNight)
            {
                DayManager.Get().normalizedTime += Time.deltaTime * 0.1f;
            }
            else if (Time.frameCount % 60 == 0)
            {

                // Within 10, the Grow song toggles growing trees and the Sleep song puts wandering
                // guards to sleep.
                Collider[] colliders = Physics.OverlapSphere(transform.position, 10f, Utils.playerFluteMask);

                foreach (Collider col in colliders)
                {
                    if (SaveData.controls.music == MusicName.Grow && col.name.Contains("growingTree"))
                    {
                        col.GetComponent<GrowingPlant>().Switch();
                    }
                    else if (SaveData.controls.music == MusicName.Sleep)
                    {
                        GameObject guardObject;
                        if ((guardObject = Utils.GetGuard(col.gameObject)) != null)
                        {
                            Ia guard = guardObject.GetComponent<Ia>();
                            if (guard.GetState() == Ia.State.Wonder)
                            {
                                guard.SetSleepState(Vector3.zero);
                            }

                        }

                    }
                }
            }
        

    }
    /// <summary>
    /// Destroys the flute's music zone immediately.
    /// </summary>
    private void ClearFlute()
    {
        if (currentFluteMusicZone != null)
        {
            Object.DestroyImmediate(currentFluteMusicZone);
        }
    }

    private bool IsPlayingFlute()
    {
        return animator.GetInteger("IsAimingNb") == (int)ItemName.Flute;
    }

    /// <summary>
    /// Runs on each step that an item's button is held. It advances the hold timer, drives the bo
    /// charge, and keeps the aimed item shown or hides it.
    /// </summary>
    private void ActionYes(ItemName i)
    {
        bool mandatoryCrouch = IsCrouchMandatory(transform.position);

        if (mandatoryCrouch)
        {
            return;
        }

        if (!SaveData.hero.items[(int)i].enabled)
        {
            return;
        }
        lastTimeSinceDown[(int)i] = timeSinceDown[(int)i];

        // The hold timer only advances in Run, Turtle and Jump; any other state resets it.
        if (state == State.Run || state == State.Turtle || state == State.Jump)
        {
            timeSinceDown[(int)i] += Time.deltaTime;
        }
        else
        {
            timeSinceDown[(int)i] = 0f;
        }

        if(i == ItemName.Bo)
        {

            timeSinceLastSlash = 0f;
            // Holding the bo for more than 0.2 seconds while standing in Run starts the charge
            // animation once, at a normalized time of hold divided by charge, or its idle loop
            // past 85%. AttackNumber 99 marks that the charge has started.
            if((timeSinceDown[(int)i] > 0.2f && state == State.Run && !animator.GetBool("IsRunning") && animator.GetInteger("AttackNumber") != 99))
            {
                float progressCharge = timeSinceDown[(int)i] / SaveData.hero.items[(int)i].charge;
                if(progressCharge < 0.85f) {
                    animator.CrossFade("attackCharge", 0.1f, 3, progressCharge);
                }
                else
                {
                    animator.CrossFade("attackChargeIdle", 0.1f, 3, 0f);
                }
                animator.SetInteger("AttackNumber", 99);
            }
            else if (animator.GetBool("IsRunning"))
            {
                animator.SetInteger("AttackNumber", 0);
            }
            //the weapon is charged
            if (timeSinceDown[(int)i] > SaveData.hero.items[(int)i].charge)
            {
                //play this if it wasn't the case before
                if (lastTimeSinceDown[(int)i] <= SaveData.hero.items[(int)i].charge)
                {
                    // The radiance appears once, on the step the hold first passes the charge
                    // time, detected by comparing with lastTimeSinceDown.
                    GameObject particle = Utils.Instantiate("Prefabs/Effects/Particles/radianceParticles", heldItem[(int)ItemName.Bo].transform.position, Quaternion.identity);
                    particle.transform.parent = heldItem[(int)ItemName.Bo].transform;
                }
            }
            else{
                foreach (ParticleSystem ps in heldItem[(int)ItemName.Bo].GetComponentsInChildren<ParticleSystem>())
                {
                    ps.enableEmission = false;
                }
            }

            

        }
        //tout item sauf la flûte
        if ((int)i > (int)ItemName.None && i != ItemName.Flute)
        {
            //comportement expecté pour viser
            if(i != ItemName.Bo)
            {
                Aim(i);
            }
            // After 0.1 seconds of holding with ammo not 0, the item is selected and shown, and
            // ranged items also show the reticle. Otherwise aiming ends.
            if (IsAimingEnabled() && timeSinceDown[(int)i] > 0.1f && SaveData.hero.items[(int)i].ammo != 0)
            {
                if (i != ItemName.Bo && state != MainCharacterControl.State.Jump)
                {
                    animator.SetInteger("IsAimingNb", (int)i);
                }
                else
                {
                    animator.SetInteger("IsAimingNb", 0);
                }
                selectedItem = i;
                HideAllHeldItemsExcept((int)i);
                ShowHeldItem(i);
                if(i != ItemName.Bo && i != ItemName.Flute)
                {
                    showTarget = true;
                }
                if (i == ItemName.Flute)
                {
                    EnableNotes();
                }
            }
            else
            {
                animator.SetInteger("IsAimingNb", 0);
                if(i != ItemName.Bo)
                {
                    HideHeldItem(i);
                    selectedItem = ItemName.None;
                }
                showTarget = false;
                DisableNotes();
            }
            
        }
    }

    /// <summary>
    /// Runs when an item's button is not held. It resets the item's timer, stops the bo's
    /// particles, and puts the item away if it was selected and its index is above the bo's.
    /// </summary>
    public void ActionNo(ItemName i)
    {
        timeSinceDown[(int)i] = 0f;

        //the bo is a special weapon which can fire a projectile
        if(i == ItemName.Bo)
        {
            foreach (ParticleSystem ps in heldItem[(int)ItemName.Bo].GetComponentsInChildren<ParticleSystem>())
            {
                ps.enableEmission = false;
            }
        }

        //if not the bo
        if (i == selectedItem && (int)i > (int)ItemName.Bo)
        {
            animator.SetInteger("IsAimingNb", 0);
            HideHeldItem(i);
            selectedItem = ItemName.None;
            showTarget = false;
            weapon2target = Vector3.zero;
            DisableNotes();
        }
    }

    /// <summary>
    /// Runs on the press. It resets the hold timer and, for the flute, toggles playing, but only in
    /// Run or Turtle.
    /// </summary>
    private void ActionDown(ItemName i)
    {
        bool mandatoryCrouch = IsCrouchMandatory(transform.position);

        if (mandatoryCrouch)
        {
            return;
        }

        timeSinceDown[(int)i] = 0f;
        Debug.Log("Down " + i);
        //visée flute
        if (i == ItemName.Flute)
        {
            if ((state == State.Run || state == MainCharacterControl.State.Turtle))
            {
                //vise la flûte
                if (!IsPlayingFlute())
                {
                    animator.SetInteger("IsAimingNb", (int)i);
                    selectedItem = i;
                    HideAllHeldItemsExcept((int)i);
                    ShowHeldItem(i);
                    showTarget = false;
                    EnableNotes();
                }
                //cesse la visée de la flûte
                else if (i == selectedItem && (int)i > (int)ItemName.Bo)
                {
                    animator.SetInteger("IsAimingNb", 0);
                    HideHeldItem(i);
                    selectedItem = ItemName.None;
                    showTarget = false;
                    weapon2target = Vector3.zero;
                    DisableNotes();
                }
            }
        }
    }

    /// <summary>
    /// Runs on release. The bo swings, performs the charged attack, or queues a combo hit; ranged
    /// items fire; the grapple launches.
    /// </summary>
    private void ActionUp(ItemName i)
    {
        bool mandatoryCrouch = IsCrouchMandatory(transform.position);

        if (mandatoryCrouch)
        {
            return;
        }
        if (!SaveData.hero.items[(int)i].enabled)
        {
            return;
        }
        if (i == ItemName.Bo)
        {
            

            Debug.Log(Time.time + "actionUp & Bo " + timeSinceDown[(int)i]);
            //attaque normale ou qui suit une deuxième attaque
            if (state == State.Run && timeSinceDown[(int)i] > SaveData.hero.items[(int)i].charge)
            {
                // Releasing after the full charge time while in Run gives the charged attack.
                SetMegaAttackState();
            }
            else if (state == State.Run)
            {
                SetSlashState();
            }
            //attaque bis
            else if (state == State.Slash && animator.GetFloat("AttackNext") > 0f)
            {
                // During a swing, a release while AttackNext is positive queues the next hit.
                SetNextSlash();
            }
            timeSinceDown[(int)i] = 0f;
        }
        else
        {
            if (!IsAimingEnabled())
            {
                return;
            }
            if (i == ItemName.Arrow || i == ItemName.Stones || i == ItemName.Bomb ||
                i == ItemName.RegenFruit || i == ItemName.MagneticArrow)
            {
                // A projectile fires when ammo is not 0, the hold is past the charge time and the
                // aim direction is valid. It starts at the muzzle with speed v0 along the aim and
                // the item's range, and one ammo is spent.
                if (SaveData.hero.items[(int)i].ammo != 0 && timeSinceDown[(int)i] > SaveData.hero.items[(int)i].charge && weapon2target != Vector3.zero)
                {
                    GameObject projectile;
                    projectile = Utils.Instantiate(SaveData.hero.items[(int)i].prefab, weapon, Quaternion.identity);
                    TeleportUtils.AddToTeleportList(projectile);
                    projectile.transform.LookAt(weapon + weapon2target);
                    Debug.Log("w2t " + weapon2target);
                    projectile.GetComponent<Projectile>().v0 = weapon2target * SaveData.hero.items[(int)i].v0;
                    projectile.GetComponent<Projectile>().origin = gameObject;
                    projectile.GetComponent<Projectile>().range = SaveData.hero.items[(int)i].range;
                    SaveData.hero.items[(int)i].ammo--;
                    timeSinceDown[(int)i] = 0f;
                }
            }
            else if (i == ItemName.Grapple && weapon2target != Vector3.zero && weaponDistance < SaveData.hero.items[(int)i].range && weaponDistance > 0f && timeSinceDown[(int)i] > SaveData.hero.items[(int)i].charge)
            {
                // The grapple needs a valid aim, a distance within range and above 0 (meaning not
                // blocked), and a full charge.
                SetGrapleState(targetPoint, targetNormal, targetContact);
                timeSinceDown[(int)i] = 0f;
            }
        }
    }
    #endregion

    /// <summary>
    /// True if any of the listed items is owned; the weapon menu opens only then.
    /// </summary>
    private bool HeroHasItem()
    {
        return SaveData.hero.items[(int)ItemName.Shovel].enabled  || SaveData.hero.items[(int)ItemName.Arrow].enabled || 
            SaveData.hero.items[(int)ItemName.Stones].enabled || SaveData.hero.items[(int)ItemName.RegenFruit].enabled 
            || SaveData.hero.items[(int)ItemName.Bomb].enabled || SaveData.hero.items[(int)ItemName.MagneticArrow].enabled 
            || SaveData.hero.items[(int)ItemName.Flute].enabled || SaveData.hero.items[(int)ItemName.Grapple].enabled;
    }

    // Update is called once per frame
    void Update()
    {
        // At exactly 1 life the camera blurs; at 0 life, time slows toward 0.25 at a rate of 4 per
        // second.
        if (SaveData.hero.life == 1f)
        {
            Utils.GetMainCamera().GetComponent<MouseCameraControl>().SetBlur(2f);
        }
        if (SaveData.hero.life == 0f)
        {
            Utils.TimeScale(Mathf.Lerp(Time.timeScale, 0.25f, Time.deltaTime * 4f));
        }

        //comportements disponibles en fonction de la GameState et du InGameState
        if (GameManager.GetGameState() != GameManager.GameState.Game
        ||
        GameManager.GetInGameState() != GameManager.InGameState.Play
		|| MasterManager.playerPause())
        {
            // Outside Play or while paused, all press flags are cleared, so a held button must be
            // pressed again.
            fire1DownDuringPlay = false;
            fire2DownDuringPlay = false;
            fire3DownDuringPlay = false;
            jumpDownDuringPlay = false;
            crouchDownDuringPlay = false;
        }

        if (GameManager.GetGameState() != GameManager.GameState.Game)
        {
            return;
        }

        // Cutscenes, dialogs and fades block all input handling.
        if(MasterManager.cutSceneManager.IsPlaying() || MasterManager.dialogPlayer.IsPlaying() || FadeScreenManager.Get().GetFactor() < 1f)
        {
            return;
        }

        // The weapon menu button opens the flute menu while the flute is playing and the weapon
        // menu otherwise, and it closes either one.
        if (MasterManager.input.GetButtonDown("Weapon Menu") && HeroHasItem())
        {
            //mets en pause status et menu d'armes
            if (GameManager.GetInGameState() == GameManager.InGameState.Play)
            {
                if (IsPlayingFlute())
                {
                    GameManager.SetFluteMenuInGameState();
                }
                else
                {
                    GameManager.SetWeaponMenuInGameState();
                }
            }
            else if (GameManager.GetInGameState() == GameManager.InGameState.WeaponMenu || GameManager.GetInGameState() == GameManager.InGameState.FluteMenu)
            {
                GameManager.SetPlayInGameState();
            }
        }
        if (MasterManager.input.GetButtonDown("Inventory") && SaveData.story.ContainsKey("linkFound"))
        {
            Debug.Log("TAB & linkFound");
            if (GameManager.GetInGameState() == GameManager.InGameState.Play)
            {
                GameManager.SetLinkMenuInGameState();
            }
            else if (GameManager.GetInGameState() == GameManager.InGameState.LinkMenu)
            {
                GameManager.SetPlayInGameState();
            }
        }
        if (Input.GetKeyDown(KeyCode.Escape) && SaveData.story.ContainsKey("linkFound") && GameManager.GetInGameState() == GameManager.InGameState.LinkMenu)
            {
                GameManager.SetPlayInGameState();
            }

        if (GameManager.GetInGameState() != GameManager.InGameState.Play)
        {
            return;
        }
        // Input is ignored for the first 0.1 seconds after returning to Play.
        if(GameManager.timeSincePlay < 0.1f)
        {
            return;
        }

        // Jump and Block presses are recorded before the enableAct check, so movement still
        // receives them.
        if (MasterManager.input.GetButtonDown("Jump"))
        {
            jumpDownDuringPlay = true;
            jumpDown = true; 
        }
        if (MasterManager.input.GetButtonDown("Block"))
        {
            crouchDownDuringPlay = true;
            crouchDown = true;
        }

        if (!enableAct)
        {
            return;
        }


        //remaps the three possible item actions
        if (MasterManager.input.GetButtonDown("Fire1"))
        {
            fire1DownDuringPlay = true;
        }
        if (MasterManager.input.GetButtonDown("Fire2"))
        {
            fire2DownDuringPlay = true;
        }
        if (MasterManager.input.GetButtonDown("Fire3"))
        {
            fire3DownDuringPlay = true;
        }

        // At zero life the title menu level is loaded.
        if(SaveData.hero.life <= 0f)
        {
            SaveData.hero.life = 0f;
            StoryManager.Get().LoadLevel("titleMenu");
        }

        //turtle is still active even if this attacks are disabled
        if(state == State.Swim && SaveData.hero.items[(int)ItemName.Turtle].enabled && TurtleControl.IsSpawnable(transform.position) && !isInNoTurtleZone)
        {
            // When swimming with the turtle owned, where a turtle can spawn and outside no-turtle
            // zones, the turtle action is offered.
            action = Action.Turtle;
        }

        //botton depending on pressed

        if (fire2DownDuringPlay && MasterManager.input.GetButtonDown("Fire2") && SaveData.controls.secondary != ItemName.None)
        {
            // The order sets the priority: a Fire2 press resets the secondary item and toggles it
            // if it is the flute; a playing flute blocks everything else; then a held Fire2, then
            // a held Fire3; and only then the primary button for contextual actions or the bo.
            ActionNo(ItemName.Bo);

            if (SaveData.controls.tertiary != SaveData.controls.secondary)
            {
                ActionNo(SaveData.controls.tertiary);
            }
            ActionDown(SaveData.controls.secondary);
        }//if playing flute no other action
        else if (IsPlayingFlute())
        {
            return;
        }
        else if (fire2DownDuringPlay && MasterManager.input.GetButton("Fire2") && SaveData.controls.secondary != ItemName.None)
        {

            ActionNo(ItemName.Bo);
            if (SaveData.controls.tertiary != SaveData.controls.secondary)
            {
                ActionNo(SaveData.controls.tertiary);
            }
            ActionYes(SaveData.controls.secondary);
            // While aiming with Fire2 or Fire3, releasing Fire1 fires the aimed item.
            if (fire1DownDuringPlay && MasterManager.input.GetButtonUp("Fire1"))
            {
                ActionUp(SaveData.controls.secondary);
            }
        }
        else if (fire3DownDuringPlay && MasterManager.input.GetButton("Fire3") && SaveData.controls.tertiary != ItemName.None)
        {
            ActionNo(ItemName.Bo);
            if (SaveData.controls.tertiary != SaveData.controls.secondary)
            {
                ActionNo(SaveData.controls.secondary);
            }
            ActionYes(SaveData.controls.tertiary);
            if (fire1DownDuringPlay && MasterManager.input.GetButtonUp("Fire1"))
            {
                ActionUp(SaveData.controls.tertiary);
            }
        }
        else
        {
            ActionNo(SaveData.controls.secondary);
            ActionNo(SaveData.controls.tertiary);

            //contextual action
            if (fire1DownDuringPlay && MasterManager.input.GetButtonDown("Fire1") && action != Action.None)
            {
                // A Fire1 press with an action available runs that action and clears the press
                // flag, so the same press does not also swing the bo.
                fire1DownDuringPlay = false;
                ContextualAction();
            }
            else if (fire1DownDuringPlay && MasterManager.input.GetButtonDown("Fire1"))
            {
                ActionDown(ItemName.Bo);
            }
            if (fire1DownDuringPlay && MasterManager.input.GetButtonUp("Fire1"))
            {
                ActionUp(ItemName.Bo);
            }

            // Holding Fire1 charges the bo only when no action is offered.
            if (fire1DownDuringPlay && MasterManager.input.GetButton("Fire1") && action == Action.None)
            {
                ActionYes(ItemName.Bo);
            }
            else
            {
                ActionNo(ItemName.Bo);
            }


        }





    }

    /// <summary>
    /// Records the player's pose both in world terms and relative to the platform, so FixedUpdate
    /// can tell how far the platform moved the player since then.
    /// </summary>
    private void UpdatePlatformParameters()
    {
        activeGlobalPlatformPoint = transform.position;
        activeLocalPlatformPoint = activePlatform.InverseTransformPoint(transform.position);
        activeGlobalPlatformRotation = transform.rotation;
        activeLocalPlatformRotation = Quaternion.Inverse(activePlatform.rotation) * transform.rotation;
    }
    //appel au rythme du moteur physique
    void FixedUpdate()
    {
        //debug
        if (!controlManager)
        {
            // controlManager is looked up again on each step while it is missing.
            Debug.Log("Alaaarm pas de controlManager!");
            controlManager = ControlManager.Get();
        }

        // First the player is carried by the platform's motion since the last record. The
        // platform's rotation is reduced to its turn about the player's up axis, so only yaw is
        // applied.
        if (activePlatform)
        {
            //on déplace le character avec la plateforme
            Vector3 newGlobalPlatformPoint = activePlatform.TransformPoint(activeLocalPlatformPoint);
            Vector3 moveDistance = newGlobalPlatformPoint - activeGlobalPlatformPoint;
            if (moveDistance != Vector3.zero && controller.enabled)
                controller.Move(moveDistance);

            //on fait varier la rotation du character également avec celle de la plateforme
            Quaternion newGlobalPlatformRotation = activePlatform.rotation * activeLocalPlatformRotation;
            Quaternion platformRotation = newGlobalPlatformRotation * Quaternion.Inverse(activeGlobalPlatformRotation);
            platformRotation = Quaternion.FromToRotation(platformRotation * transform.up, transform.up) * platformRotation;
            transform.rotation = platformRotation * transform.rotation;
        }

        // In CutsceneFullControl only the camera is updated.
        if (state == State.CutsceneFullControl)
        {
            mainCamera.GetComponent<MouseCameraControl>().UpdateCamera();
            return;
        }

        //si en menu ou en dialogue pas d'action particulière

        if ((GameManager.GetGameState() != GameManager.GameState.Game) || MasterManager.dialogPlayer.IsPlaying() || MasterManager.cutSceneManager.IsPlaying())
        {
            // Without player control, Move still runs with zero input, so gravity and state timers
            // keep going.
            Move(0, 0,0, 0, false, false, false, false);
        }
        else if (GameManager.GetInGameState() != GameManager.InGameState.Play || controlManager == null)
        {
            Move(0, 0, 0, 0, false, false, false, false);
        }
        else if (enableMove)
        {
            //vertical controle la direction d'avance et horizontal le changement de direction
            Move(MasterManager.input.GetAxis("Vertical"), MasterManager.input.GetAxis("Horizontal"), MasterManager.input.GetAxisRaw("Vertical"), MasterManager.input.GetAxisRaw("Horizontal"),
            jumpDown && jumpDownDuringPlay, crouchDown && crouchDownDuringPlay, MasterManager.input.GetButton("Jump"), MasterManager.input.GetButton("Block"));
        }
        else
        {
            Move(0, 0,0, 0, false, false, false, false);
        }
        // The press edges are consumed after each step.
        jumpDown = false;
        crouchDown = false;


        // The platform pose is recorded after the move, to compare against on the next step.
        if (activePlatform != null)
        {
            UpdatePlatformParameters();
        }

        // The auto-aim target is recomputed after moving, before the camera and the transparency
        // are updated.
        autoAimTarget = FindAutoTarget(MasterManager.input.GetAxis("Vertical"), MasterManager.input.GetAxis("Horizontal"));
        mainCamera.GetComponent<MouseCameraControl>().UpdateCamera();
        Refresh3DGUI();
    }

    private void CheckSpecialFloors(GameObject g)
    {
        // Standing on an object whose name contains "sinkingBlock" starts it sinking.
        if (g.name.Contains("sinkingBlock"))
        {
            g.GetComponent<SinkingBlock>().SetSink();
        }
    }

    //callback appelé lors d'une collision avec le character
    void OnControllerColliderHit(ControllerColliderHit hit)
    {
        //met à jour les normales des différentes composantes
        contactHits.Add(hit);
        // Called for each collision during controller.Move. Each hit is measured again with a 0.2
        // ray through the hit point, reversed for sphere colliders, and dropped if the ray misses;
        // the ray's normal is then used.
        lastContactHit = hit;

        Frame frame = new Frame();
        RaycastHit castHit;


        Vector3 newRaycastDirection = hit.normal;

        if(hit.collider is SphereCollider)
        {
            
            newRaycastDirection = -hit.normal;
        }

        // This ray has no layer mask.
        bool sphereHitValid = Physics.Raycast(hit.point + 0.1f * newRaycastDirection, -newRaycastDirection, out castHit, 0.2f);
        if (sphereHitValid)
        {
            newRaycastDirection = castHit.normal;
        }
        else
        {
            return;
        }

        ComputeContactFrame(castHit.point, newRaycastDirection, out frame);

        contactFrames.Add(frame);
        lastContactFrame = frame;
        nbContacts++;

        //set la normale au sol à cette comopsante s'il existe et identifie la platform associé comme plateforme actuelle
        if (IsWalkable(castHit.normal))
        {
            // A walkable contact lower than one radius above the feet counts as ground: it becomes
            // the active platform and its pose is recorded.
            if (castHit.point.y <= transform.position.y + controller.radius)
            {
                lastGroundFrame = frame;
                lastGroundCollider = castHit.collider; 
                activePlatform = lastGroundCollider.transform;
                UpdatePlatformParameters();
                CheckSpecialFloors(hit.gameObject);
            }
        }
        else if (IsClimbable(castHit.normal))
        {
            // Climbable contacts at any height become the wall frame.
            lastWallFrame = frame;
            lastWallCollider = castHit.collider;
        }


        // Any contact low enough counts as under the feet, whether it is walkable or not.
        if (castHit.point.y <= transform.position.y + controller.radius)
        {
            lastUnderFrame = frame;
            lastUnderCollider = castHit.collider;

            if (lastUnderCollider.name.Contains("lavaZone")) 
            {
                // The frame count is passed as the hit id, so every step is a new hit, and only
                // Damage's 1.5 second cooldown spaces out the damage.
                Damage(1, transform.forward, Time.frameCount, "lavaZone");
            }
        }

        // Touching a collider with "damage" in its name hurts and pushes the player backward.
        if (castHit.collider.name.Contains("damage"))
        {
            Damage(1, -3f * transform.forward, Time.frameCount, "damageZone");
        }
    }

    void OnCollisionEnter(Collision c)
    {
        if(Utils.GetGuard(c.gameObject))
        {
            Debug.Log("Contact guard");
        }
        Debug.Log("Player Contact with " + Utils.GetFullName(c.gameObject));
    }

    //called when player stays inside a trigger, for one frame and endlessly
    void OnTriggerStay(Collider other)
    {
        //prise en compte des actions possibles
        if (GameManager.GetGameState() != GameManager.GameState.Game || !enableAct)
            action = Action.None;
        else if (state != MainCharacterControl.State.Run && state != MainCharacterControl.State.Climb)
            action = Action.None;
        //if player touches savePoint object, player could open the save panel, click and accept, the player passes in game state
        else if (other.CompareTag("SavePoint"))
        {
            // Actions are only offered in Game, with enableAct set, in Run or Climb. For each
            // trigger touched, the first matching tag in this chain wins, and a later trigger in
            // the same step can replace it.
            action = Action.Save;
            actionObject = other.gameObject;
        }
        //npc peut être 
        else if (other.CompareTag("NPC") && other.transform.parent.GetComponent<NPC>().IsSpeakable())
        {
            action = Action.Speak;
            actionObject = other.gameObject;
        }
        else if (other.CompareTag("Door") && action != Action.OpenSwitch && !other.gameObject.GetComponent<Door>().IsOpened())
        {
            // A closed door is offered unless a switch was already offered this step.
            action = Action.OpenDoor;
            actionObject = other.gameObject;
        }
        //écart de behaviour avec le openDoor, le switch doit être activé quelque soit les sides du collider avec lequel on touche
        else if (other.CompareTag("Switch"))
        {
            Switch switchObject = other.gameObject.GetComponent<Switch>();
            if (switchObject.IsActionnable())
            {
                action = Action.OpenSwitch;
                actionObject = other.gameObject;
            }

        }
        else if (other.CompareTag("EnergySource"))
        {
            EnergySource energySourceObject = other.gameObject.GetComponent<EnergySource>();
            if (energySourceObject.IsActionnable())
            {
                action = Action.ActivateEnergySource;
                actionObject = other.gameObject;
            }
        }
        else if (other.CompareTag("Chest") && !other.transform.parent.GetComponent<Chest>().IsOpened())
        {
            action = Action.OpenChest;
            actionObject = other.gameObject;
        }
        else if (other.CompareTag("Lookable"))
        {
            action = Action.Look;
            actionObject = other.gameObject;
        }
        else if(other.CompareTag("LevelLoader"))
        {
            LevelLoader ll = other.GetComponent<LevelLoader>();
            if(ll.directLoad)
            {
                // Direct loaders change the level as soon as they are touched, without a button
                // press.
                StoryManager.Get().LoadLevel(ll.levelName, ll.id);
            }
            else
            {
                action = Action.LoadLevel;
                actionObject = other.gameObject;
            }
        }
        if(other.CompareTag("Water"))
        {
            // The player starts swimming once more than 1.28 below the y of the water's transform,
            // unless already swimming or riding.
            if(transform.position.y < other.transform.position.y - 1.2800001f && state != State.Swim && state!=State.Turtle)
            {
                swimRefTransform = other.transform;
                SetSwimState(other.transform);
            }
        }

        //wind flow case
        if(other.name.Contains("windFlow"))
        {
            Flow f = other.GetComponentInParent<Flow>();
            // Each touched flow adds its forward direction times maxVelocity; vertical flows also
            // cancel gravity for that step.
            globalForce += other.transform.forward * f.maxVelocity;
            if (f.verticalFlow)
            {
                gravityPowerGoal = 0f;
            }
        }

        if (other.name.Contains("unsafeZone"))
        {

            // Zone flags only stay set during steps in which the trigger is touched, because
            // CharacterMove clears them.
            isInUnsafeZone = true;
        }

        if (other.name.Contains("noTurtleZone"))
        {
            isInNoTurtleZone = true;
        }
    }

    //quand le player est visible ou non
    private void SetGlobalAlpha(float alpha)
    {
        SetGlobalAlpha(alpha, false);
    }

    public void UpdateGlobalAlpha()
    {
        // Reapplies the last alpha with forceUpdate set, so shaders are set again even without
        // crossing 0.99.
        SetGlobalAlpha(lastAlpha, true);
    }

    private void SetGlobalAlpha(float alpha, bool forceUpdate)
    {
        // Shaders are swapped only when alpha crosses 0.99 or on forced updates, while colors are
        // set on every call. Going from 1 to 0.7 swaps to transparent shaders; a later 0.6 only
        // changes alpha.
        bool setNotTrans = (alpha > 0.99f && (lastAlpha <= 0.99f || forceUpdate)) || ((alpha <= 0.99f && (lastAlpha > 0.99f || forceUpdate)));
        if (alpha > 0.99f)
        {
            foreach (MeshRenderer r in renderers)
            {
                foreach (Material m in r.materials)
                {
                    // Materials named "magneticSpear (Instance)" keep their shader and color.
                    if (setNotTrans && m.name != "magneticSpear (Instance)")
                    {
                        m.shader = Shader.Find("Diffuse");
                    }
                    if(m.HasProperty("_Color") && m.name != "magneticSpear (Instance)")
                    {
                        Color c = m.color;
                        m.color = new Color(c.r, c.g, c.b, 1f);
                    }
                }
            }

            foreach (SkinnedMeshRenderer r in skinnedMeshRenderers)
            {
                foreach(Material m in r.materials)
                {

                   
                    // Gear the hero does not own (gauntlet, grapple armlet, bo holster) gets the
                    // invisible shader, whatever the alpha.
                    if ((m.name == "gauntlet (Instance)" && !SaveData.hero.items[(int)ItemName.ClimbingGauntlet].enabled) ||
                        (m.name == "grapleArmlet (Instance)" && !SaveData.hero.items[(int)ItemName.Grapple].enabled) ||
                        (m.name == "boHolster (Instance)" && !SaveData.hero.items[(int)ItemName.Bo].enabled))
                    {
                        m.shader = Shader.Find("Custom/Utils/Invisible");
                    }
                    else
                    {
                        if (setNotTrans)
                        {
                            m.shader = Shader.Find("Custom/Characters/LightedWindToon");
                        }
                        Color c = m.color;
                        m.color = new Color(c.r, c.g, c.b, 1f);
                    }
                }
            }
        }
        else
        {
            foreach (MeshRenderer r in renderers)
            {
                foreach (Material m in r.materials)
                {
                    if (setNotTrans && m.name != "magneticSpear (Instance)")
                    {
                        m.shader = Shader.Find("Transparent/Diffuse");
                    }
                    if(m.HasProperty("_Color") && m.name != "magneticSpear (Instance)")
                    {
                        Color c = m.color;
                        m.color = new Color(c.r, c.g, c.b, alpha);
                    }
                }
            }
            foreach (SkinnedMeshRenderer r in skinnedMeshRenderers)
            {
                foreach (Material m in r.materials)
                {

                    if ((m.name == "gauntlet (Instance)" && !SaveData.hero.items[(int)ItemName.ClimbingGauntlet].enabled) ||
                        (m.name == "grapleArmlet (Instance)" && !SaveData.hero.items[(int)ItemName.Grapple].enabled) ||
                        (m.name == "boHolster (Instance)" && !SaveData.hero.items[(int)ItemName.Bo].enabled))
                    {
                        m.shader = Shader.Find("Custom/Utils/Invisible");
                    }
                    else
                    {
                        if (setNotTrans)
                        {
                            m.shader = Shader.Find("Custom/Characters/TransparentLightedToon");
                        }
                        if (m.HasProperty("_Color"))
                        {
                            Color c = m.color;
                            m.color = new Color(c.r, c.g, c.b, alpha);
                        }
                    }
                }
            }
        }
        lastAlpha = alpha;
    }


    //position de la nouvelle borne accessible au player
    public Vector3 GetCurrentTargetPosition()
	{
		// With Block held and a target, the aim point is 1 above the target. Otherwise it is a
		// point 100 along the camera through the viewport point at 55% height.
		Vector3 currentPosition;
        Camera cam = mainCamera.GetComponent<Camera>();
        
        if (autoAimTarget != null && MasterManager.input.GetButton("Block"))
		{
			currentPosition = autoAimTarget.position + Vector3.up;
		}
		else
		{
			currentPosition = cam.ViewportToWorldPoint(new Vector3(0.5f, 1f-targetHeightCoeff, 100f));
		}
		return currentPosition;
	}
		
		/// <summary>
		/// Returns the guard within the selected item's range, not knocked out, whose direction
		/// best matches the stick or, without input, the facing. Returns null for the flute and the
		/// grapple.
		/// </summary>
		private Transform FindAutoTarget(float vertical, float horizontal)
		{
		if(selectedItem == ItemName.Flute || selectedItem == ItemName.Grapple)
		{
			return null;
		}

		// The overlap uses all layers; colliders tagged "Guard" are expected to carry an Ia
		// component.
		Collider[] nearbyGuards =	Physics.OverlapSphere(transform.position, SaveData.hero.items[(int)selectedItem].range);
		Collider nearest = null;
		Vector3 toTarget;
		Vector3 toNearest = Vector3.zero;

		Vector3 steerDirection = GetDirectionFromCamera(vertical, horizontal);
		if(steerDirection.magnitude > 0f)
		{
			steerDirection.Normalize();
		}
		else
		{
			steerDirection = transform.forward;
		}
		
		foreach(Collider c in nearbyGuards)
		{
			if(c.gameObject.tag == "Guard" && !c.GetComponent<Ia>().IsKO())
			{
				toTarget = c.transform.position - transform.position;
				
				// The first guard found is kept until another one is strictly better aligned.
				if (nearest == null)
				{
					nearest = c;
					toNearest = nearest.transform.position - transform.position;
					
				}
				else if (Vector3.Dot(toTarget.normalized, steerDirection) > Vector3.Dot(toNearest.normalized, steerDirection))
				{
					nearest = c;
					toNearest = nearest.transform.position - transform.position;
				}
			}
		}	
		if(nearest!= null)
		{
			return nearest.transform;
		}
		else
		{
			return null;
		}
		}

		/// <summary>
		/// Computes the muzzle, the aim direction and weaponDistance for a ranged item, and for the
		/// grapple also the climb target.
		/// </summary>
		private void Aim(ItemName item)
		{
		Vector3 aimPoint = Vector3.zero;

		Item[] items = SaveData.hero.items;
        Transform ammoPoint = heldItem[(int)item].transform.Find("ammoPoint");
        if(ammoPoint == null)
        {
            weapon = heldItem[(int)item].transform.position;
        }
        else
        {
            weapon = ammoPoint.position;
        }
		Vector3 targetHit;
		GameObject targetHitObject = null;

		RaycastHit hit;

		bool hasCollided = false;

		// With Block held and a target, the aim locks onto the target.
		if(MasterManager.input.GetButton("Block") && autoAimTarget != null)
		{
			hasCollided = true;
			aimPoint = autoAimTarget.position + Vector3.up;
			targetHitObject = autoAimTarget.gameObject;
			weapon2target = aimPoint - weapon;
			weapon2target.Normalize();
		}
		else
		{
			// Otherwise a camera ray through the screen point at 55% height, centered
			// horizontally, looks for the aim point within 3000.
			Ray r = Camera.main.ScreenPointToRay(new Vector3(Screen.width / 2, Screen.height * (1f-targetHeightCoeff), 0));
			hasCollided = Physics.Raycast(r, out hit, 3000f, Utils.playerAimMask);

			// prevent player from putting its charge in its back
			if (hasCollided && Vector3.Dot(hit.point - weapon, mainCamera.transform.forward) < 0f)
			{
				hasCollided = false;
			}

			if (hasCollided)
			{
				
				weapon2target = hit.point - weapon;
				weapon2target.Normalize();
				aimPoint = hit.point;
				targetHitObject = hit.collider.gameObject;
			}
			else
			{
				// When nothing is hit, the aim goes toward a point 1000 along the camera ray, and
				// the reticle shows range as the limit.
				weapon2target = r.origin + r.direction * 1000f - weapon;
				weapon2target.Normalize();
				weaponDistance = items[(int)item].range;
			}
		}
		//envoie raycast à partir du weapon vers le weapon forward
		if (hasCollided)
		{

			// A second ray from the muzzle over the item's range checks the path. If it hits a
			// different tagged object more than 0.05 from the aim point, the aim counts as
			// blocked.
			if(Physics.Raycast(weapon, weapon2target, out hit, items[(int)item].range, Utils.playerAimMask))
			{
				targetHit = hit.point;

				weaponDistance = hit.distance;

				if (Utils.GetUpperTaggedObject(targetHitObject) != Utils.GetUpperTaggedObject(hit.collider.gameObject)
					&& (aimPoint - targetHit).magnitude > 0.05f)
				{
					weaponDistance = -1f;
				}
				//climb ok?
				else if(item == ItemName.Grapple)
				{
					// The grapple needs a climb position, found by casting back from 1 in front of
					// the hit point at the hit's height, and a collider tagged "Climbable".
					Vector3 referencePoint = hit.point - 0.8f * Vector3.up;
					if (!CheckFinalClimbPosition(referencePoint + hit.normal * 1f, -hit.normal, out targetPoint, out targetNormal, out targetContact,false) || hit.collider.tag != "Climbable")
					{
						
						weaponDistance = -1f;
					}
					else
					{
						RaycastHit closerHit;
						Vector3 wayToTarget = targetPoint - transform.position;
						//valeur à enlever à la zone grappling-frienldy ici
						float heightOffset = 0.5f;
						// A capsule over the middle half of the body, from 0.25 to 0.75 of the
						// height and inset by the radius, is cast toward the target. A hit farther
						// than maxControllerFlatDist from the target's center blocks the grapple;
						// with height 1.6 and radius 0.3 that limit is √(0.4² + 2·0.09) ≈ 0.58.
						Vector3 tStart = transform.position + (controller.height * (0.5f - heightOffset / 2f) + controller.radius) * Vector3.up;
						Vector3 tEnd = transform.position + (controller.height * (0.5f + heightOffset / 2f) - controller.radius) * Vector3.up;


						float maxControllerFlatDist = Mathf.Sqrt(controller.height * heightOffset * 0.5f * (controller.height * heightOffset) * 0.5f + 2f*controller.radius*controller.radius);
						bool thereIsACloserCollider = Physics.CapsuleCast(tStart, tEnd, controller.radius, wayToTarget, out closerHit, wayToTarget.magnitude, Utils.playerGrapleCastMask);
						if (thereIsACloserCollider)
						{
							
							Debug.DrawLine(closerHit.point, closerHit.point + closerHit.normal, Color.red);
							Debug.DrawLine(targetPoint, targetPoint + targetNormal, Color.yellow);

							float dis = (closerHit.point - (targetPoint + controller.height / 2f * Vector3.up)).magnitude;
							if (dis > maxControllerFlatDist)
							{
								weaponDistance = -1f;
							}
						}
					}
				}
			}
			else
			{
				// With no hit on the muzzle ray, the distance is the full range.
				weaponDistance = items[(int)item].range;
			}
		}
	}

    /// <summary>
    /// Places the auto-aim marker 2.5 above the target and scales it by 0.1 × camera distance, so
    /// it keeps a steady size on screen; then sets the player's transparency.
    /// </summary>
    private void Refresh3DGUI()
    {
        if ( autoAimTarget != null)
        {

            autoAim.transform.position = autoAimTarget.position + Vector3.up * 2.5f;
            autoAim.transform.localScale = Vector3.one * Vector3.Distance(mainCamera.transform.position, autoAim.transform.position) * 0.1f;
        }
        else
        {
            autoAim.transform.localScale = Vector3.zero;

        }


        ItemName button = ItemName.None;
        if (MasterManager.input.GetButton("Fire2"))
		{
			button = SaveData.controls.secondary;
		}
		else if(MasterManager.input.GetButton("Fire3"))
		{
			button = SaveData.controls.tertiary;
		}

        // Charge progress of the item held with Fire2 or Fire3, clamped to 0..1.
        float armingProgress = timeSinceDown[(int)button] / SaveData.hero.items[(int)button].charge;
        armingProgress = Mathf.Clamp(armingProgress, 0f, 1f);
        float factor = mainCamera.GetComponent<MouseCameraControl>().proximityFactor;
        // Transparency goal: the camera's proximity factor, 1 when paused, 0 when invisible, and
        // at most 0.5 when aiming past half charge. Alpha eases toward it at a rate of 15 per
        // second.
        if(MasterManager.playerPause())
        {
            factor = 1f;
        }
        else if (invisible)
        {
            factor = 0f;
        }
        else if(showTarget && armingProgress > 0.5f && factor > 0.5f)
        {
            factor = 0.5f;
        }
        
        globalAlphaFactor = Mathf.Lerp(globalAlphaFactor, factor, Time.deltaTime*15f);
        SetGlobalAlpha(globalAlphaFactor);

    }

    /// <summary>
    /// Draws the aiming reticle during Play and skips it when the target is behind the camera.
    /// </summary>
    private void OnGUI()
    {
        int screenWidth = Screen.width;
		int screenHeight = Screen.height;
		if(GameManager.GetGameState() != GameManager.GameState.Game || GameManager.GetInGameState() != GameManager.InGameState.Play)
		{
			return;
		}

        if (state == State.Climb)
        {
            UpdateClimbInfoIHMVisuals();
        }
        if (showTarget)
        {
            Vector3 target3DPosition = GetCurrentTargetPosition();
            Vector3 targetScreenPosition = mainCamera.GetComponent<Camera>().WorldToScreenPoint(target3DPosition);
            if (targetScreenPosition.z < 0f)
            {
                return;
            }
            float x = targetScreenPosition.x;
            // GUI coordinates start at the top of the screen, so the screen y is flipped.
            float y = screenHeight - targetScreenPosition.y;

            GUI.depth = 10;
            // turn goes from 1 at the start of a hold to 0 at full charge. The size shrinks from 3
            // × to 1 × of 10% of the screen width, and the reticle turns 20° per second held. With
            // a 1 second charge held for 0.5 seconds, it is twice the base size at alpha 0.25.
            float turn = 1f - Mathf.Clamp( timeSinceDown[(int)selectedItem]/ SaveData.hero.items[(int)selectedItem].charge, 0f , 1f);
            float sizeCoeff = 1f + turn * 2f;
            float targetSize = 0.1f * screenWidth;

            // The reticle is red by default, white with a clear path inside range, and orange when
            // the range is the limit; it is opaque only at full charge.
            Color col = new Color(1f, 0f, 0f);

            //white if no obstacles
            if (weaponDistance > 0 && weaponDistance < SaveData.hero.items[(int)selectedItem].range)
            {
                col = new Color(1f, 1f, 1f);
            }
            //orange if distance
            if (weaponDistance >= SaveData.hero.items[(int)selectedItem].range)
            {
                col = new Color(1f, 0.5f, 0f);
            }
            //red default

            col = new Color(col.r, col.g, col.b, turn == 0f ? 1f : 0.25f);
            Color eraseCol = GUI.color;
            GUI.color = col;
            Matrix4x4 eraseGui = GUI.matrix;
            GUIUtility.RotateAroundPivot(timeSinceDown[(int)selectedItem] * 20f, new Vector2(x, y));
            GUI.DrawTexture(new Rect(x - 0.5f * sizeCoeff * targetSize, y - 0.5f * sizeCoeff * targetSize, sizeCoeff * targetSize, sizeCoeff * targetSize), targetTextures[(int)selectedItem] );
            GUI.matrix = eraseGui;
            GUI.color = eraseCol;
        }
    }
    /// <summary>
    /// Probe record. It is a class, so CheckNextClimbPoint updates the entries of climbPointInfo in
    /// place.
    /// </summary>
    class ClimbPointInfo
    {
		public Vector3 testOffset;
        public Vector3 testNormal;
		/// <summary>
		/// Direction code: 0 up, 1 right, 2 down, 3 left, as ClimbWait uses them.
		/// </summary>
		public int testDirection;
        public ClimbState testType;
        /// <summary>
        /// "flipl" or "flipr" marks a move around a thin wall; the tag is empty otherwise.
        /// </summary>
        public string testTag;

        /// <summary>
        /// contact, normal, point and ok are written by each check: point is the feet target and
        /// contact the grip point.
        /// </summary>
        public Vector3 contact;
        public Vector3 normal;
        public Vector3 point;

        /// <summary>
        /// Written by GetBestIndexFromDirection: x and y are the dot products of the contact
        /// direction with the player's up and right, z is the contact's distance from the current
        /// objective contact, and w is the distance from the player to the probe point.
        /// </summary>
        public Vector4 projections;
        //0=projcetsurz,1= projectsurX, 2=samedist,3=distFromObjPoint

        public bool ok;

        /// <summary>
        /// Marker object created by SetClimbInfo the first time it is needed.
        /// </summary>
        public GameObject info;

        public ClimbPointInfo(Vector3 offset, Vector3 normal, int direction, ClimbState type, string tag)
        {
            testOffset = offset;
            testNormal = normal;
            testDirection = direction;
            testType = type;
            testTag = tag;
        }

        /// <summary>
        /// Shorter constructor that sets an empty tag.
        /// </summary>
        public ClimbPointInfo(Vector3 offset, Vector3 normal, int direction, ClimbState type)
        {
            testOffset = offset;
            testNormal = normal;
            testDirection = direction;
            testType = type;
            testTag = string.Empty;
        }
    }
}
