// Stand-in for MiniJSON's Json class (the scripts only import the namespace): hands on to the fastJSON stand-in.
namespace MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            return fastJSON.JSON.Parse(json);
        }

        public static string Serialize(object obj)
        {
            return fastJSON.JSON.ToJSON(obj);
        }
    }
}
