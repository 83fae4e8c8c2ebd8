/*
 * Drives the player character as a state machine. FixedUpdate reads stick axes and the jump button
 * from the ControlManager and calls Move, which branches on the current State to run, slide, jump,
 * eject, climb, grapple, slash, be stunned, swim or drown; each branch moves the
 * CharacterController and then tests its own exit transitions. State changes only through the
 * Set...State methods, and each of them calls CleanState before setting up its own animator flags
 * and timers. Update handles discrete button presses separately, turning them into contextual
 * actions or item actions such as bo slashes, aiming and firing. CharacterMove clears the contact
 * fields before controller.Move, and the OnControllerColliderHit callbacks refill them during that
 * call, so the climb and slide checks made afterwards see only the contacts of that move.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainCharacterControl : MonoBehaviour {

  // Texture used for cursor display
  public Texture2D targetImage;
  public Texture2D orangeTargetImage;
  public Texture2D redTargetImage;

  // Time spent in the air
  private float timeInAir;
  // Current move direction
  private Vector3 moveDirection;
  // Smoothed ground normal used when running
  private Vector3 runNormal;
  // GameTime when entering state "Run"
  private float runStartTime;
  // Last recorded ground position
  private Vector3 lastGroundPosition;
  // Last recorded ground rotation
  private Quaternion lastGroundRotation;
  // To prevent false positive
  private float timeSinceLastGround;
  // GameTime when entering state "Slide"
  private float slideStartTime;
  // GameTime when entering state "Jump"
  private float jumpTimeStart;
  // GameTime when entering state "Stunned"
  private float stunnedTime;
  // Current state of the character
  private State state;
  // Climbing steps
  private ClimbState climbState;
  // Objective point of climbing step
  private Vector3 climbObjectivePoint;
  // End orientation of climbing step
  private Vector3 climbObjectiveNormal;
  // Start point
  private Vector3 climbStartPoint;
  // Start normal
  private Vector3 climbStartNormal;
  // Last climbing position
  private Vector3 climbLastPosition;
  // Climbing start timestamp
  private float climbStartTime;
  // Current backSlope direction
  private float backSlopeCoeff;
  // Current frontSlope direction
  private float frontSlopeCoeff;
  
  // Slash direction
  private Vector3 slashDirection;
  // Next Attack
  private bool nextSlash;
  // Current bo contact
  private Weapon boContact;
  // Just after Slash
  private float lastAttackEnd;
  // GameTime when is pressed the slash button 
  private float slashDownTime;
  // GameTime since last slash
  private float timeSinceLastSlash;
  // Game Time since swimming
  private float timeSinceSwim;
  // GameTime since last swim sound
  private float timeSinceLastSwimSound;
  // Swimming attributes
  private WaterContact waterContact;
  /// <summary>
  /// Set once per swim or drown episode so the back-up coroutine and the bubble effect start only
  /// once; CleanState clears it on every state change.
  /// </summary>
  private bool hasDrown;
  
  // Speaknig to an NPC
  private bool speaking;
  
  // Current contextual action
  public Action action;
  // Contextile action object
  public GameObject actionObject;

  // Characteristics of a colliding body
  private ControllerColliderHit lastContactHit;
  /// <summary>
  /// Frame of the latest controller hit, written by OnControllerColliderHit; CharacterMove clears
  /// its contact flag before each move, and the slide and climb checks read it afterwards.
  /// </summary>
  private Frame lastContactFrame;
  /// <summary>
  /// Number of controller hits during the latest CharacterMove; when it is zero, lastContactHit and
  /// lastContactFrame belong to an earlier move and the climb and slide tests reject them.
  /// </summary>
  private int nbContacts;
  /// <summary>
  /// Flags returned by the last controller.Move; Jump tests CollisionFlags.Above to stop on
  /// ceilings, and the value is kept unchanged while the controller is disabled.
  /// </summary>
  private CollisionFlags contactFlags;
  // Last collider for characters positions
  private Collider lastGroundCollider;
  /// <summary>
  /// Set when a contact normal's y lies in [climbEndLimit, climbStartLimit), that is a wall;
  /// lastGroundCollider takes contacts whose normal y is at least climbStartLimit.
  /// </summary>
  private Collider lastWallCollider;

  // Animator
  private Animator animator;
  
  // Controller
  private CharacterController controller;
  // Main camera
  private GameObject mainCamera;
  // Line renderer for grapple display
  private LineRenderer lineRenderer;
  // Mesh of for the character
  private Transform meshTransform;
  // Right hand transform (for holding items) 
  private Transform rightHandTransform;
  
  // Object controller to get controls inputs
  private ControlManager controlManager;
  // Water effects
  private GameObject ripples;
  private GameObject runSplashes;

  // Run smoke emitter
  private ParticleSystem[] smokeParticleSystems;
  
  // Selected Item
  private ItemName selectedItem;
  
  // Is on exit ?
  private bool isOnExit;
  
  // Distance between character and aiming target
  private float weaponDistance;

  // Display or not the shooting target
  private bool showTarget;
  
  // Where's the target
  private float targetHeightCoeff = 0.45f;
  
  /* Constants */
  public float speed = 3.0f;
  /// <summary>
  /// Upward speed given by an impulse jump or eject; a jump out of water multiplies it by 1.2,
  /// giving 6 with the default 5.
  /// </summary>
  public float jumpSpeed = 5.0f;
  
  // Enabling / disbaling methods
  [HideInInspector]
  public bool enableMove = true;
  /// <summary>
  /// When enableMove is true but this is false, FixedUpdate passes only the vertical axis and never
  /// a jump.
  /// </summary>
  [HideInInspector]
  public bool enableHorizontalMove = true;
  /// <summary>
  /// When false, Update ignores all action buttons and OnTriggerStay clears the contextual action.
  /// </summary>
  [HideInInspector]
  public bool enableAct = true;
  /// <summary>
  /// Checked by the slide, run, swim and climb branches before any jump the player asks for;
  /// falling off a ledge still switches to Jump.
  /// </summary>
  [HideInInspector]
  public bool enableJump = true;
  [HideInInspector]
  public bool enableInput = true; // if false move(): no analog input, jump=false, actions=false

  // Climbing constants
  private float climbBackSlopeAngle = 30f;
  /// <summary>
  /// Both slope angles are in degrees; Start turns them into tangents (about 0.577 for 30°) stored
  /// in backSlopeCoeff and frontSlopeCoeff.
  /// </summary>
  private float climbFrontSlopeAngle = 30f;

  // Climbing init limit angle (horizontal = 0)
  private float climbStartLimit = 0.5f;
  // Climbing max limit angle for positive up of wawll nornal
  private float climbEndLimit = -0.5f;
    
  // Step size when climbing
  private float climbJump = 0.5f;
  // Duration of a climb step
  private float timeClimbStep = 0.125f;
  // Maximum step size
  private float stepValue = 0.45f;
  // Margin between grounds
  private float marginValue = 0.1f;
  // Max depth between contact points
  private float maxDepthValue = 0.33f;
  // Distance between character center and wall when climbing
  private float distanceToWall = 0.02f;
  // Time in air before climb activation
  private float timeInAirBeforeClimb = 0.2f;
  // Stop climbing and jump when...
  private float climbDownJumpToEarth = 0.5f;
  // Time before the jump
  private float timeBeforeJump = 0.2f;
  // Delay before refill of climp force
  private float timeBeforeForceRefill = 1.0f;
    
  // Runnig constants
  private float runSpeed = 5f;
  // Smooth orientation when running
  private float smoothOrientSpeed = 0.2f;
  
  // Sliding constants
  private float slidePower = 7f;

  // Stunned constants
  private float stunnedDelay = 0.3f;
  
  // In air constants
  // Time before jump animation
  private float timeInAirBeforeJump = 0.5f;
  
  // Swim constants
  private float swimSpeed = 3;
  // Last enemy hit
  private int lastHitNumber = -10;
  // Swim reference height
  private Vector3 swimRef = Vector3.zero;
  
  // Check ground coordinates
  private List<ControllerColliderHit> contactHits = new List<ControllerColliderHit>();
  /// <summary>
  /// Both lists collect every hit of the latest CharacterMove and are cleared at its start; only
  /// the last entry is mirrored in lastContactHit and lastContactFrame.
  /// </summary>
  private List<Frame> contactFrames = new List<Frame>();
  
  // Eye level as point
  private Vector3 eyePosition = new Vector3(0.0f, 1.25f, 0.0f);
  
  // Selected items (from ItemName)
  private GameObject[] heldItem = new GameObject[ (int) ItemName.Grapple + 1];
  // Items hung on the back (from ItemName)
  private GameObject[] hungItem = new GameObject[ (int) ItemName.Grapple + 1];
  // Weapon position
  private Vector3 weapon = Vector3.zero;
  // Direction from weapon to target
  private Vector3 weapon2target = Vector3.zero;

  // Target position
  private Vector3 targetPoint = Vector3.zero;
  // Target normal
  private Vector3 targetNormal = Vector3.zero;
  // Energy of climbing
  private float climbForceReloadSpeed = 0.5f;

  /// <summary>
  /// The life and climb-force getters read the SaveData.hero record rather than fields of this
  /// component.
  /// </summary>
  public float GetLife () {
    return SaveData.hero.life;
  }

  public float GetLifeMax () {
    return SaveData.hero.lifeMax;
  }

  public float GetClimbForce () {
    return SaveData.hero.climbForce;
  }

  public float GetClimbForceMax () {
	return SaveData.hero.climbForceMax;
  }
  
  /// <summary>
  /// True only while the most recent controller hit was on an object tagged Exit; each new hit
  /// overwrites it.
  /// </summary>
  public bool GetIsOnExit () {
    return isOnExit;
  }

  public State GetState () {
    // READ-ONLY
    return state;
  }

  /// <summary>
  /// Recorded while running on the ground, at most once per second of timeSinceLastGround; Start
  /// seeds both values with the spawn pose.
  /// </summary>
  public Vector3 GetLastGroundPosition () {
    return lastGroundPosition;
  }

  public Quaternion GetLastGroundRotation () {
    return lastGroundRotation;
  }

  /// <summary>
  /// Applies damage once per hit id: a repeated id is ignored, so the same hit reported over
  /// several frames hurts only once, while id -1 always applies. Life is clamped at zero, and the
  /// character is stunned by every accepted hit, launched with the impact's horizontal speed.
  /// </summary>
  public void Damage (float damage, Vector3 impact, int hit, string origin) {
    // lastHitNumber starts at -10, so the first hit always counts; ids 4, 4, 5 apply damage twice,
    // and ids -1, -1 apply it twice as well.
    if (hit != lastHitNumber || hit == -1) {
	  Debug.Log ("Hit " + hit + " at " + Time.time);
	  lastHitNumber = hit;
	  // Origins whose name contains anchorRoot or fistRoot add the heavy hit smoke and sound on
	  // top of the normal damage.
	  if (origin.Contains ("anchorRoot") || origin.Contains ("fistRoot")) {
		// Play explosion
        Instantiate (Resources.Load ("Prefabs/Effects/Particles/hitSmoke"), transform.position + Vector3.up, Quaternion.identity);
		Instantiate (Resources.Load ("Prefabs/Utils/megaHitSound"), transform.position + Vector3.up, Quaternion.identity);
	  }
      SaveData.hero.life -= damage;
      if (SaveData.hero.life <= 0) {
        SaveData.hero.life = 0f;
      }
      // Stunned is entered even when life has reached zero; SetStunnedState and the Stunned branch
      // of Move handle that case.
      SetStunnedState (impact);
    }
  }

  // Use this for initialization
  void Start () {
    // Access components
    controller = GetComponent<CharacterController>();
    animator = GetComponentInChildren<Animator>();
    animator.SetLayerWeight (1, 1.0f);
    mainCamera = GameObject.FindGameObjectWithTag("MainCamera");
    // The ControlManager may not be found at this point; FixedUpdate retries through
    // ControlManager.Get while the field is null.
    GameObject controlManagerGO = GameObject.FindGameObjectWithTag ("ControlManager");
    if (controlManagerGO) {
      controlManager = controlManagerGO.GetComponent<ControlManager>();
    }
    meshTransform = transform.Find("hero");
	
    // Compute real slope angle coefficients
    backSlopeCoeff = Mathf.Tan (climbBackSlopeAngle / 180.0f * Mathf.PI);
    // tan 30° ≈ 0.577, so in GetRaycastOffsetAndDistance each metre of height difference adds
    // about 0.577 m of ray offset.
    frontSlopeCoeff = Mathf.Tan (climbFrontSlopeAngle / 180.0f * Mathf.PI);
	
    // Create line renderer
    lineRenderer  = gameObject.AddComponent<LineRenderer>();
    // The same line renderer draws the grapple rope and the DisplayContactFrame debug axes;
    // CleanState disables it on every state change.
    lineRenderer.material = (Material) Resources.Load ("Materials/particleAdditive");
    lineRenderer.enabled = false;
	
    // Init values
    moveDirection = Vector3.zero;
    runNormal = Vector3.up;

    // Init ground params
    lastGroundPosition = transform.position;
    lastGroundRotation = transform.rotation;

    // Run Smoke particles
    smokeParticleSystems = transform.Find ("runSmoke").GetComponentsInChildren<ParticleSystem>();
    // Smoke starts at rate zero; the run and slash branches later set it to ten times the input
    // magnitude.
    SetRunSmokeRate (0);
	
    // Get water contact but it can be null
    waterContact = GetComponent<WaterContact> ();
	
    // Init hierarchy
    rightHandTransform = transform.Find("hero/heroArmature/root/spine1/spine2/spine3/shoulder_r/upperArm_r/lowerArm_r/hand_r");
    // Held items are parented to these hand bones, found by fixed paths inside the hero model.
    Transform leftHandTransform = transform.Find("hero/heroArmature/root/spine1/spine2/spine3/shoulder_l/upperArm_l/lowerArm_l/hand_l");
	
    // Left hand items
    // - Bow
    heldItem[(int) ItemName.Arrow] = Instantiate (Resources.Load ("Prefabs/Items/bowRoot")) as GameObject;
    // heldItem and hungItem are indexed by ItemName cast to int and sized up to Grapple; the bow
    // sits in the ItemName.Arrow slot and the sling in the ItemName.Stones slot.
    heldItem [(int)ItemName.Arrow].transform.parent = leftHandTransform; 
    heldItem [(int)ItemName.Arrow].transform.localPosition = new Vector3(-0.1343f, 0.0033f, -0.0404f);
    heldItem [(int)ItemName.Arrow].transform.localEulerAngles = new Vector3(4.76f, 287.36f, 177.95f);
    // - Sling
    heldItem[(int) ItemName.Stones] = Instantiate (Resources.Load ("Prefabs/Items/slingRoot")) as GameObject;
    heldItem [(int)ItemName.Stones].transform.parent = leftHandTransform; 
    heldItem [(int)ItemName.Stones].transform.localPosition = new Vector3(-0.1343f, 0.0033f, -0.0404f);
    heldItem [(int)ItemName.Stones].transform.localEulerAngles = new Vector3(4.76f, 287.36f, 177.95f);
    
    // Right hand items
    // Bo
    heldItem[(int) ItemName.Bo] = Instantiate (Resources.Load ("Prefabs/Items/boRoot")) as GameObject;
    heldItem [(int)ItemName.Bo].transform.parent = rightHandTransform; 
    heldItem [(int)ItemName.Bo].transform.localPosition = new Vector3(-0.1402f, 0.002f, -0.0314f);
    heldItem [(int)ItemName.Bo].transform.localEulerAngles = new Vector3(0f, 250f, 0f);
    // boContact keeps the bo's Weapon component; Slash rewrites damage, impact power and collider
    // size for each attack, and selected is set true only by slashes and ShowHeldItem.
    boContact = heldItem[(int) ItemName.Bo].GetComponentInChildren<Weapon> ();
    boContact.damage = 1;
    boContact.impactPower = 3f;
    boContact.selected = false;
    
    // Back Atachment
    Transform backTransform = transform.Find("hero/heroArmature/root/spine1/spine2/spine3");
    // Only the bo has a copy hung on the back. The HideAllHeldItems call that follows shrinks
    // every hand item and shows this copy when the bo is enabled in SaveData, so the character
    // starts empty-handed.
    hungItem[(int) ItemName.Bo] = Instantiate (Resources.Load ("Prefabs/Items/backBoRoot")) as GameObject;
    hungItem[(int) ItemName.Bo].transform.parent = backTransform; 
    hungItem[(int) ItemName.Bo].transform.localPosition = new Vector3(0.3273f, -0.3340f, -0.1271f);
    hungItem[(int) ItemName.Bo].transform.localEulerAngles = new Vector3(0f, 181.35f, 311.31f);
	
    // Hide all
    HideAllHeldItems();
  }
  
  /// <summary>
  /// Items are shown and hidden by scaling them to one or zero, not by deactivating them. The hand
  /// copy appears only if SaveData marks the item enabled, but the back copy is hidden in either
  /// case.
  /// </summary>
  private void ShowHeldItem (ItemName i) {
    if (heldItem [(int)i]) {
      if (SaveData.hero.items[(int) i].enabled) {
        heldItem [(int)i].transform.localScale = Vector3.one;
        Weapon w = heldItem[(int) i].GetComponent<Weapon> ();
        if (w) {
          w.selected = true;
        }
	    }
    }
    if (hungItem [(int)i]) {
      hungItem [(int)i].transform.localScale = Vector3.zero;
    }
  }

  /// <summary>
  /// Inverse of ShowHeldItem: the hand copy shrinks to zero and its Weapon is deselected, and the
  /// back copy reappears only for enabled items. Slots without an object are skipped by the null
  /// checks.
  /// </summary>
  public void HideHeldItem (ItemName i) {
    if (heldItem [(int)i]) {
      heldItem [(int)i].transform.localScale = Vector3.zero;
      Weapon w = heldItem[(int) i].GetComponent<Weapon> ();
      if (w) {
        w.selected = false;
      }
    }
    if (hungItem [(int)i] && SaveData.hero.items[(int) i].enabled) {
      hungItem [(int)i].transform.localScale = Vector3.one;
    } else if (hungItem [(int)i]) {
      hungItem [(int)i].transform.localScale = Vector3.zero;
    }
  }

  /// <summary>
  /// Loops over every index up to Grapple, including empty slots, which HideHeldItem skips.
  /// </summary>
  private void HideAllHeldItems () {
    for (int i = 0; i < heldItem.Length; i++) {
      HideHeldItem ( (ItemName) i);
    }
  }
  
  /// <summary>
  /// Two-phase item switch driven by animator parameters. A call first requests a put-back through
  /// GetBackItemNb if another item is in hand, or a take through GetItemNb otherwise. Later calls
  /// complete the swap when the animation's GetItem curve turns positive (take) or negative
  /// (put-back), and then clear the request.
  /// </summary>
  private void GetItem (ItemName i) {
    if (selectedItem != i && selectedItem != ItemName.None) {
      // Play get back item
      animator.SetInteger("GetBackItemNb", (int) selectedItem);
      Debug.Log ("GetBackItemNb " + selectedItem + " " + i);
    } else if (selectedItem != i) {
      // Play get item
      animator.SetInteger("GetItemNb", (int) i);
      Debug.Log ("GetItemNb " + i);
    }
    // Example: with the bo in hand and i = Arrow, GetBackItemNb is set to the bo's index; once
    // GetItem goes negative the bo is hidden and selectedItem becomes None, so the next call
    // requests the arrow through GetItemNb.
    if (animator.GetFloat("GetItem") > 0 && animator.GetInteger("GetItemNb") != 0) {
      HideHeldItem(ItemName.None);
      selectedItem = (ItemName) animator.GetInteger("GetItemNb");
      ShowHeldItem (selectedItem);
      animator.SetInteger("GetItemNb", 0);
      Debug.Log ("Weapon " + selectedItem + " " + animator.GetInteger("GetItemNb"));
    } else if (animator.GetFloat("GetItem") < 0 && animator.GetInteger("GetBackItemNb") != 0) {
      HideHeldItem(selectedItem);
      selectedItem = ItemName.None;
      ShowHeldItem (selectedItem);
      animator.SetInteger("GetBackItemNb", 0);
    }
  }

  /// <summary>
  /// Shared reset run by every Set...State. It clears the ten state booleans on the animator, keeps
  /// only the mesh's yaw so any climbing or grappling tilt is removed, disables the line renderer,
  /// deselects the bo and zeroes the air and swim timers. It also re-enables the controller, stops
  /// the smoke and turns off the bo trails. It leaves AttackNumber and moveDirection to the
  /// callers.
  /// </summary>
  private void CleanState () {
    // Reset all states
    animator.SetBool("IsClimbing", false);
    animator.SetBool("IsJumping", false);
    animator.SetBool("IsStunned", false);
    animator.SetBool("IsRunning", false);
    animator.SetBool("IsFightIdle", false);
    animator.SetBool("IsAiming", false);
    animator.SetBool("IsGrapleAiming", false);
    animator.SetBool("IsGrapling", false);
    animator.SetBool("IsSwimming", false);
    animator.SetBool("IsFloating", false);
    
	// Reset orientation towards 1 axis
    Vector3 anglesRun = meshTransform.rotation.eulerAngles;
    Quaternion quaternionRun = Quaternion.Euler(0f, anglesRun.y, 0f); 
    meshTransform.rotation = quaternionRun;
	
    // Stop grapling display
    lineRenderer.enabled = false;
    boContact.selected = false;
    
    // Reinit vars
    timeInAir = 0f;
    // Climb and grapple steps disable the controller while they place the transform directly;
    // every state change turns it back on.
    controller.enabled = true;
    timeSinceSwim = 0f;
    hasDrown = false;
    
    // Disable smoke particle
    SetRunSmokeRate (0f);
    // Only the bo's trails are stopped here; Slash turns them back on while the AttackHitR curve
    // is positive.
    MeleeWeaponTrail[] trails = heldItem[(int) ItemName.Bo].GetComponentsInChildren<MeleeWeaponTrail> ();
    foreach (MeleeWeaponTrail trail in trails) {
      trail.Emit = false;
    }
    Debug.Log (Time.time + " Set Run");
  }
  
  /// <summary>
  /// Returns early when already running, so runStartTime, which delays jumping and climb-force
  /// refill, is not restarted by repeated calls. Coming from Jump it spawns landing smoke first.
  /// </summary>
  public void SetRunState () {
    if (state == State.Run) {
      return;
    }
    if (state == State.Jump) {
      CreateJumpSmoke (moveDirection.y);
    }
    // Set state
    state = State.Run;
    CleanState ();
    // AttackNumber goes back to zero, so the next slash starts the combo at 1.
    animator.SetInteger("AttackNumber", 0);

    // Reset vars
    timeInAir = 0f;
    runStartTime = Time.time;
    // Any fall speed is dropped on landing.
    moveDirection = Vector3.zero;
    // Emission is switched on, but its rate stays at the zero set by CleanState until the run
    // branch of Move sets it from the input magnitude.
    EnableRunSmoke ();
    Debug.Log (Time.time + " Set Run");
  }

  /// <summary>
  /// Starts a climb step from the current pose toward point and normal in ClimbState.Move, so the
  /// interpolation branch of Climb runs first. Held items are put away. It has no same-state guard;
  /// Jump, Eject and the end of a grapple call it.
  /// </summary>
  private void SetClimbingState (Vector3 point, Vector3 normal) {
    // Set state
    CleanState ();
    state = State.Climb;
    animator.SetInteger("AttackNumber", 0);

    // Set animator state
    animator.SetBool("IsClimbing", true);
    
    climbState = ClimbState.Move;
    climbStartPoint = transform.position;
    // Climb normals are stored opposite to the facing direction; Climb turns the character to look
    // along minus the normal.
    climbStartNormal = -transform.forward;
    climbObjectivePoint = point;
    climbObjectiveNormal = normal;
    // Time base for the timeClimbStep interpolation in Climb.
    climbStartTime = Time.time;
    HideAllHeldItems ();
    selectedItem = ItemName.None;
    
    // Reset vars
    timeInAir = 0f;
    moveDirection = Vector3.zero;
    Debug.Log ("Set Climb");
  }

  /// <summary>
  /// Reuses the climb step fields: Grappling pulls the character from climbStartPoint to
  /// climbObjectivePoint and then calls SetClimbingState with the same target. Unlike climbing,
  /// held items are left as they are.
  /// </summary>
  private void SetGrapleState (Vector3 point, Vector3 normal) {
    if (state == State.Graple) {
      return;
    }
    // Set state
    CleanState ();
    state = State.Graple;
    animator.SetInteger("AttackNumber", 0);
    
    // Set animator state
    animator.SetBool("IsGrapling", true);
    
    climbState = ClimbState.Move;
    climbStartPoint = transform.position;
    climbStartNormal = -transform.forward;
    climbObjectivePoint = point;
    climbObjectiveNormal = normal;
    climbStartTime = Time.time;
    // Reset vars
    timeInAir = 0f;
    moveDirection = Vector3.zero;
    Debug.Log ("Set Graple");
  }

  /// <summary>
  /// slideStartTime later keeps the player from jumping out of the slide during its first
  /// timeBeforeJump (0.2 s).
  /// </summary>
  private void SetSlideState () {
    if (state == State.Slide) {
      return;
    }
    // Set state
    state = State.Slide;
    CleanState ();
    animator.SetInteger("AttackNumber", 0);

    // Reset vars
    timeInAir = 0f;
    slideStartTime = Time.time;
    moveDirection = Vector3.zero;
    Debug.Log ("Set Slide");
  }

  /// <summary>
  /// The default form adds the upward impulse.
  /// </summary>
  public void SetJumpState (Vector3 direction) {
    SetJumpState (direction, true);
  }
    
  /// <summary>
  /// With impulse false the current moveDirection is kept; falling off a ledge, finishing a climb
  /// get-up and ending an eject enter Jump this way without gaining height. With an impulse, x and
  /// z come from the caller, and Jump blends them toward the input over the first second.
  /// </summary>
  public void SetJumpState (Vector3 direction, bool impulse) {
    if (state == State.Jump) {
      return;
    }
    if (impulse) {
      if (state == State.Swim) {
        // A jump out of water gets 1.2 × jumpSpeed, which is 6 with the default 5.
        moveDirection = new Vector3 (direction.x, 1.2f * jumpSpeed, direction.z);
      } else {
        moveDirection = new Vector3 (direction.x, jumpSpeed, direction.z);
      }
    }

    // Create jump smoke effect
    if (state == State.Run) {
      // The smoke and splash depend on the state being left, so they run before state is
      // overwritten below.
      CreateJumpSmoke (moveDirection.y);
    }

    // Water splash
    if (state == State.Swim) {
      // The splash is placed under the character at the water surface height saved in swimRef.
      Vector3 groundPos = new Vector3 (transform.position.x, swimRef.y, transform.position.z);
      Instantiate (Resources.Load ("Prefabs/Effects/Particles/littleWaterSplashDroplets"), groundPos, Quaternion.identity);
    }
    
    // Set state
    state = State.Jump;
    CleanState ();
    animator.SetInteger("AttackNumber", 0);

    // Set animator state
    animator.SetBool("IsJumping", true);
    
    // Reset vars
    timeInAir = 0f;
    // jumpTimeStart drives the one-second input blend in Jump and the eject duration in Eject.
    jumpTimeStart = Time.time;
    Debug.Log ("Set Jump");
  }
  
  /// <summary>
  /// Eject is a flight without control: Eject only adds gravity, and if there is no landing or wall
  /// within _stunTime seconds it becomes a normal Jump. The duration is stored in stunnedTime and
  /// read relative to jumpTimeStart, while the Stunned state uses the same field as a timestamp.
  /// </summary>
  public void SetEjectState (Vector3 direction, bool impulse, float _stunTime) {
    if (state == State.Eject) {
      return;
    }
    
    // Without an impulse, the vertical speed comes from direction.y; with one, it is jumpSpeed.
    moveDirection = new Vector3 (direction.x, impulse ? jumpSpeed: direction.y, direction.z);
    if (state == State.Run) {
      CreateJumpSmoke (moveDirection.y);
    }
    
    // Set state
    state = State.Eject;
    CleanState ();
    animator.SetInteger("AttackNumber", 0);

    // Set animator state
    animator.SetBool("IsJumping", true);
    
    // Reset vars
    timeInAir = 0f;
    jumpTimeStart = Time.time;
    stunnedTime = _stunTime;
    Debug.Log ("Set Eject");
  }

  /// <summary>
  /// The short overloads default to an impulse and an eject of 1.2 s.
  /// </summary>
  public void SetEjectState (Vector3 direction) {
    SetEjectState (direction, true);
  }

  public void SetEjectState (Vector3 direction, bool impulse) {
    SetEjectState (direction, impulse, 1.2f);
  }

  /// <summary>
  /// Each call advances AttackNumber, so chained slashes count 1, 2, 3, and Slash uses that count
  /// as the bo's damage. The direction points toward FindAutoTarget, which is fed the raw Input
  /// axes rather than the ControlManager values. hitNumber gets a new id per swing; the modulo
  /// wraps int.MaxValue - 1 to 0, so it never overflows.
  /// </summary>
  public void SetSlashState () {
    // Set state
    state = State.Slash;
    CleanState ();
    // There is no same-state guard, so chaining from Slash keeps incrementing the count.
    animator.SetInteger("AttackNumber", animator.GetInteger("AttackNumber") + 1);

    // Compute slash direction
    Vector3 autoTarget = FindAutoTarget(Input.GetAxis ("Vertical"), Input.GetAxis ("Horizontal"));
    // Without a guard nearby the auto target lies 1.5 m along the input or facing direction, so
    // this direction is still defined.
    slashDirection = (autoTarget - transform.position).normalized;
    nextSlash = false;
    slashDownTime = 0f;
    // Restarts the 5 s countdown after which the run branch puts the bo away.
    timeSinceLastSlash = 0f;
    
    // Init attack trail
    boContact.hitNumber = (boContact.hitNumber + 1) % int.MaxValue;
    boContact.selected = true;

    // Smoke emission is switched on; Slash sets its rate from the length of slashDirection.
    EnableRunSmoke ();
    Instantiate (Resources.Load ("Prefabs/Utils/swooshSound"), transform.position, Quaternion.identity);
    Debug.Log (Time.time + " Set Slash " + animator.GetInteger("AttackNumber"));
  }

  /// <summary>
  /// Charged attack: AttackNumber 100 makes Slash enlarge the bo's box collider to 1×2.5×1 and
  /// raise impact power to 12 and damage to 5. It lunges straight ahead and does not reset
  /// timeSinceLastSlash.
  /// </summary>
  public void SetMegaAttackState () {
    // Set state
    state = State.Slash;
    CleanState ();
    animator.SetInteger("AttackNumber", 100);

    // Compute slash direction
    slashDirection = transform.forward;
    nextSlash = false;
    slashDownTime = 0f;
    
    // Init attack trail
    boContact.hitNumber = (boContact.hitNumber + 1) % int.MaxValue;
    boContact.selected = true;

    EnableRunSmoke ();
    Instantiate (Resources.Load ("Prefabs/Utils/swooshSound"), transform.position, Quaternion.identity);
    Instantiate (Resources.Load ("Prefabs/Utils/fireSound"), transform.position, Quaternion.identity);
    Debug.Log (Time.time + " Set MegaAttack " + animator.GetInteger("AttackNumber"));
  }


  /// <summary>
  /// Queues one more slash; when AttackEnd rises, Slash reads nextSlash and chains into
  /// SetSlashState instead of returning to Run.
  /// </summary>
  public void SetNextSlash () {
    Debug.Log (Time.time + " Next Slash");
    nextSlash = true;
  }

  /// <summary>
  /// Knock-back: the horizontal speed comes from the impact and the vertical speed is fixed at 3;
  /// at zero life the whole vector is scaled by 1.5, so an impact of (2,0,0) gives (3,4.5,0).
  /// stunnedTime holds the entry time, and Move returns to Run after stunnedDelay (0.3 s) if life
  /// remains.
  /// </summary>
  public void SetStunnedState (Vector3 impactSpeed) {
    // Set state
    state = State.Stunned;
    CleanState ();
    animator.SetBool("IsStunned", true);
    animator.SetInteger("AttackNumber", 0);
    
    // Reset vars
    timeInAir = 0f;
    stunnedTime = Time.time;
    moveDirection = new Vector3 (impactSpeed.x, 3, impactSpeed.z);
    if (SaveData.hero.life <= 0) {
      moveDirection *= 1.5f;
    }
    Debug.Log ("Set Stunned");
  }
  
  /// <summary>
  /// Without swimEnabled in SaveData the character drowns instead. swimRef keeps the water
  /// trigger's position, whose y Move treats as the surface height.
  /// </summary>
  public void SetSwimState (Vector3 reference) {
    if (!SaveData.hero.swimEnabled) {
      SetDrownState (reference);
      return;
    }
    // Repeated calls while swimming, such as those from every OnTriggerStay, return here and keep
    // the first swimRef.
    if (state == State.Swim) {
      return;
    }

    // Set state
    state = State.Swim;
    CleanState ();
    animator.SetBool("IsFloating", true);
    animator.SetInteger("AttackNumber", 0);
    
    HideAllHeldItems ();
    selectedItem = ItemName.None;

    swimRef = reference;
    Debug.Log ("Set Swim");
  }

  /// <summary>
  /// Like swimming but without control: the Drown branch of Move moves the transform directly and
  /// starts the back-up coroutine once.
  /// </summary>
  public void SetDrownState (Vector3 reference) {
    if (state == State.Drown) {
      return;
    }

    // Set state
    state = State.Drown;
    CleanState ();
    animator.SetBool("IsFloating", true);
    animator.SetInteger("AttackNumber", 0);
    
    HideAllHeldItems ();
    selectedItem = ItemName.None;

    swimRef = reference;
    Debug.Log ("Set Drown");
  }

  // Create jump smoke when necessary
  private void CreateJumpSmoke (float moveDirectionY) {
    // Create jump smoke
    Instantiate (Resources.Load("Prefabs/Effects/Particles/jumpSmoke"), transform.position + Vector3.up * 0.25f, Quaternion.identity);
  }

  // Enable Run smoke
  public void EnableRunSmoke() {
    foreach (ParticleSystem p in smokeParticleSystems) {
      p.enableEmission = true; 
    }
  }

  // Disable Run smoke
  public void DisableRunSmoke() {
    foreach (ParticleSystem p in smokeParticleSystems) {
      p.enableEmission = false; 
    }
  }
  
  // Set Run smoke rate
  public void SetRunSmokeRate(float f) {
    foreach (ParticleSystem p in smokeParticleSystems) {
      // Rate is ten per unit of the factor: full stick input (magnitude 1) gives 10, half input
      // gives 5.
      p.emissionRate = 10 * f; 
    }
  }
  
  // Change position manually
  public void SetPosition(Vector3 newPos) {
    // With an identity rotation the character faces world forward after the teleport.
    SetPosition (newPos, Quaternion.identity);
  }

  // Change position manually
  public void SetPosition(Vector3 newPos, Quaternion newOrient) {
    // Teleport: sets the pose, clears velocity, re-initialises the camera, forces Run and resets
    // the water contact's dry timer. SetRunState returns early if the character is already
    // running, so runStartTime is kept in that case.
    transform.position = newPos;
    transform.rotation = newOrient;
    moveDirection = Vector3.zero;
    Camera.main.GetComponent <MouseCameraControl> ().InitPosition ();
    SetRunState ();
    waterContact.ReinitDryTime ();
  }
  
  // SLIDE TRANSITION
  private bool SlideTransition (Vector3 position) {
    // Do not switch to slide if player is actually climbing/jumping or if a jump is expected
    if (RunTransition(position)) {
      return false;
    }
    // A rising character never slides, so the start of a jump is not turned into a slide.
    if (moveDirection.y > 0) {
      return false;
    }
    // One of the contact frames is almost vertical, slide
    if (nbContacts > 0 && -lastContactFrame.forward.y < climbStartLimit) {
      // frame.forward is minus the contact normal, so -forward.y is the normal's y; below 0.5, a
      // slope steeper than 60°, the last contact counts as a slide surface.
      Debug.Log ("contact frames suggests slide " + lastContactHit.normal.y.ToString("F4") + " " + -lastContactFrame.forward.y);
      return true;
    }
    return false;
  }
  
  /// <summary>
  /// Casts five rays downward, from the centre and from points one radius forward, back, left and
  /// right, each starting one radius above position and reaching three radii. Any hit whose normal
  /// y is at least 0.5 (a slope of 60° or less) counts as walkable ground. Returns false while
  /// moving upward.
  /// </summary>
  private bool RunTransition(Vector3 position) {
    RaycastHit hit1, hit2, hit3, hit4, hit5;
    float rayLength = controller.radius * 3.0f;
    // Player does not run when it's climbing
    if (moveDirection.y > 0) {
      return false;
    }
    
    // Test 5 raycasts around player location
    if ( (Physics.Raycast (position + transform.up * controller.radius, - transform.up, out hit1, rayLength, ~ Utils.playerMask) && hit1.normal.y >= climbStartLimit) ||
         (Physics.Raycast (position + (transform.up - transform.forward) * controller.radius, - transform.up, out hit2, rayLength, ~ Utils.playerMask) && hit2.normal.y >= climbStartLimit) ||
         (Physics.Raycast (position + (transform.up + transform.forward) * controller.radius, - transform.up, out hit3, rayLength, ~ Utils.playerMask) && hit3.normal.y >= climbStartLimit) ||
         (Physics.Raycast (position + (transform.up - transform.right) * controller.radius, - transform.up, out hit4, rayLength, ~ Utils.playerMask) && hit4.normal.y >= climbStartLimit) ||
         (Physics.Raycast (position + (transform.up + transform.right) * controller.radius, - transform.up, out hit5, rayLength, ~ Utils.playerMask) && hit5.normal.y >= climbStartLimit) ) {
      return true;
    }
    return false;
  }     
  
  /// <summary>
  /// A single downward ray of radius + 0.1 starting one radius above the feet reaches 0.1 m below
  /// them; a floor whose normal y is at least 0.5 ends the slide.
  /// </summary>
  private bool SlideToRunTransition (Vector3 position) {
    RaycastHit hit;
    bool verticalRayResult;
    float rayLength = controller.radius + 0.1f;
    
    // Vertical ray
    verticalRayResult = Physics.Raycast(position + transform.up * controller.radius, - transform.up, out hit, rayLength, ~ Utils.playerMask);
    
    // Compute slider direction
    if (verticalRayResult) {
      if (hit.normal.y >= climbStartLimit) {
        Debug.Log ("vertical raycast suggests run");
        return true;
      }
    }

    return false;
  }

  // CLIMB TRANSITION
  private bool ClimbTransition (Vector3 point, Vector3 direction, out Vector3 climbObjectivePoint, out Vector3 climbObjectiveNormal) {
    // The outputs are zeroed so they are defined when the condition chain below stops before
    // CheckFinalClimbPosition runs.
    climbObjectivePoint = Vector3.zero;
    climbObjectiveNormal = Vector3.zero;

    // Every condition must hold: a Climbable contact in this move, climb force left, more than 0.2
    // s in the air, and a contact normal with y strictly between -0.5 and 0.5 (a wall, neither
    // floor nor ceiling). Only then does the raycast check of the hang position run.
    bool okay = nbContacts > 0 && lastContactHit.gameObject.tag == "Climbable" &&
      SaveData.hero.climbForce > 0 &&
      timeInAir > timeInAirBeforeClimb &&
      -lastContactFrame.forward.y < climbStartLimit &&
      -lastContactFrame.forward.y > climbEndLimit &&
        CheckFinalClimbPosition (point, direction,
      out climbObjectivePoint, out climbObjectiveNormal);

    return okay;
  }
  
  // CONTACT FRAME
  private void ComputeContactFrame (Vector3 point, Vector3 normal, out Frame frame) {
    // TOP
    if (normal.y < climbStartLimit) {
      // For a wall-like normal (y < 0.5) world up seeds the frame, so frame.up points up the wall;
      // for floors the facing direction seeds it instead, because world up would be almost
      // parallel to the normal and the cross product would vanish.
      frame.up = Vector3.up;
    } else {
      frame.up = transform.forward;
    }
    
    // FORWARD
    frame.forward = - normal;
    
    // RIGHT
    frame.right = Vector3.Cross (frame.up, frame.forward);
    // right = up × forward, then up is rebuilt as forward × right, which makes the three axes
    // orthogonal.
    frame.right.Normalize ();

    // TOP
    frame.up = Vector3.Cross (frame.forward, frame.right);
    frame.up.Normalize ();
    
    // PT
    frame.point = point;
    // A default Frame has contact false; the slide branch uses that flag to tell a real frame from
    // an empty one.
    frame.contact = true;
  }

  // Display of frame reference
  private void DisplayContactFrame (Vector3 position, Vector3 right, Vector3 forward, Vector3 up) {
    // Debug drawing: five vertices trace right → point → minus forward → point → up, showing the
    // three axes in one line strip.
    lineRenderer.enabled = true;
    lineRenderer.SetVertexCount (5);
    lineRenderer.SetColors(Color.red, Color.green);
    lineRenderer.SetWidth(0.2f, 0.2f);
    lineRenderer.SetPosition(0, position + right);
    lineRenderer.SetPosition(1, position);
    lineRenderer.SetPosition(2, position - forward);
    lineRenderer.SetPosition(3, position);
    lineRenderer.SetPosition(4, position + up);
  }
  
  private void DisplayContactFrame (Frame frame) {
    DisplayContactFrame (frame.point, frame.right, frame.forward, frame.up);
  }
    
  /// <summary>
  /// Turns stick axes into a world direction on the ground plane using the camera's flattened
  /// forward and right vectors, clamped to length 1 so diagonals are not faster: (1,1) has length
  /// √2 and is normalised to 1, while (0.5,0) stays at 0.5.
  /// </summary>
  private Vector3 GetDirectionFromCamera(float vertical, float horizontal) {
    Vector3 cameraForward = new Vector3(mainCamera.transform.forward.x, 0f, mainCamera.transform.forward.z); 
    cameraForward.Normalize();
    Vector3 cameraRight = new Vector3(mainCamera.transform.right.x, 0f, mainCamera.transform.right.z);
    cameraRight.Normalize();
    Vector3 direction = vertical * cameraForward + horizontal * cameraRight; 
    if (direction.sqrMagnitude > 1f) {
      direction.Normalize();
    }
    return direction;
  }
    
  /// <summary>
  /// timeInAir is updated before the move. It grows only when the enabled controller reports no
  /// ground and a 0.2 m downward ray, ignoring player and water, also finds nothing; otherwise it
  /// resets to zero.
  /// </summary>
  private CollisionFlags CharacterMove (Vector3 direction) {
    // The water is excluded here besides the player; either the controller or this short ray counts
    // as grounded.
    bool groundContact = Physics.Raycast (transform.position, - Vector3.up, 0.2f, ~ (Utils.playerMask | Utils.waterMask));
    if (controller.enabled && !controller.isGrounded && !groundContact) {
      timeInAir += Time.deltaTime;
    } else {
      timeInAir = 0f;
    }

    // Make move
    nbContacts = 0;
    // Contact data is cleared right before controller.Move because OnControllerColliderHit refills
    // it during that call; afterwards nbContacts counts only this move's hits.
    lastContactFrame.contact = false;
    contactHits.Clear ();
    contactFrames.Clear ();
    // While a climb or grapple step has the controller disabled, no move happens and the previous
    // contactFlags are returned.
    if (controller.enabled) {
      contactFlags = controller.Move (direction);
    }
    return contactFlags;
  }

  /// <summary>
  /// Turns 20% of the way (smoothOrientSpeed 0.2) toward the horizontal heading on each call, so
  /// turns converge over several ticks; a vector with no horizontal part keeps the current heading.
  /// The last step drops pitch and roll so the root stays upright even when direction had a
  /// vertical part.
  /// </summary>
  private void CharacterSmoothOrient (Vector3 direction) {
    direction.Normalize ();
    if (direction.x != 0 || direction.z != 0) {
      Quaternion orient = new Quaternion ();
      orient.SetLookRotation (direction);
      transform.rotation = Quaternion.Slerp (transform.rotation, orient, smoothOrientSpeed);
    }

    // Reset orientation towards 1 axis
    Vector3 anglesRun = transform.rotation.eulerAngles;
    Quaternion quaternionRun = Quaternion.Euler(0f, anglesRun.y, 0f); 
    transform.rotation = quaternionRun;
  }

  /// <summary>
  /// Returns how far behind a probe point its ray starts, and through distanceMax how long that ray
  /// is. The pull-back is stepValue·cos30° + |Δy|·tan30° + margin; for a point 1 m above position
  /// this gives 0.45·0.866 + 1·0.577 + 0.1 ≈ 1.07 m. Points above the reference use the back slope
  /// and the others the front slope; with both at 30° the two values are equal.
  /// </summary>
  private float GetRaycastOffsetAndDistance (Vector3 refPos, Vector3 newPos, out float distanceMax) {
    float deltaY = (newPos - refPos).y;
    float backLength = stepValue * Mathf.Cos (climbBackSlopeAngle / 180.0f * Mathf.PI) + Mathf.Abs (deltaY) * backSlopeCoeff + marginValue;
    float frontLength = stepValue * Mathf.Cos (climbFrontSlopeAngle / 180.0f * Mathf.PI) + Mathf.Abs (deltaY) * frontSlopeCoeff + marginValue;
    // distanceMax adds both lengths, the capsule radius, the wall gap and height × tan(back
    // slope), and is used as the length of that point's ray.
    distanceMax = backLength + frontLength + controller.radius + distanceToWall + controller.height * backSlopeCoeff;
    if (deltaY > 0f) {
      return backLength;
    } else {
      return frontLength;
    }
  }
  
  // CHECK CLIMBING STEP
  private bool CheckFinalClimbPosition (Vector3 position, Vector3 direction, out Vector3 correctedPosition, out Vector3 correctedNormal) {
    // This overload applies the step-depth limit; Aim's grapple test calls the five-argument form
    // with false so that distant targets are not rejected.
    return CheckFinalClimbPosition (position, direction, out correctedPosition, out correctedNormal, true);
  }
  
  /// <summary>
  /// Decides whether the character can hang on a wall at position while facing direction. Rays from
  /// the head, both lower sides and the middle, plus one from the feet, are pulled back and then
  /// cast along direction; all must hit, the four body rays must hit Climbable colliders, and the
  /// faces must be neither ceiling nor floor and nearly coplanar. On success it outputs the wall
  /// normal and a hang point set off the wall. Optional depth, water-capsule and SafePosition
  /// checks follow.
  /// </summary>
  private bool CheckFinalClimbPosition (Vector3 position, Vector3 direction, out Vector3 correctedPosition, out Vector3 correctedNormal, bool checkMoveDistance) {
    float height = controller.height;
    float radius = controller.radius;
    // right is horizontal and perpendicular to direction; a vertical direction would make it zero.
    Vector3 right = Vector3.Cross (Vector3.up, direction);
    Vector3 up = Vector3.up;
    correctedPosition = Vector3.zero;
    correctedNormal = Vector3.zero;

    // Check raycast before a step change
    float rayOffsetTop, rayOffsetRight, rayOffsetLeft, rayOffsetCenter, rayOffsetCapsule; 
    // ptTop and ptRight sit on the -0.8·radius·right side and ptLeft on the other side; the head
    // ray starts one radius below the top of the capsule.
    Vector3 ptTop = position + (height - radius) * up - 0.8f * radius * right;
    Vector3 ptRight = position + radius * up - 0.8f * radius * right;
    Vector3 ptLeft = position + radius * up + 0.8f * radius * right;
    Vector3 ptCenter = position + height / 2f * up;
    Vector3 ptCapsule = position;
    
    // Move all pts back to prevent bad stepping
    ptTop -= direction * GetRaycastOffsetAndDistance (position, ptTop, out rayOffsetTop);
    ptRight -= direction * GetRaycastOffsetAndDistance (position, ptRight, out rayOffsetRight);
    ptLeft -= direction * GetRaycastOffsetAndDistance (position, ptLeft, out rayOffsetLeft);
    ptCenter -= direction * GetRaycastOffsetAndDistance (position, ptCenter, out rayOffsetCenter);
    ptCapsule -= direction * GetRaycastOffsetAndDistance (position, ptCapsule, out rayOffsetCapsule);

    RaycastHit hitTop;
    RaycastHit hitLeft;
    RaycastHit hitRight;
    RaycastHit hitCenter;

    // ptLeft lies on the right-hand side and ptRight on the left, so the left ray writes hitRight
    // and the right ray writes hitLeft.
    bool contactTop = Physics.Raycast (ptTop, direction, out hitTop, rayOffsetTop, ~ Utils.playerMask);
    bool contactLeft = Physics.Raycast (ptLeft, direction, out hitRight, rayOffsetLeft, ~ Utils.playerMask);
    bool contactRight = Physics.Raycast (ptRight, direction, out hitLeft, rayOffsetRight, ~ Utils.playerMask);
    bool contactCenter = Physics.Raycast (ptCenter, direction, out hitCenter, rayOffsetCenter, ~ Utils.playerMask);
    // The feet ray keeps no hit data: only whether it hits matters, and its collider's tag is not
    // checked.
    bool contactMotion = Physics.Raycast (ptCapsule, direction, rayOffsetCapsule, ~ Utils.playerMask);
    
    if (!(contactTop && contactLeft && contactRight && contactCenter && contactMotion &&
          hitTop.collider.tag == "Climbable" && hitLeft.collider.tag == "Climbable" &&
          hitRight.collider.tag == "Climbable" && hitCenter.collider.tag == "Climbable")) {
      Debug.Log ("Member Ray pb " + contactTop + contactRight + contactLeft + contactCenter + contactMotion);
      return false;
    }
    
    // Normal to the wall
    Vector3 newWallNormal = - (hitLeft.normal + hitRight.normal + hitTop.normal) / 3f;
    // Normal to the contact plane
    Vector3 surfaceNormal = Vector3.Cross (hitRight.point - hitLeft.point, hitTop.point - hitLeft.point);
    // surfaceNormal is the cross product of two edges of the triangle formed by the side and top
    // hits, so it follows the actual contact plane; newWallNormal, minus the average of the three
    // hit normals, only measures depth differences below.
    surfaceNormal.Normalize ();
    
    // Reference frame of the surface
    right = Vector3.Cross (up, surfaceNormal);
    up = Vector3.Cross (surfaceNormal, right);

    // POS Z = -wall normal
    if (hitRight.normal.y < climbEndLimit || hitLeft.normal.y < climbEndLimit || hitTop.normal.y < climbEndLimit) {
      // Any face whose normal y is below -0.5 overhangs by more than 30° past vertical and is
      // treated as a ceiling.
      Debug.Log ("Pente trop negative (plafond!) " + hitLeft.normal.y + " " + climbEndLimit);
      return false;
    }
    
    // Depths measure how far the hit points spread along the wall normal; with maxDepthValue 0.33,
    // two hits 0.4 m apart in depth mean the faces are not coplanar and the spot is refused.
    float depthLeft = Mathf.Abs (Vector3.Dot (newWallNormal, hitLeft.point - hitRight.point));
    float depthTop = Mathf.Abs (Vector3.Dot (newWallNormal, hitTop.point - hitLeft.point));
    if (depthLeft > maxDepthValue || depthTop > maxDepthValue) {
      Debug.Log ("Appuis non coplanaires: " + depthLeft + " " + depthTop);
      return false;
    }
    if (hitTop.normal.y >= climbStartLimit || hitLeft.normal.y >= climbStartLimit || hitRight.normal.y >= climbStartLimit) {
      Debug.Log ("normal too vertical - it's a floor");
      return false;
    }

    // Compute final location
    correctedNormal = - surfaceNormal;
    Vector3 direct = new Vector3 (correctedNormal.x, 0f, correctedNormal.z);
    direct.Normalize ();
    // The hang point is the midpoint of the two side hits, lowered by one radius and offset
    // horizontally along the normal by radius + distanceToWall; with a radius of 0.3 that offset
    // is 0.32 m.
    correctedPosition = 0.5f * (hitRight.point + hitLeft.point) - radius * Vector3.up + (radius + distanceToWall) * direct;
    
    // Check direction and distance - not ok if climb several step
    if (checkMoveDistance) {
      // The depth limit applies only when the wall faces almost along the character's forward (dot
      // > 0.9); then a hang point more than stepValue (0.45 m) deeper or shallower along the
      // normal is refused.
      float facingDot = Vector3.Dot (surfaceNormal, this.transform.forward);
      if (facingDot > 0.9f) {
        float depthIncrease =  Vector3.Dot (surfaceNormal, correctedPosition - this.transform.position);
        if (System.Math.Abs(depthIncrease) > stepValue) {
          Debug.Log ("Depth diff pb" + System.Math.Abs(depthIncrease));
          return false;
        }
      }
    }
    
    // Check if a mesh is blocking middle of path
    if (Physics.CheckCapsule (correctedPosition + Vector3.up * radius,
                              correctedPosition + Vector3.up * (height - radius),
                              radius,
                              Utils.waterMask)) {
      // Only the water layer is tested here, so a hang point whose body capsule overlaps water is
      // refused.
      return false;
    }
    // SafePosition then refuses spots with geometry inside the body height at three side offsets.
    if (!SafePosition (correctedPosition)) {
      return false;
    }
    return true;
  }
  
  /// <summary>
  /// Returns true when a ray along the mesh's down axis finds, within climbDownJumpToEarth (0.5 m),
  /// a surface whose normal y is at least 0.5; Climb uses it to leave the wall downward.
  /// </summary>
  private bool GroundBelow (Vector3 position) {
    // Check physically
    float distY = climbDownJumpToEarth;
    RaycastHit contact;
    bool hit = Physics.Raycast (position, -meshTransform.up, out contact, distY, ~260);
    Vector3 referenceFloor = contact.point + marginValue * Vector3.up;
    Vector3 finalBottom = referenceFloor + controller.radius * Vector3.up;
    Vector3 finalTop = finalBottom + (controller.height - 2 * controller.radius) * Vector3.up;
    // Check is in ground
    bool isInGround =   false;
    
    Debug.Log ("below " + hit + " " + isInGround + " " + contact.normal + " " + position + " " + climbDownJumpToEarth);
    
    return hit && !isInGround && contact.normal.y >= climbStartLimit;
  }
  
  /// <summary>
  /// The ray runs along the mesh's up axis, and its length is divided by up.y so a tilted mesh
  /// still covers distY of height: up tilted to y = 0.8 turns 2 m into 2.5 m. Only steep downward
  /// faces (normal y &lt; -0.5) count as a roof.
  /// </summary>
  private bool RoofAboveHead (Vector3 position, float distY) {
    bool hit;
    RaycastHit contact;
    hit = Physics.Raycast (position, meshTransform.up, out contact, distY / meshTransform.up.y, ~ Utils.playerMask);
    
    Debug.DrawLine (position, position + distY * transform.up, Color.magenta, 2.0f);

    Debug.Log ("roof : " + hit + " " + (contact.normal.y < climbEndLimit));

    return hit && contact.normal.y < climbEndLimit;
  }

  /// <summary>
  /// The default reach is one climb step plus the body height.
  /// </summary>
  private bool RoofAboveHead (Vector3 position) {
    return RoofAboveHead (position, climbJump + controller.height);
  }

  /// <summary>
  /// Tests three columns, at -radius, 0 and +radius along the mesh's right axis, each with one ray
  /// up from the feet and one down from the head, both one body height long. Any hit means geometry
  /// inside the body volume, and the spot is refused. Casting both ways matters because a ray that
  /// starts inside a collider does not report it.
  /// </summary>
  private bool SafePosition (Vector3 position) {
    float height = controller.height;
    float radius = controller.radius;
    
    for (int i = -1; i < 2; i++) {
    
      // Chek roof and floor contacts
      // No contact beneath / above (roof)
      bool wallAbove = Physics.Raycast (position + i * radius * meshTransform.right,
        meshTransform.up,
        height,
        ~ Utils.playerMask);
      bool wallBelow = Physics.Raycast (position + i * radius * meshTransform.right + meshTransform.up * controller.height,
        -meshTransform.up,
        height,
        ~ Utils.playerMask);
      
      if (wallAbove || wallBelow) {
        return false;
      }
    }
    return true;
  }
  
  /// <summary>
  /// Tests whether the character can climb onto a ledge above. It finds the wall ahead, bends the
  /// upward move to follow the wall's tilt, places a probe beyond the ledge edge and casts down
  /// there for a floor. Success needs a floor hit with normal y of at least 0.5, no obstacle in a
  /// body capsule at the probe, no roof over the climb and nothing within one body height above the
  /// floor hit; getUpPosition is then set just above the floor.
  /// </summary>
  private bool GroundAbove (Vector3 position, out Vector3 getUpPosition) {
    getUpPosition = Vector3.zero;
    bool hitBefore;
    bool hitLater;
    RaycastHit hit;
    RaycastHit wallHit;
    Vector3 rotVector = Vector3.up;

    // Wall detection to ensure a good finishing
    // Init for MeshTransform, pb with wall size so:
    float distBeforeGap = controller.radius + marginValue + controller.height / 2f;
    hitBefore = Physics.Raycast (position + transform.up * controller.height / 2f,
                                 transform.forward,
                                 out wallHit,
                                 distBeforeGap,
                                 ~ Utils.playerMask);
    if (hitBefore) {
      // rotVector becomes the wall's upward direction (right × normal) with any component along
      // right removed; without a wall it stays world up.
      rotVector = Vector3.Cross (transform.right, wallHit.normal);
      rotVector = rotVector - Vector3.Dot (rotVector, transform.right) * transform.right;
    }
    
    // Compute normal
    float heightMove = controller.height - controller.radius + climbJump / 2f;
    // Dividing by rotVector.y makes the vertical part of the move exactly heightMove, to which
    // transform.up is added; with a unit rotVector at y = 0.8 and heightMove 1.5, the move along
    // the wall is 1.875 m.
    Vector3 dirMove = rotVector * heightMove / rotVector.y + transform.up;
    // Compute position as 2m front position
    Vector3 posTest =
      position + transform.forward * (controller.radius + distanceToWall) + dirMove;
    // The probe is raised by two radii and pushed one more radius forward, placing it above and
    // past the ledge edge.
    posTest += controller.radius * (2 * transform.up + transform.forward);
    // The downward ray reaches heightMove + 2 m below the probe.
    float distMove = heightMove + 2f;
    
    // Raycast to stop if no ground is available
    hitLater = Physics.Raycast (posTest, - transform.up, out hit, distMove, ~ Utils.playerMask);
    Debug.DrawLine (posTest, posTest - transform.up, Color.red, 2.0f);

    // Check test collider - with a capsule
    Vector3 bottom = posTest + Vector3.up * controller.radius; 
    Vector3 top = posTest + Vector3.up * (controller.height - controller.radius);
    bool isObstacle = Physics.CheckCapsule (bottom, top, controller.radius, ~ Utils.playerMask);

    // Check there's no roof & ground above - do not just check climbjump!
    float height = Mathf.Abs ((transform.position - hit.point).y) + controller.height;

    // The roof test covers the height difference to the floor found below the probe plus one body
    // height.
    if ( RoofAboveHead (position, height)) {
      return false;
    }
    
    if (!isObstacle && hitLater) {
      if (hit.normal.y >= climbStartLimit) {
        getUpPosition = hit.point + (0.87f * controller.radius + marginValue) * transform.up;
        // Special case: desyncrhonize contacts so check if quasi vertical ground above
        if (Physics.Raycast (hit.point, Vector3.up, controller.height)) {
          return false;
        }
        return true;
      }
    }
    return false;
  }
    
  // CLIMB
  private void Climb (float vertical, float horizontal, bool jump) {
    // One climbing tick. Climb force drains with frame time, and once it is empty while the
    // character waits on the wall, the character is ejected. In ClimbState.Wait the input selects
    // a single move: jump off, drop down, stop under a roof, step sideways, step up or down, step
    // around a corner, or get up onto a ledge. Each accepted move fills the objective fields,
    // disables the controller and switches to Move or GetUp. In Move or GetUp the pose is
    // interpolated over timeClimbStep, and then Climb returns to Wait or, after GetUp, drops into
    // Jump.
    Vector3 modifier = new Vector3 (0f, 0f, 0f);
    float tolerance = controller.radius;
    float radius = controller.radius;
		
    // Check climbForce
    SaveData.hero.climbForce -= Time.deltaTime;
    // The drain is one unit per second, so a climbForce of 3 lasts 3 s on the wall; running
    // refills it at 0.5 per second after 1 s on the ground.
    if (SaveData.hero.climbForce <= 0) {
      SaveData.hero.climbForce = 0;
      // An empty gauge ejects only between steps, so a step in progress always finishes; meanwhile
      // the force stays clamped at zero.
      if (climbState == ClimbState.Wait) {
        // Stop animations
        animator.SetBool("IsClimbMoving", false);
        animator.SetBool("IsClimbMovingRight", false);
        animator.SetBool("IsClimbMovingLeft", false);
        
        // Orient mesh on X axis
        meshTransform.rotation = Quaternion.LookRotation (transform.forward, Vector3.up);
        // Eject
        SetEjectState (- transform.forward, false, 0.5f);
        return;
      }
    }
    
    if (climbState == ClimbState.Wait) {
      // Dead zone: with both axes under 0.5 and no jump the character just hangs. Climb receives
      // the raw axes from Move.
      if (System.Math.Abs(horizontal) < 0.5f && System.Math.Abs(vertical) < 0.5f && !jump) {
        animator.SetBool("IsClimbMoving", false);
        animator.SetBool("IsClimbMovingRight", false);
        animator.SetBool("IsClimbMovingLeft", false);
        return;
      }
      // Horizontal input wins over vertical, and zeroing vertical keeps the later branches from
      // treating the move as diagonal; modifier is one climbJump (0.5 m) along the chosen axis.
      if (horizontal > 0) {
        modifier = climbJump * transform.right;
        animator.SetBool("IsClimbMoving", false);
        animator.SetBool("IsClimbMovingLeft", false);
        vertical = 0; // Prevent diagonal moves
      } else if (horizontal < 0) {
        modifier = - climbJump * transform.right;
        animator.SetBool("IsClimbMoving", false);
        animator.SetBool("IsClimbMovingRight", false);
        vertical = 0; // Prevent diagonal moves
      } else if (vertical > 0) {
        modifier = climbJump * transform.up;
        animator.SetBool("IsClimbMovingRight", false);
        animator.SetBool("IsClimbMovingLeft", false);
      } else if (vertical < 0) {
        modifier = - climbJump * transform.up;
        animator.SetBool("IsClimbMovingRight", false);
        animator.SetBool("IsClimbMovingLeft", false);
      }
		
      climbStartPoint = transform.position;
      // The start normal is taken from the mesh, which carries the wall's tilt, while the root
      // transform stays upright.
      climbStartNormal = - transform.Find ("hero").forward;
      climbStartTime = Time.time;
      float deltaZ1, deltaZ2;
      // deltaZ1 and deltaZ2 are how far a 30° wall shifts across the body height minus one radius,
      // for example (1.8 − 0.3)·0.577 ≈ 0.87 m; the corner probes below use them as forward
      // offsets.
      deltaZ1 = (controller.height - controller.radius) * backSlopeCoeff;
      deltaZ2 = (controller.height - controller.radius) * frontSlopeCoeff;
      
      // Jumping off first turns the mesh upright and starts the jump animation, then looks for
      // free space behind the character.
      if (enableJump && jump) {
        lastContactFrame = new Frame ();
        ComputeContactFrame (climbStartPoint, climbStartNormal, out lastContactFrame);
        
        // Orient mesh on X axis
        Vector3 anglesRun = meshTransform.rotation.eulerAngles;
        Quaternion quaternionRun = Quaternion.Euler(0f, anglesRun.y, 0f); 
        meshTransform.rotation = quaternionRun;
        
        // Set jump animation
        animator.SetBool("IsClimbMoving", false);
        animator.SetBool("IsClimbMovingRight", false);
        animator.SetBool("IsClimbMovingLeft", false);
        animator.SetBool("IsJumping", true);
		
        // Find a correct position
        LayerMask mask = (LayerMask)( Utils.playerMask | 4);
        bool hit = true;
        
        // Compute iterations before deciding it's a wall to climb or a wall to get up
        Vector3 bottom = transform.position + controller.radius * Vector3.up; 
        Vector3 top = bottom + (controller.height - controller.radius) * Vector3.up;
        int nb = 10;
        while (hit && nb > 0) {
          hit = Physics.CheckCapsule (bottom, top,
                                      tolerance,
                                      ~ mask);
          bottom -= 0.1f * transform.forward; 
          top = bottom + (controller.height - controller.radius) * Vector3.up;
          nb--;
        }
        if (nb >= 4) {
          // No wall - do a get up
          climbObjectiveNormal = -transform.forward;
          climbObjectivePoint = bottom - controller.radius * Vector3.up;
          climbState = ClimbState.GetUp;
          controller.enabled = false;
        }
      } else if (vertical < 0 && GroundBelow (transform.position)) {
        // Try to get down without jump
        LayerMask mask = (LayerMask)( Utils.playerMask | 4);
        bool hit = true;
        
        // Compute iterations before deciding it's a wall to climb or a wall to get up
        Vector3 bottom = transform.position + controller.radius * Vector3.up; 
        Vector3 top = bottom + (controller.height - controller.radius) * Vector3.up;
        int nb = 10;
        while (hit) {
          hit = Physics.CheckCapsule (bottom, top,
                                      tolerance,
                                      ~ mask);
          bottom -= 0.1f * transform.forward; 
          top = bottom + (controller.height - controller.radius) * Vector3.up;
          nb--;
        }
        if (nb >= 4) {
          // No wall - do a get up
          climbObjectiveNormal = -transform.forward;
          climbObjectivePoint = bottom - controller.radius * Vector3.up;
          climbState = ClimbState.GetUp;
          animator.SetBool("IsClimbMoving", false);
          controller.enabled = false;
        }
      } else if (vertical > 0 && RoofAboveHead (transform.position)) { // Invalid position: no jump possible above
        // Upward input with a roof within one step plus body height does nothing this tick.
        animator.SetBool("IsClimbMoving", false);
        return;
      } else if (horizontal > 0 &&
                CheckFinalClimbPosition (transform.position, transform.right,
                                  out climbObjectivePoint, out climbObjectiveNormal) ||
                 horizontal < 0 &&
                CheckFinalClimbPosition (transform.position, -transform.right,
                                  out climbObjectivePoint, out climbObjectiveNormal)) {
        // Move sideways
        climbState = ClimbState.Move;
        // Sideways steps are tried first by probing from the current spot toward the side, which
        // finds a climbable wall lying on that side.
        if (horizontal > 0) {
          animator.SetBool("IsClimbMovingRight", true);
        } else if (horizontal < 0) {
          animator.SetBool("IsClimbMovingLeft", true);
        }
        controller.enabled = false;
      } else if (CheckFinalClimbPosition (transform.position + modifier, transform.forward,
                                   out climbObjectivePoint, out climbObjectiveNormal) ||
                CheckFinalClimbPosition (transform.position + modifier / 2f, transform.forward,
                                   out climbObjectivePoint, out climbObjectiveNormal)) {
        // Move
        climbState = ClimbState.Move;
        // The plain step probes the wall ahead from the shifted position and, if that fails, from
        // half the shift, for example 0.25 m instead of 0.5 m.
        if (vertical > 0 || vertical < 0) {
          animator.SetBool("IsClimbMoving", true);
        } else if (horizontal > 0) {
          animator.SetBool("IsClimbMovingRight", true);
        } else if (horizontal < 0) {
          animator.SetBool("IsClimbMovingLeft", true);
        }
        controller.enabled = false;
      } else if (horizontal > 0
                 && CheckFinalClimbPosition (transform.position + (transform.right * (climbJump + radius) + transform.forward * (radius * 2f + marginValue)), -transform.right,
                                             out climbObjectivePoint, out climbObjectiveNormal)
                 || horizontal > 0
                 && CheckFinalClimbPosition (transform.position + (transform.right * (climbJump + radius) + transform.forward * (radius * 2f + marginValue - deltaZ1)), -transform.right,
                                             out climbObjectivePoint, out climbObjectiveNormal)
                 || horizontal > 0
                 && CheckFinalClimbPosition (transform.position + (transform.right * (climbJump + radius) + transform.forward * (radius * 2f + marginValue + deltaZ2)), -transform.right,
                                             out climbObjectivePoint, out climbObjectiveNormal)
                 || horizontal < 0
                 && CheckFinalClimbPosition (transform.position + (- transform.right * (climbJump + radius) + transform.forward * (radius * 2f + marginValue)), transform.right,
                                             out climbObjectivePoint, out climbObjectiveNormal)
                 || horizontal < 0
                 && CheckFinalClimbPosition (transform.position + (- transform.right * (climbJump + radius) + transform.forward * (radius * 2f + marginValue - deltaZ1)), transform.right,
                                             out climbObjectivePoint, out climbObjectiveNormal)
                 || horizontal < 0
                 && CheckFinalClimbPosition (transform.position + (- transform.right * (climbJump + radius) + transform.forward * (radius * 2f + marginValue + deltaZ2)), transform.right,
                                             out climbObjectivePoint, out climbObjectiveNormal)
                ) {
        // Or move if it's practicable on the side but with a jump and a small move forward
        climbState = ClimbState.Move;
        // Corner step: the probe point moves one climbJump plus radius to the side and about two
        // radii plus margin forward, then probes back toward the original side; three forward
        // depths are tried, unshifted, shifted by −deltaZ1 and shifted by +deltaZ2.
        if (horizontal > 0) {
          animator.SetBool("IsClimbMovingRight", true);
        } else if (horizontal < 0) {
          animator.SetBool("IsClimbMovingLeft", true);
        }
        controller.enabled = false;
      } else if (vertical > 0 &&
                 GroundAbove (transform.position, out climbObjectivePoint)) {
        // Getting up onto a ledge: GroundAbove supplies the floor point, and the end of this GetUp
        // step switches to Jump.
        climbObjectiveNormal = -transform.forward;
        climbState = ClimbState.GetUp;
        controller.enabled = false;
        animator.SetBool("IsClimbMoving", false);
        animator.SetBool("IsJumping", true);
      } else {
        // No move fits, so the animations stop and the character stays in Wait.
        animator.SetBool("IsClimbMoving", false);
        animator.SetBool("IsClimbMovingRight", false);
        animator.SetBool("IsClimbMovingLeft", false);
      }
    } else {
      // climbCoef rises linearly from 0 to 1 over timeClimbStep; 0.0625 s into a step gives 0.5,
      // halfway in both position and rotation.
      float climbCoef = (Time.time - climbStartTime) / timeClimbStep;
      climbCoef = Mathf.Clamp (climbCoef, 0f, 1f);
      // Main character rotation: slerp between frame rotation start / end
      Vector3 endNormal = new Vector3 (climbObjectiveNormal.x, 0f, climbObjectiveNormal.z);
      // The root rotation uses only the horizontal parts of the normals so the controller stays
      // upright; the mesh below receives the full tilt.
      endNormal.Normalize ();
      Vector3 startNormal = new Vector3 (climbStartNormal.x, 0f, climbStartNormal.z);
      startNormal.Normalize ();
      Quaternion startQuaternion = Quaternion.LookRotation (- startNormal, Vector3.up); 
      Quaternion endQuaternion = Quaternion.LookRotation (- endNormal, Vector3.up); 
      transform.rotation = Quaternion.Slerp (startQuaternion, endQuaternion, climbCoef);
      
      // Mesh orientation - slerp between mesh start/end
      Quaternion startMeshQuaternion = Quaternion.LookRotation (- climbStartNormal, Vector3.up); 
      Quaternion endMeshQuaternion = Quaternion.LookRotation (- climbObjectiveNormal, Vector3.up); 
      meshTransform.rotation = Quaternion.Slerp (startMeshQuaternion, endMeshQuaternion, climbCoef);
		
      // Character translation - lerp between start and objective position
      transform.position = climbStartPoint + (climbObjectivePoint - climbStartPoint) * climbCoef;
		
      // At the end of a step the controller is turned back on; until then the transform is set
      // directly and collisions are not resolved.
      if (climbCoef >= 1f) {
        // End of step
        controller.enabled = true;
        if (climbState == ClimbState.Move) {
          climbState = ClimbState.Wait;
        } else {
          // After a get-up the character falls into Jump without an impulse and lands through
          // RunTransition.
          SetJumpState (Vector3.zero, false);
          return;
        }
      }
    }
    // moveDirection is held at zero while climbing, so leaving the wall starts with no speed
    // unless an eject or jump sets one.
    moveDirection = Vector3.zero;
  }
  
  // GRAPPLE
  private void Grappling () {
    // Grapple boost
    float speedGrapple = 50f;
		
    // The pull runs at a constant 50 m/s: coef is elapsed time × 50 / distance, so a 10 m pull
    // takes 0.2 s. climbStartPoint and climbStartTime were set by SetGrapleState.
    Vector3 direction = climbObjectivePoint - climbStartPoint;
    float pullDistance = direction.magnitude;
    float coef = (Time.time - climbStartTime) * speedGrapple / pullDistance;
    coef = Mathf.Clamp (coef, 0f, 1f);
		
    // Main character rotation: slerp between frame rotation start / end
    Vector3 dir = direction.normalized;
    Vector3 right = Vector3.Cross (Vector3.up, dir);
    Vector3 up = Vector3.Cross (dir, right);
    Quaternion dirQuaternion = Quaternion.LookRotation (dir, up);
    // Slerp with t = 1 sets the mesh directly to face along the pull.
    meshTransform.rotation = Quaternion.Slerp (meshTransform.rotation, dirQuaternion, 1.0f);
		
    // Character translation - lerp between start and objective position
    transform.position = climbStartPoint + (climbObjectivePoint - climbStartPoint) * coef;
		
    // Display graple
    lineRenderer.enabled = true;
    lineRenderer.SetPosition(0, rightHandTransform.position);
    // The rope runs from the right hand to the target point raised to eye height.
    lineRenderer.SetPosition(1, climbObjectivePoint + eyePosition);
    lineRenderer.SetColors (Color.magenta, Color.blue);
    lineRenderer.SetVertexCount(2);
    lineRenderer.SetWidth(0.1f, 0.1f);
		
    // At the end the character enters Climb at the grapple target, using the normal found by Aim;
    // the new climb step starts from the current spot, which is already the target.
    if (coef >= 1f) {
      // End of step
      controller.enabled = true;
      Instantiate (Resources.Load ("Prefabs/Effects/Particles/jumpSmoke"), transform.position + controller.center, Quaternion.identity);
      SetClimbingState (climbObjectivePoint, climbObjectiveNormal);
    }
  }
  
  // JUMP
  private void Jump (float vertical, float horizontal) {
    // Air control: input becomes a camera-relative direction, and with no input the current
    // horizontal speed divided by runSpeed is reused, so momentum is kept.
    Vector3 directionLocal = GetDirectionFromCamera(vertical, horizontal);

    // Limit data of the orientation
    Vector3 runningDirection = new Vector3 (moveDirection.x, 0, moveDirection.z);
    if (directionLocal.magnitude == 0) {
      directionLocal = runningDirection / runSpeed;
    }
    
    // Smooth motion when starting jump
    float interp = Time.time - jumpTimeStart;
    // During the first second after jumpTimeStart each tick moves the horizontal speed toward
    // runSpeed × input by a fraction equal to the elapsed time; after one second it is set
    // directly.
    if (interp <= 1) {
      runningDirection = Vector3.Lerp (runningDirection, runSpeed * directionLocal, interp);
    } else {
      runningDirection = runSpeed * directionLocal;
    }

    // Stop when hitting a ceiling
    if ((contactFlags & CollisionFlags.Above) != 0) {
      // A ceiling hit in the previous move cancels all speed, upward speed included, so the
      // character starts falling.
      moveDirection = Vector3.zero;
    } else {
      // Compute move directions - no damping
      moveDirection = new Vector3 (0f, moveDirection.y, 0f); // Remove all impulse during jumps
    }
    // Gravity accumulates only on y; x and z are rebuilt each tick from runningDirection, so
    // horizontal speed never builds up.
    moveDirection += Physics.gravity * Time.deltaTime;
    moveDirection += runningDirection;

    // Smooth changement of directions
    CharacterSmoothOrient (moveDirection);

    // Move using the controller
    CharacterMove (moveDirection * Time.deltaTime);
    
    // Switch to climb when comming in collision with a wall
    if (ClimbTransition (transform.position, transform.forward, out climbObjectivePoint, out climbObjectiveNormal)) {
      // Climbable contact
      SetClimbingState (climbObjectivePoint, climbObjectiveNormal);
    } else if (controller.isGrounded && RunTransition (transform.position)) {
      // Priority after the move: a climbable wall first, then walkable ground, then a steep slope;
      // landing also requires controller.isGrounded.
      SetRunState ();
    } else if (controller.isGrounded && SlideTransition (transform.position)) {
      SetSlideState ();
    }
  }

  // EJECT
  private void Eject () {
    // Compute move directions
    moveDirection += Physics.gravity * Time.deltaTime;

    // Smooth changement of directions
    CharacterSmoothOrient (moveDirection);

    // Move using the controller
    CharacterMove (moveDirection * Time.deltaTime);
    
    // Switch to climb when comming in collision with a wall
    if (ClimbTransition (transform.position, transform.forward, out climbObjectivePoint, out climbObjectiveNormal)) {
      // Climbable contact
      SetClimbingState (climbObjectivePoint, climbObjectiveNormal);
    } else if (controller.isGrounded && RunTransition (transform.position)) {
      SetRunState ();
    } else if (controller.isGrounded && SlideTransition (transform.position)) {
      SetSlideState ();
    } else if (Time.time > jumpTimeStart + stunnedTime) {
      // With no landing or wall within stunnedTime seconds (1.2 s by default) of jumpTimeStart,
      // the flight continues as a Jump at the current speed, which gives back air control.
      SetJumpState (moveDirection, false);
    }
  }

  // SLASH
  private void Slash () {
    // Slashing always puts the bo in hand, swapping out any other item at once without the
    // get-item animation.
    if (selectedItem != ItemName.Bo) {
      HideHeldItem(selectedItem);
      selectedItem = ItemName.Bo;
      ShowHeldItem (selectedItem);
    }
    
    // Reset x,z for movements
    if (controller.isGrounded) {
      // On the ground each tick starts from zero speed; in the air the vertical speed is kept so
      // gravity keeps building.
      moveDirection = Vector3.zero;
    } else {
      // Remove all changes to move direction, excep newly added y
      moveDirection = new Vector3 (0f, moveDirection.y, 0f);
    }
    
		// The lunge uses the horizontal part of slashDirection, pushed at runSpeed and adjusted to
		// the slope by CorrectDirection.
		Vector3 directionLocal = new Vector3 (slashDirection.x, 0f, slashDirection.z);
    // Set run smoke
    SetRunSmokeRate (slashDirection.magnitude);

    // Smooth changement of directions
    directionLocal.Normalize ();
    Vector3 correctedDirection = CorrectDirection (directionLocal);

    moveDirection += runSpeed * correctedDirection;
    moveDirection += Physics.gravity * Time.deltaTime;

    // Smooth orientation
    CharacterSmoothOrient (directionLocal);

    // Move using the controller
    CharacterMove (moveDirection * Time.deltaTime);

    // Set attack
    if (animator.GetInteger("AttackNumber") == 100) { // Mega attack
      // Modify contact zone
      heldItem[(int) ItemName.Bo].GetComponent<BoxCollider> ().size = new Vector3 (1.0f, 2.5f, 1.0f);
      // Mega attack values: larger collider, impact power 12, damage 5, and every trail under the
      // bo emits while the AttackHitR curve is positive.
      heldItem[(int) ItemName.Bo].GetComponent<Weapon> ().impactPower = 12f;
      heldItem[(int) ItemName.Bo].GetComponent<Weapon> ().damage = 5;
      MeleeWeaponTrail[] trails = heldItem[(int) ItemName.Bo].GetComponentsInChildren<MeleeWeaponTrail> ();
      foreach (MeleeWeaponTrail trail in trails) {
        trail.Emit = animator.GetFloat("AttackHitR") > 0;
      }
    } else {
      // Normal slashes use the small collider, impact power 3 and damage equal to the combo count,
      // so the third chained slash deals 3; only the trail on the bo's root object is driven.
      heldItem[(int) ItemName.Bo].GetComponent<BoxCollider> ().size = new Vector3 (0.6f, 1.2f, 0.6f);
      heldItem[(int) ItemName.Bo].GetComponent<Weapon> ().impactPower = 3f;
      heldItem[(int) ItemName.Bo].GetComponent<Weapon> ().damage = animator.GetInteger("AttackNumber");
      heldItem[(int) ItemName.Bo].GetComponent<MeleeWeaponTrail> ().Emit = animator.GetFloat("AttackHitR") > 0;
    }
		// AttackEnd is edge-detected against lastAttackEnd, so the chain decision runs once, on
		// the tick the curve turns positive.
		if (animator.GetFloat("AttackEnd") > 0 && lastAttackEnd <= 0) {
      MeleeWeaponTrail[] trails = heldItem[(int) ItemName.Bo].GetComponentsInChildren<MeleeWeaponTrail> ();
      foreach (MeleeWeaponTrail trail in trails) {
        trail.Emit = false;
      }
      Debug.Log (Time.time + " End Attack");
      // A slash queued by SetNextSlash during the AttackNext window chains here; otherwise the
      // character returns to Run.
      if (nextSlash) {
        SetSlashState ();
      } else {
        SetRunState ();
      }
    }
    lastAttackEnd = animator.GetFloat("AttackEnd");
  }

  /// <summary>
  /// Adapts a flat move direction to the ground under the feet, using a ray from 0.1 m up and 0.5 m
  /// long that ignores player and water. runNormal moves 20% toward the hit normal per call. Only
  /// walkable slopes (normal y ≥ 0.5) with a clear slope component (|dot| &gt; 0.1) change the
  /// direction; flat ground or no hit returns it unchanged.
  /// </summary>
  private Vector3 CorrectDirection (Vector3 direction) {
    RaycastHit hit;
    // Raycast to compute normal
    Vector3 targetNormal = Vector3.up;
    bool contactOK = Physics.Raycast (transform.position + Vector3.up * 0.1f,
        -Vector3.up,
        out hit,
        0.5f,
        ~ (Utils.playerMask | Utils.waterMask));
    if (contactOK) {
      targetNormal = hit.normal;
    }
    runNormal = Vector3.Lerp (runNormal, targetNormal, 0.2f);
    runNormal.Normalize ();

    // Modify direction
    Vector3 correctedDirection = direction;
    if (contactOK &&
        Vector3.Dot (targetNormal, direction) > 0.1f && targetNormal.y >= climbStartLimit) {
      // If going up or down a slope, project move direction on new slope frame
      correctedDirection = correctedDirection - runNormal * Vector3.Dot (direction, runNormal);
      // Conserve velocity magnitude
      float originalNorm = direction.magnitude;
      float newNorm = new Vector3 (correctedDirection.x, 0, correctedDirection.z).magnitude;
      // Downhill (dot > 0.1) the projected vector is rescaled so its horizontal length equals the
      // original; a projected horizontal length of 0.9 is scaled by 1/0.9, keeping ground speed.
      correctedDirection = correctedDirection * originalNorm / newNorm;
    } else if (contactOK &&
               Vector3.Dot (targetNormal, direction) < -0.1f && targetNormal.y >= climbStartLimit) {
      // If going up or down a slope, project move direction on new slope frame
      correctedDirection = correctedDirection - runNormal * Vector3.Dot (direction, runNormal);
      // Conserve velocity magnitude
      float originalNorm = direction.magnitude;
      float newNorm = new Vector3 (correctedDirection.x, 0, correctedDirection.z).magnitude;
      // Uphill (dot < -0.1) the result is the original flat vector scaled by the projected
      // horizontal length, so a ratio of 0.9 turns speed 5 into 4.5.
      correctedDirection = direction * newNorm / originalNorm;
    }
    return correctedDirection;
  }
    

  // MOVE
  private void Move (float vertical, float horizontal, float verticalRaw, float horizontalRaw, bool jump) {
    // Runs once per physics tick: the shared timers advance, input becomes a camera-relative
    // direction, and the branch for the current state moves the character and may change state;
    // the water contact then receives the resulting state and speed.
    timeSinceLastSlash += Time.deltaTime;
    if (state != State.Swim) {
      // timeSinceSwim counts only time spent in Swim, so buoyancy and drag begin 0.2 s after
      // entering water.
      timeSinceSwim = 0;
    } else {
      timeSinceSwim += Time.deltaTime;
    }
    // Rises every tick and is reset only when the run branch stores a new ground pose.
    timeSinceLastGround += Time.deltaTime;
    
    // Fetch camera direction
    Vector3 directionLocal = GetDirectionFromCamera(vertical, horizontal);
    
    // State dependent processing
    if (state == State.Slide) {
    
      // directionSlide is the horizontal input signed by whether the slope's right axis agrees
      // with the camera's right, so pushing toward screen right always moves toward screen right.
      Vector3 right = new Vector3 (mainCamera.transform.right.x, 0f, mainCamera.transform.right.z); // Camera right on XZ plane
      float directionSlide = horizontal * Mathf.Sign (Vector3.Dot (right, lastContactFrame.right)); // 1 looking right slope, -1 left slope
      
      // Initialize contact frame with moving frame reference - used as default.
      // if in opposite phase of normal, compute again frame from new normal
      RaycastHit hit1, hit2, hit3;
      float distContact;
      Vector3 rayCenter;
      Frame contactFrame;
      bool detect;
      bool frameFound = false;
      contactFrame = new Frame ();
      
      // Detect slope with three raycasts from character center
      rayCenter = transform.position + controller.radius * (transform.up - transform.forward);
      // Three downward rays, reaching radius + margin + 0.5, start just above a point one radius
      // up and one radius behind the character: the centre ray first, then the rays offset along
      // world +X and −X. The first steep hit (normal y < 0.5) defines the slide frame.
      distContact = controller.radius + marginValue + 0.5f;
      detect = Physics.Raycast (rayCenter + Vector3.up * marginValue, -Vector3.up, out hit1, distContact, ~ Utils.playerMask);
      if (detect) {
        if (hit1.normal.y < climbStartLimit) {
          ComputeContactFrame (hit1.point, hit1.normal, out contactFrame);
          frameFound = true;
        }
      }
    
      if (!frameFound) {
        detect = Physics.Raycast (rayCenter + Vector3.up * marginValue + Vector3.right * controller.radius, -Vector3.up, out hit2, distContact, ~ Utils.playerMask);
        bool detectLeft = Physics.Raycast (rayCenter + Vector3.up * marginValue - Vector3.right * controller.radius, -Vector3.up, out hit3, distContact, ~ Utils.playerMask);
        if (detect && hit2.normal.y < climbStartLimit) {
          ComputeContactFrame (hit2.point, hit2.normal, out contactFrame);
          frameFound = true;
        } else if (detectLeft && hit3.normal.y < climbStartLimit) {
          ComputeContactFrame (hit3.point, hit3.normal, out contactFrame);
          frameFound = true;
        }
      }
      
      // With no steep hit the last collision frame is reused, but only while grounded; otherwise
      // contactFrame stays a default with contact false.
      if (!frameFound && controller.isGrounded) {
        contactFrame = lastContactFrame;
      }
      
      // Compute forces
      // - Lateral move in direction of the slope (using direction pressed by player)
      Vector3 slideDirection = - slidePower * contactFrame.up + directionSlide * runSpeed * contactFrame.right;
      // Slide speed is slidePower (7) down the slope along -frame.up, plus runSpeed ×
      // directionSlide across it; full sideways input adds 5 m/s sideways.
      if (controller.isGrounded && contactFrame.contact) {
        // - Add gravity vector pulling down the character along the slope
        moveDirection = slideDirection;
      } else {
        // In the air a known frame still pulls along the slope without steering; with no frame the
        // previous speed is kept and only gravity is added.
        if (contactFrame.contact) {
          moveDirection = - slidePower * contactFrame.up;
        }
        Debug.Log ("No slope contact " + controller.isGrounded + " " + contactFrame.contact);
      }
      moveDirection += Physics.gravity * Time.deltaTime;
      
      // Smooth orientation
      CharacterSmoothOrient (moveDirection);
      
      // Deplacement
      CharacterMove (moveDirection * Time.deltaTime);

      // State transition
      if (controller.isGrounded) {
        // Slide exits: a jump once the slide is older than timeBeforeJump (0.2 s), walkable floor
        // under the feet (Run), or more than timeInAirBeforeJump (0.5 s) airborne (falling Jump).
        if (enableJump && jump && Time.time - slideStartTime > timeBeforeJump) {
          SetJumpState (moveDirection);
        } else if (SlideToRunTransition (transform.position)) {
          SetRunState ();
        }
      } else if (timeInAir > timeInAirBeforeJump) {
        SetJumpState (moveDirection, false);
      }
    } else if (state == State.Run) {
      if (controller.isGrounded) {
        // Grounded running rebuilds speed from zero every tick; airborne running keeps only the
        // vertical speed, so gravity accumulates until the 0.5 s fall threshold below.
        moveDirection = Vector3.zero;
        
        // Store for party (and normal aborption)
        if (timeSinceLastGround > 1f) {
          // The respawn pose is saved at most once per second while grounded.
          lastGroundPosition = transform.position;
          lastGroundRotation = transform.rotation;
          timeSinceLastGround = 0;
        }

        // Refill climb power - reloading is at constant "speed"
        if (Time.time - runStartTime > timeBeforeForceRefill) { // Characer is not climbing each time its on the ground :(
          // Refill starts 1 s after entering Run, at 0.5 per second, capped at climbForceMax; with
          // a maximum of 3, an empty gauge is full 6 s after the delay.
          SaveData.hero.climbForce += climbForceReloadSpeed * Time.deltaTime;
          if (SaveData.hero.climbForce > SaveData.hero.climbForceMax) {
            SaveData.hero.climbForce = SaveData.hero.climbForceMax;
          }
        }
      } else {
        // Remove all changes to move direction, excep newly added y
        moveDirection = new Vector3 (0f, moveDirection.y, 0f);
      }

      // Choose animations
      bool isInFightMode = IsFightMode ();
      animator.SetBool("IsFightIdle", isInFightMode);

      // Time out to remove bo
      if (!isInFightMode && selectedItem == ItemName.Bo && timeSinceLastSlash > 5f && !animator.GetBool("IsRunning")) {
        // The bo is put away after 5 s without a slash, when no guard is active and the character
        // is standing still.
        animator.SetInteger("GetBackItemNb", 1); // 1 = Bo
        HideAllHeldItems ();
        selectedItem = ItemName.None;
      } else {
        animator.SetInteger("GetBackItemNb", 0);
      }

      // No running animation if no moving event
      animator.SetBool("IsRunning", verticalRaw != 0 || horizontalRaw != 0 || directionLocal.magnitude > 0.35f);

      // Run smoke
      SetRunSmokeRate (directionLocal.magnitude);

      // Smooth changement of directions
      Vector3 correctedDirection = CorrectDirection (directionLocal);
		
      // Horizontal speed is runSpeed (5) times the slope-corrected input, so full input gives 5
      // m/s on flat ground; gravity then adds one tick of fall speed.
      moveDirection += runSpeed * correctedDirection;
      moveDirection += Physics.gravity * Time.deltaTime;

      // Orientation follows the move direction
      Vector3 orientation = directionLocal;
      
      // Orientation when aiming
      if (animator.GetBool("IsAiming") || animator.GetBool("IsGrapleAiming")) {
        // While aiming, the character turns with the camera instead of following the input.
        orientation = new Vector3 (mainCamera.transform.forward.x, 0f, mainCamera.transform.forward.z); // Camera forward on XZ plane
      }
      
      // Check stop talking
      if (GameManager.GetInGameState() != GameManager.InGameState.Dialog) {
        // speaking is cleared as soon as the dialog ends, before it is read below.
        speaking = false;
      }
      
      // Reorient character when talking to NPC
      if (speaking) {
        // actionObject is the NPC trigger stored by OnTriggerStay; while speaking, the character
        // turns toward it.
        Vector3 orient = actionObject.transform.position - this.transform.position;
        orientation = (new Vector3 (orient.x, 0f, orient.z)).normalized;
      }

      // Smooth changement of directions
      CharacterSmoothOrient (orientation);

      // Move using the controller
      CharacterMove (moveDirection * Time.deltaTime);
			
      // Switch to slide when comming on a slope
      if (controller.isGrounded) {
        // Ground exits: a jump once Run is older than 0.2 s, a steep slope to Slide, and otherwise
        // the speed is zeroed so no fall speed builds while standing.
        if (enableJump && jump && Time.time - runStartTime > timeBeforeJump) {
          SetJumpState (moveDirection);
        } else if (SlideTransition (transform.position)) {
          SetSlideState ();
        } else {
          moveDirection = Vector3.zero;
        }
      } else if (timeInAir > timeInAirBeforeJump) {
        // Walking off a ledge stays in Run for up to 0.5 s of air time before switching to a Jump
        // fall, so short drops do not start the jump animation.
        SetJumpState (moveDirection, false);
      }
    } else if (state == State.Jump) {
      Jump (vertical, horizontal);
    } else if (state == State.Eject) {
      Eject ();
    } else if (state == State.Climb) {
      Climb (verticalRaw, horizontalRaw, jump);
    } else if (state == State.Graple) {
      Grappling ();
    } else if (state == State.Slash) {
      Slash ();
    } else if (state == State.Stunned) {
      // The knock-back arc follows gravity until the character is grounded and not rising; it
      // calls controller.Move directly, so the contact counters are not reset for this move.
      if (controller.isGrounded && moveDirection.y <= 0) {
        moveDirection = Vector3.zero;
      } else {
        moveDirection += Physics.gravity * Time.deltaTime;
      }
      controller.Move (moveDirection * Time.deltaTime);
      Quaternion newRotationStunned = new Quaternion ();
      // The character faces against its knock-back, turning 40% per tick, and keeps its heading
      // when horizontal speed is below 0.01.
      Vector3 dirStunned = - moveDirection;
      dirStunned = new Vector3 (dirStunned.x, 0, dirStunned.z);
      if (dirStunned.magnitude > 0.01f) {
        newRotationStunned.SetLookRotation (dirStunned);
        transform.rotation = Quaternion.Slerp (transform.rotation, newRotationStunned, 0.4f);
      }
      
      // Go back to run state after the stunned delay
      if (Time.time > stunnedTime + stunnedDelay && SaveData.hero.life > 0) {
        // After stunnedDelay (0.3 s) a living character returns to Run; at zero life it stays
        // Stunned with IsSleeping set, and Update loads the title menu.
        SetRunState ();
      } else if (Time.time > stunnedTime + stunnedDelay) {
        // Game over
        animator.SetBool("IsSleeping", true);
      }
    } else if (state == State.Swim) {
      // Remove all changes to move direction, excep newly added y
      if (controller.isGrounded) {
        // In water the horizontal speed is rebuilt every tick from the input at swimSpeed (3).
        moveDirection = Vector3.zero;
      } else {
        moveDirection = new Vector3 (0f, moveDirection.y, 0f);
      }

      // Modifiy ground heigh reference
      float diff = transform.position.y - (swimRef.y - 0.45f);
      // Make character float if too deep
	  if (diff < -2) {
		// To be sure it's swiming
		moveDirection = Vector3.up * 0.5f;
      }

      // No swim => slow down
      if (!SaveData.hero.swimEnabled) {
		// Without swimEnabled the character is also held still here: the back-up coroutine and
		// bubbles start once, and input and jump are cancelled.
		if (!hasDrown) {
		  hasDrown = true;
		  StartCoroutine (Utils.BackUp ());
          Instantiate (Resources.Load ("Prefabs/Effects/Particles/bubbles"), new Vector3 (transform.position.x, swimRef.y, transform.position.z), Quaternion.identity);
        }
		directionLocal = Vector3.zero;
        jump = false;
      }

      // diff is the depth below a level 0.45 m under the surface, clamped to [-1, 0]; coef 1/0.75
      // ≈ 1.33 turns it into buoyancy, so at 1 m or deeper it adds about 13 m/s² upward with
      // gravity at -9.81, and nothing above that level.
      float coef = 1.0f / 0.75f;
      diff = Mathf.Clamp (diff, -1f, 0f);

	  // Gravity
      moveDirection += Physics.gravity * Time.deltaTime;
      // Buoyancy and drag begin 0.2 s after entering water; drag multiplies the whole speed by
      // 0.93 per tick, so about 30% is lost in five ticks.
      if (timeSinceSwim > 0.2f) {
        // Piscine up impulse
        moveDirection += Physics.gravity * Time.deltaTime * (coef * diff);
        // Swim "resistance"
        moveDirection *= 0.93f;
      }
      
      // Play swimming animation based on input
      bool inputControl = verticalRaw != 0 || horizontalRaw != 0 || directionLocal.magnitude > 0.35f;
      animator.SetBool("IsSwimming", inputControl);
      timeSinceLastSwimSound += Time.deltaTime;
      if (inputControl && timeSinceLastSwimSound > 0.8f) {
        timeSinceLastSwimSound = 0;
      }
      
      // Find correct move direction in swim mode
      moveDirection += swimSpeed * directionLocal;
      
      // Smooth orientation
      CharacterSmoothOrient (directionLocal);
		
      // Move using the controller
      CharacterMove (moveDirection * Time.deltaTime);

      // Jump
      if (enableJump && jump && diff > -0.9f && moveDirection.y >= -0.1f) {
        // Jumping out of water requires being near the surface (diff above -0.9) and not sinking
        // faster than 0.1; SetJumpState then gives 1.2 × jumpSpeed.
        SetJumpState (moveDirection, true);
      }
      
      // Get back to surface if exists
      if (RunTransition (transform.position)) {
        // Ground under the feet ends swimming only when the body is high enough, above the surface
        // minus 0.65 body heights, which is 1.17 m below it for a 1.8 m controller.
        if (transform.position.y > swimRef.y - controller.height * 0.65f) {
          SetRunState ();
        }
      } // Else switches back to slide or jump automatically

    } else if (state == State.Drown) {
      // Remove all changes to move direction, excep newly added y
      moveDirection = new Vector3 (0f, moveDirection.y, 0f);
	  // Drowning gets no input and no controller: directionLocal is zeroed, so orientation and the
	  // water contact see no movement.
	  if (!hasDrown) {
		hasDrown = true;
		StartCoroutine (Utils.BackUp ());
        Instantiate (Resources.Load ("Prefabs/Effects/Particles/bubbles"), new Vector3 (transform.position.x, swimRef.y, transform.position.z), Quaternion.identity);
      }
      directionLocal = Vector3.zero;
      jump = false;

      // Gravity
      moveDirection += Physics.gravity * Time.deltaTime;
      
      // Smooth orientation
      CharacterSmoothOrient (directionLocal);
		
      // Move body as it has no collisioner
      transform.position += moveDirection * Time.deltaTime;

    }

    // Running in water
    waterContact.SetParams (state == State.Run, state == State.Jump, moveDirection, directionLocal.magnitude);
  }
  
  /// <summary>
  /// Chooses, within 4 m, the Guard-tagged collider whose ia component's state is not Sleep and
  /// whose direction has the largest dot product with the normalised input, or with the facing
  /// direction when there is no input; ties keep the first found. Without a candidate it returns a
  /// point 1.5 m along that direction.
  /// </summary>
  private Vector3 FindAutoTarget (float vertical, float horizontal) {
    Collider[] cs = Physics.OverlapSphere (transform.position, 4f);
    Collider bestTarget = null;
    Vector3 t2t;
    Vector3 t2bt = Vector3.zero;
    Vector3 orient = GetDirectionFromCamera(vertical, horizontal);
    if (orient.magnitude > 0) {
      orient.Normalize ();
    } else {
      orient = transform.forward;
    }

    foreach (Collider c in cs) {
      if (c.gameObject.tag == "Guard" && c.GetComponent<ia> ().GetState () != ia.State.Sleep) {
        t2t = c.transform.position - transform.position;
        if (bestTarget == null) {
          bestTarget = c;
          t2bt = bestTarget.transform.position - transform.position;
        } else if (Vector3.Dot (t2t.normalized, orient) > Vector3.Dot (t2bt.normalized, orient)) {
          bestTarget = c;
          t2bt = bestTarget.transform.position - transform.position;
        }
      }
    }
    if (bestTarget != null) {
      return bestTarget.transform.position;
    } else {
      return transform.position + orient * 1.5f;
    }
  }
  
  /// <summary>
  /// True if any collider within 20 m resolves through Utils.GetGuard to a guard whose ia state is
  /// not Idle, Sleep, Float or Wait; the first such guard ends the scan.
  /// </summary>
  private bool IsFightMode () {
    Collider[] cs = Physics.OverlapSphere (transform.position, 20f);
    GameObject guard;
    foreach (Collider c in cs) {
      guard = Utils.GetGuard (c.gameObject);
      if (guard) {
        ia.State state = guard.GetComponent<ia> ().GetState ();
        if (state != ia.State.Idle &&
            state != ia.State.Sleep &&
            state != ia.State.Float &&
            state != ia.State.Wait) {
          return true;
        }
      }
    }
    return false;
  }

  /// <summary>
  /// Runs on every frame the button is held. For the bo it charges: slashDownTime grows, and after
  /// 1 s the bo's particles emit; releasing then triggers the mega attack through ActionUp. For the
  /// bow, sling and grapple it aims every frame and keeps the aiming stance only while standing
  /// still in Run; moving or any other state drops the aim and the crosshair.
  /// </summary>
  private void ActionYes (ItemName i) {
    if (i == ItemName.Bo && selectedItem == ItemName.Bo) {
      // Increment power
      slashDownTime += Time.deltaTime;
      // Holding the bo also keeps the 5 s put-away countdown at zero.
      timeSinceLastSlash = 0f;
      if (slashDownTime > 1) {
        ParticleSystem[] particles = heldItem[(int) ItemName.Bo].GetComponentsInChildren<ParticleSystem> ();
        foreach (ParticleSystem p in particles) {
          p.enableEmission = true;
        }
      }
    }
    if (i == ItemName.Arrow) {
      Aim (ItemName.Arrow);
      if (state == State.Run && !animator.GetBool("IsRunning")) {
        // On stance de tir
        animator.SetBool("IsAiming", true);
        selectedItem = ItemName.Arrow;
        HideAllHeldItems ();
        ShowHeldItem(ItemName.Arrow);
        showTarget = true;
      } else {
        animator.SetBool("IsAiming", false);
        HideHeldItem(ItemName.Arrow);
        selectedItem = ItemName.None;
        showTarget = false;
      }
    }
    if (i == ItemName.Stones) {
      Aim (ItemName.Stones);
      if (state == State.Run && !animator.GetBool("IsRunning")) {
        // On stance de tir
        animator.SetBool("IsAiming", true);
        selectedItem = ItemName.Stones;
        HideAllHeldItems ();
        ShowHeldItem(ItemName.Stones);
        showTarget = true;
      } else {
        animator.SetBool("IsAiming", false);
        HideHeldItem(ItemName.Stones);
        selectedItem = ItemName.None;
        showTarget = false;
      }
    }
    if (i == ItemName.Grapple) {
      Aim (ItemName.Grapple);
      if (state == State.Run && !animator.GetBool("IsRunning")) {
        // On stance de grapple
        animator.SetBool("IsGrapleAiming", true);
        selectedItem = ItemName.Grapple;
        showTarget = true;
      } else {
        animator.SetBool("IsGrapleAiming", false);
        selectedItem = ItemName.None;
        showTarget = false;
      }
    }

  }
  
  /// <summary>
  /// Runs on frames the button is not held: the bo's particles stop, and a bow, sling or grapple
  /// that is still selected is lowered and its aim vector cleared, which blocks firing in ActionUp
  /// until the next Aim.
  /// </summary>
  public void ActionNo (ItemName i) {
    if (i == ItemName.Bo) {
      ParticleSystem[] particles = heldItem[(int) ItemName.Bo].GetComponentsInChildren<ParticleSystem> ();
      foreach (ParticleSystem p in particles) {
        p.enableEmission = false;
      }
    }
    if (i == ItemName.Arrow && selectedItem == ItemName.Arrow) {
      animator.SetBool("IsAiming", false);
      HideHeldItem (ItemName.Arrow);
      selectedItem = ItemName.None;
      showTarget = false;
      weapon2target = Vector3.zero;
    }
    if (i == ItemName.Stones && selectedItem == ItemName.Stones) {
      animator.SetBool("IsAiming", false);
      HideHeldItem (ItemName.Stones);
      selectedItem = ItemName.None;
      showTarget = false;
      weapon2target = Vector3.zero;
    }
    if (i == ItemName.Grapple && selectedItem == ItemName.Grapple) {
      animator.SetBool("IsGrapleAiming", false);
      selectedItem = ItemName.None;
      showTarget = false;
      weapon2target = Vector3.zero;
    }
  }
  
  /// <summary>
  /// Bo press: from Run it starts a slash, and during a slash it queues the next one only while the
  /// AttackNext curve is positive. SetSlashState switches to Slash immediately, so the second test
  /// can also pass on the same press.
  /// </summary>
  private void ActionDown (ItemName i) {
    if (i == ItemName.Bo) {
      if (state == State.Run) {
        SetSlashState ();
      }
      if (state == State.Slash && animator.GetFloat("AttackNext") > 0) {
        SetNextSlash ();
      }
    }
  }
  
  /// <summary>
  /// Release: a bo held for more than 1 s while in Run triggers the mega attack. The bow and sling
  /// fire from eye height along the last aim vector, only while standing still in Run with a
  /// non-zero aim, and the bow also needs ammo. The grapple fires only if Aim left weaponDistance
  /// strictly between 0 and the grapple's range.
  /// </summary>
  private void ActionUp (ItemName i) {
    if (i == ItemName.Bo) {
      Debug.Log ("actionUp & Bo " + slashDownTime);
      if (state == State.Run && slashDownTime > 1) {
        SetMegaAttackState ();
      }
    }
    if (i == ItemName.Arrow && state == State.Run && !animator.GetBool("IsRunning") && SaveData.hero.items[(int) ItemName.Arrow].ammo > 0) {
      if (weapon2target != Vector3.zero) {
        GameObject arrowGO = (GameObject) Instantiate(Resources.Load("Prefabs/Items/arrowRoot"), weapon, Quaternion.identity);
        arrowGO.transform.LookAt(weapon + weapon2target);
        Debug.Log ("w2t " + weapon2target);
        // Projectile speed is the unit aim vector times 30 for arrows and times 20 for stones.
        arrowGO.GetComponent<Arrow>().v0 = weapon2target * 30f;
        arrowGO.GetComponent<Arrow> ().origin = gameObject;
        arrowGO.GetComponent<Arrow> ().range = SaveData.hero.items[(int) ItemName.Arrow].range;
        // Only arrows decrement ammo here.
        SaveData.hero.items[(int) ItemName.Arrow].ammo --;
      }
    }
    if (i == ItemName.Stones && state == State.Run && !animator.GetBool("IsRunning")) {
      if (weapon2target != Vector3.zero) {
        GameObject stoneGO = (GameObject) Instantiate(Resources.Load("Prefabs/Items/slingStoneRoot"), weapon, Quaternion.identity);
        stoneGO.transform.LookAt(weapon + weapon2target);
        stoneGO.GetComponent<Arrow>().v0 = weapon2target * 20f;
        stoneGO.GetComponent<Arrow> ().origin = gameObject;
        stoneGO.GetComponent<Arrow> ().range = SaveData.hero.items[(int) ItemName.Stones].range;
      }
    } 
    if (i == ItemName.Grapple && state == State.Run && !animator.GetBool("IsRunning")) {
      if (weapon2target != Vector3.zero && weaponDistance < SaveData.hero.items[(int) ItemName.Grapple].range && weaponDistance > 0) {
        SetGrapleState(targetPoint, targetNormal);
        Debug.Log ("Cool Graple " + targetPoint + " " + targetNormal);
      } else {
        Debug.Log ("Bad Graple " + weaponDistance + " " + targetPoint + " " + targetNormal);
      }
    } 
  }

  /// <summary>
  /// Two-ray aiming. A camera ray through the crosshair finds what the player points at, then a ray
  /// from eye height toward that point, limited to the item's range, checks that the shot is clear.
  /// weaponDistance ends as the clear distance; it is -1 when something else blocks the line or the
  /// grapple target cannot be used, and the full range when nothing is hit within it.
  /// </summary>
  private void Aim (ItemName item) {
    Item[] items = SaveData.hero.items;
    // Screen y counts from the bottom, so (1 − 0.45) of the height puts the ray 45% down from the
    // top, the same place where OnGUI draws the crosshair.
    Ray camRay = Camera.main.ScreenPointToRay(new Vector3(Screen.width / 2, (1f - targetHeightCoeff) * Screen.height, 0));
    RaycastHit shootTarget;
    Vector3 camHit = Vector3.zero;
    Vector3 gunHit = Vector3.zero;
    weapon = transform.position + eyePosition;

    if (Physics.Raycast(camRay, out shootTarget, 1000, ~ Utils.playerMask)) {
      weapon2target = shootTarget.point - weapon;
      weapon2target.Normalize();
      camHit = shootTarget.point;
      if (Physics.Raycast (weapon, weapon2target, out shootTarget, items[(int) item].range, ~ Utils.playerMask)) {
        gunHit = shootTarget.point;
        weaponDistance = shootTarget.distance;
        // The two hits must lie within 5 cm of each other; otherwise an obstacle sits between the
        // eye and the aimed point.
        if ((camHit - gunHit).magnitude > 0.05f) {
          weaponDistance = -1;
        } else if (item == ItemName.Grapple) {
          // For the grapple, the hang spot is computed as if the eye were at the hit point facing
          // the surface, without the step-depth limit.
          Vector3 positionAtHit = shootTarget.point - eyePosition;
          if (!CheckFinalClimbPosition (positionAtHit, - shootTarget.normal, out targetPoint, out targetNormal, false) ||
              shootTarget.collider.tag != "Climbable") {
            weaponDistance = -1;
          } else {
            Vector3 displacement = targetPoint - transform.position;
            RaycastHit hitGrappleFinal;
            float gap = 0.5f;
            // A capsule covering the middle half of the body height is swept along the whole
            // displacement; if it hits something, the hit must lie within maxDistance of the final
            // body centre, or the grapple is refused.
            Vector3 bottom = transform.position + (controller.height * (0.5f - gap / 2.0f) + controller.radius) * Vector3.up;
            Vector3 top = transform.position + (controller.height * (0.5f + gap / 2.0f) - controller.radius) * Vector3.up;
            
            // maxDistance = √((height·0.25)² + 2·radius²); for height 1.8 and radius 0.3 this is
            // √(0.2025 + 0.18) ≈ 0.62 m.
            float maxDistance = Mathf.Sqrt (controller.height * gap * 0.5f * (controller.height * gap * 0.5f) + 2 * controller.radius * controller.radius);
            bool contactAtDisplacement = Physics.CapsuleCast (bottom, top, 
                                                              controller.radius, 
                                                              displacement, out hitGrappleFinal,
                                                              displacement.magnitude,
                                                              ~ Utils.playerMask);
            Debug.Log (Time.time + " contact " + contactAtDisplacement);
            if (contactAtDisplacement) {
              Debug.DrawLine (hitGrappleFinal.point, hitGrappleFinal.point + hitGrappleFinal.normal, Color.red);
              Debug.DrawLine (targetPoint, targetPoint + targetNormal, Color.yellow);
              float distance = (hitGrappleFinal.point - (targetPoint + controller.height / 2f * Vector3.up)).magnitude;
              Debug.Log (Time.time + " contact at " + hitGrappleFinal.point + " target " + (targetPoint + controller.height / 2f * Vector3.up) + " dist" + distance + " max " + maxDistance);
              if (distance > maxDistance) {
                weaponDistance = -1;
              }
            }
          }
        }
      } else {
        // Nothing is hit within range along the eye ray, so the full range is reported, which
        // OnGUI's strict less-than test draws in red.
        weaponDistance = items[(int) item].range;
      }
    } else {
      // With no camera hit, the aim goes toward a point 1000 m along the camera ray.
      weapon2target = camRay.origin + camRay.direction * 1000f - weapon;
      weapon2target.Normalize();
      weaponDistance = items[(int) item].range;
    }
  }
  
  /// <summary>
  /// Runs the action chosen by OnTriggerStay and clears the bo charge. It opens the save menu
  /// (recording firstSaveDone once), starts an NPC dialog with speaking set so Run turns toward the
  /// NPC, or reads a text. It opens doors that have no switch, opens switches whose key is empty or
  /// whose key plus Found is in the story data, and opens only chests without a key.
  /// </summary>
  private void ContextualAction () {
    slashDownTime = 0f;
    if (action == Action.Save) {
      Debug.Log ("Run Save Menu");
      if (!SaveData.story.ContainsKey ("firstSaveDone")) {
		SaveData.story.Add ("firstSaveDone", "Done");
	  }
      MenuManager.Get ().RunSaveMenu ();
    }
    if (action == Action.Speak) {
      NPC speakable = actionObject.transform.parent.gameObject.GetComponent<NPC> ();
      speakable.Speak ();
      speakable.TrackPlayer ();
      speaking = true;
    }
    if (action == Action.Look) {
      Text lookable = actionObject.transform.parent.gameObject.GetComponent<Text> ();
      lookable.Look ();
    }
    if (action == Action.OpenDoor) {
      //Check if door has no switch key 
      Door door = actionObject.GetComponent<Door> ();
      if (door.HasSwitch ()) {
        MasterManager.Get ().GetComponent<DialogPlayer> ().Play ("closedDoor");
      } else {
        door.Open ();
      }
    }
    if (action == Action.OpenSwitch) {
      Switch switcher = actionObject.GetComponent<Switch> ();
      if (switcher.key == string.Empty || SaveData.story.ContainsKey (switcher.key + "Found")) {
        switcher.Open ();
      } else {
        MasterManager.Get ().GetComponent<DialogPlayer> ().Play ("keySwitch");
      }
    }
    if (action == Action.OpenChest) {
      Chest chest = actionObject.GetComponent<Chest> ();
      if (chest.key == string.Empty) {
        chest.Open ();
      }
    }
  
  }

  /// <summary>
  /// Handles discrete button input. It returns early unless in the Game state, outside cutscene and
  /// dialog, with the fade finished. Fire4 and Fire5 toggle the weapon and link menus. Only in
  /// Play, with actions and input enabled and at least 0.1 s after play started, does it handle
  /// death and the two action buttons.
  /// </summary>
  void Update () {
    if (GameManager.GetGameState () != GameManager.GameState.Game) {
      return;
    }
    
    // Inputs management
    if (GameManager.GetInGameState () == GameManager.InGameState.Cutscene ||
        GameManager.GetInGameState () == GameManager.InGameState.Dialog ||
        FadeScreenManager.Get ().GetFactor () < 1f) {
      return;
        }
    
    // Menus keyboard inputs
    if (Input.GetButtonDown ("Fire4")) {
      if (GameManager.GetInGameState () == GameManager.InGameState.Play) {
        GameManager.SetWeaponMenuInGameState ();
      } else if (GameManager.GetInGameState () == GameManager.InGameState.WeaponMenu) {
        GameManager.SetPlayInGameState ();
      }
    }
    if (Input.GetButtonDown ("Fire5") && SaveData.story.ContainsKey ("linkFound")) {
      if (GameManager.GetInGameState () == GameManager.InGameState.Play) {
        GameManager.SetLinkMenuInGameState ();
      } else if (GameManager.GetInGameState () == GameManager.InGameState.LinkMenu) {
        GameManager.SetPlayInGameState ();
      }
    }
    if (Input.GetKeyDown (KeyCode.Escape) && SaveData.story.ContainsKey ("linkFound") && GameManager.GetInGameState () == GameManager.InGameState.LinkMenu) {
      GameManager.SetPlayInGameState ();
    }    
    
    if (GameManager.GetInGameState () != GameManager.InGameState.Play) {
      return;
    }
    
    if (!enableAct || !enableInput || GameManager.timeSincePlay < 0.1f) {
      return;
    }

    // World keyboard inputs
    if (SaveData.hero.life <= 0f) {
      // At zero life the title menu is loaded; the rest of this frame still runs.
      SaveData.hero.life = 0;
      SaveLoadManager.Get ().LoadLevel ("titleMenu");
    }
	
    // A Fire1 press goes to the contextual action when one is available, and otherwise to the
    // primary item.
    if (Input.GetButtonDown ("Fire1") && action != Action.None) {
      ContextualAction ();
    } else if (Input.GetButtonDown ("Fire1")) {
      ActionDown (SaveData.controls.primary);
    }
    if (Input.GetButtonUp ("Fire1")) {
      ActionUp (SaveData.controls.primary);
    }
    // Holding Fire1 with no contextual action charges or aims the primary item and skips all Fire2
    // handling. Otherwise the primary item is released, unless both buttons map to the same item,
    // where that would cancel the secondary's hold, and Fire2 drives the secondary item.
    if (Input.GetButton ("Fire1") && action == Action.None) {
      ActionYes (SaveData.controls.primary);
    } else {
      if (SaveData.controls.primary != SaveData.controls.secondary) {
        ActionNo (SaveData.controls.primary);
      }
      if (Input.GetButtonDown ("Fire2")) {
        ActionDown (SaveData.controls.secondary);
      }
      if (Input.GetButtonUp ("Fire2")) {
        ActionUp (SaveData.controls.secondary);
      }
      if (Input.GetButton ("Fire2")) {
        ActionYes (SaveData.controls.secondary);
      } else {
        ActionNo (SaveData.controls.secondary);
      }
    }
  }

  /// <summary>
  /// Runs Move on every physics tick except during cutscenes, with zero input outside Play or when
  /// input is disabled, so gravity and the state logic keep running; the camera update follows each
  /// move.
  /// </summary>
  void FixedUpdate() {
    if (!controlManager) {
      Debug.Log ("Alaaarm pas de controlManager!");
      controlManager = ControlManager.Get ();
    }
    if (GameManager.GetGameState () == GameManager.GameState.Game && GameManager.GetInGameState () == GameManager.InGameState.Cutscene) {
      return;
    }
    if (GameManager.GetGameState () != GameManager.GameState.Game || !enableInput) {
      Move (0f, 0f, 0f, 0f, false);
      mainCamera.GetComponent<MouseCameraControl> ().UpdateCamera ();
      return;
    }
    if (GameManager.GetInGameState () != GameManager.InGameState.Play || controlManager == null) {
      Move (0f, 0f, 0f, 0f, false);
      mainCamera.GetComponent<MouseCameraControl> ().UpdateCamera ();
      return;
    }
    // enableMove without enableHorizontalMove passes only the vertical axis and no jump; with
    // enableMove false the input is zero.
    if (enableMove && enableHorizontalMove) {
      Move (controlManager.GetVertical (), controlManager.GetHorizontal(),
            controlManager.GetVerticalRaw (), controlManager.GetHorizontalRaw(),
            controlManager.GetJumpButton ());
    } else if (enableMove) { // Only vertical move
      Move (controlManager.GetVertical (), 0f,
            controlManager.GetVerticalRaw (), 0f, false);
    } else {
      Move (0f, 0f, 0f, 0f, false);
    }
    mainCamera.GetComponent<MouseCameraControl> ().UpdateCamera ();
  }

  /// <summary>
  /// Called by controller.Move for each collider touched. The normal is re-sampled with a 0.2 m ray
  /// cast back into the surface from 0.1 m off it, and the ray's normal replaces the controller's
  /// when the ray hits. The resulting frame is appended and counted, ground and wall colliders are
  /// recorded, and the Goal and Exit tags are handled.
  /// </summary>
  private void OnControllerColliderHit (ControllerColliderHit hit)
  {
    contactHits.Add (hit);
    lastContactHit = hit;

    // Normal case
    Frame frame = new Frame ();
    Vector3 normal = hit.normal;
    RaycastHit contact;
    bool contactOK = Physics.Raycast (hit.point + 0.1f * hit.normal,
                                      - hit.normal, out contact, 0.2f, ~ Utils.playerMask);
    if (contactOK) {
      normal = contact.normal;
    }
    Debug.DrawRay (contact.point, contact.normal, Color.white, 1f, false);
    Debug.DrawRay (contact.point, contact.normal / 2f, Color.red, 1f, false);
    ComputeContactFrame (contact.point, normal, out frame);
    contactFrames.Add (frame);
    lastContactFrame = frame;
    nbContacts++;
    // Normals with y ≥ 0.5 mark ground and those between -0.5 and 0.5 mark walls; steeper downward
    // faces update neither.
    if (contact.normal.y >= climbStartLimit) {
      lastGroundCollider = contact.collider;
    } else if (contact.normal.y >= climbEndLimit) {
      lastWallCollider = contact.collider;
    }
    
    // Guard
    if (hit.gameObject.tag == "Guard") {
      Debug.Log ("contact guard!");
    }

    // Goal
    if (hit.gameObject.tag == "Goal") {
      hit.gameObject.GetComponent<Goal> ().SetReached ();
    }
    
    // Exit
    if (hit.gameObject.tag == "Exit") {
      // isOnExit follows the latest hit only, so touching anything else afterwards in the same
      // move resets it.
      isOnExit = true;
    } else {
      isOnExit = false;
    }
  }

  private void OnCollisionEnter (Collision c) {
    if (Utils.GetGuard (c.gameObject)) {
      Debug.Log ("Contact guard");
    }
  }

  private void OnTriggerEnter (Collider other) {
    if (other.collider.gameObject.tag == "Guard") {
      Debug.Log ("contact guard!");
    }
  }

  // Collisions with scene objects
  private void OnTriggerStay (Collider other) {
    // Recomputes the contextual action on every stay callback: outside Run, outside Game or with
    // actions disabled it is cleared; otherwise the trigger's tag picks the action, skipping
    // opened doors, switches and chests and NPCs that cannot speak. A trigger with none of these
    // tags leaves the previous action, and with several triggers the last one processed wins.
    if (state != State.Run || GameManager.GetGameState () != GameManager.GameState.Game || !enableAct) {
      action = Action.None;
    } else if (other.tag == "SavePoint") {
      action = Action.Save;
    } else if (other.tag == "NPC" &&
        other.transform.parent.GetComponent<NPC> ().IsSpeakable ()) {
      action = Action.Speak;
      actionObject = other.gameObject;
    } else if (other.tag == "Door" && !other.gameObject.GetComponent<Door> ().IsOpened ()) {
      action = Action.OpenDoor;
      actionObject = other.gameObject;
    } else if (other.tag == "Switch" && !other.gameObject.GetComponent<Switch> ().IsOpened ()) {
      action = Action.OpenSwitch;
      actionObject = other.gameObject;
    } else if (other.tag == "Chest" && !other.gameObject.GetComponent<Chest> ().IsOpened ()) {
      action = Action.OpenChest;
      actionObject = other.gameObject;
    } else if (other.tag == "Text") {
      action = Action.Look;
      actionObject = other.gameObject;
    }
    
    if (other.tag == "Water") {
      // Swim when deep enough under the water surface
      if (transform.position.y < other.transform.position.y - controller.height * 0.8f) {
        // Water triggers start swimming once the feet are 0.8 body heights below the trigger's
        // origin, which serves as the surface; that is 1.44 m for a 1.8 m controller.
        SetSwimState (other.transform.position);
      }
    }
  }

  /// <summary>
  /// Leaving any action trigger clears the action whichever object set it; OnTriggerStay sets it
  /// again on the next callback if another trigger still overlaps.
  /// </summary>
  private void OnTriggerExit (Collider other) {
    if (other.tag == "SavePoint") {
      action = Action.None;
    }
    if (other.tag == "Door") {
      action = Action.None;
    }
    if (other.tag == "Switch") {
      action = Action.None;
    }
    if (other.tag == "Chest") {
      action = Action.None;
    }
    if (other.tag == "NPC") {
      action = Action.None;
    }
    if (other.tag == "Text") {
      action = Action.None;
    }
  }

  /// <summary>
  /// Draws a 50×50 crosshair centred horizontally at targetHeightCoeff of the screen height,
  /// matching Aim's ray; it uses targetImage when the clear distance lies strictly between zero and
  /// the selected item's range, and redTargetImage otherwise.
  /// </summary>
  void OnGUI() {
    int w = Screen.width;
    int h = Screen.height;
    
    // Draw the crosshair in the center of the screen
    if (showTarget) {
      // selectedItem indexes the SaveData items here; ActionYes sets showTarget true only together
      // with a selected aiming item.
      if (weaponDistance > 0 && weaponDistance < (SaveData.hero.items[(int) selectedItem].range)) {
        GUI.DrawTexture (new Rect ((w) / 2 - 25, targetHeightCoeff * h - 25, 50, 50), targetImage);
      } else {
        GUI.DrawTexture (new Rect ((w) / 2 - 25, targetHeightCoeff * h - 25, 50, 50), redTargetImage);
      }
    }
  }

  // Steps of a climbing move
  private enum ClimbState {
    /// <summary>
    /// Wait: hanging between steps and reading input. Move: interpolating to the next hang spot.
    /// GetUp: interpolating onto a ledge or away from the wall, after which Climb switches to Jump.
    /// </summary>
    Wait = 0,
    Move = 1,
    GetUp = 2
  }

  // Reference frame of a contact point
  private struct Frame {
    /// <summary>
    /// forward is minus the surface normal, up and right are made orthogonal to it by
    /// ComputeContactFrame, and contact is false in a default Frame.
    /// </summary>
    public Vector3 forward;
    public Vector3 up;
    public Vector3 right;
    public Vector3 point;
    public bool contact;
  }

  // States of the character
  public enum State {
    /// <summary>
    /// Eject is a launch without control that becomes Jump; Graple is the pull toward a grapple
    /// target that ends in Climb; Drown is sinking without control when swimming is not enabled.
    /// </summary>
    Run = 0,
    Climb = 1,
    Slide = 2,
    Jump = 3,
    Eject = 4,
    Slash = 5,
    Stunned = 6,
    Swim = 7,
    Graple = 8,
    Drown = 9
  }

}
