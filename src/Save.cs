/*
 * Keeps the game's settings and checkpoint slots, and moves them between Save.Data and one file.
 * SaveToFile sizes a byte array up front, then writes the eight settings, the slot count and each
 * slot in a fixed order. LoadFromFile reads them back in the same order, so the two methods must
 * change together. Every int and float takes four bytes, and each scene name is stored as its
 * UTF-8 byte length followed by the bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using PriviRex;

/// <summary>
/// The settings and the checkpoint slots, kept in one file under persistentDataPath in the binary
/// format of PriviRex.Serialize: the settings first, then the slots.
/// </summary>
public class Save {
  public static Save Data = new Save();
  public static bool Initialized;
  /// <summary>
  /// DateTime ticks of the last SaveToFile, -1 until the first one of the run.
  /// </summary>
  public static long lastSaveTime = -1;

  public int framerate, resolution, antiAliasing;
  public bool vsync;
  public float fieldOfView, reflectionQuality, volume, sensitivity;
  public List<SaveState> saves = new List<SaveState>();

  private static string FilePath {
    get { return Path.Combine(Application.persistentDataPath, "save.dat"); }
  }

  /// <summary>
  /// False when there is no file or it cannot be read; Data is then left as it was.
  /// </summary>
  public static bool LoadFromFile() {
    try {
      byte[] src = File.ReadAllBytes(FilePath);
      int offset = 0;
      // Each read returns the four bytes at the current offset and moves past them, so the order
      // of the calls below is the file layout.
      Func<int> readInt = () => { offset += 4; return Deserialize.Int(src, offset - 4); };
      Func<float> readFloat = () => { offset += 4; return Deserialize.Float(src, offset - 4); };

      // The values go into a new instance that replaces Data only at the end, so a short or broken
      // file throws before Data changes.
      var data = new Save();
      data.framerate = readInt();
      data.resolution = readInt();
      data.antiAliasing = readInt();
      data.vsync = readInt() != 0;
      data.fieldOfView = readFloat();
      data.reflectionQuality = readFloat();
      data.volume = readFloat();
      data.sensitivity = readFloat();
      for (int i = readInt(); i > 0; i--) {
        var s = new SaveState();
        s.health = readInt();
        s.x = readFloat();
        s.y = readFloat();
        s.z = readFloat();
        s.yaw = readFloat();
        s.pitch = readFloat();
        int length = readInt();
        s.scene = Encoding.UTF8.GetString(src, offset, length);
        offset += length;
        data.saves.Add(s);
      }
      Data = data;
      return true;
    } catch (Exception) {
      return false;
    }
  }

  public static void SaveToFile() {
    var data = Data;
    var names = new byte[data.saves.Count][];
    // The 36 bytes are the eight settings plus the slot count. Each slot adds 28 bytes for its six
    // numbers and its name length, plus the name itself, so one slot named Level gives 36 + 28 + 5
    // = 69.
    int size = 36;
    for (int i = 0; i < names.Length; i++) {
      names[i] = Encoding.UTF8.GetBytes(data.saves[i].scene);
      size += 28 + names[i].Length;
    }

    byte[] dst = new byte[size];
    int offset = 0;
    Action<int> writeInt = v => { Serialize.Int(v, dst, offset); offset += 4; };
    Action<float> writeFloat = v => { Serialize.Float(v, dst, offset); offset += 4; };

    writeInt(data.framerate);
    writeInt(data.resolution);
    writeInt(data.antiAliasing);
    writeInt(data.vsync ? 1 : 0);
    writeFloat(data.fieldOfView);
    writeFloat(data.reflectionQuality);
    writeFloat(data.volume);
    writeFloat(data.sensitivity);
    writeInt(names.Length);
    for (int i = 0; i < names.Length; i++) {
      var s = data.saves[i];
      writeInt(s.health);
      writeFloat(s.x);
      writeFloat(s.y);
      writeFloat(s.z);
      writeFloat(s.yaw);
      writeFloat(s.pitch);
      writeInt(names[i].Length);
      names[i].CopyTo(dst, offset);
      offset += names[i].Length;
    }

    // The folder is created first, so the write does not fail when the save folder is new or has
    // been removed.
    Directory.CreateDirectory(Application.persistentDataPath);
    File.WriteAllBytes(FilePath, dst);
    lastSaveTime = DateTime.Now.Ticks;
  }
}
