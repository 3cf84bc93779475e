/*
 * Keeps game settings in one shared instance, persisted as a binary file under the persistent data
 * path. Load fills the shared instance from the file or from defaults, applies the shadow setting
 * as a quality level and stores a snapshot; Save writes the shared instance and snapshots it
 * again. Revert restores that snapshot, discarding later edits. The file has no field names, so
 * WriteOptions and ReadOptions must handle fields in the same order.
 */
using UnityEngine;
using System.IO;
using System;

[System.Serializable]
public class OptionsFile {
	
	[System.NonSerialized]
	private static OptionsFile s_instance;
	[System.NonSerialized]
	private static OptionsFile s_prevInstance;
	[System.NonSerialized]
	private static string s_fileDir = String.Format("{0}\\Options",Application.persistentDataPath);
	[System.NonSerialized]
	private static string s_filePath = s_fileDir + "\\Options.dat";
	[System.NonSerialized]
	private const string FILE_HEADER = "OptionsFile";
	
	public float masterVolume;
	public float bgmVolume;
	public float sfxVolume;
	public float scrollSensitivity;
	public bool invertXAxis;
	public bool invertZAxis;
	public bool mute;
	public bool enableShadows;
	public int highScore;
	public string locale;
	
	private OptionsFile () {
			
		}
	
	/// <summary>
	/// Writes through Instance rather than this, so it resets the shared object (creating it if
	/// needed) whichever object it is called on; highScore keeps its value.
	/// </summary>
	private void SetDefaultValues(){
		Instance.masterVolume = 1f;
		Instance.bgmVolume = 1f;
		Instance.sfxVolume = 1f;
		Instance.scrollSensitivity = 5f;
		Instance.invertXAxis = false;
		Instance.invertZAxis = false;
		Instance.enableShadows = false;
		Instance.mute = false;
		Instance.locale = "en";
	}

	public void Load(){
		if(!Directory.Exists(s_fileDir))
			SetDefaultValues();
		if(File.Exists(s_filePath)) {
			FileStream	stream = new FileStream(s_filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
			try {
				s_instance = ReadOptions(stream);
				Debug.Log("[OptionsFile.cs] Options file loaded successfully!");
				Debug.Log("[OptionsFile.cs] Master: " + s_instance.masterVolume);
				Debug.Log("[OptionsFile.cs] SFX: " + s_instance.sfxVolume);
				Debug.Log("[OptionsFile.cs] BGM: " + s_instance.bgmVolume);
				Debug.Log("[OptionsFile.cs] Scroll: " + s_instance.scrollSensitivity);
				Debug.Log("[OptionsFile.cs] Invert X: " + s_instance.invertXAxis);
				Debug.Log("[OptionsFile.cs] Invert Y: " + s_instance.invertZAxis);
				Debug.Log("[OptionsFile.cs] Enable Shadows: " + s_instance.enableShadows);
				Debug.Log("[OptionsFile.cs] Mute: " + s_instance.mute);
				Debug.Log("[OptionsFile.cs] Locale: " + s_instance.locale);
				// WriteOptions stores a null locale as empty, so both cases come back as "en".
				if(s_instance.locale == null || s_instance.locale == string.Empty){
					s_instance.locale = "en";
				}
			} catch (Exception e) {
				// A wrong header or a truncated file lands here; s_instance is left as it was, and
				// defaults are applied over it.
				Debug.LogError("[OptionsFile.cs] Outdated or invalid options file. Exception: " + e);
				SetDefaultValues();
			}
			stream.Close();
		} else {
			SetDefaultValues();
		}
		SetGameQuality();
		// Snapshot for Revert. A shallow copy is enough because every field is a value type or a
		// string.
		s_prevInstance = (OptionsFile)s_instance.MemberwiseClone();
	}
	
	public void Save(){
		if(!Directory.Exists(s_fileDir)){
			Directory.CreateDirectory(s_fileDir);
		}
		// FileMode.Create truncates any existing file, so each save rewrites the whole record.
		FileStream stream = new FileStream(s_filePath, FileMode.Create, FileAccess.Write, FileShare.Write);
		highScore = ScoreManager.GetHighScore();
		WriteOptions(stream, Instance);
		stream.Close();
		s_prevInstance = (OptionsFile)Instance.MemberwiseClone();
		Debug.Log("[OptionsFile.cs] Options saved successfully!");
	}
	
	/// <summary>
	/// Layout: the header string, four floats, four bools, one int, then the locale, with
	/// BinaryWriter length-prefixing each string.
	/// </summary>
	private static void WriteOptions(Stream stream, OptionsFile options){
		BinaryWriter writer = new BinaryWriter(stream);
		writer.Write(FILE_HEADER);
		writer.Write(options.masterVolume);
		writer.Write(options.bgmVolume);
		writer.Write(options.sfxVolume);
		writer.Write(options.scrollSensitivity);
		writer.Write(options.invertXAxis);
		writer.Write(options.invertZAxis);
		writer.Write(options.mute);
		writer.Write(options.enableShadows);
		writer.Write(options.highScore);
		writer.Write(options.locale ?? string.Empty);
		writer.Flush();
	}
	
	private static OptionsFile ReadOptions(Stream stream){
		BinaryReader reader = new BinaryReader(stream);
		if(reader.ReadString() != FILE_HEADER)
			throw new InvalidDataException("Unknown options file format.");
		OptionsFile options = new OptionsFile();
		options.masterVolume = reader.ReadSingle();
		options.bgmVolume = reader.ReadSingle();
		options.sfxVolume = reader.ReadSingle();
		options.scrollSensitivity = reader.ReadSingle();
		options.invertXAxis = reader.ReadBoolean();
		options.invertZAxis = reader.ReadBoolean();
		options.mute = reader.ReadBoolean();
		options.enableShadows = reader.ReadBoolean();
		options.highScore = reader.ReadInt32();
		options.locale = reader.ReadString();
		return options;
	}
	
	/// <summary>
	/// Reads s_instance directly; every path through Load assigns or creates it first. Quality
	/// levels are indices into the project's list: 4 with shadows, 2 without.
	/// </summary>
	public void SetGameQuality(){
		if(s_instance.enableShadows)
			QualitySettings.SetQualityLevel(4);
		else
			QualitySettings.SetQualityLevel(2);
	}
	
	/// <summary>
	/// Returns to a copy of the options as last loaded or saved, dropping later edits.
	/// </summary>
	public static void Revert(){
		// If nothing was loaded or saved yet, the snapshot is null, so s_instance becomes null and
		// the next Instance access builds a fresh object with zeroed fields.
		s_instance = (OptionsFile)s_prevInstance?.MemberwiseClone();
	}
	
	/// <summary>
	/// Lazily creates the shared instance.
	/// </summary>
	public static OptionsFile Instance {
		get{
			if (s_instance == null) {
				s_instance = new OptionsFile ();
			} 
			return s_instance;
		}
	}
}
