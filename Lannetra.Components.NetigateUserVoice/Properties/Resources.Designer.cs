namespace Lannetra.Components.NetigateUserVoice.Properties
{
    using System.Drawing;
    using System.Resources;

    /// <summary>
    /// Access to the images and texts in Resources.resx.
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
                    resourceMan = new ResourceManager("Lannetra.Components.NetigateUserVoice.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static Bitmap Feedback_Icon => (Bitmap)ResourceManager.GetObject("Feedback_Icon");

        internal static Bitmap Feedback__mit_Icon_ => (Bitmap)ResourceManager.GetObject("Feedback__mit_Icon_");

        internal static string ConnectionFailed => ResourceManager.GetString("ConnectionFailed");
    }
}
