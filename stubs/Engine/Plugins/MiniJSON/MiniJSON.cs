// Stand-in for the Prime31-style MiniJSON class (global namespace): jsonEncode hands on to Newtonsoft.Json.
using Newtonsoft.Json;

public class MiniJSON
{
    /// <summary>Encodes a Hashtable/IList/primitive tree to a JSON string; null when it can't be encoded.</summary>
    public static string jsonEncode(object json)
    {
        try
        {
            return JsonConvert.SerializeObject(json, Formatting.None);
        }
        catch (JsonException)
        {
            return null;
        }
    }
}
