/// <summary>
/// Shared envelope fields; subclasses add "params" on top of this object.
/// </summary>
public class BaseServerMessage
{
    protected const string METHOD_KEY = "method";
    protected const string PARAMS_KEY = "params";
    protected const string REQUEST_ID_KEY = "requestId";

    public string method;
    public int requestId;

    protected JsonObject.JSON ToJsonObject()
    {
        JsonObject.JSON json = new JsonObject.JSON();
        json.fields.Add(METHOD_KEY, method);
        json.fields.Add(REQUEST_ID_KEY, requestId);
        return json;
    }
}
