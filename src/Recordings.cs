using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Record events using FixedUpdate
/// Should be attached to the LocalPlayer, since it relies on local the local player receiving events, it can't actually record itself
/// </summary>
public class Recorder : MonoBehaviour
{
    /// <summary>
    /// Recording class containing recorded events
    /// </summary>
    private Recording recording;

    /// <summary>
    /// Time steps since last recorded event
    /// </summary>
    private int timeSteps;

    private void Start()
    {
        recording = new Recording();
    }

    /// <summary>
    /// TimeSteps means fixedUpdate steps.
    /// The num is then counted up until a record event is registered.
    /// </summary>
    private void FixedUpdate()
    {
        // Counts fixed steps since the last event, so event times are relative, not absolute.
        timeSteps++;
    }


    /// <summary>
    /// Record a jump
    /// </summary>
    /// <param name="jumpAngle"></param>
    public void RecordJump(Vector2 jumpAngle)
    {
        // Round the values due to shorter save JSON
        double jumpAngleX = System.Math.Round(jumpAngle.x, 6);
        // Rounded to 6 decimals, which shortens the JSON; playback then runs on slightly different
        // values than the live run.
        double jumpAngleY = System.Math.Round(jumpAngle.y, 6);

        JObject angleJSON = new JObject
        {
            {"a",new JObject{
                {"x", jumpAngleX},
                {"y", jumpAngleY}
            }}
        };

        RecordEvent(Recording.EventType.Jump, angleJSON);
    }
    public void RecordStopJump()
    {
        RecordEvent(Recording.EventType.StopJump);
    }
    public void RecordFlip()
    {
        RecordEvent(Recording.EventType.Flip);
    }
    public void RecordSurface(int gridX, int gridY, int sqrNode, float normalizedParameter, float acceleration, float landingLerp, float landValue, Vector2 up, JObject debugObj)
    {
        // About the same stuff, just rounding numbers
        double normalizedParam = System.Math.Round(normalizedParameter, 7);
        double accel = System.Math.Round(acceleration, 6);
        double lerp = System.Math.Round(landingLerp, 4);
        // landValue keeps only one decimal, the coarsest of the recorded values.
        double lv = System.Math.Round(landValue, 1);

        double upx = System.Math.Round(up.x, 4);
        double upy = System.Math.Round(up.y, 4);
        JObject data = new JObject
        {
            {"x", gridX},
            {"y", gridY},
            {"n", sqrNode},
            {"p", normalizedParam},
            {"a", accel},
            {"l", lerp},
            {"lv", lv},
            {"up", new JObject {
                {"x", upx},
                {"y", upy}
            }}
        };
        RecordEvent(Recording.EventType.Surface, data);
    }
    public void RecordDeath()
    {
        RecordEvent(Recording.EventType.Die);
    }

    /// <summary>
    /// Sends an event data to the Recording instance
    /// </summary>
    /// <param name="type">Type of event</param>
    /// <param name="data">Data to record</param>
    private void RecordEvent(Recording.EventType type, JObject data = null)
    {
        recording.RecordEvent(timeSteps, type, data);
        // Resetting after each event makes every TimeSteps a delta from the previous event.
        timeSteps = 0;
    }


    /// <summary>
    /// Return recording serialized as a JSON string
    /// </summary>
    public string Save(int suit, int rocket)
    {
        JObject obj = new JObject
        {
            {"seed", Game.Seed},
            {"suit", suit},
            {"rocket", rocket},
            {"recording", recording.Serialize()}
        };
        // Contains seed, suit, rocket and the event array, which GhostPlayer.Start reads back.
        return obj.ToString();
    }
}

/// <summary>
/// Recording class containing recorded events. Able to (de)serialize itself
/// </summary>
public class Recording
{
    /// <summary>
    /// List containg all recorded events in order in which they occured
    /// </summary>
    public List<RecordingEvent> RecordedEvents;

    public Recording()
    {
        RecordedEvents = new List<RecordingEvent>();
    }

    /// <summary>
    /// Record an event
    /// </summary>
    /// <param name="ts">Elapsed Timesteps since last event</param>
    /// <param name="eventType">Event type</param>
    /// <param name="data">Optional data</param>
    public void RecordEvent(int ts, EventType eventType, JObject data)
    {
        RecordingEvent evnt = new RecordingEvent
        {
            TimeSteps = ts,
            Type = eventType,
            Data = data
        };

        RecordedEvents.Add(evnt);
    }

    /// <summary>
    /// Takes a JSON array and translates into actual Data
    /// </summary>
    /// <param name="json"></param>
    public void DeSerialize(JArray json)
    {
        foreach (JToken token in json)
        {
            RecordingEvent evnt = new RecordingEvent()
            {
                TimeSteps = token["ts"].Value<int>(),
                Type = (EventType)token["t"].Value<int>()
            };

            JToken data = token["data"];

            if (data != null)
            {
                // A "data" token that is not an object fails this cast.
                evnt.Data = (JObject)data;
            }

            RecordedEvents.Add(evnt);
        }
    }

    /// <summary>
    /// Takes recorded events and returns a JSON Array
    /// </summary>
    /// <returns></returns>
    public JArray Serialize()
    {
        JArray list = new JArray();

        foreach (var recordingEvent in RecordedEvents)
        {
            JObject evnt = new JObject
            {
                {"ts", recordingEvent.TimeSteps},
                {"t", (int) recordingEvent.Type}
            };

            if (recordingEvent.Data != null)
            {
                // Events without data are written without a "data" key, and read back with null
                // Data.
                evnt.Add("data", recordingEvent.Data);
            }

            list.Add(evnt);
        }

        return list;
    }

    /// <summary>
    /// All event types
    /// </summary>
    public enum EventType
    {
        /// <summary>
        /// Stored as int in JSON, so reordering or inserting members changes the meaning of saved
        /// recordings.
        /// </summary>
        Jump,
        StopJump,
        Flip,
        Surface,
        Die
    }

    /// <summary>
    /// A recording event
    /// </summary>
    public class RecordingEvent
    {
        /// <summary>
        /// Elapsed timesteps since last event
        /// </summary>
        public int TimeSteps;

        /// <summary>
        /// Event type
        /// </summary>
        public EventType Type;

        /// <summary>
        /// JSON Data, if any
        /// </summary>
        public JObject Data;
    }
}
