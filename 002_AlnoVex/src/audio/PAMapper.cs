using System;

namespace AlnoVex.audio
{
    // Simple device abstraction layer
    public class PAMapper {
        private String name;            // Name of the mapped device
        /// <summary>
        /// PortAudio device index, which is the position in PortAudio's full device list, not in
        /// the list of input devices.
        /// </summary>
        private int paID;               // Port Audio ID

        // Constructor
        public PAMapper() {
            
        }

        // Constructor
        public PAMapper(String name, int device) {
            this.name = name;
            this.paID = device;
        }

        // Retrieve port audio id for this mapping
        public int GetID() {
            return paID;
        }

        // String representation
        public override String ToString() {
            // Lists that display this mapping show the device name.
            return name;
        }
    }
}
