/*
 * Base connection type whose virtual members report nothing by default: no flashing, no
 * identification, not valid, not detected, reads return "N/A" and writes do nothing. Subclasses
 * override what their transport supports, and connect calls the overridable valid, so a plain
 * instance never connects.
 */
namespace AlnoVex
{
    public class Connector
    {
        public static int START_FLASH = -10;
        public static int STOP_FLASH = -20;

        public enum ConnectionType
        {
            TYPE_UNKNOWN = 0,
            TYPE_SERIAL,
            TYPE_LPT,
            TYPE_DUMMY,
            TYPE_IP,
            TYPE_IP_DUMMY,
            TYPE_32_FEET,
            TYPE_RN4871,
            TYPE_UWP_CLASSIC,
            TYPE_UWP_LE
        }

        public string name;
        int speed;
        public virtual int getSpeed()
        {
            return speed;
        }
        public Connector() { }
        public Connector(string name)
        {
            this.name = name;
        }
        public virtual bool writeFlash(byte value)
        {
            return false;
        }
        /// <summary>
        /// Returns true only when the stored speed actually changes, so calling it with 9600 twice
        /// yields true, then false; speed starts at 0, so setSpeed(0) on a new instance returns
        /// false.
        /// </summary>
        public virtual bool setSpeed(int speed)
        {
            bool reply = false;
            if (this.speed != speed)
            {
                this.speed = speed;
                reply = true;
            }
            return reply;
        }
        /// <summary>
        /// Not virtual, so subclasses cannot replace it; it always reports true.
        /// </summary>
        public bool stop()
        {
            bool reply = true;
            return reply;
        }
        public virtual ConnectionType getConnType()
        {
            return ConnectionType.TYPE_UNKNOWN;
        }
        public virtual void Close()
        {
        }
        public virtual bool supportsFlashing()
        {
            return false;
        }
        public virtual bool ident()
        {
            return false;
        }
        public virtual bool valid()
        {
            return false;
        }
        public override string ToString()
        {
            return (name);
        }
        public virtual bool IsDetected()
        {
            return false;
        }
        internal string ToShortString()
        {
            return (name);
        }

        public virtual string Read(char p)
        {
            return "N/A";
        }

        public virtual void Write(string p)
        {
        }

        /// <summary>
        /// Succeeds only if valid does, and the base valid returns false.
        /// </summary>
        public virtual bool connect()
        {
            return valid();
        }
    }
}
