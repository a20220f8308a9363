namespace Suite.Device.QuavaRix.Driver
{
 
        public class MoveRelPackage : IPackage
        {
            /// <summary>
            /// The MoveRelPackage it is used to execute a move to a relative positon
            /// </summary>
            public double[] move_rel = new double[2];

            /// <summary>
            /// Element 0 holds the channel and element 1 the distance to move.
            /// </summary>
            public MoveRelPackage(double length,int channel)
            {
            move_rel[0] = channel;
            move_rel[1] = length;
        }
        }
    }
