/*
 * Serializes a named list of string dictionaries into a JSON object with that one key, the shape
 * of the page's list replies.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace JSONUtil
{
    public class JSONArray
    {
        public string JsonArrName { get; set; }
        public List<Dictionary<string, string>> DicList { get; set; } = new List<Dictionary<string, string>>();
    }

    public class JSONFormat
    {
        private JSONArray jArr;

        public JSONFormat(JSONArray jArr)
        {
            this.jArr = jArr;
        }

        // {"<JsonArrName>":[{"<key>":"<value>"},...]}
        public string JsonFormatString()
        {
            // Each dictionary becomes one object, e.g. name invList with {"2":"Kitchen"} gives
            // {"invList":[{"2":"Kitchen"}]}. Values stay strings, so ids come out quoted.
            return JsonConvert.SerializeObject(new Dictionary<string, object> { { jArr.JsonArrName, jArr.DicList } });
        }
    }
}
