/*
 * Holds save-game data in a form BinaryFormatter can write and read. SerializableV2 stores a 2D
 * position as two floats and converts implicitly to and from Vector3. SaveData controls its own
 * serialization through ISerializable. It writes every field under a string key in GetObjectData
 * and reads the same keys back in its special constructor. VersionDeserializationBinder resolves
 * each stored type name against the running assembly instead of the one recorded in the stream.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

[System.Serializable]
public struct SerializableV2
{

    public float x;
    public float y;

    public SerializableV2(float x, float y)
    {
        this.x = x;
        this.y = y;
    }

    /// <summary>
    /// The z component becomes 0.
    /// </summary>
    public static implicit operator Vector3 (SerializableV2 vec)
    {
        return new Vector3(vec.x, vec.y);
    }

    /// <summary>
    /// z is dropped, so (1,2,3) becomes (1,2).
    /// </summary>
    public static implicit operator SerializableV2 (Vector3 vec)
    {
        return new SerializableV2(vec.x, vec.y);
    }

    public override string ToString()
    {
        // For this struct base.ToString gives the type name, so the result reads like
        // SerializableV2(1,2).
        return base.ToString() + string.Format("({0},{1})", x, y);
    }
}

[System.Serializable]
public class SaveData : System.Runtime.Serialization.ISerializable
{
    public int deathCount;
    public ushort torchesLit;
    public float playTime;
    public string currLevel;
    public int powerUpLevel;
    public ushort collectibleCount;
    public ushort notesShown;
    public bool logoShown;
    public string currentMusicTheme;
    public ushort currentLives;
    public ushort lastCheckpoint;
    public bool temporaryInfiniteLives;
    public bool infiniteLives;
    public bool hideAdds;

    public Dictionary<string, PerLevelSaveData> perLevelSaveDataDictionary;

    public SaveData()
    {

    }

    /// <summary>
    /// Each GetValue throws SerializationException when its key is absent, so a stream missing any
    /// of these keys cannot be loaded. A new field needs a matching key on both sides.
    /// </summary>
    public SaveData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
    {
        perLevelSaveDataDictionary = (Dictionary<string, PerLevelSaveData>)info.GetValue("perLevelSaveDataDictionary", typeof(Dictionary<string, PerLevelSaveData>));
        deathCount = (int)info.GetValue("deathCount", typeof(int));
        torchesLit = (ushort)info.GetValue("torchesLit", typeof(ushort));
        playTime = (float)info.GetValue("playTime", typeof(float));
        currLevel = (string)info.GetValue("currLevel", typeof(string));
        powerUpLevel = (int)info.GetValue("powerUpLevel", typeof(int));
        collectibleCount = (ushort)info.GetValue("collectibleCount", typeof(ushort));
        notesShown = (ushort)info.GetValue("notesShown", typeof(ushort));
        logoShown = (bool)info.GetValue("logoShown", typeof(bool));
        currentLives = (ushort)info.GetValue("currentLives", typeof(ushort));
        lastCheckpoint = (ushort)info.GetValue("lastCheckpoint", typeof(ushort));
        currentMusicTheme = (string)info.GetValue("currentMusicTheme", typeof(string));
        temporaryInfiniteLives = (bool)info.GetValue("temporaryInfiniteLives", typeof(bool));
        infiniteLives = (bool)info.GetValue("infiniteLives", typeof(bool));
        // This field is read from the key showAdds, the same key GetObjectData writes, so both
        // sides must change together.
        hideAdds = (bool)info.GetValue("showAdds", typeof(bool));
    }

    public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
    {
        // The formatter serializes the whole dictionary, so PerLevelSaveData must itself be
        // serializable.
        info.AddValue("perLevelSaveDataDictionary", perLevelSaveDataDictionary);
        info.AddValue("deathCount", deathCount);
        info.AddValue("torchesLit", torchesLit);
        info.AddValue("playTime", playTime);
        info.AddValue("currLevel", currLevel);
        info.AddValue("powerUpLevel", powerUpLevel);
        info.AddValue("collectibleCount", collectibleCount);
        info.AddValue("notesShown", notesShown);
        info.AddValue("logoShown", logoShown);
        info.AddValue("currentLives", currentLives);
        info.AddValue("lastCheckpoint", lastCheckpoint);
        info.AddValue("currentMusicTheme", currentMusicTheme);
        info.AddValue("temporaryInfiniteLives", temporaryInfiniteLives);
        info.AddValue("infiniteLives", infiniteLives);
        info.AddValue("showAdds", hideAdds);
    }


}

public sealed class VersionDeserializationBinder : SerializationBinder
{

    public override Type BindToType(string assemblyName, string typeName)
    {
        // Returning null when either name is empty leaves the formatter to its default binding.
        if (!string.IsNullOrEmpty(assemblyName) && !string.IsNullOrEmpty(typeName))
        {
            Type typeToDeserialize = null;

            // Replacing the recorded assembly with the executing one lets data written under a
            // different assembly name or version bind to the current types.
            assemblyName = System.Reflection.Assembly.GetExecutingAssembly().FullName;

            // The following line of code returns the type.
            typeToDeserialize = Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));

            // Type.GetType yields null if the type is not found in this assembly.
            return typeToDeserialize;
        }

        return null;

    }

}
