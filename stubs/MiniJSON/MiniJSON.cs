// Stand-in for the MiniJSON reader: the parsing is handed to System.Text.Json, and the result is
// what MiniJSON gives: Hashtable, ArrayList, double, string, bool or null.
using System.Collections;
using System.Text.Json;

public class MiniJSON
{
    public static object jsonDecode(string json)
    {
        // Malformed input throws a JsonException here, whereas MiniJSON's jsonDecode reports a
        // failed parse without throwing.
        using (JsonDocument document = JsonDocument.Parse(json))
        {
            return Convert(document.RootElement);
        }
    }

    private static object Convert(JsonElement element)
    {
        switch (element.ValueKind)
        {
        case JsonValueKind.Object:
            Hashtable table = new Hashtable();
            foreach (JsonProperty property in element.EnumerateObject())
            {
                table[property.Name] = Convert(property.Value);
            }
            return table;
        case JsonValueKind.Array:
            ArrayList list = new ArrayList();
            foreach (JsonElement item in element.EnumerateArray())
            {
                list.Add(Convert(item));
            }
            return list;
        case JsonValueKind.Number:
            return element.GetDouble();
        case JsonValueKind.String:
            return element.GetString();
        case JsonValueKind.True:
            return true;
        case JsonValueKind.False:
            return false;
        default:
            return null;
        }
    }
}
