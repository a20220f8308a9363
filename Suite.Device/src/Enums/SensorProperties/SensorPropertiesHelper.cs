/*
 * Turns numeric sensor size and fitting ids into display text. The constructor loads sensor.xml
 * from the common application data folder if it exists; while that document is loaded, a lookup
 * takes the description of the first size or fitting element whose id child equals the id,
 * otherwise the Description of the matching Briteza enum value. Any lookup exception is logged and
 * the Unknown default is returned.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Suite.Utilities.Helpers;

namespace Suite.Device.Enums.SensorProperties
{
    public class SensorPropertiesHelper
    {
        private readonly log4net.ILog Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Set only after a successful load, so a missing or unparsable file leaves lookups on the
        /// enum fallback.
        /// </summary>
        private bool SensorPropertiesLoaded;
        private string SensorPropertiesFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Cyveto", "SensorTrace Suite", "sensor.xml");

        public SensorPropertiesHelper()
        {
            Initialize();
        }

        private void Initialize()
        {
            if (File.Exists(SensorPropertiesFilePath))
            {
                try
                {
                    SensorProps = XDocument.Load(SensorPropertiesFilePath);
                    SensorPropertiesLoaded = true;
                }
                catch (Exception sensorPropertiesException)
                {
                    Log.Error("Attempt to parse local sensor.xaml version failed: " + sensorPropertiesException);
                }
            }
        }

        /// <summary>
        /// Assigning a document here does not by itself enable XML lookups, since
        /// SensorPropertiesLoaded is set only in Initialize.
        /// </summary>
        public XDocument SensorProps { get; set; }

        public SensorPropertiesSize GetSensorPropertiesSize(int sizeId)
        {
            // Returned if anything below throws; Id -1 marks the failed lookup.
            SensorPropertiesSize sensorSize = new SensorPropertiesSize()
            {
                Description = "Unknown",
                Id = -1
            };

            try
            {
                if (SensorProps != null && SensorPropertiesLoaded)
                {
                    // Ids compare as text; an id with no size element makes FirstOrDefault yield
                    // null, the chained call throws, and the Unknown default is returned.
                    var value = SensorProps.Descendants("size").FirstOrDefault(x => (string)x.Element("id") == sizeId.ToString()).Descendants("description").First().Value;
                    sensorSize = new SensorPropertiesSize();
                    sensorSize.Description = value;
                }
                else
                {
                    sensorSize = new SensorPropertiesSize();
                    // E.g. 6 gives the Description of _50, which is "50".
                    sensorSize.Description = EnumHelper<BritezaSensorSizeEnum>.GetEnumDescription((BritezaSensorSizeEnum)sizeId);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            return sensorSize;
        }

        public SensorPropertiesFitting GetSensorPropertiesFitting(int fittingId)
        {
            SensorPropertiesFitting sensorFitting = new SensorPropertiesFitting()
            {
                Description = "Unknown",
                Id = -1
            };
            try
            {
                if (SensorProps != null && SensorPropertiesLoaded)
                {
                    // Same lookup as for sizes, against fitting elements.
                    var value = SensorProps.Descendants("fitting").FirstOrDefault(x => (string)x.Element("id") == fittingId.ToString()).Descendants("description").First().Value;
                    sensorFitting = new SensorPropertiesFitting();
                    sensorFitting.Description = value;
                }
                else
                {
                    sensorFitting = new SensorPropertiesFitting();
                    // E.g. 5 gives np's Description, "NP".
                    sensorFitting.Description = EnumHelper<BritezaSensorFittingEnum>.GetEnumDescription((BritezaSensorFittingEnum)fittingId);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            return sensorFitting;
        }
    }

    /// <summary>
    /// Result of a size lookup; SensorPropertiesFitting is the fitting counterpart.
    /// </summary>
    public class SensorPropertiesSize
    {
        BritezaSensorSizeEnum SensorSize { get; set; }
        public string Description { get; set; }
        public int Id { get; set; }
    }

    public class SensorPropertiesFitting
    {
        BritezaSensorFittingEnum SensorFitting { get; set; }
        public string Description { get; set; }
        public int Id { get; set; }
    }
}
