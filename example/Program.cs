using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text;
using Backend;
using Facebook;
using Facebook.Unity;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Example;

// What the host does once: scenes, prefabs, the backend stand-in with the friends' accounts,
// the Facebook stand-in account, and the PlayerPrefs file.
public static class Setup
{
    public static BackendServer Backend;

    // Facebook friends of the local account; those with runs have played (mode, seconds, seed).
    static readonly (string id, string name, bool hasGame, (GameMode mode, float seconds, int seed)[] runs)[] friends =
    {
        ("1002", "Anna", true, new[] { (GameMode.Easy, 48.3f, 4242), (GameMode.Medium, 31.5f, 777) }),
        ("1003", "Ben", true, new[] { (GameMode.Easy, 22.7f, 1313), (GameMode.Hard, 12.4f, 90210) }),
        ("1004", "Carl", true, new (GameMode, float, int)[0]),
        ("1005", "Dora", false, new (GameMode, float, int)[0]),
    };

    public static void Init(string prefsFile = null)
    {
        if (Backend == null)
        {
            Prefabs.Register();
            Scenes.Register();
            Backend = new BackendServer();
            Backend.Start();
            OFCAuthWizard.Endpoint = Backend.Url;
            RealTimeTcpLogger.Host = new Uri(Backend.Url).Host;
            RealTimeTcpLogger.Port = Backend.SinkPort;
            foreach (var f in friends)
                if (f.hasGame) SignUp(f.id, f.name, f.runs);
        }
        FB.SignIn(new FBUser("1001", "Me"));
        FB.Friends = friends.Select(f => new FBUser(f.id, f.name, f.hasGame)).ToList();
        if (prefsFile != null) PlayerPrefs.Load(prefsFile);
    }

    // A friend's game: an account with a Facebook id and a highscore (with its recording) per run.
    static void SignUp(string facebookId, string name, (GameMode mode, float seconds, int seed)[] runs)
    {
        string token = (string)Post("User/Authenticate/", new JObject { ["DeviceId"] = "device-" + facebookId })["Token"];
        Post("User/SaveUserInfo/", new JObject { ["Token"] = token, ["Name"] = name, ["Gear"] = 0, ["Model"] = 1, ["FacebookId"] = facebookId });
        foreach (var run in runs)
        {
            int steps = Mathf.RoundToInt(run.seconds / 0.02f);
            Post("Highscore/UploadHighscore/", new JObject { ["Token"] = token, ["GameMode"] = (int)run.mode, ["Seed"] = run.seed, ["Score"] = steps * 2, ["Recording"] = Recording(run.seed, steps) });
        }
    }

    // The run as the game records it: lands on the first start rock, runs, jumps off and dies;
    // compressed as OFCIO saves it (its PlayerPrefs copy is dropped again).
    static string Recording(int seed, int steps)
    {
        var events = new JArray
        {
            new JObject { ["ts"] = 10, ["t"] = (int)global::Recording.EventType.Surface, ["data"] = new JObject {
                ["x"] = 0, ["y"] = 0, ["n"] = 0, ["p"] = 0.25, ["a"] = 0.5, ["l"] = -1, ["lv"] = 0.9, ["up"] = new JObject { ["x"] = 0, ["y"] = 1 } } },
            new JObject { ["ts"] = steps - 100, ["t"] = (int)global::Recording.EventType.Jump, ["data"] = new JObject { ["a"] = new JObject { ["x"] = 0.5, ["y"] = 0.866 } } },
            new JObject { ["ts"] = 30, ["t"] = (int)global::Recording.EventType.StopJump },
            new JObject { ["ts"] = 60, ["t"] = (int)global::Recording.EventType.Die },
        };
        string text = OFCIO.SaveRecording("friend", new JObject { ["seed"] = seed, ["suit"] = 1, ["rocket"] = 0, ["recording"] = events }.ToString());
        PlayerPrefs.DeleteKey("friend_recording");
        return text;
    }

    static readonly HttpClient http = new HttpClient();

    // A call to the backend stand-in in its own protocol (the tests ask it too).
    public static JToken Post(string path, JObject body)
    {
        var content = new StringContent(body.ToString(), Encoding.UTF8, "application/json");
        return JToken.Parse(http.PostAsync(Backend.Url + path, content).Result.Content.ReadAsStringAsync().Result);
    }
}

// The typed commands; the tests run the same ones.
public static class Commands
{
    public static string Run(string line)
    {
        string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return "";
        string arg = w.Length > 1 ? line.Trim().Substring(w[0].Length).Trim() : "";
        switch (w[0])
        {
            case "wait":
                if (!int.TryParse(arg, out int frames)) return "not a number: " + arg;
                // A short pause per frame lets the backend's answers arrive, as they would while playing.
                for (int i = 0; i < frames; i++)
                {
                    Host.Frame();
                    System.Threading.Thread.Sleep(1);
                }
                return "";
            case "press":
            case "release":
                if (!Enum.TryParse(arg, true, out KeyCode key)) return "unknown key: " + arg;
                if (w[0] == "press") Host.Press(key);
                else Host.Release(key);
                return "";
            case "click":
                return Click(w.Length > 1 ? w[1] : "", w.Length > 2 && int.TryParse(w[2], out int nth) ? nth : 1);
            case "set":
                // A name alone sets an empty text.
                return w.Length < 2 ? "usage: set NAME [VALUE]" : Set(w[1], arg.Substring(w[1].Length).Trim());
            case "screen":
                return Screen();
            case "quit":
                // Closing the app: every object loses focus, then the prefs are written.
                foreach (GameObject g in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Select(b => b.gameObject).Distinct().ToArray())
                    g.SendMessage("OnApplicationFocus", false, SendMessageOptions.DontRequireReceiver);
                PlayerPrefs.Save();
                return "";
        }
        return "unknown command: " + w[0];
    }

    static T Named<T>(string name, int nth = 1) where T : Component
    {
        return UnityEngine.Object.FindObjectsOfType<T>().Where(c => c.name == name).ElementAtOrDefault(nth - 1);
    }

    // Like a click in Unity: a listener's exception is logged and the game goes on.
    static string Click(string name, int nth)
    {
        Button b = Named<Button>(name, nth);
        if (b == null) return "no button " + name;
        try { b.onClick.Invoke(); }
        catch (Exception e) { Debug.LogException(e); }
        return "";
    }

    static string Set(string name, string value)
    {
        try
        {
            Slider slider = Named<Slider>(name);
            if (slider != null) slider.value = float.Parse(value, CultureInfo.InvariantCulture);
            else if (Named<Toggle>(name) is Toggle toggle) toggle.isOn = value == "on" || value == "true" || value == "1";
            else if (Named<InputField>(name) is InputField field)
            {
                field.text = value;
                field.onEndEdit.Invoke(value);
            }
            else return "no control " + name;
        }
        catch (FormatException) { return "not a number: " + value; }
        catch (Exception e) { Debug.LogException(e); }
        return "";
    }

    static string Screen()
    {
        var s = new StringBuilder("scene " + Application.loadedLevelName);
        foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>())
            s.Append("\n  " + t.name + ": " + t.text.Replace("\n", " / "));
        string[] buttons = UnityEngine.Object.FindObjectsOfType<Button>().Select(b => b.name).ToArray();
        if (buttons.Length > 0) s.Append("\n  buttons: " + string.Join(", ", buttons));
        BasePlayer p = Game.player;
        if (p != null && Application.loadedLevelName == "MainScene")
            s.Append(string.Format(CultureInfo.InvariantCulture, "\n  player: {0}, timer {1:0.00}, position ({2:0.0}, {3:0.0}), {4}",
                p.isDead ? "dead" : "alive", Game.timer + Game.BonusTime, p.transform.position.x, p.transform.position.y, p.isSurfaced ? "surfaced" : "in the air"));
        if (Scenes.Moving != null)
            foreach (Transform t in Scenes.Moving.Where(t => t && t.gameObject.activeInHierarchy))
                s.Append(string.Format(CultureInfo.InvariantCulture, "\n  {0}: ({1:0.00}, {2:0.00}, {3:0.00})", t.name, t.position.x, t.position.y, t.position.z));
        foreach (AudioSource a in UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(a => a.isPlaying))
            s.Append(string.Format(CultureInfo.InvariantCulture, "\n  audio: {0} {1:0.00}", a.clip.name, a.volume));
        return s.ToString();
    }
}

public static class Program
{
    // Standard output carries the commands' answers; the engine's log and the metric lines go to
    // standard error. The first argument names the scene to start in (Splash when none).
    public static void Main(string[] args)
    {
        System.IO.TextWriter answers = Console.Out;
        Console.SetOut(Console.Error);
        Setup.Init("example.prefs");
        Application.LoadLevel(args.Length > 0 ? args[0] : "Splash");
        bool echo = Console.IsInputRedirected;
        for (string line; (line = Console.ReadLine()) != null;)
        {
            if (echo) answers.WriteLine("> " + line);
            string output = Commands.Run(line);
            if (output != "") answers.WriteLine(output);
            if (line.Trim() == "quit") break;
        }
        // The metric lines sent on quit leave from the thread pool: wait (a second at most) until
        // the pool has run them and the sink has read them.
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (clock.ElapsedMilliseconds < 1000 && (PoolBusy() || Setup.Backend.Receiving))
            System.Threading.Thread.Sleep(5);
        Setup.Backend.Stop();
    }

    static bool PoolBusy()
    {
        System.Threading.ThreadPool.GetAvailableThreads(out int free, out _);
        System.Threading.ThreadPool.GetMaxThreads(out int max, out _);
        return System.Threading.ThreadPool.PendingWorkItemCount > 0 || free < max;
    }
}
