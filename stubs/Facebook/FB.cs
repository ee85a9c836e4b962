// Stands in for the Facebook SDK: signs in the account that the host or a test set up and answers friends queries from its list.
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Facebook.Unity
{
	// A Facebook account: the one signed in on this device or one of its friends (HasGame: listed by
	// /me/friends, otherwise by /me/invitable_friends).
	public class FBUser
	{
		public string Id, FirstName, PictureUrl;
		public bool HasGame;
		public FBUser(string id, string firstName, bool hasGame = true, string pictureUrl = null)
		{
			Id = id; FirstName = firstName; HasGame = hasGame; PictureUrl = pictureUrl;
		}
	}
}

namespace Facebook
{
	public enum HttpMethod { GET }
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isGameShown);
	public delegate void FacebookDelegate(FBResult result);

	public class FBResult
	{
		public string Error { get; private set; }
		public string Text { get; private set; }
		public Texture2D Texture { get; private set; }
		public FBResult(string error, string text) { Error = error; Text = text; }
	}

	public static class FB
	{
		static FBUser account;
		public static List<FBUser> Friends = new List<FBUser>();
		public static bool IsLoggedIn { get; private set; }
		public static string UserId { get { return IsLoggedIn ? account.Id : ""; } }

		// Host/test side: the account a later Login succeeds for; null signs out.
		public static void SignIn(FBUser user)
		{
			account = user;
			IsLoggedIn = false;
		}

		public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
		{
			onInitComplete();
		}

		public static void Login(string scope, FacebookDelegate callback)
		{
			IsLoggedIn = account != null;
			callback(IsLoggedIn ? new FBResult(null, new JObject { ["user_id"] = account.Id, ["granted_scopes"] = scope }.ToString(Newtonsoft.Json.Formatting.None))
				: new FBResult("No Facebook account is signed in on this device", null));
		}

		public static void API(string query, HttpMethod method, FacebookDelegate callback)
		{
			string path = query.Split('?')[0];
			bool friends = path.EndsWith("/me/friends");
			if (!IsLoggedIn || !friends && !path.EndsWith("/me/invitable_friends"))
			{
				callback(new FBResult(IsLoggedIn ? "Unsupported query " + query : "Not logged in", null));
				return;
			}
			var data = new JArray(Friends.Where(f => f.HasGame == friends).Select(f => new JObject
			{
				["id"] = f.Id, ["first_name"] = f.FirstName, ["picture"] = new JObject { ["data"] = new JObject { ["url"] = f.PictureUrl } }
			}));
			callback(new FBResult(null, new JObject { ["data"] = data }.ToString(Newtonsoft.Json.Formatting.None)));
		}
	}
}
