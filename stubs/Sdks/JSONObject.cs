// Stand-in for the JSONObject library: builds real JSON on System.Text.Json.Nodes.
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

/// <summary>
/// Only object and array nodes exist here, unlike the full JSONObject library.
/// </summary>
public class JSONObject
{
	public enum Type
	{
		OBJECT,
		ARRAY
	}

	private static readonly JsonSerializerOptions options = new JsonSerializerOptions() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

	private readonly JsonNode node;

	public JSONObject() : this(JSONObject.Type.OBJECT)
	{
	}

	public JSONObject(JSONObject.Type t)
	{
		this.node = (t != JSONObject.Type.ARRAY ? (JsonNode)new JsonObject() : new JsonArray());
	}

	public void Add(JSONObject obj)
	{
		this.node.AsArray().Add(obj.node);
	}

	public void AddField(string name, string val)
	{
		this.node.AsObject()[name] = val;
	}

	public override string ToString()
	{
		return this.node.ToJsonString(JSONObject.options);
	}
}
