/*
 * Connects the game to Facebook through the Facebook SDK and to the game's own backend over HTTP.
 * It then builds a list of friends who also play and a list of friends who can be invited. Init
 * either reports an existing login or initialises the SDK, and a successful login saves the user's
 * info to the backend and calls LoadFriends. LoadFriends fetches Facebook friend ids and first
 * names into the private Friends map. GetFriendsOFCId then posts those ids to the backend, and
 * FriendsIdLoaded rebuilds OFCFriends, adding the local user first and requesting highscores for
 * every entry. Static events report each stage to listeners, and all state is static and shared.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using HTTP;

using Facebook;

public class FriendsWrapper{
	public delegate void FacebookEventHandler();
    public static event FacebookEventHandler OnFacebookLoginSuccess;
    public static event FacebookEventHandler OnFacebookLoginCanceled;
    public static event FacebookEventHandler OnFacebookLoginFailed;
    public static event FacebookEventHandler OnFacebookConnectSuccess;
    public static event FacebookEventHandler OnFacebookConnectFailed;

    public static event FacebookEventHandler OnFacebookFriendsLoaded;
    public static event FacebookEventHandler OnOFCFriendsLoaded;
	public static Dictionary<long, Texture2D> DownloadedImages;
    public static bool OFCFriendInitiated = false;
    private static Dictionary<string, string> Friends = new Dictionary<string, string>();
	public static List<OFCFriend> OFCFriends = new List<OFCFriend>();
    public static List<InvitableFriend> NonInstalledFriends = new List<InvitableFriend>();
    public static int FacebookImageSize = 64;
    /// <summary>
    /// The #fbid placeholder is replaced with a Facebook id to form a square picture URL of
    /// FacebookImageSize pixels per side.
    /// </summary>
    public static string FacebookImageURL = "http://graph.facebook.com/#fbid/picture?width=" + FacebookImageSize + "&height=" + FacebookImageSize;

    /// <summary>
    /// Set to true by Init, by OnInitComplete and by a successful login; set to false by a failed
    /// or cancelled login and by CallFBLogout.
    /// </summary>
    public static bool IsFacebookConnected { get; private set; }

    public static void SaveUserInfo()
    {
		// Sends the auth token, the stored name, gear and model choices from PlayerPrefs, and the
		// Facebook id, or an empty string when not logged in; the request is retried at most
		// twice.
		var data = new Hashtable(5);
		data.Add("Token", OFCAuthWizard.Instance.AuthToken);
		data.Add("Name", PlayerPrefs.GetString("userName"));
		data.Add("Gear", PlayerPrefs.GetInt("rocket",0));
		data.Add("Model", PlayerPrefs.GetInt("suit",0));
        data.Add("FacebookId", FB.IsLoggedIn ? FB.UserId : string.Empty);
		Request request = new Request("POST", OFCAuthWizard.Endpoint + "User/SaveUserInfo/", data);
		request.maximumRetryCount = 2;
        request.Send(UserInfoSaved, 3000);
	}
    private static void UserInfoSaved(Request request)
    {
    }
	public static string GetUsernameFromId(long userId)
	{
		// Linear search that returns the Facebook display name, not the user name, or an empty
		// string when no entry matches; the local user's entry returns "Me".
		foreach (OFCFriend friend in OFCFriends)
		{
			if (friend.UserId == userId)
			{
				return friend.FacebookName;
			}
		}
		return string.Empty;
	}
    private static bool isInit = false;

    static float savedTimeScale = 1f;

    private static void AddSelfToFriends()
    {
        // The local user is listed as "Me" with the same picture URL scheme as friends, and their
        // highscores are requested like any friend's.
        OFCFriend self = new OFCFriend();
        self.FacebookId = FB.UserId;
        self.UserName = OFCAuthWizard.Instance.UserName;
        self.FacebookName = "Me";
        self.Model = PlayerPrefs.GetInt("suit", 0);
        self.Gear = PlayerPrefs.GetInt("rocket", 0);
        self.UserId = OFCAuthWizard.Instance.UserId;
        self.PictureUrl = FacebookImageURL.Replace("#fbid", self.FacebookId);
        OFCFriends.Add(self);
		HighscoreService.DownloadFriendHighscores(self.UserId);
    }
    private static void FriendsIdLoaded(Request request)
    {
        if (request.response != null)
        {
            JSONObject o = new JSONObject(request.response.Text);
            // The list is rebuilt only when the response has a Friends field; otherwise the
            // previous list and the loaded flag stay as they were.
            if(o["Friends"] != null)
            {
                // Clearing before adding self keeps the local user first and prevents duplicates
                // when friends are loaded again.
                OFCFriends.Clear();
                AddSelfToFriends();
                foreach (JSONObject fData in o["Friends"].list)
                {
                    OFCFriend f = new OFCFriend();
                    // Each field is optional, and a missing one keeps the new OFCFriend's default;
                    // numeric fields are cast, which truncates toward zero.
                    if (fData["FacebookId"] != null)
                    {
                        f.FacebookId = fData["FacebookId"].str;
                    }
                    if (fData["Name"] != null)
                    {
                        f.UserName = fData["Name"].str;
                    }
                    if (fData["UserId"] != null)
                    {
                        f.UserId = (long)fData["UserId"].n;
                    }
                    if (fData["Model"] != null)
                    {
                        f.Model = (int)fData["Model"].n;
                    }
                    if (fData["Gear"] != null)
                    {
                        f.Gear = (int)fData["Gear"].n;
                    }
                    if (IsFacebookConnected)
                    {
                        // Every FacebookId returned here must be a key in Friends, or the indexer
                        // throws KeyNotFoundException.
                        f.FacebookName = Friends[f.FacebookId];
                        f.PictureUrl = FacebookImageURL.Replace("#fbid", f.FacebookId);
                    }
                    OFCFriends.Add(f);
					HighscoreService.DownloadFriendHighscores(f.UserId);
                }

                // Raised only after the whole list is rebuilt, so listeners see every friend.
                OFCFriendInitiated = true;
                if (OnOFCFriendsLoaded != null)
                {
                    OnOFCFriendsLoaded();
                }
            }
        }
        else
        {
			// Failures are only logged to the browser console through ExternalCall.
			Application.ExternalCall ("console.log", "load friendsdata FAILED" + request.response);
        }
    }
    private static void GetFriendsOFCId()
    {
        // Copies the Facebook ids into an ArrayList for the request body, and the token is sent
        // empty.
        ArrayList ids = new ArrayList();
        foreach(string id in Friends.Keys)
        {
            ids.Add(id);
        }

        Hashtable data = new Hashtable(2);
        data.Add("Token", string.Empty);
        data.Add("FriendsId", ids);
        Request request = new Request("POST", OFCAuthWizard.Endpoint + "User/GetFriendsInfoFacebook/", data);
		request.maximumRetryCount = 2;

        request.Send(FriendsIdLoaded, 3000);
    }
    public static void Init()
    {
        if (FB.IsLoggedIn)
        {
            // When already logged in, the connect event fires only once, guarded by
            // IsFacebookConnected; this path does not reload friends, while OnInitComplete does.
            if (!IsFacebookConnected)
            {
                IsFacebookConnected = true;
                if (OnFacebookConnectSuccess != null)
                    OnFacebookConnectSuccess();
            }
        }
        else
        {
            FB.Init(OnInitComplete, OnHideUnity);
        }
    }
    private static void OnInitComplete()
    {
        if (FB.IsLoggedIn)
        {
            if (!IsFacebookConnected)
            {
                IsFacebookConnected = true;
                if (OnFacebookConnectSuccess != null)
                    OnFacebookConnectSuccess();
            }

            LoadFriends();
        }
        else
        {
            if (OnFacebookConnectFailed != null)
                OnFacebookConnectFailed();
        }
    }
    private static void OnHideUnity(bool isGameShown)
    {
        // Saves the time scale and freezes the game when the SDK hides it; the zero check stops a
        // second hide from overwriting the saved scale with 0. Showing the game restores the saved
        // scale.
        if (!isGameShown && !Mathf.Approximately(Time.timeScale,0))
        {
            savedTimeScale = Time.timeScale;
            Time.timeScale = 0;
        }
        else if (isGameShown)
        {
            Time.timeScale = savedTimeScale;
        }
    }
    private static void Callback(FBResult result)
    {
        lastResponseTexture = null;

        // Stores the error text, the response text for queries other than picture requests, or
        // otherwise the returned texture.
        if (!String.IsNullOrEmpty(result.Error))
        {
            lastResponse = "Error Response:\n" + result.Error;
        }
        else if (!String.IsNullOrEmpty(ApiQuery) && !ApiQuery.Contains("/picture"))
        {
            lastResponse = "Success Response:\n" + result.Text;
        }
        else
        {
            lastResponseTexture = result.Texture;
            lastResponse = "Success Response:\n";
        }
    }
    public static void FacebookConnect()
    {
        // Records the connected preference before the login attempt;
        // FacebookConnectWithoutPublishPermission asks for the same permissions without touching
        // that preference.
        PlayerPrefs.SetInt("fbConnected", 1);
        FB.Login("public_profile,user_friends", LoginCallback);
    }
    public static void FacebookConnectWithoutPublishPermission()
    {
        FB.Login("public_profile,user_friends", LoginCallback);
    }


    private static void LoginCallback(FBResult result)
    {
        // Handles three outcomes: an error counts as a failure; no error but not logged in counts
        // as a failure when offline and a cancel otherwise; success saves user info and loads
        // friends.
        if (result.Error != null)
        {
            IsFacebookConnected = false;

            if (OnFacebookLoginFailed != null)
                OnFacebookLoginFailed();
        }
        else if (FB.IsLoggedIn == false)
        {
            IsFacebookConnected = false;

            if (Application.internetReachability == NetworkReachability.NotReachable && OnFacebookLoginFailed != null)
            {
                OnFacebookLoginFailed();
            }
            else if (OnFacebookLoginCanceled != null)
                OnFacebookLoginCanceled();
        }
        else
        {
            IsFacebookConnected = true;

            if (OnFacebookLoginSuccess != null)
            {
                OnFacebookLoginSuccess();
            }
            SaveUserInfo();
            LoadFriends();
        }
    }
    private static bool hasRunLogin = false;
    public static void RunFacebookLoggedIn(bool forceRun = false)
    {
        if (hasRunLogin && !forceRun)
        {
            return;
        }
    }
    private static void myInfoCallback(FBResult result)
    {
        if (!String.IsNullOrEmpty(result.Error))
        {
            return;
        }

        // Returns without action on an error, and logs the raw text when the response has no first
        // name.
        var json = Newtonsoft.Json.Linq.JObject.Parse(result.Text);
        if (json["first_name"] == null)
        {
            Debug.Log("couldnt retrieve first name " + result.Text);
            return;
        }
    }
    public static void CallFBLogout()
    {

        IsFacebookConnected = false;
        PlayerPrefs.SetInt("fbConnected", 0);
    }
    public static void LoadFriends()
    {
        if (!FB.IsLoggedIn)
        {
            return;
        }
        // Requests up to 500 friends with only id and first name, and sends the result to
        // friendsLoadedCallback.
        FB.API("/v2.2/me/friends?limit=500&fields=id,first_name", Facebook.HttpMethod.GET, friendsLoadedCallback);
    }
    private static void friendsLoadedCallback(FBResult result)
    {
        if (!String.IsNullOrEmpty(result.Error))
        {
			Application.ExternalCall ("console.log", "friends loaded callback error: " + result.Error);
            return;
        }

        // Friends is refilled before the event fires and before the backend lookup, which reads
        // its keys.
        fillFriends(result.Text, Friends);
        if (OnFacebookFriendsLoaded != null)
        {
            OnFacebookFriendsLoaded();
        }
        GetFriendsOFCId();
    }
    public static void LoadNonInstalledFriends()
    {
        if (!FB.IsLoggedIn)
        {
            return;
        }
        FB.API("/v2.2/me/invitable_friends?limit=100&fields=first_name,id,picture", Facebook.HttpMethod.GET, InvitableFriendsCallback);
    }
    public static bool FoundNoInvitableFriends = false;
    private static void InvitableFriendsCallback(FBResult result)
    {
        if (!String.IsNullOrEmpty(result.Error))
        {
            // An error also sets FoundNoInvitableFriends, so callers treat a failure like an empty
            // list.
            FoundNoInvitableFriends = true;
            Application.ExternalCall ("console.log", "invitable_friends error: " + result.Error);
            return;
        }

        fillInviteFriends(result.Text);
    }
    private static void fillInviteFriends(string fbdata)
    {
        var fData = Newtonsoft.Json.Linq.JObject.Parse(fbdata);
        if (fData["data"] == null)
        {
            return;
        }
        NonInstalledFriends.Clear();

        foreach (var fjValue in fData["data"])
        {
            string id = string.Empty;
            // The string cast is tried first; if it throws, the value is read as a long and
            // converted to text.
            try
            {
                id = (string)fjValue["id"];
            }
            catch
            {
                id = ((long)fjValue["id"]).ToString();
            }
            InvitableFriend friend = new InvitableFriend
            {
                Id = id,
                Name = (string)fjValue["first_name"],
                PictureUrl = (string)fjValue["picture"]["data"]["url"]
            };
            NonInstalledFriends.Add(friend);
        }
        // The flag is recomputed from the final count, so a successful empty reply also reports no
        // invitable friends.
        FoundNoInvitableFriends = NonInstalledFriends.Count == 0;
    }
    private static void fillFriends(string fbdata, Dictionary<string, string> friendsList)
    {
        var fData = Newtonsoft.Json.Linq.JObject.Parse(fbdata);
        if (fData["data"] == null)
        {
            return;
        }
        Debug.Log(fbdata);
        // The target map is cleared only once a data field is present; Add throws if one response
        // repeats an id.
        friendsList.Clear();
        foreach (var fjValue in fData["data"])
        {
            string name = (string)fjValue["first_name"];
            string id = string.Empty;
            try
            {
                id = (string)fjValue["id"];
            }
            catch
            {
                id = ((long)fjValue["id"]).ToString();
            }
            friendsList.Add(id, name);
        }
    }
    public static void DownloadTexture(long id, Action<Texture2D> setTexture)
    {
    }

    private static string lastResponse;
    private static Texture2D lastResponseTexture;


    /// <summary>
    /// Callback reads this to choose between a text response and a texture response.
    /// </summary>
    private static string ApiQuery;

}
