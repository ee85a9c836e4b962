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
		Post("User/Authenticate/", data, Authenticated);
	}

	void Authenticated(string text)
	{
		JObject o = JObject.Parse(text);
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
		Post("User/SetUserName/", data, text => { });
	}

	/// <summary>
	/// POSTs data to a backend path; onSuccess gets the answer, a failed call is dropped.
	/// </summary>
	public static void Post(string path, Hashtable data, Action<string> onSuccess)
	{
		Request request = new Request("POST", Endpoint + path, data);
		request.maximumRetryCount = 2;
		request.Send(r => {
			if (r.response != null)
				onSuccess(r.response.Text);
		}, 3000);
	}
}
