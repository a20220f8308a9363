/*
 * Holds a parsed import: the file kind, the channel settings built from the definition file, and
 * one DataFileRow per non-empty data line with its timestamp, channel readings, motor positions
 * and group id.
 */
using System.Collections.Generic;

namespace Suite.Device.FieldMultimeter.Import
{
    public class ImportFile
    {
        public ImportFile(ImportFileType type)
        {
            Type = type;
        }
        #region Properties

        public ImportFileType Type { get; set; }
        /// <summary>
        /// Stays null until ImportFileUtilities assigns it, as does ChannelSettings.
        /// </summary>
        public List<DataFileRow> Data { get; set; }
        public List<ChannelSettings> ChannelSettings { get; set; }
       

        #endregion
    }

    public class DataFileRow
    {
        /// <summary>
        /// The lists are created here and exposed read-only, so row conversion can add to them
        /// without null checks.
        /// </summary>
        public DataFileRow()
        {
            Channels = new List<ChannelData>();
            Motors = new List<Motor>();
        }

        #region Properties

        public System.DateTime TimeStamp { get; set; }
        public List<ChannelData> Channels { get; private set; }
        public List<Motor> Motors { get; private set; }
        public int GroupId { get; set; }

        #endregion
    }
}
