/*
 * Persists data objects under the PlayerData/ directory, as indented JSON (.json) or BSON (.sav)
 * depending on the overridable bson flag. ReadData builds the path, loads the file that matches
 * the mode, and falls back to a new default instance that it writes back at once through
 * WriteData. In BSON mode a leftover .json file with no .sav beside it is migrated: it is read,
 * rewritten as .sav, and then deleted.
 */
using System;
using UnityEngine;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;

public class ServiceBaseExt{
	/// <summary>
	/// Subclasses override this to move both reading and writing to BSON; Exists without an
	/// extension still checks for both formats.
	/// </summary>
	protected virtual bool bson{ get{ return false; } }
	const string PATH = "PlayerData/";
	const string JSON = ".json";
	const string BSON = ".sav";

	[Inject]
	public JsonSerializerSettings _jss{ get; set; }

	protected T ReadData<T>(string folder, string file) where T : class, new(){
		// The folder is appended as is, so it must end with a slash, as the subclass FOLDER
		// constants do; for example, folder "Save/" and file "p1" give PlayerData/Save/p1.
		var pathDir = folder == null ? PATH : (PATH + folder);
		var pathFile = pathDir + file;
		var pathJSON = pathFile + JSON;
		var pathBson = pathFile + BSON;

		T ret = null;

		if(!Directory.Exists(pathDir)){
			Directory.CreateDirectory(pathDir);
		}

		bool jsonFExists = File.Exists(pathJSON);
		bool bsonFxists = File.Exists(pathBson);
		
		if(jsonFExists || bsonFxists){
			if(bson){
				if(!bsonFxists && jsonFExists){
					ret = JsonConvert.DeserializeFile<T>(pathJSON);

					if(ret != null){
						WriteData<T>(ret, folder, file);
					}

					// The JSON file is deleted even when nothing was loaded from it, so only the
					// default written below remains.
					File.Delete(pathJSON);
				} else if(bsonFxists) {
					ret = JsonConvert.DeserializeBinFile<T>(pathBson);
				}
			} else if(jsonFExists){
				ret = JsonConvert.DeserializeFile<T>(pathJSON);
			}
		}

		if(ret == null){
			ret = new T();
			WriteData<T>(ret, folder, file);
		}

		return ret;
	}

	protected void WriteData<T>(T data, string folder, string file){
		var pathDir = folder == null ? PATH : (PATH + folder);
		var pathFile = pathDir + file;

		if(!Directory.Exists(pathDir)){
			Directory.CreateDirectory(pathDir);
		}

		if(bson){
			MemoryStream ms = new MemoryStream();
			BsonWriter writer = new BsonWriter(ms); 
			JsonSerializer serializer = new JsonSerializer();

			serializer.Serialize(writer, data);

			File.WriteAllBytes(pathFile + BSON, ms.ToArray());
						
		} else {
			File.WriteAllText(pathFile + JSON, JsonConvert.SerializeObject(data, Formatting.Indented, _jss));
		}
	}

	protected bool Exists(string folder, string file, string ext = null){
		if(ext != null){
			return Directory.Exists(PATH + folder) && File.Exists(PATH + folder + file + ext);
		} else {
			return Directory.Exists(PATH + folder) && (File.Exists(PATH + folder + file + JSON) || File.Exists(PATH + folder + file + BSON));
		}
	}

	protected void Delete(string folder, string file){
		if(Exists(folder, file, bson ? BSON : JSON)){
			File.Delete(PATH + folder + file + (bson ? BSON : JSON));
		}
	}

	protected string PlayerString(PlayerID pid){
		switch(pid){
		case PlayerID.ONE:
			return "p1";
		case PlayerID.TWO:
			return "p2";
		case PlayerID.THREE:
			return "p3";
		case PlayerID.FOUR:
			return "p4";
		}

		throw new ArgumentOutOfRangeException("Cannot load/save data for non-human players");
	}
}
