using System;
using UnityEngine;

/// <summary>
/// A decorator of playerprefs.
/// They are abstracted as class so that they can be replaced at runtime.
/// Supports many additional types as well as the original.
/// </summary>
public abstract class PlayerPrefsImpl
{
   /// <summary>
   /// Implementations differ on when Set values become durable: some only persist on Save.
   /// </summary>
   public abstract void Save();
   public abstract void DeleteAll();

   public abstract string GetString(string key, string defaultValue = "");
   public abstract void SetString(string key, string value);

   public abstract int GetInt32(string key, int defaulValue = 0);
   public abstract void SetInt32(string key, int value);

   public abstract float GetFloat(string key, float defaultValue = 0);
   public abstract void SetFloat(string key, float value);

   public abstract bool GetBoolean(string key, bool defaultValue = false);
   public abstract void SetBoolean(string key, bool value);

   /// <summary>
   /// A DateTime is stored as its ToBinary long, split into two ints, which keeps the Kind along
   /// with the ticks.
   /// </summary>
   public DateTime GetDateTime(string key, DateTime defaultDateTime = new DateTime())
   {
      long longDateTime = GetInt64(key, defaultDateTime.ToBinary());
      return DateTime.FromBinary(longDateTime);
   }

   public void SetDateTime(string key, DateTime value)
   {
      SetInt64(key, value.ToBinary());
   } 
   
   // Overload types below this point. 
   // They can be overridden directly, but they don't HAVE to.
   public virtual Vector3 GetVector3(string key, Vector3 defaultValue = new Vector3())
   {
      // Reads ignore defaultValue: a missing component comes back as 0 from GetFloat, not from the
      // default vector.
      float x = GetFloat(key + "_x");
      float y = GetFloat(key + "_y");
      float z = GetFloat(key + "_z");
      return new Vector3(x, y, z);
   }

   public virtual void SetVector3(string key, Vector3 value)
   {
      SetFloat(key + "_x", value.x);
      SetFloat(key + "_y", value.y);
      SetFloat(key + "_z", value.z);
   }

   /// <summary>
   /// The default is turned into bits too, so a missing key returns defaultValue exactly, including
   /// NaN and negative zero.
   /// </summary>
   public double GetDouble(string key, double defaultValue = 0)
   {
      long doubleBits = BitConverter.DoubleToInt64Bits(defaultValue);
      long longDouble = GetInt64(key, doubleBits);
      return BitConverter.Int64BitsToDouble(longDouble);
   }

   public void SetDouble(string key, double value)
   {
      long doubleBits = BitConverter.DoubleToInt64Bits(value);
      SetInt64(key, doubleBits);
   }

   // Protected: NOT OFFICIAL API. DO NOT USE!!!
   protected long GetInt64(string key, long defaultValue)
   {
      int lowBits;
      int highBits;
      SplitLong(defaultValue, out lowBits, out highBits);
      lowBits = GetInt32(key + "_lowBits", lowBits);
      highBits = GetInt32(key + "_highBits", highBits);
      // The uint casts stop sign extension. For -1 both halves are -1; without the casts the low
      // half would set all upper bits.
      ulong combined = (uint) highBits;
      combined <<= 32;
      return (long) combined | (uint) lowBits;
   }

   // Protected: NOT OFFICIAL API. DO NOT USE!!!
   protected void SetInt64(string key, long value)
   {
      int lowBits;
      int highBits;
      SplitLong(value, out lowBits, out highBits);
      SetInt32(key + "_lowBits", lowBits);
      SetInt32(key + "_highBits", highBits);
   }

   private static void SplitLong(long input, out int lowBits, out int highBits)
   {
      // Example: 0x0000000100000002 splits into low 2 and high 1.
      lowBits = (int) (uint) input;
      highBits = (int) (uint) (input >> 32);
   }
}
