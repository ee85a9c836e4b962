using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Playback class responsible for updating the ghost player
/// </summary>
public class Playback : MonoBehaviour
{
    /// <summary>
    /// The ghost to play back the events
    /// </summary>
    public GhostPlayer Ghost;

    /// <summary>
    /// The recorded events
    /// </summary>
    private Recording recording;

    /// <summary>
    /// When this is 0, the event will be executed.
    /// </summary>
    private int nextEventTimestepCountdown;

    /// <summary>
    /// The next event in line
    /// </summary>
    private Recording.RecordingEvent nextEvent;

    /// <summary>
    /// Whether the ghost has started Jumping, Flipping or surfaced yet.
    /// </summary>
    private bool hasInitiated;

    /// <summary>
    /// Setup the playback using a jarray containing recorded events
    /// </summary>
    public void Init(JArray json)
    {
        recording = new Recording();
        recording.DeSerialize(json);

        GetNextEvent();

        // In DontTouchGround the ghost starts mid-air, so jumps are replayed without waiting for a
        // first landing.
        if (GameSettings.CurrentMode == GameMode.DontTouchGround)
            hasInitiated = true;
    }


    /// <summary>
    /// Changes nextEvent and starts countdown
    /// </summary>
    private void GetNextEvent()
    {
        // When the events run out, there is no next event, so the last one does not run again.
        if (recording.RecordedEvents.Count < 1)
        {
            nextEvent = null;
            return;
        }

        nextEvent = recording.RecordedEvents[0];


        nextEventTimestepCountdown = nextEvent.TimeSteps;
        recording.RecordedEvents.RemoveAt(0);
    }

    /// <summary>
    /// Countdowns nextEventTimestepCountdown
    /// </summary>
    private void FixedUpdate()
    {
        nextEventTimestepCountdown--;

        // Below 1 rather than at 0, so an event recorded with 0 steps still fires on the next
        // step.
        if (nextEventTimestepCountdown < 1 && nextEvent != null)
            ExecuteEvent();
    }

    /// <summary>
    /// Executes the recorded event
    /// </summary>
    private void ExecuteEvent()
    {
        // Before the first Surface or Flip, other events are skipped but still consumed, so the
        // timing stays in step.
        if (hasInitiated || nextEvent.Type == Recording.EventType.Surface || nextEvent.Type == Recording.EventType.Flip)
        {
            switch (nextEvent.Type)
            {
                case Recording.EventType.Flip:
                    Ghost.Flip();
                    break;
                case Recording.EventType.Jump:
                    Vector2 angle = JsonConvert.DeserializeObject<Vector2>(nextEvent.Data["a"].ToString());
                    Ghost.Jump(angle);
                    break;
                case Recording.EventType.StopJump:
                    Ghost.StopJump();
                    break;
                case Recording.EventType.Surface:
                    JObject data = nextEvent.Data;

                    int gridX = data.Value<int>("x");
                    int gridY = data.Value<int>("y");
                    int sqrNode = data.Value<int>("n");

                    float normalized = data.Value<float>("p");
                    float acceleration = data.Value<float>("a");
                    float landingLerp = data.Value<float>("l");
                    float landValue = data.Value<float>("lv");

                    Vector2 up = JsonConvert.DeserializeObject<Vector2>(data["up"].ToString());

                    JObject debugObject = new JObject();

                    Square sq = Game.grid.GetSquareFromGridPosition(gridX, gridY);

                    // A square or node missing on this seed skips the landing instead of failing.
                    if (sq != null)
                    {
                        if (sq.SpawnedNodes.Count > sqrNode)
                        {
                            Node n = sq.SpawnedNodes[sqrNode];
                            Ghost.Land(n, normalized, acceleration, landingLerp, landValue, up, debugObject);
                        }
                    }
                    break;
                case Recording.EventType.Die:
                    Ghost.Die();
                    break;
            }
            if (!hasInitiated)
            {
                Ghost.gameObject.SetActive(true);
                hasInitiated = true;
            }
        }

        GetNextEvent();

        // Events recorded with 0 steps since the previous one fire in the same fixed step.
        if (nextEvent != null && nextEvent.TimeSteps == 0 && recording.RecordedEvents.Count > 0)
        {
            ExecuteEvent();
        }
    }

    /// <summary>
    /// Forwards the playback to a certain timestep. Useful for starting a ghost in the middle of a game.
    /// </summary>
    /// <param name="timesteps"></param>
    public void SetTimestep(int timesteps)
    {
        // Consumes whole events until the remaining steps fall inside the next one; events skipped
        // here are never executed.
        while (true)
        {
            if (nextEvent == null || timesteps < nextEvent.TimeSteps)
                break;

            timesteps -= nextEvent.TimeSteps;
            GetNextEvent();
        }
        // E.g. 150 steps to skip and a next event 20 steps after 140 steps already consumed gives
        // a countdown of 10.
        if (nextEvent != null)
            nextEventTimestepCountdown = nextEvent.TimeSteps - timesteps;

    }
}
