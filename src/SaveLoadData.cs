/*
 * Describes one save's metadata, either built for a new save or read from a meta file whose
 * deserialized types are limited by MetaBinder. The meta is an object array in GetMeta's order:
 * version, name, file, preview, mode as text, chapter and timestamp, and the path constructor
 * reads the same positions. A save counts as Valid only if its meta deserializes to an object
 * array and its version appears in VALID_VERSIONS.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class SaveLoadData
{
    /// <summary>
    /// Order matters: the chapter check compares positions in this array, so newer versions belong
    /// at the end.
    /// </summary>
    private static string[] VALID_VERSIONS = { "2.0", "2.1", "2.2", "2.3", "2.4", "2.5" };
    public static string LAST_VERSION = VALID_VERSIONS.Last();
    public static string VERSION = LAST_VERSION;

    private static string VERSION_CHAPTERS = "2.3";

    public string name { get; private set; }
    public string file { get; private set; }
    public byte[] preview { get; private set; }
    public string path { get; private set; }
    public ChaptersSettings.Chapters chapter { get; private set; }
    public long dateTime { get; private set; }
    public bool Valid { get; private set; }
    public string version { get; private set; }
    public int mode { get; private set; }
    
    public SaveLoadData(string _name, string _file, byte[] _preview, int _mode, ChaptersSettings.Chapters _chapter)
    {
        name = _name;
        file = _file;
        preview = _preview;
        mode = _mode;
        chapter = _chapter;
        dateTime = DateTime.Now.ToUtcBinary();
    } 

    public SaveLoadData(string _path)
    {
        // A missing file leaves every property at its default, so Valid stays false and path stays
        // null.
        if (!File.Exists(_path))
            return;

        path = _path;

        BinaryFormatter bf = new BinaryFormatter();
        bf.Binder = new MetaBinder();
        FileStream stream = File.Open(_path, FileMode.Open);
        bool loaded = true;
        object data = null;
        try
        {
            // A type outside MetaBinder's list throws here, so that file ends up with Valid false.
            data = bf.Deserialize(stream);
        }
        catch (Exception e)
        {
            loaded = false;
            Valid = false;
            Debug.LogError("Save file error occured: " + _path + " " + e.ToString());
        }
        stream.Close();
        if (!loaded)
            return;

        Valid = data is object[];
        if (!Valid)
            return;

        var meta = (object[])data;
        version = meta[0] as string;
        name = meta[1] as string;
        file = meta[2] as string;
        preview = meta[3] as byte[];
        int savedMode;
        // Mode is stored as text, and a missing or non-numeric entry gives 0.
        if (meta.Length >= 5 && Int32.TryParse(meta[4].ToString(), out savedMode))
            mode = savedMode;
        else
            mode = 0;
        // Chapter is read only from version 2.3 on. For example, "2.4" has index 4, which is at
        // least 3, so it uses meta[5]. "2.1" at index 1, or an unknown version at index -1, gets
        // Main.
        chapter = Array.IndexOf(VALID_VERSIONS, version) >= Array.IndexOf(VALID_VERSIONS, VERSION_CHAPTERS) ? (ChaptersSettings.Chapters)Convert.ToInt32(meta[5]) : ChaptersSettings.Chapters.Main;
        // Metas without a timestamp fall back to the file's last write time.
        if (meta.Length > 6)
            dateTime = (long)meta[6];
        else
            dateTime = File.GetLastWriteTime(_path).ToUtcBinary();
        Valid = VALID_VERSIONS.Contains(version);
        // The data file is looked up by name beside the meta file, whatever directory was stored.
        file = Path.GetDirectoryName(_path) + "/" + Path.GetFileName(file);
    }

    public object[] GetMeta()
    {
        return new object[] { VERSION, name, file, preview, mode.ToString(), (int)chapter, dateTime };
    }

    public static bool CheckSavesVersion(string valid)
    {
        var version = 0f;
        var validVersion = 0f;
        // Both strings are parsed as invariant-culture floats. For example, VERSION "2.5" against
        // "2.3" returns true, and an unparsable string returns false.
        if (!float.TryParse(VERSION, NumberStyles.Float, CultureInfo.InvariantCulture, out version) || !float.TryParse(valid, NumberStyles.Float, CultureInfo.InvariantCulture, out validVersion))
            return false;
        return version >= validVersion;
    }

    // A save's meta (GetMeta) holds only these types: any other type in a .bin file is refused, not created.
    class MetaBinder : SerializationBinder
    {
        static readonly Type[] TYPES = { typeof(object[]), typeof(string), typeof(byte[]), typeof(int), typeof(long) };

        public override Type BindToType(string assemblyName, string typeName)
        {
            // Matches on full type name only and ignores the assembly name.
            var type = TYPES.FirstOrDefault(t => t.FullName == typeName);
            if (type == null)
                throw new SerializationException("Unexpected type in save file: " + typeName);
            return type;
        }
    }
}
