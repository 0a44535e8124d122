namespace Calnolix.App.OCS.Properties
{
    using System.Drawing;
    using System.Resources;

    /// <summary>
    /// Strongly typed access to the images in Resources.resx.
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
                    resourceMan = new ResourceManager("Calnolix.App.OCS.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static Bitmap battery
        {
            get { return (Bitmap)ResourceManager.GetObject("battery"); }
        }

        internal static Bitmap decoder
        {
            get { return (Bitmap)ResourceManager.GetObject("decoder"); }
        }

        internal static Bitmap DA26F
        {
            get { return (Bitmap)ResourceManager.GetObject("DA26F"); }
        }
    }
}
