namespace Lannetra.Components.GlobalInterfaces
{
    /// <summary>
    /// This needs to be implemented in in order to use the SIZ background loader
    /// </summary>
    public interface ISizBackgroundLoader
    {
        /// <summary>
        /// use this method to execute the siz analysis operations
        /// </summary>
        void Load();
    }
}
