/*
 * Serializes an object to JSON with LitJson, returning null for null input.
 */
namespace DraveLio.Internal
{
    public class Utils
    {
        public static string ToJson(object obj)
        {
            if (obj == null)
            {
                return null;
            }

            return LitJson.JsonMapper.ToJson(obj);
        }
    }
}
