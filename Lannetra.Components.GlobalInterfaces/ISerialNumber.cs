/*
 * Installs serials for a product identified by registry name with options XML; one overload also
 * takes the serial being replaced, another installs extension serials.
 */
namespace Lannetra.Components.GlobalInterfaces
{
    public interface ISerialNumber
    {
        void InstallNewSerial(string serialNumber, string productRegName, string optionsXml);
        void InstallNewSerial(string serialNumber, string productRegName, string optionsXml, string oldSerialNumber);
        void InstallNewExtensionSerial(string serialNumber, string productRegName, string optionsXml);
        bool IsDeinstalled(string serialNumber, string productRegName);
    }
}
