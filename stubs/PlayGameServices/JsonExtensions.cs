// Stand-in for the Play games plugin's JSON helper: Hashtable.toJson(), handed to System.Text.Json.
using System.Collections;
using System.Text.Json;

public static class JsonExtensions
{
	public static string toJson(this Hashtable obj) { return JsonSerializer.Serialize(obj); }
}
