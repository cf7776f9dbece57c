// Stand-in for Google Sheets for Unity's GSFUJsonHelper: a JSON array of rows (string values) to T[] (public fields; numbers given as strings are converted).
using Newtonsoft.Json;

public static class GSFUJsonHelper
{
    public static T[] JsonArray<T>(string json) => JsonConvert.DeserializeObject<T[]>(json);
}
