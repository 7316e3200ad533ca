namespace WelviTor.Properties
{
    using System.Drawing;
    using System.Resources;

    /// <summary>
    /// Strongly typed access to the strings and images of Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("WelviTor.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static string SOUND_ERROR_MESSAGE { get { return ResourceManager.GetString("SOUND_ERROR_MESSAGE"); } }
        internal static string SOUND_ERROR_TITLE { get { return ResourceManager.GetString("SOUND_ERROR_TITLE"); } }
        internal static string CONNECTION_STATUS_PORT_OPEN_ISSUES { get { return ResourceManager.GetString("CONNECTION_STATUS_PORT_OPEN_ISSUES"); } }
        internal static string CONNECTION_STATUS_UNAVAILABLE { get { return ResourceManager.GetString("CONNECTION_STATUS_UNAVAILABLE"); } }
        internal static string CONNECTION_STATUS_CONTROL_RECOGNIZED { get { return ResourceManager.GetString("CONNECTION_STATUS_CONTROL_RECOGNIZED"); } }
        internal static string CONNECTION_OK { get { return ResourceManager.GetString("CONNECTION_OK"); } }
        internal static string SEQUENCE_WRITE_ERROR { get { return ResourceManager.GetString("SEQUENCE_WRITE_ERROR"); } }
        internal static string SEQUENCE_WRITE_TITLE { get { return ResourceManager.GetString("SEQUENCE_WRITE_TITLE"); } }
        internal static Bitmap BG { get { return (Bitmap)ResourceManager.GetObject("BG"); } }
        internal static Bitmap Balken { get { return (Bitmap)ResourceManager.GetObject("Balken"); } }
        internal static Bitmap Schieber_rot { get { return (Bitmap)ResourceManager.GetObject("Schieber_rot"); } }
        internal static Bitmap Schieber_gruen { get { return (Bitmap)ResourceManager.GetObject("Schieber_gruen"); } }
    }
}
