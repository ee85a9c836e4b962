/*
 * Turns player input and collisions into movement, and records each jump, stop-jump, flip, landing
 * and death in the Recorder so the run can be played back as a ghost. Collisions arrive through
 * CollisionRelay and TriggerRelay: dangerous objects kill, and other contacts go through Surface.
 * Surface derives the landing values from the per-step movement kept by FixedUpdate and hands them
 * to Land, which records the node by grid cell and index before landing. Die runs its logic only
 * once per run; it stores and uploads a new highscore and may place the run in GhostPlayer's
 * temporary recording.
 */
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Thinksquirrel.Utilities;

public class LocalPlayer : BasePlayer
{
    public Recorder Recorder;
    public Transform ClosestPosTransform;

    /// <summary>
    /// Position at the previous FixedUpdate, used to measure how far the player moved in one fixed
    /// step.
    /// </summary>
    private Vector2 fixedUpdatePrevPos;

    /// <summary>
    /// player direction vector
    /// Set in FixedUpdate, so its smoothed out.
    /// </summary>
    private Vector2 fixedUpdatePlayerDir;

    public bool Invincible = false;

    private Transform testTransform;

    private int collectMask;

    /// <summary>
    /// Set in Land. lastUnsurfaceTime is set in UnSurface and read by Surface to block landing
    /// again on a node that was just left.
    /// </summary>
    private float lastSurfaceTime;
    private float lastUnsurfaceTime;


    public override void Start()
    {
        // Shake Camera
        CameraShake.ShakeAll(CameraShake.ShakeType.LocalPosition, Settings.MaxCameraShakesAtOnce, Vector2.up, Random.insideUnitSphere * 0.1f, 1f, 1f, 1f, 1f);

        // Child at the player's origin: Surface sets its up axis to the landing normal, so its
        // right axis gives the surface tangent for the speed check.
        testTransform = new GameObject("testTransform").transform;
        collectMask = LayerMask.NameToLayer("Collectibles");
        testTransform.SetParent(transform);
        testTransform.localPosition = Vector3.zero;

        Game.InitAllSingletons();
        // In view mode the ghost becomes Game.player, so the local player removes itself before it
        // claims that role.
        if (GhostPlayer.ViewMode)
        {
            Destroy(gameObject);
            return;
        }

        Game.player = this;
        SetApparel(SkinHandler.SelectedSuit, SkinHandler.SelectedRocket, true);

        base.Start();

        // In DontTouchGround the jump count starts full, and JumpInput never lowers it in that
        // mode.
        if (GameSettings.CurrentMode == GameMode.DontTouchGround)
            jumps = maxJumps;
    }

    /// <summary>
    /// Sets the shared player position
    /// </summary>
    public void Awake()
    {
        SplayerPosition = transform.position;
    }


    public override void FixedUpdate()
    {
        base.FixedUpdate();

        // This is a displacement, not a unit vector; its magnitude divided by fixedDeltaTime is
        // the speed in units per second used by Surface and Land.
        fixedUpdatePlayerDir = (Vector2)transform.position - fixedUpdatePrevPos;
        fixedUpdatePrevPos = transform.position;
    }

    public override void Update()
    {
        // Falling more than 30 units below the pool height is fatal; Die ignores calls once the
        // player is dead.
        if (transform.position.y < Game.poolPos - 30)
        {
            Die("death_pool");
            PlayerPrefs.SetInt("death_" + DeathAchievements.Pool, 1);
        }

        base.Update();
    }

    /// <summary>
    /// Recieve collision from the Collider2D attached to the player
    /// </summary>
    /// <param name="col">The map collision</param>
    public void CollisionRelay(Collision2D col)
    {
        // Collisions are sorted by tag: Dangerous kills, with the cause picked by component;
        // Player contacts are ignored; any other tag counts as a surface.
        switch (col.gameObject.tag)
        {
            case "Dangerous":
                if (col.gameObject.GetComponent<Boulder>())
                {
                    Die("death_boulder");
                    PlayerPrefs.SetInt("death_" + DeathAchievements.Boulder, 1);
                }
                else if (col.gameObject.GetComponent<NodeRingObject>())
                {
                    Die("death_nodering");
                    PlayerPrefs.SetInt("death_" + DeathAchievements.NodeRing, 1);
                }
                else
                {
                    Die("death_deatharea");
                    PlayerPrefs.SetInt("death_" + DeathAchievements.DeathArea, 1);
                }
                break;
            case "Player":
                // LOL
                break;
            default:
                Surface(col);
                break;
        }
    }

    /// <summary>
    /// Do the actual jump
    /// </summary>
    public void JumpInput()
    {
        // Jumps are refused when none are left or while already jumping. For example, with one
        // jump left in a normal mode, the count drops to 0, one of the two "no more jumps" sounds
        // plays (Range excludes 3), and the jump still happens.
        if (jumps < 1 || jumping) return;
        if (GameSettings.CurrentMode != GameMode.DontTouchGround)
            jumps--;
        if (jumps < 1)
            AudioManager.PlaySound("no_more_jumps" + Random.Range(1, 3), transform.position, 0.1f, 0f, false, 1f);

        Vector2 angle = playerAngleHandler.GetJumpAngle();
        // The jump is recorded before the facing changes, so in the recording the Jump event comes
        // before any Flip event that Flip adds.
        Recorder.RecordJump(angle);

        // Facing follows the sign of the jump's horizontal part; a straight-up jump keeps the
        // current facing.
        if (angle.x < 0)
        {
            if (!flipped)
                Flip();
        }
        else if (angle.x > 0)
        {
            if (flipped)
                Flip();
        }

        Jump(angle);
    }

    /// <summary>
    /// Surface me captain!
    /// </summary>
    /// <param name="col">On what?</param>
    public void Surface(Collision2D col)
    {
        Node n = GetNodeOfSurface(col);
        // Contacts are skipped while surfaced, and on the node just left if it was left within the
        // last three fixed steps (0.06 s at a 0.02 s step).
        if (isSurfaced || (n == lastSurfacedNode && lastUnsurfaceTime > Time.time - Time.fixedDeltaTime * 3)) return;

        if (n.isUnique)
        {
            // A unique node is marked as reached both for the current mode and across all modes.
            PlayerPrefs.SetInt(GameSettings.CurrentMode.ToString() + "_unique_node_" + n.UniqueIdentifier, 1);
            PlayerPrefs.SetInt("base_unique_node_" + n.UniqueIdentifier, 1);
        }

        // In DontTouchGround any ground contact is fatal, before any landing values are computed.
        if (GameSettings.CurrentMode == GameMode.DontTouchGround)
        {
            Die("death_touched_ground");
            PlayerPrefs.SetInt("death_" + DeathAchievements.TouchedGround, 1);
            return;
        }

        // Support spline walking
        audio.Stop();

        // Nodes with a spline go to the overload that places the player by the closest point on
        // the spline.
        if (n.spline != null)
        {
            Surface(n, col);
            return;
        }

        isSurfaced = true;
        // The landing normal points from the node's centre to the midpoint between
        // ClosestPosTransform and the first contact.
        testTransform.up = (Vector2.Lerp(ClosestPosTransform.position, col.contacts[0].point, 0.5f) - (Vector2)n.transform.position).normalized;

        int lerpDirection = n.flipped ? 1 : -1;
        // Cosine between the tangent, signed by the current speed, and the direction of motion, so
        // it lies in -1..1.
        float speedValue = Vector2.Dot((testTransform.right * GetAbsoluteSpeed()).normalized, fixedUpdatePlayerDir.normalized);

        // A landing against the tangent reverses direction and ends the jump, but only while
        // jumping or when not falling steeply.
        if (jumping || fixedUpdatePlayerDir.normalized.y > -0.45f)
        {
            if (speedValue < 0)
            {
                speedValue = -speedValue;
                jumping = false;
                lerpDirection = n.flipped ? -1 : 1;
            }
        }


        speedValue = Mathf.Clamp01(speedValue);
        // The curve s - sin(2πs)/(2π) keeps 0, 0.5 and 1 in place and pushes other values outward.
        // For example, 0.25 becomes about 0.091 and 0.75 becomes about 0.909.
        speedValue -= (Mathf.Sin(speedValue * 360*Mathf.Deg2Rad) / (360 * Mathf.Deg2Rad));

        // The normal's angle as a fraction of a turn, shifted by the node's rotation and wrapped
        // into [0,1). For example, an up normal (0.25) on a node rotated 90° gives 0.
        float normalizedParam = Mathf.Atan2(testTransform.up.y, testTransform.up.x) * Mathf.Rad2Deg / 360;
        float landingLerpDir = -n.rigidbody2D.rotation / 360f;
        normalizedParam = Mathf.Repeat((landingLerpDir + normalizedParam), 1f);

        float speedPerSeconds = GetAbsoluteSpeedPerSeconds();
        float relative = fixedUpdatePlayerDir.magnitude / Time.fixedDeltaTime;

        // The ratio of actual to expected speed, clamped to 0..2, scales only acceleration. Land's
        // landValue argument receives the reshaped speedValue, and lerpDirection becomes landLerp.
        float landValue = Mathf.Clamp(relative / speedPerSeconds, 0, 2);
        float acceleration = speedValue * landValue;
        acceleration = Mathf.Clamp(acceleration, 0f, 0.8f);

        // Debug Object for new recordings
        JObject debugObj = new JObject();
        // Forward to More Landing Sites
        Land(n, normalizedParam, acceleration, lerpDirection, speedValue, testTransform.up, debugObj);
    }

    private void Surface(Node node, Collision2D col)
    {
        if (isSurfaced)
            return;

        node.spline.gameObject.SetActive(true);
        float normalizedParam = node.spline.GetClosestPointParam(Vector2.Lerp(ClosestPosTransform.position, col.contacts[0].point, 0.5f), 7, 0f, 1f, 0.01f);


        // Spline landings use the averaged contact normal and the spline point at the found
        // parameter. The reversal threshold below is -0.15 instead of -0.45.
        testTransform.up = ValidateUp(node.collider2D, GetAngle(col.contacts), node.spline.GetPositionOnSpline(normalizedParam));

        float speedValue = Vector2.Dot((testTransform.right * GetAbsoluteSpeed()).normalized, fixedUpdatePlayerDir.normalized);
        int lerpDirection = node.flipped ? 1 : -1;

        if (jumping || fixedUpdatePlayerDir.normalized.y > -0.15f)
        {
            if (speedValue < 0)
            {
                speedValue = -speedValue;
                jumping = false;
                lerpDirection = node.flipped ? -1 : 1;
            }
        }

        speedValue = Mathf.Clamp01(speedValue);
        speedValue -= (Mathf.Sin(speedValue * 360 * Mathf.Deg2Rad) / (360 * Mathf.Deg2Rad));

        float speedPerSeconds = GetAbsoluteSpeedPerSeconds();
        float relative = fixedUpdatePlayerDir.magnitude / Time.fixedDeltaTime;

        float landValue = Mathf.Clamp(relative / speedPerSeconds, 0, 2);
        float acceleration = speedValue * landValue;
        acceleration = Mathf.Clamp(acceleration, 0f, 0.8f);

        // Debug Object for new recordings
        JObject debugObj = new JObject();
        // Forward to More Landing Sites
        Land(node, normalizedParam, acceleration, lerpDirection, speedValue, testTransform.up, debugObj);
    }
    public override void Land(Node n, float normalizedParam, float acceleration, float landLerp, float landValue, Vector2 up, JObject debugObject)
    {
        lastSurfaceTime = Time.time;
        int gridX = n.GridX;
        int gridY = n.GridY;
        // Index of the node within its grid square. Playback finds the node again by grid cell and
        // this index, and skips the landing when the square has too few nodes.
        int sqrNode = Game.grid.GetSquareFromGridPosition(gridX, gridY).SpawnedNodes.IndexOf(n);

        Recorder.RecordSurface(gridX, gridY, sqrNode, normalizedParam, acceleration, landLerp, landValue, up, debugObject);

        // Shake Camera
        if (Settings.CameraShakesEnabled)
        {
            Vector3 shakeDir = (playerDir - (Vector3)Random.insideUnitCircle).normalized;
            // Shake strength is 0 at 25 units/s and 1 at 100, scaled by 1 - landValue. For
            // example, 62.5 units/s with landValue 0.5 gives 0.25.
            float shakevalue = Mathf.InverseLerp(25f, 100, fixedUpdatePlayerDir.magnitude / Time.fixedDeltaTime);
            shakevalue *= (1f - landValue);
            shakevalue = Mathf.Clamp01(shakevalue);
            CameraShake.ShakeAll(CameraShake.ShakeType.LocalPosition, Settings.MaxCameraShakesAtOnce, shakeDir * shakevalue, Random.insideUnitSphere * 0.2f * shakevalue, 1f, 45f, 1f, 1f);
        }

        base.Land(n, normalizedParam, acceleration, landLerp, landValue, up, debugObject);
    }

    public override void UnSurface()
    {
        // This timestamp feeds Surface's three-step re-landing guard.
        lastUnsurfaceTime = Time.time;
        base.UnSurface();
    }

    public override void StopJump()
    {
        // StopJump is recorded only when a jump was actually in progress.
        if (!jumping) return;

        Recorder.RecordStopJump();
        base.StopJump();
    }

    public override void Die(string deathString)
    {
        // Only the first death of a run counts, and an invincible player never dies. Slowing time
        // to 0.65 lasts beyond this call.
        if (isDead || Invincible)
            return;
        Time.timeScale = 0.65f;
        Recorder.RecordDeath();
        MusicManagerPlus.StartMusic("Death");
        AudioManager.PlaySound("Death", 0f, 0.5f);

        bool success = LocalHighscores.Set(GameSettings.CurrentMode, Game.timer + Game.BonusTime);
        Game.Instance.Timer.gameObject.SetActive(false);
        // After a successful highscore outside the tutorial, the run is saved locally, its seed is
        // stored, and it is uploaded with the key that the save returns.
        if (success && GameSettings.CurrentMode != GameMode.Tutorial)
        {
            string key = OFCIO.SaveRecording(GameSettings.CurrentMode.ToString(), Recorder.Save((int)suit, (int)rocket));
            PlayerPrefs.SetInt(GameSettings.CurrentMode + "_highscoreSeed", Game.Seed);

            HighscoreService.UploadNewHighscore(GameSettings.CurrentMode, Game.Seed, PlayerPrefs.GetInt(GameSettings.CurrentMode + "_survivalTime_" + 9), key);
        }

        // Set this run to be the ghost that should be watched
        if (GameSettings.CurrentMode != GhostPlayer.TempRecordingGameMode || Game.timer + Game.BonusTime > GhostPlayer.TempRecordingCurrentScore)
        {
            GhostPlayer.TempRecordingCurrentScore = Game.timer + Game.BonusTime;
            GhostPlayer.TempRecordingGameMode = GameSettings.CurrentMode;
            GhostPlayer.TempRecording = Recorder.Save((int)suit, (int)rocket);
        }


        Game.Instance.EndgameMenu.Open(deathString, Game.timer + Game.BonusTime, success);
        base.Die(deathString);
    }

    private Node GetNodeOfSurface(Collision2D col)
    {
        return col.gameObject.GetComponentInParent<Node>();
    }

    public override void Flip(bool flipDirectly = false)
    {
        // Flipping mid-jump ends the jump first, so StopJump is recorded before Flip. Direct flips
        // are not recorded.
        if (jumping)
        {
            StopJump();
        }
        if (!flipDirectly)
        {
            Recorder.RecordFlip();
        }
        base.Flip(flipDirectly);
    }

    /// <summary>
    /// Same death handling as the Dangerous branch of CollisionRelay; triggers with other tags are
    /// ignored.
    /// </summary>
    public void TriggerRelay(Collider2D col)
    {
        if (col.tag == "Dangerous")
        {
            if (col.gameObject.GetComponent<Boulder>())
            {
                Die("death_boulder");
                PlayerPrefs.SetInt("death_" + DeathAchievements.Boulder, 1);
            }
            else if (col.gameObject.GetComponent<NodeRingObject>())
            {
                Die("death_nodering");
                PlayerPrefs.SetInt("death_" + DeathAchievements.NodeRing, 1);
            }
            else
            {
                Die("death_deatharea");
                PlayerPrefs.SetInt("death_" + DeathAchievements.DeathArea, 1);
            }
        }
    }

    /// <summary>
    /// Mean of the contact normals. With no contacts the division is 0/0 and the result is NaN.
    /// </summary>
    private Vector2 GetAngle(ContactPoint2D[] points)
    {
        Vector2 vec = new Vector2();

        foreach (var p in points)
        {
            vec += p.normal;
        }

        vec /= points.Length;

        return vec;
    }
    private Vector2 GetAvaragePoint(ContactPoint2D[] points)
    {
        Vector2 vec = new Vector2();

        foreach (var p in points)
        {
            vec += p.point;
        }

        vec /= points.Length;

        return vec;
    }


    public void NodeDestroyed(Node n)
    {
        // When the node under the player is destroyed, the player is moved to that node's centre
        // and dies by explosion.
        if (n == lastSurfacedNode && isSurfaced)
        {
            transform.position = n.transform.position;
            Die("death_explosion");
            PlayerPrefs.SetInt("death_" + DeathAchievements.Explosion, 1);
        }
    }
}
