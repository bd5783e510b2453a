// Stand-in for JavaScriptConvert, the old Json.NET name that the page calls and that no served
// Newtonsoft.Json holds: it hands on to the served package's JsonConvert.
using System;

namespace Newtonsoft.Json
{
    public static class JavaScriptConvert
    {
        public static object DeserializeObject(string value, Type type)
        {
            return JsonConvert.DeserializeObject(value, type);
        }
    }
}
