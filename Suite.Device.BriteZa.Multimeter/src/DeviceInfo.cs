namespace Suite.Device.BriteZa.Multimeter
{
    using System;
    using System.Runtime.Serialization;
    using System.IO.Ports;

    /// <summary>
    /// An immutable and simple device info type.
    /// </summary>
    [DataContract]
    public class DeviceInfo
    {
        /// <summary>
        /// Backing field for FwVersion; it is set only by the constructor through the private
        /// setter, so it does not change after construction.
        /// </summary>
        private Version fwVersion_;

        /// <summary>
        /// Firmware version number
        /// </summary>
        [DataMember]
        public Version FwVersion
        {
            get
            {
                return this.fwVersion_;
            }

            // The setter is private so only this class can assign it, which keeps the instance
            // fixed once built.
            private set
            {
                this.fwVersion_ = value;
            }
        }

        private Version hwVersion_;

        /// <summary>
        /// Hardware version number
        /// </summary>
        [DataMember]
        public Version HwVersion
        {
            get
            {
                return this.hwVersion_;
            }

            private set
            {
                this.hwVersion_ = value;
            }
        }

        private string serialNo_;

        /// <summary>
        /// Serial number
        /// </summary>
        [DataMember]
        public string SerialNo
        {
            get
            {
                return this.serialNo_;
            }

            private set
            {
                this.serialNo_ = value;
            }
        }        

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceInfo"/> class.
        /// Constructor
        /// </summary>
        /// <param name="fwVersion">Firmware version number</param>
        /// <param name="hwVersion">Hardware version number</param>
        /// <param name="serialNo">Serial number</param>
        public DeviceInfo(Version fwVersion, Version hwVersion, string serialNo)
        {
            // Values are stored as passed, with no null checks, so any of the three properties can
            // be null.
            this.FwVersion = fwVersion;
            this.HwVersion = hwVersion;
            this.SerialNo = serialNo;
        }
    }
}
