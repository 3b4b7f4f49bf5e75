/*
 * Keeps level definitions and per-level statistics in one instance that survives scene loads. Info
 * is set up on the component itself. Only Stat is persisted: it is wrapped in a DataFile and
 * written with BinaryFormatter to statsData.dat under the persistent data path, and a binder
 * limits what may be read back to the stats types. Load runs in Awake. A missing file is created
 * from the current Stat, and any read failure deletes the file and writes the current Stat in its
 * place.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

public class LevelsData : MonoBehaviour {

	[Serializable]
	public class Infos {
		public string code;
		public string name = "&";
		public int to3star, to2star, to1star, bullets;
	}

	[Serializable]
	public class Stats {
		public int attempts, record;
		public float timeSpend;
	}

	[Serializable]
	public class DataFile {
		public List<Stats> Stat;
		public DataFile () {}
	}

	sealed class StatsBinder : SerializationBinder {
		public override Type BindToType (string assemblyName, string typeName) {
			Type type = Type.GetType(typeName + ", " + assemblyName);
			// Any other type named in the stream makes Deserialize throw, which Load catches.
			if (type == typeof(DataFile) || type == typeof(Stats) || type == typeof(List<Stats>) || type == typeof(Stats[]))
				return type;
			throw new SerializationException("Unexpected type in stats file");
		}
	}
	
	public static LevelsData data;

	public bool showGUI;

	public List<Infos> Info;
	public List<Stats> Stat;

	void Awake () {
		if (data == null) {
			DontDestroyOnLoad(gameObject);
			data = this;
		}
		else if (data != this) {
			Destroy(gameObject);
		}
		Load();
	}

	void OnGUI () {
		if (showGUI) {
			if (GUI.Button(new Rect(10, 200, 50, 50), "Save")) Save();
			if (GUI.Button(new Rect(10, 250, 50, 50), "Load")) Load();
			if (GUI.Button(new Rect(10, 300, 50, 50), "Clear")) Clear();
			if (GUI.Button(new Rect(10, 350, 50, 50), "Test")) Debug.Log(Stat[1].attempts.ToString());
		}
	}

	public void Save () {
		BinaryFormatter bf = new BinaryFormatter();
		FileStream file = File.Create(Application.persistentDataPath + "/statsData.dat");
		DataFile df = new DataFile ();
		df.Stat = Stat;
		bf.Serialize(file, df);
		file.Close();
	}
	
	public void Load () {
		try {
			if(File.Exists(Application.persistentDataPath + "/statsData.dat")) {
				BinaryFormatter bf = new BinaryFormatter();
				bf.Binder = new StatsBinder();
				using (FileStream file = File.Open(Application.persistentDataPath + "/statsData.dat", FileMode.Open)) {
					DataFile df = (DataFile) bf.Deserialize(file);
					file.Close();
					Stat = df.Stat;
				}
			}
			else Save();
		}
		catch (Exception) {
			File.Delete(Application.persistentDataPath + "/statsData.dat");
			Save();
		}
	}

	public void Clear () {
		foreach (Stats levelStats in Stat) {
			levelStats.attempts = 0; levelStats.record = 0; levelStats.timeSpend = 0;
		}
		Save();
	}

	/// <summary>
	/// Linear search from index 0. The code must be present in Info, because the loop stops only on
	/// a match.
	/// </summary>
	public int GetLevelIndexByCode (string code) {
		int i = -1;
		do {
			i++;
		} while (Info[i].code != code);
		return i;
	}
}
