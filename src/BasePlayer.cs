/*
 * Moves a 2D player character that either runs along a node's surface or flies through the air,
 * and drives its animator, rocket graphics and sounds. While surfaced, FixedUpdate advances
 * positionParam around a circle collider or along a spline and stores the result in trueMove and
 * trueUp. Update applies these through SurfacedLateUpdate and, once between physics steps,
 * HalfUpdate extrapolates half a step. While airborne, NonSurfacedUpdate integrates jump and fall
 * speeds and moves the rigidbody directly. Land, Jump, StopJump, UnSurface and LooseFooting switch
 * modes, and Land must set lastSurfacedNode before surfaced steps do anything.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using Random = UnityEngine.Random;

public class BasePlayer : MonoBehaviour {
    #region Constants
    /// <summary>
    /// Gap kept between the surface point and the player: it is added to the circle radius, and on
    /// splines it is applied along transform.up.
    /// </summary>
    protected const float playerDistFromGround = 3.45f;
    private const int valIterations = 8;
    /// <summary>
    /// ValidateUp probes at Lerp(0, valRange, 0.625), which is 3.125 units on either side of the
    /// surface point.
    /// </summary>
    private const float valRange = 5f;
    #endregion

    #region Serialized Members
    public SkinnedMeshRenderer SuitRenderer;
    public MeshFilter RocketMesh;
    public Transform LookAtTransform;
    /// <summary>
    /// Written only by the local player in Update, so it holds that player's last position for code
    /// that reads it statically.
    /// </summary>
    public static Vector3 SplayerPosition = Vector3.zero;
    public PlayerAngleHandler playerAngleHandler;
    public Animator MeshAnimator;
    public Transform MeshParent;
    public JetPackHandler jetPack;
    public bool isSurfaced = false;
    public bool flipped = false;
    protected Vector3 balanceAngle;
    /// <summary>
    /// Speed multiplier set by UpdateBalanceAngle, between 0.1 and 1. It slows both position and
    /// run animation when the surface normal turns sharply.
    /// </summary>
    private float speedBalance;
    protected Node lastSurfacedNode;
    private float speedAcceleration;
    public PlayerSpeedHelper speedHelper;

    public AnimationCurve jumpFallof;
    public bool jumping = false;
    public LayerMask nodeMask;
    #endregion

    #region Private Members
    private float horizontalJumpSpeed = 0f;
    private string prevState = string.Empty;
    public float rayCastRange = 2f;
    private float speedAccelerationRate = 1.1f;
    private float fallAcceleration = 1f;
    public float fallAccelerationRate = 0.2f;
    public float maxFallAcceleration = 10f;
    private float constantFallSpeed = 0.5f;
    public float upVectorCalculationFactor = 0.2f;

    private float jumpTimer = 1f;
    public float jumpTime = 1f;
    /// <summary>
    /// Handshake between FixedUpdate and Update: 1 after a surfaced physics step, 0 after the first
    /// render frame that follows, 2 once HalfUpdate has run. HalfUpdate therefore runs at most once
    /// per physics step.
    /// </summary>
    private int updateState = -1;
    private Vector3 prevPos;
    private int pickupSoundIndex = 1;

    #endregion

    #region Protected Members
    public Transform RocketTransform;
    protected SkinHandler.Suit suit;
    protected SkinHandler.Rocket rocket;
    protected float lookWeight;
    private float landingLerp = 0f;
    protected bool isLocalPlayer;
    protected int jumps = 2;
    public int maxJumps = 2;
    #endregion

    #region Public Members
    public Transform RocketLookAtTransform;
    private float rocketUpLerp;
    private float maxJumpSpeed = 300f;
    public Transform AllGraphicsParent;
    private Vector3 prevRocketUp;
    public float playerJumpGravityThresh = 0.4f;
    private float verticalJumpSpeed = 2f;
    public Vector3 playerDir = Vector3.zero;
    public Vector2 prevMove = Vector2.zero;
    public float prevDirChange;
    public float currentSplineLength;
    /// <summary>
    /// Normalised position on the current node, kept in [0, 1) by Mathf.Repeat. On circles it is
    /// the fraction of a full turn; on splines it is the spline parameter.
    /// </summary>
    public float positionParam = 0;
    public float prevPositionParam = 0;
    public float jumpStopSpeedModifier = 1f;
    /// <summary>
    /// Position and up computed by the surfaced physics step or by HalfUpdate, then put on the
    /// transform by SurfacedLateUpdate.
    /// </summary>
    protected Vector2 trueMove = Vector2.zero;
    protected Vector2 trueUp = Vector2.zero;
    /// <summary>
    /// Set by Land so that the next SurfacedLateUpdate keeps the landing transform instead of
    /// applying old targets. Update also skips HalfUpdate while it is set.
    /// </summary>
    protected bool landedThisFrame = false;
    #endregion

    #region PSEUDOSTATIC
    private static float baseSpeed = 92f;
    #endregion

    private float maxHorizontalJumpSpeed = 0f;
    /// <summary>
    /// Fraction, from 0 to 1, of upward jump speed removed after the boost ends. It is zeroed while
    /// jumping and ramped up in NonSurfacedUpdate.
    /// </summary>
    private float accFallMod;
    private float lastSurfaceTime;
    private float landTime;

    public PlayerTargetTransformHandler TransformHandler;
    private Vector2 curJumpAngle;
    private float curJumpSpeed;
    private Vector2 lastJumpUp;
    private float targetFallBlend;
    private float curFallBlend;

    private bool _ignoreJumpDirForRocket;

    #region Unity Methods
    /// <summary>
    /// Caches values from GameSettings and resets jump and fall state. jumps starts at 0, so no
    /// jumps remain until Land refills them to maxJumps. lastStopJump is set to now, so the
    /// airborne animator-speed ramp starts from spawn.
    /// </summary>
    public virtual void Start() {
        rigidbody2D.interpolation = RigidbodyInterpolation2D.Interpolate;
        isLocalPlayer = this is LocalPlayer;
        jumps = 0;
        accFallMod = 1f;
        maxJumps = GameSettings.MaxJumps;
        maxJumpSpeed = GameSettings.MaxJumpSpeed;
        jumpTime = GameSettings.JumpTime;
        lastStopJump = Time.time;
        constantFallSpeed = GameSettings.ConstantFallSpeed;
        prevPos = transform.position;
        balanceAngle = transform.up;
        jumpTimer = 0.4f;
        maxHorizontalJumpSpeed = 1f;
        horizontalJumpSpeed = 0.5f;
        prevRocketUp = RocketTransform.up;
        curFallBlend = 0f;
        targetFallBlend = 1f;

    }
    /// <summary>
    /// Loads suit and rocket meshes and materials by resource path. The local player gets the suit
    /// material plus a visor material, which falls back to the suit material when VisorMaterial is
    /// empty. Other players get the ghost material in both slots and a ghost rocket material. The
    /// method also caches the suit's look weight and the rocket's IgnoreJumpDir flag.
    /// </summary>
    public void SetApparel(SkinHandler.Suit s, SkinHandler.Rocket r, bool localPlayer) {
        suit = s;
        rocket = r;
        SuitSkin skin = SkinHandler.GetSuit(s);
        RocketSkin rockSkin = SkinHandler.GetRocket(r);
        SuitRenderer.sharedMesh = Resources.Load<Mesh>("skins/meshes/" + skin.Mesh);
        RocketMesh.mesh = Resources.Load<Mesh>("skins/meshes/" + rockSkin.Mesh);
        Material[] mats = new Material[2];
        mats[0] = localPlayer ? Resources.Load<Material>("skins/materials/" + skin.Material) : Resources.Load<Material>("skins/materials/" + skin.GhostMaterial);
        Material visor = Resources.Load<Material>(!string.IsNullOrEmpty(skin.VisorMaterial) ? "skins/materials/" + skin.VisorMaterial : "skins/materials/" + skin.Material);
        mats[1] = localPlayer ? visor : mats[0];
        SuitRenderer.materials = mats;
        RocketMesh.renderer.material = localPlayer ? Resources.Load<Material>("skins/materials/" + rockSkin.Material) : Resources.Load<Material>("skins/materials/" + rockSkin.GhostMaterial);
        lookWeight = skin.LookWeight;


        _ignoreJumpDirForRocket = rockSkin.IgnoreJumpDir;

    }
    /// <summary>
    /// Surfaced physics steps set updateState to 1, which Update uses to time HalfUpdate; airborne
    /// steps leave it unchanged.
    /// </summary>
    public virtual void FixedUpdate() {
        if (isSurfaced) {
            SurfacedUpdate();
            updateState = 1;
        } else {
            NonSurfacedUpdate();
        }
    }
    public virtual void Update() {
        // Trace: after a surfaced FixedUpdate sets 1, the next Update moves it to 0. A second
        // Update before the next physics step runs HalfUpdate and sets 2. Further Updates change
        // nothing until FixedUpdate sets 1 again.
        if (updateState == 0 && isSurfaced && !landedThisFrame) {
            HalfUpdate();
            updateState = 2;
        } else if (updateState != 2 && isSurfaced) {
            updateState = 0;
        }
        if (isSurfaced) {
            SurfacedLateUpdate();
        }
        // playerDir is displacement per render frame, not per physics step. NonSurfacedUpdate
        // compares its y with -0.4 and uses it as the boosting direction.
        playerDir = transform.position - prevPos;
        prevPos = transform.position;
        playerAngleHandler.DoUpdate(trueUp);
        if (isLocalPlayer)
            SplayerPosition = transform.position;
        if (jumping)
            TransformHandler.SetLookPosition(TransformHandler.LookAtBoosting);
        else if (!isSurfaced)
            TransformHandler.SetLookPosition(TransformHandler.LookAtFalling);
        else
            TransformHandler.SetLookPosition(TransformHandler.LookAtRunning);
        MeshAnimator.SetLookAtPosition(LookAtTransform.position);
        // Head look-at weight ramps linearly from 0 to full over the first second after landTime.
        // For example, 0.5 s after landing it is half of lookWeight.
        MeshAnimator.SetLookAtWeight(lookWeight * Mathf.InverseLerp(0f, 1f, Time.time - landTime));
    }

    public virtual void LateUpdate() {
        UpdateJumpingRocketAngle();
    }
    /// <summary>
    /// While surfaced, tilts the graphics toward the jump angle. Unless the rocket skin ignores
    /// jump direction, it then steers the rocket toward a blended up vector. It also tracks the
    /// animator state, so a Run or Impact state still playing in the air is replaced by Jump. The
    /// early return skips that state tracking too.
    /// </summary>
    private void UpdateJumpingRocketAngle() {
        if (isSurfaced) {
            // Blends 55% of the way from the body's up toward the aim direction given by
            // playerAngleHandler.
            AllGraphicsParent.up = Vector2.Lerp(transform.up, playerAngleHandler.GetJumpAngle(), 0.55f);
        }

        if (_ignoreJumpDirForRocket) {
            return;
        }

        AnimatorStateInfo stateInfo = MeshAnimator.GetCurrentAnimatorStateInfo(0);
        // Steering runs only while the animator stays in the state recorded last frame or is in
        // Jump. Otherwise the rocket target is reset to the rocket's current up.
        if (stateInfo.IsName(prevState) || stateInfo.IsName("Jump")) {
            if (jumping)
                prevRocketUp = Vector3.Lerp(prevRocketUp, AllGraphicsParent.transform.up, Time.deltaTime * 20f);
            else if (!isSurfaced) {
                prevRocketUp = Vector2.Lerp(prevRocketUp, playerAngleHandler.GetJumpAngle(), Time.deltaTime * 6f);
            } else {
                // rocketUpLerp grows by one per second while surfaced, so the blend toward the
                // jump angle tightens until it snaps after about a second. It is reset to 0
                // whenever steering stops.
                rocketUpLerp += Time.deltaTime * 1f;
                prevRocketUp = Vector2.Lerp(prevRocketUp, playerAngleHandler.GetJumpAngle(), rocketUpLerp);
            }
            RocketLookAtTransform.up = Vector3.Lerp(RocketLookAtTransform.up, prevRocketUp, Time.deltaTime * 10f);
            RocketTransform.up = RocketLookAtTransform.up;
            // Angle between the rocket's forward and the direction from its parent to the rocket.
            // Rotating by it around the rocket's up turns the rocket outward; the sign depends on
            // whether the mesh faces +z. While boosting, a random offset of up to 5 degrees adds
            // shake.
            float angleDiff = Vector3.Angle(RocketTransform.forward, (RocketTransform.position - RocketTransform.parent.position).normalized);
            float mod = Vector3.Dot(MeshParent.forward, Vector3.forward);
            if (jumping)
                angleDiff -= Random.Range(-5f, 5f);
            RocketTransform.RotateAround(RocketTransform.position, RocketTransform.up, mod < 0f ? -angleDiff : angleDiff);
        } else {
            prevRocketUp = RocketLookAtTransform.up;
            rocketUpLerp = 0f;
        }

        bool playIfFalling = false;
        bool prevStateWasPlayed = stateInfo.IsName(prevState);
        if (stateInfo.IsName("Run")) {
            prevState = "Run";
            playIfFalling = true;
        } else if (stateInfo.IsName("Jump")) {
            prevState = "Jump";
        } else if (stateInfo.IsName("Impact")) {
            playIfFalling = true;
            prevState = "Impact";
        } else {
            prevState = "Invalid";
        }
        // prevStateWasPlayed requires the same state on two consecutive LateUpdates before Jump is
        // forced; prevState is then set to Invalid.
        if (playIfFalling && !isSurfaced && prevStateWasPlayed) {
            MeshAnimator.Play("Jump");
            prevState = "Invalid";
        }
    }
    #endregion

    #region Movement Update Related

    #region Balance Angle

    /// <summary>
    /// Compares the new surface up with the smoothed balanceAngle. speedBalance drops from 1 to its
    /// floor of 0.1 as 1 - dot grows to 1/15, which happens at about 21 degrees of difference.
    /// balanceAngle then eases toward the new up at 19 times the fixed step, or half that for half
    /// updates.
    /// </summary>
    private void UpdateBalanceAngle(Vector2 newAngle, bool halfUpdate = false) {

        float abs = Mathf.Abs(1f - Vector2.Dot(newAngle, balanceAngle));
        speedBalance = Mathf.Lerp(1f, .1f, abs * 15f);
        balanceAngle = Vector2.Lerp(balanceAngle, newAngle, Time.fixedDeltaTime * 19f * (halfUpdate ? 0.5f : 1f)).normalized;
    }

    #endregion

    /// <summary>
    /// calculates players next position based on previous position cached in trueMove var.
    /// </summary>
    private void HalfUpdate() {
        // Extrapolation is skipped for half a second after landing, so trueMove stays on the exact
        // landed values.
        if (lastSurfaceTime > Time.time - 0.5) {
            return;
        }
        // Adds half of the last physics step's displacement. For example, a step that moved (2, 0)
        // pushes trueMove one unit further.
        trueMove = trueMove + prevMove * 0.5f;
        // prevDirChange is signed, so the half rotation turns the way the last step turned.
        float angle = Mathf.Deg2Rad * prevDirChange * 0.5f;
        float cos = Mathf.Cos(angle);
        float sin = Mathf.Sin(angle);
        // Standard 2D rotation of trueUp by half the last step's angle: a 10 degree change last
        // step rotates it by 5 degrees.
        trueUp = new Vector2(cos * trueUp.x - sin * trueUp.y, sin * trueUp.x + cos * trueUp.y);
    }

    #region Surfaced Move related
    /// <summary>
    /// Update the players position and rotation when surfaced
    /// </summary>
    private void SurfacedUpdate(bool halfUpdate = false) {
        // Records this step's starting position and up, so prevMove and prevDirChange can be
        // derived at the end for HalfUpdate.
        Vector2 prevPosition = transform.position;
        Vector2 prevUp = transform.up;
        prevPositionParam = positionParam;

        if (landingLerp > 0f) {
            landingLerp -= Time.fixedDeltaTime * 3f;
        }
        if (lastSurfacedNode == null) {
            return;
        }
        // Only the local player reports per-step surface contact to the node.
        if (isLocalPlayer)
            lastSurfacedNode.PlayerSurfacedUpdate(this);



        //If node has a spline this is used.. else check if node is a (moving) circle!
        if (lastSurfacedNode.spline == null) {
            // A node without a spline is treated as a circle built from its collider bounds. If
            // that collider is disabled, the player stays where it is.
            if (!lastSurfacedNode.collider2D.enabled)
                return;
            Bounds bounds = lastSurfacedNode.collider2D.bounds;


            // Advances positionParam by arc length over circumference (bounds width times pi),
            // scaled by speedBalance, with the sign reversed relative to the spline branch.
            // Example: a speed of 1.84 per step on a 20-unit-wide circle changes it by about
            // -0.029, roughly 10.5 degrees.
            positionParam = Mathf.Repeat(positionParam + -(GetSpeed() * (halfUpdate ? 0.5f : 1f)) / (bounds.size.x * Mathf.PI) * speedBalance, 1f);
            float circleParam = Mathf.PI * 2f * positionParam;
            float rot = Mathf.Deg2Rad * -lastSurfacedNode.rigidbody2D.rotation;

            // Subtracting the negated body rotation adds the rigidbody's rotation, so the player
            // rides along with a spinning circle.
            circleParam -= rot;
            Vector2 direction = new Vector2(Mathf.Cos(circleParam), Mathf.Sin(circleParam));
            // Places the player at half the bounds width plus playerDistFromGround from the
            // centre, along that direction.
            Vector2 newPos = bounds.center + (Vector3)direction * (bounds.extents.x + playerDistFromGround);



            #region Old Move
            trueMove = newPos;
            // The radial direction is checked against the collider so that the stored up points
            // out of the surface.
            Vector3 upVector = ValidateUp(lastSurfacedNode.collider2D, direction, transform.position);
            upVector.z = 0f;
            trueUp = upVector.normalized;
            UpdateBalanceAngle(upVector.normalized, halfUpdate);
            #endregion

        } else {
            // positionParam moves by speed over spline length, so GetSpeed is used as distance
            // along the spline; Repeat wraps it past the ends.
            positionParam = Mathf.Repeat(positionParam + GetSpeed() * (halfUpdate ? 0.5f : 1f) / currentSplineLength * speedBalance, 1f);
            Vector3 posPosition = lastSurfacedNode.spline.GetPositionOnSpline(positionParam);
            // Samples points offset by upVectorCalculationFactor / currentSplineLength in
            // parameter ahead of and behind the player, to estimate the surface normal from local
            // curvature.
            Vector3 forwardPosition = lastSurfacedNode.spline.GetPositionOnSpline(Mathf.Repeat(positionParam + upVectorCalculationFactor / currentSplineLength, 1f));
            Vector3 behindPosition = lastSurfacedNode.spline.GetPositionOnSpline(Mathf.Repeat(positionParam - upVectorCalculationFactor / currentSplineLength, 1f));
            Vector3 upVector = ValidateUp(lastSurfacedNode.collider2D, (Vector2)GetUpVectorFromPoints(transform.up, posPosition, behindPosition, forwardPosition), posPosition);
            upVector.z = 0f;
            trueUp = upVector.normalized;
            UpdateBalanceAngle(upVector.normalized, halfUpdate);
            // The offset uses the current transform.up, not the up just computed;
            // SurfacedLateUpdate applies that new up afterwards.
            Vector2 newPos = posPosition + transform.up * playerDistFromGround;
            #region Old Move

            trueMove = newPos;

            #endregion
        }






        // Values above 1, which Land's acceleration argument can supply, ease back ten times
        // faster. The clamp then keeps speedAcceleration in [0, 1], so Flip's reset to 0.1 or 0
        // ramps back toward full speed.
        speedAcceleration = speedAcceleration > 1f ? Mathf.Lerp(speedAcceleration, 1f, speedAccelerationRate * Time.fixedDeltaTime * 10f) : Mathf.Lerp(speedAcceleration, 1f, speedAccelerationRate * Time.fixedDeltaTime);

        speedAcceleration = Mathf.Clamp01(speedAcceleration);
        // Animator speed follows run speed within 0.7 to 3.5, then is scaled by speedBalance so
        // sharp turns slow the animation as well.
        MeshAnimator.speed = Mathf.Clamp(speedAcceleration * Game.gameSpeed * 1.2f, 0.7f, 3.5f) * speedBalance;
        // Subtracts a sine term from the acceleration value. At speedAcceleration 1 and gameSpeed
        // 1 the result is 1 - sin(1.6 pi)/(2 pi), about 1.15.
        float animationRunSpeed = speedAcceleration - Mathf.Sin(speedAcceleration * Game.gameSpeed * 0.8f * Mathf.PI * 2f) / (Mathf.PI * 2f);
        MeshAnimator.SetFloat("RunSpeed", animationRunSpeed * speedBalance);
        prevMove = trueMove - prevPosition;
        // Vector2.Angle is unsigned, so the sign of the 2D cross product of old and new up
        // supplies the turn direction that HalfUpdate uses.
        prevDirChange = Vector2.Angle(trueUp, prevUp) * Mathf.Sign(prevUp.x * trueUp.y - prevUp.y * trueUp.x);
    }

    /// <summary>
    /// Called from Update to put the surfaced targets on the transform.
    /// </summary>
    protected void SurfacedLateUpdate() {
        if (landedThisFrame) {
            trueMove = transform.position;
            trueUp = transform.up;
            landedThisFrame = false;
            return;
        }
        transform.position = trueMove;
        transform.up = trueUp;
        // If setting up left the model facing away from +z, nudging up's x by 0.1 changes the
        // rotation. The nudged value stays in trueUp.
        if (Vector3.Dot(transform.forward, Vector3.forward) < 0f) {
            trueUp.x += 0.1f;
            transform.up = trueUp;
        }
    }
    #endregion

    #region Nonsurfaced Move Related
    /// <summary>
    /// Update player movement when not touching surface
    /// </summary>
    private void NonSurfacedUpdate() {
        // Airborne step: vertical speed decays linearly from its jump value, horizontal speed
        // blends along jumpFallof, and a separate fall term grows with fallAcceleration. The
        // rigidbody is moved with MovePosition and its velocity cleared, so the physics engine
        // adds no motion of its own. While jumping, accFallMod is held at 0, so no upward speed is
        // removed.
        if (jumping) {
            accFallMod = 0f;
        }
        // jumpTimer advances by 1 per jumpTime seconds at normal game speed, and faster once
        // gameSpeed exceeds about 1.43. It indexes jumpFallof and restarts at 0 on each Jump.
        float timeconstant = Time.fixedDeltaTime / jumpTime * Mathf.Max((Game.gameSpeed * 0.7f), 1f);
        jumpTimer += timeconstant;
        if (jumping) {
            MeshAnimator.speed = Mathf.Max(1.3f, (Game.gameSpeed * 0.8f)) * Mathf.Lerp(1f, 0.2f, jumpFallof.Evaluate(jumpTimer));
        } else {
            // After release, animator speed rises from 20% to full over the 0.8 s following
            // lastStopJump.
            MeshAnimator.speed = Mathf.Max(1.2f, (Game.gameSpeed * 0.7f)) * Mathf.Lerp(0.2f, 1f, Mathf.InverseLerp(lastStopJump, lastStopJump + 0.8f, Time.time));
        }
        if (isLocalPlayer) {
            audio.pitch = Mathf.Lerp(1.05f, 0.5f, jumpFallof.Evaluate(jumpTimer));
        }
        // Example: a straight-up Jump with maxJumpSpeed 300 at gameSpeed 1 starts at 300 and loses
        // 300 per jumpTime seconds. It reaches 0 after jumpTime and then keeps going negative.
        verticalJumpSpeed = verticalJumpSpeed - Time.fixedDeltaTime / jumpTime * maxJumpSpeed * Mathf.Max(1f, Game.gameSpeed * 0.7f);
        float actualSpeed = verticalJumpSpeed;
        // Applies only after an upward jump has been released. The remaining speed is cut by
        // accFallMod, so once that reaches 1 the vertical jump speed no longer contributes.
        if (!jumping && lastJumpUp.y > 0f) {
            actualSpeed *= 1f - accFallMod;
        }
        // maxHorizontalJumpSpeed equals the jump's starting value, so horizontal speed eases
        // toward 85% of it as the curve approaches 1.
        float actualX = Mathf.Lerp(horizontalJumpSpeed, maxHorizontalJumpSpeed * 0.85f, jumpFallof.Evaluate(jumpTimer));
        Vector2 target = rigidbody2D.position + new Vector2(actualX, actualSpeed) * Time.fixedDeltaTime;
        // Adds a fall term on top of the jump motion, scaled by fallAcceleration, which grows
        // every step at fallAccelerationRate.
        target.y += constantFallSpeed * fallAcceleration * Time.fixedDeltaTime * Mathf.Max(1f, Game.gameSpeed * 0.7f);
        fallAcceleration += Time.fixedDeltaTime * (fallAccelerationRate * Mathf.Max(1f, Game.gameSpeed * 0.45f));
        //Actual Move
        rigidbody2D.MovePosition(target);
        // playerDir is per frame, so -0.4 means dropping fast. In that case accFallMod rises,
        // faster early in the fall, and fallAcceleration gains up to 120 per second, capped at
        // maxFallAcceleration times gameSpeed.
        if (!jumping || playerDir.y < -0.4) {
            // Mathf.Lerp clamps jumpTimer, so the ramp factor is 1 at jump start and 0.2 once
            // jumpTimer reaches 1.
            float floffMod = !jumping ? Mathf.Lerp(1f, 0.2f, jumpTimer) : 1f;
            accFallMod = Mathf.Clamp01(accFallMod + Time.fixedDeltaTime * (3f * floffMod) * Mathf.Max((Game.gameSpeed * 0.7f), 1f));
            fallAcceleration += Time.fixedDeltaTime * accFallMod * 120f;
        }
        if (!jumping) {
            AllGraphicsParent.transform.up = Vector2.Lerp(AllGraphicsParent.transform.up, playerAngleHandler.GetJumpAngle(), 10f * Time.fixedDeltaTime);
        } else {
            AllGraphicsParent.transform.up = Vector2.Lerp(AllGraphicsParent.transform.up, (Vector2)playerDir.normalized, Time.fixedDeltaTime * 10f);
        }
        fallAcceleration = Mathf.Clamp(fallAcceleration, 0f, maxFallAcceleration * Game.gameSpeed);
        rigidbody2D.velocity = Vector3.zero;
        // Inside FixedUpdate, Time.deltaTime returns the fixed step. The fall blend therefore
        // eases toward targetFallBlend (0 during boost, 1 after StopJump) at the physics rate.
        curFallBlend = Mathf.Lerp(curFallBlend, targetFallBlend, Time.deltaTime * 0.8f * Game.gameSpeed);
        MeshAnimator.SetFloat("JumpFallValue", curFallBlend);
    }

    #endregion

    #endregion

    #region Animation & Landing
    /// <summary>
    /// Adds a fifth of the capsule's Scale to Game.BonusTime and plays pickup sounds 1, 2 and 3 in
    /// rotation. It then detaches the capsule from its parent and returns it to the Objects pool.
    /// </summary>
    public void CollectTimeCapsule(TimeCapsule c) {
        Transform capsuleTransform = c.transform;
        capsuleTransform.parent = null;
        Game.BonusTime += c.Scale * 0.2f;
        Game.Instance.TimerBoost();
        if (pickupSoundIndex > 3)
            pickupSoundIndex = 1;
        AudioManager.PlaySound("pickup_" + pickupSoundIndex, Camera.main.transform.position);
        pickupSoundIndex++;
        PoolManager.Pools["Objects"].Despawn(capsuleTransform);
    }
    public void LandAnimation(float landValue) {
        MeshAnimator.SetBool("Boost", false);

        // landValue picks the landing feel: below 0.6 a hard hit, below 0.85 (or with
        // speedAcceleration under 0.6) a soft one, otherwise a smooth Flow landing. Example: 0.7
        // plays one of Land softish 1 to 4, because the integer Random.Range excludes its upper
        // bound.
        if (landValue < 0.6) {
            if (jetPack)
                jetPack.HardHit();
            if (isLocalPlayer)
                AudioManager.PlaySound("Land " + Random.Range(1, 6), transform, 0.15f);
        } else if (landValue < 0.85 || speedAcceleration < 0.6) {
            if (jetPack)
                jetPack.LightHit();
            if (isLocalPlayer)
                AudioManager.PlaySound("Land softish " + Random.Range(1, 5), transform, 0.15f);
        } else {
            if (isLocalPlayer)
                AudioManager.PlaySound("Flow", transform, 0.1f);
        }
        MeshAnimator.SetFloat("Impact Value", landValue);
        MeshAnimator.SetTrigger("Impact");
        // Zeroing both rocket rotations and syncing prevRocketUp stops leftover rocket steering
        // from carrying into the run.
        RocketTransform.localEulerAngles = Vector3.zero;
        RocketLookAtTransform.localEulerAngles = Vector3.zero;
        prevRocketUp = RocketTransform.up;
    }
    /// <summary>
    /// When player lands on the node
    /// </summary>
    public virtual void Land(Node n, float normalizedParam, float acceleration, float landLerp, float landValue, Vector2 up, JObject debugObj) {
        // Switches to surfaced mode on node n at normalizedParam. lastSurfacedNode and isSurfaced
        // are set before Flip or SetFlipTarget, because those read them to choose the facing for
        // this node. jumps is refilled to maxJumps.
        jumping = false;
        n.PlayerSurfaced(isLocalPlayer);
        fallAcceleration = 1f;
        if (jetPack)
            jetPack.EndBoost();
        jumps = maxJumps;
        isSurfaced = true;
        MeshAnimator.SetBool("Boost", false);
        MeshAnimator.SetBool("Surfaced", true);
        rigidbody2D.isKinematic = false;
        prevPositionParam = normalizedParam;
        lastSurfaceTime = Time.time;
        lastSurfacedNode = n;
        positionParam = normalizedParam;
        speedAcceleration = acceleration;
        // A positive landLerp flips the running direction immediately; otherwise only the facing
        // target is snapped.
        if (landLerp > 0f)
            Flip(true);
        else
            SetFlipTarget(true);
        // Circle nodes keep the previous spline length, which their branch in SurfacedUpdate does
        // not use.
        if (n.spline != null)
            currentSplineLength = n.spline.Length;



        // Seeding balanceAngle with up makes the dot product 1 for a unit up, so speedBalance
        // starts at full speed.
        balanceAngle = up;
        UpdateBalanceAngle(up);
        playerAngleHandler.SetDirectly(up);
        LandAnimation(landValue);
        // Makes the next SurfacedLateUpdate adopt the current transform as trueMove and trueUp.
        landedThisFrame = true;
        landTime = Time.time;

    }

    #endregion

    #region Angle and flipping !
    /// <summary>
    /// Adds the unit directions toward the behind and forward samples; on a curve their sum points
    /// toward the inside of the bend. The sum is negated when it disagrees with the current up, so
    /// the result stays on the player's side.
    /// </summary>
    public Vector3 GetUpVectorFromPoints(Vector2 up, Vector2 pos, Vector2 behind, Vector2 forward) {
        Vector2 newBehind = (behind - pos).normalized;
        Vector2 newForward = (forward - pos).normalized;
        Vector2 resultUp = (newBehind + newForward).normalized;
        if (Vector2.Dot(up, resultUp) < 0f)
            resultUp = -resultUp;
        return resultUp;
    }

    /// <summary>
    /// Reverses the running direction and turns the model. A non-direct flip also drops
    /// speedAcceleration to 0.1 on a surface or 0 in the air, and SurfacedUpdate eases it back up
    /// from there. prevState is reset after SetFlipTarget reads it, so a running flip can still
    /// trigger Slide.
    /// </summary>
    public virtual void Flip(bool flipDirectly = false) {
        flipped = !flipped;
        TransformHandler.Flip();
        SetFlipTarget(flipDirectly);
        prevState = "Invalid";
        if (!flipDirectly)
            speedAcceleration = isSurfaced ? 0.1f : 0f;
    }

    /// <summary>
    /// Chooses Left or Right from flipped, with the mapping swapped on a surfaced node whose
    /// flipped flag is set. Direct mode snaps the target. Otherwise the target is set smoothly and,
    /// when surfaced in the Run state, the Slide trigger fires. lastSurfacedNode is read only when
    /// isSurfaced is true.
    /// </summary>
    public void SetFlipTarget(bool flippedDirectly = false) {
        if (flippedDirectly) {
            if (isSurfaced && lastSurfacedNode.flipped) {
                TransformHandler.SetTargetDirectly(flipped ? TransformHandler.Right : TransformHandler.Left);
            } else {
                TransformHandler.SetTargetDirectly(flipped ? TransformHandler.Left : TransformHandler.Right);
            }
        } else if (isSurfaced && prevState == "Run") {
            if (isSurfaced && lastSurfacedNode.flipped) {
                TransformHandler.SetTarget(flipped ? TransformHandler.Right : TransformHandler.Left);
            } else {
                TransformHandler.SetTarget(flipped ? TransformHandler.Left : TransformHandler.Right);
            }
            MeshAnimator.SetTrigger("Slide");
        } else {
            if (isSurfaced && lastSurfacedNode.flipped) {
                TransformHandler.SetTarget(flipped ? TransformHandler.Right : TransformHandler.Left);
            } else {
                TransformHandler.SetTarget(flipped ? TransformHandler.Left : TransformHandler.Right);
            }

        }
    }
    #endregion

    #region Jump Related

    /// <summary>
    /// Player jumping method. 
    /// </summary>
    public virtual void Jump(Vector2 jumpAngle) {
        // Leaves the surface first, so the node is notified and flip targeting uses the airborne
        // branch.
        UnSurface();
        MeshAnimator.ResetTrigger("Slide");
        lastJumpUp = jumpAngle;
        // Both speeds scale with max(gameSpeed * 0.7, 1), and horizontal input is clamped to ±0.8
        // first. Example: angle (0.6, 0.8), maxJumpSpeed 300 and gameSpeed 2 give a factor of 1.4,
        // vertical 336 and horizontal 252.
        verticalJumpSpeed = jumpAngle.y * maxJumpSpeed * Mathf.Max((Game.gameSpeed * 0.7f), 1f);
        horizontalJumpSpeed = Mathf.Clamp(jumpAngle.x, -0.8f, 0.8f) * maxJumpSpeed * Mathf.Max((Game.gameSpeed * 0.7f), 1f);
        maxHorizontalJumpSpeed = horizontalJumpSpeed;
        jumping = true;
        if (jetPack) {
            // The second argument tells the jetpack whether no jumps remain.
            jetPack.StartBoost(jumpAngle, jumps < 1);
        }
        fallAcceleration = 1f;
        jumpTimer = 0f;
        MeshAnimator.speed = Mathf.Max(1.5f, Game.gameSpeed);
        MeshAnimator.SetBool("Boost", true);
        // Zeroing the fall blend keeps the animation in its boost pose until StopJump sets the
        // target back to 1.
        targetFallBlend = 0f;
        curFallBlend = 0f;
        MeshAnimator.Play("Jump");
        if (isLocalPlayer) {
            if (jumps < 1)
                AudioManager.PlaySound("no_more_jumps" + Random.Range(1, 3), transform.position, 0f, 0.5f);
            AudioManager.PlaySound("Jump " + Random.Range(1, 7), transform.position - Vector3.forward * 100f, 0.04f, 0.5f);
            audio.volume = Settings.Volume * 0.45f;
            audio.Play();
        }
    }

    private float lastStopJump;
    /// <summary>
    /// Lose contact with surface
    /// </summary>
    public virtual void UnSurface() {
        // The node is notified only when the player was actually surfaced on it, so repeated calls
        // do not report twice.
        if (lastSurfacedNode != null && isSurfaced) {
            lastSurfacedNode.PlayerLeft(isLocalPlayer);
        }
        transform.parent = null;
        rigidbody2D.isKinematic = false;
        isSurfaced = false;
        MeshAnimator.SetBool("Surfaced", false);
        // With isSurfaced now false, this takes the smooth, non-sliding branch.
        SetFlipTarget();
    }

    /// <summary>
    /// Ends a boost only if one is active, recording lastStopJump for the animator ramp. The local
    /// jump sound is stopped either way.
    /// </summary>
    private void StopJump(float _speedAcceleration) {
        if (jumping) {
            targetFallBlend = 1f;
            MeshAnimator.SetBool("Boost", false);
            jumping = false;
            if (jetPack) {
                jetPack.EndBoost();
            }
            lastStopJump = Time.time;
        }
        if (isLocalPlayer)
            audio.Stop();
    }
    public virtual void StopJump() {
        StopJump(Mathf.Abs(playerDir.x) / Mathf.Abs(GetAbsoluteSpeed()) * jumpStopSpeedModifier);
    }

    /// <summary>
    /// Moves you off the node to air.. Used when something has destroyed the previous nodes.
    /// </summary>
    public void LooseFooting() {
        // Moves the body two units along its up on the next physics step, takes away all jumps and
        // sets facing from which way up leans.
        UnSurface();
        rigidbody2D.MovePosition(transform.position + transform.up * 2f);
        jumps = 0;
        if (transform.up.x < 0f)
            flipped = true;
        else
            flipped = false;
    }
    #endregion

    #region Helperfunctions

    /// <summary>
    /// Signed distance for one physics step: 92 times gameSpeed times speedAcceleration times the
    /// fixed step, negative when flipped. At gameSpeed 1, full acceleration and a 0.02 s step, this
    /// is 1.84.
    /// </summary>
    public float GetSpeed()
    {
	    return flipped ? -Game.gameSpeed * baseSpeed * speedAcceleration * Time.fixedDeltaTime : Game.gameSpeed * baseSpeed * speedAcceleration * Time.fixedDeltaTime;
    }

    /// <summary>
    /// Like GetSpeed but without speedAcceleration; the result is negative when flipped.
    /// </summary>
    public float GetAbsoluteSpeed()
    {
	    return flipped ? -Game.gameSpeed * baseSpeed * Time.fixedDeltaTime : Game.gameSpeed * baseSpeed * Time.fixedDeltaTime;
    }
    protected float GetAbsoluteSpeedPerSeconds() {
        return Game.gameSpeed * baseSpeed;
    }
    /// <summary>
    /// Returns the mean position of the given contact points.
    /// </summary>
    public Vector3 GetContactPoint(ContactPoint[] points) {
        Vector3 result = Vector3.zero;
        foreach (var v in points) {
            result += v.point;
        }
        return result / points.Length;
    }

    /// <summary>
    /// Kills player. Had to use isDead because i didnt trust whatever.Play...!
    /// </summary>
    [HideInInspector]
    public bool isDead;
    public virtual void Die() {
        Die("base_death");
    }
    /// <summary>
    /// isDead makes later calls return at once. Otherwise the player leaves the surface and drops
    /// the jetpack. It spawns six debris pieces from the Objects pool, each with random rotation, a
    /// scale between (2,3,2) and (6,8,6), and a push of 1000 in a random direction plus playerDir.
    /// Finally it deactivates itself.
    /// </summary>
    public virtual void Die(string deathString) {
        if (isDead) { 
            return; 
        }
        isDead = true;
        UnSurface();
        if (jetPack) {
            jetPack.Detach();
        }
        for (int i = 0; i < 6; i++) {
            Transform t = PoolManager.Pools["Objects"].Spawn(Game.library.deathObj.transform, transform.position, Random.rotation);
            t.localScale = Vector3.Lerp(new Vector3(2f, 3f, 2f), new Vector3(6f, 8f, 6f), Random.value);
            t.rigidbody2D.AddForce((Vector2)playerDir + 1000f * Random.insideUnitCircle.normalized);
            t.rigidbody2D.AddTorque(Random.Range(-50f, 50f));
        }
        gameObject.SetActive(false);
    }



    /// <summary>
    /// Probes one point 3.125 units along up and one along -up from position. If only the -up point
    /// lies inside the collider, up already points out of it and is returned. If only the +up point
    /// is inside, the reversed vector is returned. If neither or both are inside, up is returned
    /// unchanged.
    /// </summary>
    protected Vector2 ValidateUp(Collider2D col, Vector2 up, Vector2 position) {
        for (int i = 0; i < valIterations; i++) {
            float mult = Mathf.Lerp(0, valRange, 0.625f);
            Vector2 pos = position + up * mult;
            Vector2 neg = position + -up * mult;
            bool posInside = col.OverlapPoint(pos);
            bool negInside = col.OverlapPoint(neg);
            if (!posInside && negInside) {
                return up;
            } else if (posInside && !negInside) {
                return -up;
            }
        }
        return up;
    }

    #endregion
}
