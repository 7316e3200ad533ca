namespace AlnoVex
{
    /// <summary>
    /// Placeholder entry of the port list for "not connected": it talks to no device.
    /// </summary>
    public class Dummy : Connector
    {
        public Dummy(string name) : base(name)
        {
        }

        public override ConnectionType getConnType()
        {
            return ConnectionType.TYPE_DUMMY;
        }
    }
}
