/*
 * Adds static helpers to JsonConvert that read JSON from a file path, a TextAsset or a Resources
 * path, and BSON from a file.
 */
using System.IO;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;

public static class Ext_JsonConvert
{
	extension(JsonConvert)
	{
		public static T DeserializeFile<T>(string path)
		{
			return JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
		}

		public static T DeserializeFile<T>(TextAsset file)
		{
			// A null asset, such as when Resources.Load found nothing at the path, gives
			// default(T) instead of a parse.
			return file == null ? default(T) : JsonConvert.DeserializeObject<T>(file.text);
		}

		public static T DeserializeTextAsset<T>(string resourcesPath)
		{
			return JsonConvert.DeserializeFile<T>(Resources.Load<TextAsset>(resourcesPath));
		}

		public static T DeserializeBinFile<T>(string path)
		{
			using (BsonReader reader = new BsonReader(File.OpenRead(path)))
			{
				return JsonSerializer.Create().Deserialize<T>(reader);
			}
		}
	}
}
