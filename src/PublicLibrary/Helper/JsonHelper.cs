using System.Text;
using Newtonsoft.Json;

namespace PublicLibrary.Helper
{
    /// <summary>
    /// Reads the JSON tables.
    /// </summary>
    public static class JsonHelper
    {
        /// <summary>
        /// Reads UTF-8 JSON text (a byte order mark is skipped) into a new T; the object's keys
        /// are T's field names.
        /// </summary>
        public static T JsonParseClass<T>(byte[] bytes)
        {
            string text = Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
            return JsonConvert.DeserializeObject<T>(text);
        }
    }
}
