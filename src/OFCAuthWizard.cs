using System;
using System.Collections;
using HTTP;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Signs this device in on the game backend (device id kept in PlayerPrefs) and keeps the account.
/// </summary>
public class OFCAuthWizard : MonoBehaviour
{
	public static OFCAuthWizard Instance;
	/// <summary>
	/// Base URL of the backend, ending in "/"; empty means offline.
	/// </summary>
	public static string Endpoint = "";

	public string AuthToken;
	public long UserId;
	public string UserName;
	public bool IsAuthenticated;
	public bool GetLocalUserHighscoreOnAuth;

	public static void Init()
	{
		if (Instance == null)
			Instance = new GameObject("OFCAuthWizard").AddComponent<OFCAuthWizard>();
	}

	void Awake()
	{
		Instance = this;
		DontDestroyOnLoad(gameObject);
		UserName = PlayerPrefs.GetString("userName", string.Empty);
		string deviceId = PlayerPrefs.GetString("deviceId", string.Empty);
		if (deviceId == string.Empty)
		{
			deviceId = Guid.NewGuid().ToString("N");
			PlayerPrefs.SetString("deviceId", deviceId);
		}
		Hashtable data = new Hashtable(1);
		data.Add("DeviceId", deviceId);
		Request request = new Request("POST", Endpoint + "User/Authenticate/", data);
		request.maximumRetryCount = 2;
		request.Send(Authenticated, 3000);
	}

	void Authenticated(Request request)
	{
		if (request.response == null)
			return;
		JObject o = JObject.Parse(request.response.Text);
		AuthToken = o.Value<string>("Token");
		UserId = o.Value<long>("UserId");
		IsAuthenticated = true;
		// A name set on this device wins over the account's; otherwise the account's is taken.
		if (UserName == string.Empty)
		{
			UserName = o.Value<string>("Name");
			PlayerPrefs.SetString("userName", UserName);
		}
		else if (UserName != o.Value<string>("Name"))
		{
			SetUserName(UserName);
		}
		if (GetLocalUserHighscoreOnAuth)
		{
			GetLocalUserHighscoreOnAuth = false;
			HighscoreService.GetLocalUserHighscore(GameMode.None);
		}
	}

	public void SetUserName(string name)
	{
		UserName = name;
		PlayerPrefs.SetString("userName", name);
		if (!IsAuthenticated)
			return;
		Hashtable data = new Hashtable(2);
		data.Add("Token", AuthToken);
		data.Add("Name", name);
		Request request = new Request("POST", Endpoint + "User/SetUserName/", data);
		request.maximumRetryCount = 2;
		request.Send(r => { }, 3000);
	}
}
