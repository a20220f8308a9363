/*
 * Reads manual calibration records from an XML file into a lookup keyed by locator and channel
 * index. DoParse first requires the root's serializerVersion and version attributes to both parse
 * as exactly 1.0.0. It then turns each /section/calibrationData/calibration node into a
 * ManualCalibration holding its creation timestamp and ordered x/y points. The filled dictionary
 * is wrapped in CalibrationData, whose GetCalibration answers lookups. Unparseable numbers or
 * timestamps, and a type other than Manual, are reported as a SystemException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Suite.Foundation;

namespace Suite.Device.FieldMultimeter.Import
{
  public struct CalibrationData
  {
    internal CalibrationData(IDictionary<CalibrationKey, ICalibration> calibrations)
    {
      this.calibrations = calibrations;
    }

    /// <summary>
    /// Builds a CalibrationKey from the arguments and looks it up by value equality. TryGetValue
    /// leaves ret null when the pair is absent, so callers must check for null. This needs a
    /// parser-built instance, since a default CalibrationData has no dictionary.
    /// </summary>
    public ICalibration GetCalibration(string locator, int channelIdx)
    {
      ICalibration ret = null;
      CalibrationKey key = new CalibrationKey(locator, channelIdx);
      this.calibrations.TryGetValue(key, out ret);

      return ret;
    }

    private IDictionary<CalibrationKey, ICalibration> calibrations;
  }

  /// <summary>
  /// One pair from a calibration file: RawValue comes from the point's x attribute and
  /// CalibratedValue from its y attribute.
  /// </summary>
  public struct CalibrationPoint
  {
    public CalibrationPoint(double rawValue, double calibratedValue)
    {
      this.rawValue = rawValue;
      this.calibratedValue = calibratedValue;
    }

    public double RawValue
    {
      get
      {
        return this.rawValue;
      }
    }

    public double CalibratedValue
    {
      get
      {
        return this.calibratedValue;
      }
    }

    private double rawValue;
    private double calibratedValue;
  }

  public class CalibrationFileParser
  {
    public static CalibrationData Parse(string path)
    {
      return DoParse(path);
    }

    private static Exception CreateParseException()
    {
      return new SystemException("Parse exception");
    }

    private static Exception CreateVersionException()
    {
      return new SystemException("Parse exception");
    }

    private CalibrationFileParser()
    { 
    }

    private static CalibrationData DoParse(string path)
    {
      XmlDocument xmlDoc = new XmlDocument();
      // With no resolver, external resources referenced by the document are not fetched while
      // loading.
      xmlDoc.XmlResolver = null;
      xmlDoc.Load(path);

      Version version;
      if (Version.TryParse(xmlDoc.DocumentElement.Attributes["serializerVersion"].Value, out version) == false)
      {
        throw CreateParseException();
      }

      if (version.CompareTo(new Version(1, 0, 0)) != 0)
      {
        throw CreateVersionException();
      }

      if (Version.TryParse(xmlDoc.DocumentElement.Attributes["version"].Value, out version) == false)
      {
        throw CreateParseException();
      }

      if (version.CompareTo(new Version(1, 0, 0)) != 0)
      {
        throw CreateVersionException();
      }

      IDictionary<CalibrationKey, ICalibration> calibrations = new Dictionary<CalibrationKey, ICalibration>();
      // The XPath is absolute, so only calibration nodes under a root named section are read, and
      // a file with none yields an empty lookup.
      foreach (XmlNode calibrationNode in xmlDoc.DocumentElement.SelectNodes("/section/calibrationData/calibration"))
      {
        string locator = calibrationNode.Attributes["locator"].Value;
        int channelIdx;
        try
        {
          // int.Parse uses the current culture, and only FormatException is converted here, so a
          // value beyond the int range escapes as OverflowException.
          channelIdx = int.Parse(calibrationNode.Attributes["channelIndex"].Value);
        }
        catch (FormatException)
        {
          throw CreateParseException();
        }

        CalibrationKey key = new CalibrationKey(locator, channelIdx);

        DateTime creationTimestamp;
        try
        {
          // The expected text is two-digit day, two-digit month and four-digit year, then a space,
          // then 24-hour hours, minutes and seconds, read with the invariant culture.
          creationTimestamp = DateTime.ParseExact(calibrationNode.SelectSingleNode("creationTimestamp").InnerText, "ddMMyyyy HHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None);
        }
        catch (FormatException)
        {
          throw CreateParseException();
        }

        // Only manual calibrations are accepted, and any other type text aborts the whole parse.
        if (calibrationNode.SelectSingleNode("type").InnerText != "Manual")
        {
          throw CreateParseException();
        }

        IList<CalibrationPoint> points = new List<CalibrationPoint>();
        foreach (XmlNode pointNode in calibrationNode.SelectNodes("data/points/point"))
        {
          try
          {
            // double.Parse uses the invariant culture. Points keep file order, and a calibration may
            // have none.
            double x = double.Parse(pointNode.Attributes["x"].Value, CultureInfo.InvariantCulture);
            double y = double.Parse(pointNode.Attributes["y"].Value, CultureInfo.InvariantCulture);
            points.Add(new CalibrationPoint(x, y));
          }
          catch (FormatException)
          {
            throw CreateParseException();
          }
        }

        // Dictionary.Add throws ArgumentException when two nodes share a locator and channel
        // index, so a duplicate pair fails the parse.
        calibrations.Add(key, new ManualCalibration(key, creationTimestamp, points));
      }

      return new CalibrationData(calibrations);
    }
  }

  internal struct CalibrationKey : IEquatable<CalibrationKey>
  {
    public CalibrationKey(string locator, int channelIdx)
    {
      this.locator = locator;
      this.channelIdx = channelIdx;
    }

    public string Locator
    {
      get
      {
        return this.locator;
      }
    }

    public int ChannelIdx
    {
      get
      {
        return this.channelIdx;
      }
    }

    /// <summary>
    /// Combines the locator's hash with the channel index. A null locator would throw here, so keys
    /// stored in the dictionary need a non-null locator.
    /// </summary>
    public override int GetHashCode()
    {
      return this.locator.GetHashCode() * 31 + this.channelIdx;
    }

    public override bool Equals(object other)
    {
      if (!(other is CalibrationKey))
      {
        return false;
      }

      return this.Equals((CalibrationKey)other);
    }

    public bool Equals(CalibrationKey other)
    {
      // Locators compare by ordinal string equality, so locator "A" on channel 2 matches only
      // another "A" on channel 2.
      return this.channelIdx == other.channelIdx && this.locator == other.locator;
    }

    private readonly string locator;
    private readonly int channelIdx;
  }

  internal class ManualCalibration : IManualCalibration
  {
    public ManualCalibration(CalibrationKey key, DateTime creationTimestamp, IList<CalibrationPoint> points)
    {
      this.key = key;
      this.Points = points;
      this.CreationTimestamp = creationTimestamp;
    }

    public string Locator
    {
      get
      {
        return this.key.Locator;
      }
    }

    public int ChannelIdx
    {
      get
      {
        return this.key.ChannelIdx;
      }
    }

    public CalibrationType Type
    {
      get
      {
        return CalibrationType.Manual;
      }
    }

    public DateTime CreationTimestamp
    {
      get;
      private set;
    }

    public IList<CalibrationPoint> Points
    {
      get;
      private set;
    }

    private CalibrationKey key;
  }
}
