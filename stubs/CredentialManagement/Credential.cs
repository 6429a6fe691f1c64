// Stand-in for the library CredentialManagement (a wrapper of the Windows Credential Manager, which
// is not on Linux): the members Lannetra.Components.GlobalHelper calls. Generic credentials are kept
// in one file of the user's profile, credentials.xml under ApplicationData/CredentialManagement.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace CredentialManagement
{
    /// <summary>
    /// Each credential is a credential element found by its target, compared ignoring case, and
    /// Save replaces any entry with the same target. This enum has only LocalComputer, unlike the
    /// library, which also has Session and Enterprise.
    /// </summary>
    public enum PersistanceType
    {
        LocalComputer = 2
    }

    public class Credential
    {
        public string Target { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public PersistanceType PersistanceType { get; set; }

        internal static string StorePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CredentialManagement", "credentials.xml");

        private static XDocument Open() => File.Exists(StorePath) ? XDocument.Load(StorePath) : new XDocument(new XElement("credentials"));

        private XElement Find(XDocument store) => store.Root.Elements("credential").FirstOrDefault(e => string.Equals((string)e.Attribute("target"), Target, StringComparison.OrdinalIgnoreCase));

        public bool Save()
        {
            var store = Open();
            Find(store)?.Remove();
            store.Root.Add(new XElement("credential", new XAttribute("target", Target), new XAttribute("type", (int)PersistanceType),
                new XAttribute("username", Username ?? ""), new XAttribute("password", Password ?? "")));
            Directory.CreateDirectory(Path.GetDirectoryName(StorePath));
            store.Save(StorePath);
            return true;
        }

        public bool Load()
        {
            var entry = Find(Open());
            if (entry == null)
                return false;
            Username = (string)entry.Attribute("username");
            Password = (string)entry.Attribute("password");
            return true;
        }

        public bool Delete()
        {
            var store = Open();
            var entry = Find(store);
            if (entry == null)
                return false;
            entry.Remove();
            store.Save(StorePath);
            return true;
        }
    }
}
