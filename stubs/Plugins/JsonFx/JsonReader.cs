// Stand-in for JsonFx (JsonFx.Json.JsonReader): reads JSON into public-field classes, handed on to Newtonsoft.Json;
// malformed input gives default(T).
using Newtonsoft.Json;

namespace JsonFx.Json
{
	public class JsonReader
	{
		public T Read<T>(string value)
		{
			try
			{
				return JsonConvert.DeserializeObject<T>(value, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
			}
			catch (JsonException)
			{
				return default(T);
			}
		}
	}
}
