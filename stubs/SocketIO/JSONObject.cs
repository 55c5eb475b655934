// Stand-in for the JSON object class of the Socket.IO client library: a thin wrapper over a Newtonsoft token.
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class JSONObject
{
    internal readonly JToken Token;

    internal JSONObject(JToken token)
    {
        Token = token ?? JValue.CreateNull();
    }

    public JSONObject(Dictionary<string, string> dic)
    {
        Token = JObject.FromObject(dic);
    }

    // A missing key gives null, as the game expects.
    public JSONObject this[string key]
    {
        get { var t = Token[key]; return t == null ? null : new JSONObject(t); }
        set { Token[key] = value.Token; }
    }

    // JSON text; strings keep their quotes.
    public override string ToString()
    {
        return Token.ToString(Formatting.None);
    }
}
