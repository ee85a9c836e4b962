// Replaces the JSONObject library: a read-only view of parsed JSON, handed on to Newtonsoft.Json.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

public class JSONObject
{
	readonly JToken token;

	public JSONObject(string text) : this(JToken.Parse(text)) { }
	JSONObject(JToken token) { this.token = token; }

	public JSONObject this[string key]
	{
		get
		{
			JToken t = token is JObject o ? o[key] : null;
			return t == null ? null : new JSONObject(t);
		}
	}

	public List<JSONObject> list
	{
		get { return (token is JObject o ? o.PropertyValues() : token.Children()).Select(t => new JSONObject(t)).ToList(); }
	}

	public string str { get { return token.Type == JTokenType.String ? (string)token : null; } }

	public double n { get { return token.Type == JTokenType.Integer || token.Type == JTokenType.Float ? (double)token : 0; } }
}
