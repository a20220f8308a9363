/*
 * ReadField converts a named column with Convert.ChangeType and returns default(T) on a cast or
 * format failure, so a NULL column read as long yields 0.
 */
namespace Suite.Device.FieldMultimeter.Plugins.Export
{
  using System;
  using System.Data.SQLite;

  internal static class Util
  {
    public static T ReadField<T>(this SQLiteDataReader reader, string fieldName) 
    {
      T ret = default(T);
      int idx = reader.GetOrdinal(fieldName);
      try
      {
        ret = (T)Convert.ChangeType(reader[fieldName], typeof(T));
      }
      catch (InvalidCastException)
      {
      }
      catch (FormatException)
      {
      }

      return ret;
    }
  }
}
