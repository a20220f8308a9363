/*
 * Drives motors through the "motor" service. List turns every motor element in the reply into a
 * MotorRecord. Every other method takes such a record and sends its locator along with
 * operation-specific parameters. GetMotorStatus maps the reply's status type text to
 * MotorStatusType through TYPE_BINDER. None of these calls passes a timeout of its own.
 */
namespace TelvaLio.Services.Motor {

    /// <summary>
    /// A client interface for accessing the Motor service on an embedded host.
    /// </summary>
    public class Client : AClient {
        /// <summary>
        /// Create an instance using the specified transport factory.
        /// </summary>
        /// <param name="transportFactory">a IClientTransportFactory instance</param>
        public Client(IClientTransportFactory transportFactory) : base(transportFactory, "motor", new System.Version(1, 0, 0), new System.Version(2, 0, 0)) {
        }
        // Static members ////////////////////////////////////////////////////////

        private static readonly TelvaLio.Foundation.EnumBinder<MotorStatusType> TYPE_BINDER;
        
        /// <summary>
        /// Binds the exact status type strings the service sends to MotorStatusType members.
        /// </summary>
        static Client() {
            TYPE_BINDER = new TelvaLio.Foundation.EnumBinder<MotorStatusType>();
            TYPE_BINDER.Bind("Stopped", MotorStatusType.Stopped);
            TYPE_BINDER.Bind("Started", MotorStatusType.Started);
            TYPE_BINDER.Bind("MovingTo", MotorStatusType.MovingTo);
            TYPE_BINDER.Bind("MovingBy", MotorStatusType.MovingBy);
        }

        // Client methods ////////////////////////////////////////////////////////

        /// <summary>
        /// Return the available motors.
        /// </summary>
        /// <returns>
        /// An IEnumerable for the available motors 
        /// </returns>
        public System.Collections.Generic.IEnumerable<IMotorRecord> List() {
             System.Collections.Generic.IEnumerable<IMotorRecord> result;
            OperationResult response = Execute("list");
            System.Collections.Generic.IList<IMotorRecord> motors = new System.Collections.Generic.List<IMotorRecord>();

            System.Xml.XmlNode documentElement = response.Document.DocumentElement;
            // Motor elements are matched at any depth of the reply.
            System.Xml.XmlNodeList nodeList = documentElement.SelectNodes("//motor");
            foreach (System.Xml.XmlNode node in nodeList) {
                // The locator comes from an attribute of the motor element. The other fields come
                // from its child elements.
                string locator = Util.RequireNamedAttribute(response, node, "locator");
                string label = Util.RequireSingleNodeValue(response, node, "label");
                double stepSize = Util.RequireSingleDoubleNodeValue(response, node, "stepSize");
                bool canGetPosition = Util.RequireSingleBoolNodeValue(response, node, "canGetPosition");
                bool canMoveTo = Util.RequireSingleBoolNodeValue(response, node, "canMoveTo");
                bool canMoveBy = Util.RequireSingleBoolNodeValue(response, node, "canMoveBy");
                bool isCalibrated = Util.RequireSingleBoolNodeValue(response, node, "isCalibrated");
                // Records are kept in document order.
                motors.Add((IMotorRecord) new MotorRecord(locator, label, stepSize, canGetPosition, canMoveTo, canMoveBy, isCalibrated));
            }
            result = motors;
            return result;
        }
        
        /// <summary>
        /// Return the status of an motor.
        /// </summary>
        /// <param name="motor">An motor.</param>
        public MotorStatus GetMotorStatus(IMotorRecord motor) {
             MotorStatus result;
            OperationResult response = Execute("status", new Parameter("locator", motor.Locator));
            System.Xml.XmlNode documentElement = response.Document.DocumentElement;
            // The reply must contain a status element under the root. Type, arg and position are
            // read from within it.
            System.Xml.XmlNode node = Util.RequireSingleNode(response, documentElement, "status");
            string type = Util.RequireSingleNodeValue(response, node, "type");
            MotorStatusType statusType = TYPE_BINDER.GetEnumValue(type);
            // The arg value is passed through uninterpreted as MotorStatus.Argument.
            double arg = Util.RequireSingleDoubleNodeValue(response, node, "arg");
            double position = Util.RequireSingleDoubleNodeValue(response, node, "position");
            result = new MotorStatus(statusType, arg, position);
            return result;
        }
        
        /// <summary>
        /// Set motor position.
        /// </summary>
        /// <param name="motor">An motor.</param>
        public void SetPosition(IMotorRecord motor, double position) {
            // Only the locator and the value are sent, with no speed.
            Execute("setPosition", new Parameter("locator", motor.Locator), new Parameter("value", position));
        }
        
        /// <summary>
        /// Move to a new position.
        /// </summary>
        /// <param name="motor">An motor.</param>
        public void MoveTo(IMotorRecord motor, int speed, double position) {
            // Speed is an integer and the target position a double. The call returns once the
            // request is answered, and progress can be read with GetMotorStatus.
            Execute("moveTo", new Parameter("locator", motor.Locator), new Parameter("speed", speed), new Parameter("position", position));
        }
        
        /// <summary>
        /// Move by a distance.
        /// </summary>
        /// <param name="motor">An motor.</param>
        public void MoveBy(IMotorRecord motor, int speed, double distance) {
            // The distance is sent as given, with no scaling by StepSize.
            Execute("moveBy", new Parameter("locator", motor.Locator), new Parameter("speed", speed), new Parameter("distance", distance));
        }
        
        /// <summary>
        /// Start motor moving at fixed speed for continuous motion.
        /// </summary>
        /// <param name="motor">An motor.</param>
        public void Start(IMotorRecord motor, int speed) {
            // Only a speed is sent. The motion is ended by a separate Stop call.
            Execute("start", new Parameter("locator", motor.Locator), new Parameter("speed", speed));
        }
        
        /// <summary>
        /// Stop motor.
        /// </summary>
        /// <param name="motor">An motor.</param>
        public void Stop(IMotorRecord motor) {
            // Stop needs only the locator, whichever kind of motion is in progress.
            Execute("stop", new Parameter("locator", motor.Locator));
        }

    }

}
