/*
 * Names installation kinds; Unknown is value 0, each enum's default.
 */
namespace Lannetra.Components.GlobalHelper.SystemInfo
{
    public enum InstallationType
    {
        Unknown, Client, SinglePlace, Server
    }
}
