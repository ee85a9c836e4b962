using System.Collections;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Thinksquirrel.Utilities;
using UnityEngine;

/// <summary>
/// GhostPlayer impersonates the BasePlayer
/// </summary>
public class GhostPlayer : BasePlayer
{
    /// <summary>
    /// When true the ghost becomes the local player and keeps its view-only objects, so a recording
    /// can be watched on its own.
    /// </summary>
    public static bool ViewMode = false;

    /// <summary>
    /// This is synched up with the savefile, so its possible to create levels experimentally with the game, then paste in the shared map
    /// </summary>
    public static float TempRecordingCurrentScore;
    public static string TempRecording;
    public static GameMode TempRecordingGameMode = GameMode.None;

    /// <summary>
    /// The local ghost player
    /// </summary>
    public static GhostPlayer MainGhost;

    /// <summary>
    /// Destroy these objects unless on viewmode
    /// </summary>
    public Object[] TurnOffUnlessViewMode;

    private void Start()
    {
        MainGhost = this;
        string ghostFile;
        // A shared recording is used only if it was made in the current mode and on the current
        // seed; otherwise the locally saved recording for this mode is loaded.
        if (TempRecordingGameMode == GameSettings.CurrentMode && !string.IsNullOrEmpty(TempRecording))
        {
            ghostFile = TempRecording;
            JObject obj = JObject.Parse(ghostFile);
            if (obj.Value<int>("seed") != Game.Seed)
            {
                ghostFile = OFCIO.GetLocalRecording(GameSettings.CurrentMode.ToString());
            }
        }
        else
        {
            ghostFile = OFCIO.GetLocalRecording(GameSettings.CurrentMode.ToString());
        }


        // The string "null" is what is compared for a mode with no saved recording; the ghost is
        // then only deactivated, so OnGhostFileLoaded can still start it later.
        if (ghostFile == "null" || (Settings.DisableGhosts && !ViewMode))
        {
            gameObject.SetActive(false);
            return;
        }

        JObject ghostObj = JObject.Parse(ghostFile);

        // Events refer to nodes by grid square and index, so a recording from another seed would
        // land on the wrong nodes.
        if (ghostObj.Value<int>("seed") != Game.Seed)
        {
            gameObject.SetActive(false);
            Destroy(gameObject);
            return;
        }

        int suitIndex = ghostObj.Value<int>("suit");
        int rocketIndex = ghostObj.Value<int>("rocket");
        SetApparel((SkinHandler.Suit)suitIndex, (SkinHandler.Rocket)rocketIndex, ViewMode);

        // Playback must be initialised before base.Start, and events are replayed from the first
        // fixed step after this.
        GetComponent<Playback>().Init(ghostObj.Value<JArray>("recording"));
        base.Start();


        if (ViewMode)
        {
            isLocalPlayer = true;
            Game.player = this;
        }
        else
        {
            foreach (Object o in TurnOffUnlessViewMode)
            {
                Destroy(o);
            }
            // Outside OneNode the ghost stays invisible until its first jump or flip turns the
            // renderers back on.
            if (GameSettings.CurrentMode != GameMode.OneNode)
            {
                SuitRenderer.enabled = false;
                RocketMesh.renderer.enabled = false;
            }
        }
    }

    /// <summary>
    /// The local Ghost starts playing at a certain timestep in the game the ghost is started, and the playback should thus also be sync'ed up to the current time step.
    /// </summary>
    public void SetStartRecordingIndex()
    {
        // Converts elapsed game time to fixed steps, e.g. 3 s at a 0.02 s step gives 150 steps
        // skipped in the recording.
        int timesteps = Mathf.FloorToInt(Game.timer / Time.fixedDeltaTime);
        GetComponent<Playback>().SetTimestep(timesteps);
    }

    public override void Land(Node n, float normalizedParam, float acceleration, float landLerp, float landValue, Vector2 up, JObject debugObject)
    {
        // Spline nodes keep their spline object inactive until landed on, and the ghost may land
        // on one the player never touched.
        if (n.spline)
        {
            n.spline.gameObject.SetActive(true);
        }

        base.Land(n, normalizedParam, acceleration, landLerp, landValue, up, debugObject);
    }

    public override void Die(string deathString)
    {
        // A viewed run has no end screen: after a short pause, so its end is seen, back to the menu.
        if (ViewMode && !isDead)
            Game.Instance.StartCoroutine(ReturnToMenuAfterView());
        base.Die(deathString);
    }

    private static IEnumerator ReturnToMenuAfterView()
    {
        yield return new WaitForSeconds(2f);
        Game.FadeOutAndLoad("MainMenu");
    }

    public override void Jump(Vector2 jumpAngle)
    {
        TurnOnRenderer();
        base.Jump(jumpAngle);
    }

    private void TurnOnRenderer()
    {
        if (!SuitRenderer.enabled)
        {
            SuitRenderer.enabled = true;
            RocketMesh.renderer.enabled = true;
        }
    }

    public override void Flip(bool flipDirectly = false)
    {
        TurnOnRenderer();
        base.Flip(flipDirectly);
    }

    /// <summary>
    /// This is a callback from the game.
    /// </summary>
    /// <param name="ghostFile">The recorded movement</param>
    /// <param name="compressed">Whether ghostFile is GZipped ASCII</param>
    public static void OnGhostFileLoaded(string ghostFile, bool compressed = true)
    {
        if (compressed)
            ghostFile = OFCIO.Uncompress(ghostFile);
        TempRecording = ghostFile;
        if (MainGhost != null)
        {
            // Restarts the ghost with the new recording, then skips ahead so it is in step with
            // the running game.
            MainGhost.gameObject.SetActive(true);
            MainGhost.Start();
            MainGhost.SetStartRecordingIndex();
        }
    }
}
