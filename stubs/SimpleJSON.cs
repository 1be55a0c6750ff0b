// Stand-in for SimpleJSON's JSONNode: Parse, the string indexer and the implicit string
// conversion, the parsing handed to System.Text.Json. (The static class JSON is in src/.)
using System.Text.Json;

namespace SimpleJSON
{
    public class JSONNode
    {
        readonly JsonElement element;

        JSONNode(JsonElement element)
        {
            this.element = element;
        }

        public static JSONNode Parse(string aJSON)
        {
            using (JsonDocument document = JsonDocument.Parse(aJSON))
                return new JSONNode(document.RootElement.Clone());
        }

        /// <summary>The child under key; a missing key (or a node that is no object) reads as null.</summary>
        public JSONNode this[string key]
        {
            get
            {
                JsonElement child;
                if (element.ValueKind == JsonValueKind.Object && element.TryGetProperty(key, out child))
                    return new JSONNode(child);
                return null;
            }
        }

        /// <summary>A string value gives its text, any other value its JSON text; a null node gives null.</summary>
        public static implicit operator string(JSONNode node)
        {
            if (node == null) return null;
            if (node.element.ValueKind == JsonValueKind.String) return node.element.GetString();
            return node.element.GetRawText();
        }
    }
}
