using System.Drawing;

namespace TSA.Properties
{
    /// <summary>
    /// The program's resources. Zenverix is the window icon; the file shipped here is a blank
    /// placeholder.
    /// </summary>
    internal static class Resources
    {
        internal static Icon Zenverix
        {
            get { return new Icon(typeof(Resources).Assembly.GetManifestResourceStream("TSA.Properties.Zenverix.ico")); }
        }
    }
}
