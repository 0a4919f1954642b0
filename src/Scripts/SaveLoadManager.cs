/*
 * Saves and loads the game's SaveData with BinaryFormatter to a slot file, and can write a PNG
 * screenshot next to it. Loading runs as a coroutine: the file is deserialized into the static
 * data field, then StoryManager loads the saved level with data.PostLoadUpdate as its completion
 * callback. Both directions use VersionDeserializationBinder, which resolves serialized type names
 * against the executing assembly.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using System.Collections.Generic;

public class SaveLoadManager : MonoBehaviour {

	/// <summary>
	/// Static and shared; a successful load replaces the whole object.
	/// </summary>
	public static SaveData data = new SaveData();
	/// <summary>
	/// A relative path, so it resolves against the process's working directory.
	/// </summary>
	private string currentFilePath = "slot0.sav";

	public static SaveLoadManager Get() {
		GameObject go = GameObject.FindGameObjectWithTag("SaveLoadManager");
		if (go == null) {
			go = (GameObject)Instantiate(Resources.Load("Prefabs/Utils/Managers/saveLoadManager"));
		}
			
		return go.GetComponent<SaveLoadManager>();
	}

	public void Save() {
		Debug.Log("Default save");
		Save(currentFilePath,false);
	}

	/// <summary>
	/// PreSaveUpdate runs first so the serialized object holds current state; FileMode.Create
	/// overwrites an existing slot. With saveImg, the camera's screenshot goes to filePath +
	/// ".png", for example slot0.sav.png.
	/// </summary>
	public void Save(string filePath,bool saveImg) {

		//save updates
		data.PreSaveUpdate();

		Debug.Log("Saving to "+filePath);
		
		Stream stream;

		stream = File.Open(filePath, FileMode.Create);
		
		BinaryFormatter binaryFormatter = new BinaryFormatter();

		binaryFormatter.Binder = new VersionDeserializationBinder();

		binaryFormatter.Serialize(stream, data);
		stream.Close();

		if (saveImg) {
			Texture2D img = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<MouseCameraControl>().screenShot;
			byte[] bytes = img.EncodeToPNG();
			string imagePath = filePath+".png";
			File.WriteAllBytes(imagePath,bytes);
			Debug.Log(string.Format("Took screenshot to: {0}", imagePath));
		}
		
	}

	public void Load() {
		Load(currentFilePath);
	}

	public void Load(string filePath) {
		StartCoroutine(LoadFade(filePath));
	}

	/// <summary>
	/// On a failed read, this logs and stops without loading a level; otherwise the level named by
	/// SaveData.level is loaded, and PostLoadUpdate runs when StoryManager finishes.
	/// </summary>
	IEnumerator LoadFade(string filePath) {
		if (!LoadSaveDataOnly(filePath)) {
			Debug.LogError("Impossible to load " + filePath);
			yield break;
		}
		StoryManager.Get().LoadLevel(SaveData.level,new StoryManager.CallbackFinish(data.PostLoadUpdate));
		yield return null;
	}

	public void LoadLevel(string level) {
		StoryManager.Get().LoadLevel(level,new StoryManager.CallbackFinish(data.PostLoadUpdate));
	}

	/// <summary>
	/// Returns false for a missing file or any exception during deserialization; data is only
	/// assigned after Deserialize returns, so a failed load leaves the previous data in place.
	/// </summary>
	public bool LoadSaveDataOnly(string filePath) {

		if (!File.Exists(filePath)) {
			return false;
		}

		Stream stream;
		stream = File.Open(filePath, FileMode.Open);
		
		if (stream != null) {
			try {
				BinaryFormatter binaryFormatter = new BinaryFormatter();
				binaryFormatter.Binder = new VersionDeserializationBinder(); 
				data = (SaveData)binaryFormatter.Deserialize(stream);
				stream.Close();
				return true;
			} catch(System.Exception) {
				stream.Close();
				return false;
			}
		} else {
			return false;
		}
	}

}


/// <summary>
/// Substitutes the executing assembly's full name for the recorded one, so the lookup ignores the
/// assembly name stored in the stream; it returns null when either name is null or empty.
/// </summary>
public sealed class VersionDeserializationBinder : SerializationBinder { 
	public override System.Type BindToType( string assemblyName, string typeName ) { 
		if ( !string.IsNullOrEmpty( assemblyName ) && !string.IsNullOrEmpty( typeName ) ) { 
			System.Type typeToDeserialize = null; 
			assemblyName = System.Reflection.Assembly.GetExecutingAssembly().FullName; 
			// The following line of code returns the type. 
			typeToDeserialize = System.Type.GetType( string.Format( "{0}, {1}", typeName, assemblyName ) ); 
			return typeToDeserialize; 
		} 
		return null; 
	} 
}
