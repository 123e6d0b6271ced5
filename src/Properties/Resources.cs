using System.Drawing;

namespace BellaRex.Properties
{
    internal class Resources
    {
        /// <summary>The logo of the ribbon's buttons: the embedded Logo.png, a blank placeholder.</summary>
        internal static Image Logo
        {
            get { return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("BellaRex.Logo.png")); }
        }
    }
}
