namespace Lannetra.Components.BalloonControls.Properties
{
    using System.Drawing;
    using System.Resources;

    /// <summary>
    /// Access to the images in Resources.resx.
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
                    resourceMan = new ResourceManager("Lannetra.Components.BalloonControls.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static Bitmap Checkmark => (Bitmap)ResourceManager.GetObject("Checkmark");

        internal static Bitmap X_Red => (Bitmap)ResourceManager.GetObject("X_Red");
    }
}
