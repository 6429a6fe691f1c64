/*
 * A small session layer: one process-wide SessionInstance holds the plug-in kernel, the context
 * name and the standard application short name. It exposes folder paths read from the registry and
 * a company manager that reads Firmen.xml. The paths depend on StandardApplicationShortName, and
 * the company manager depends on the Company path, so the short name must be set before companies
 * are read. Every path lookup and company query reads the registry or the file again; nothing is
 * cached.
 */
namespace Tallatix.BusinessComponents.Administration.Constants
{
    /// <summary>
    /// Where the session finds the product's folders: HKLM\SOFTWARE\Tallatix\&lt;application&gt;\Verzeichnisse,
    /// and the company list in the data folder.
    /// </summary>
    public static class SessionConstants
    {
        public const string ProductRegistryKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Tallatix\";
        /// <summary>
        /// The full key is ProductRegistryKey + application short name + "\" + this. For example,
        /// application "LFO" gives HKEY_LOCAL_MACHINE\SOFTWARE\Tallatix\LFO\Verzeichnisse.
        /// </summary>
        public const string PathsRegistrySubKey = "Verzeichnisse";
        public const string CompanyPathValueName = "Daten";
        public const string FramePathValueName = "Programm";
        public const string HelpPathValueName = "Hilfe";
        public const string CompanyListFileName = "Firmen.xml";
    }
}

namespace Tallatix.BusinessComponents.Core.Objects
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Win32;
    using Tallatix.BusinessComponents.Administration.Constants;
    using Tallatix.BusinessComponents.Administration.Objects;

    public enum PathParameter
    {
        Company,
        FramePath,
        HelpPath
    }

    /// <summary>
    /// The business components session of the process: plug-in kernel, context, standard
    /// application and the product's paths.
    /// </summary>
    public sealed class SessionInstance
    {
        /// <summary>
        /// Created eagerly by the static initializer. The private constructor keeps this the only
        /// instance.
        /// </summary>
        private static readonly SessionInstance _instance = new SessionInstance();
        private readonly Dictionary<Type, object> _managers = new Dictionary<Type, object>();

        private SessionInstance()
        {
            Information = new SessionInformation(this);
            // ICompanyManager is the only type registered, so GetManager serves nothing else.
            _managers.Add(typeof(ICompanyManager), new CompanyManager(this));
        }

        public static SessionInstance Instance
        {
            get { return _instance; }
        }

        public object Kernel { get; private set; }

        public string ContextName { get; private set; }

        public string StandardApplicationShortName { get; set; }

        public bool Initialized
        {
            // True only after both InitKernel and InitContext have run.
            // StandardApplicationShortName is not part of this check.
            get { return Kernel != null && ContextName != null; }
        }

        public SessionInformation Information { get; private set; }

        /// <summary>Starts the plug-in kernel on the fragments (plug-in registrations) in that folder.</summary>
        public void InitKernel(string fragmentsPath)
        {
            Kernel = new Hmg.Core.Common.Kernel(fragmentsPath);
        }

        public void InitContext(string contextName)
        {
            ContextName = contextName;
        }

        public T GetManager<T>()
        {
            // A type that is not registered throws KeyNotFoundException from the dictionary
            // lookup.
            return (T)_managers[typeof(T)];
        }
    }

    public class SessionInformation
    {
        internal SessionInformation(SessionInstance session)
        {
            Paths = new SessionPaths(session);
        }

        public SessionPaths Paths { get; private set; }
    }

    /// <summary>
    /// The product's folders as its setup writes them into the registry under the standard
    /// application: Daten (company database), Programm (frame), Hilfe (help files).
    /// </summary>
    public class SessionPaths
    {
        private readonly SessionInstance _session;

        internal SessionPaths(SessionInstance session)
        {
            _session = session;
        }

        public string this[PathParameter parameter]
        {
            get
            {
                // Any parameter that is neither Company nor FramePath maps to the help folder
                // value.
                string valueName = parameter == PathParameter.Company ? SessionConstants.CompanyPathValueName
                    : parameter == PathParameter.FramePath ? SessionConstants.FramePathValueName
                    : SessionConstants.HelpPathValueName;
                string key = SessionConstants.ProductRegistryKey + _session.StandardApplicationShortName + "\\" + SessionConstants.PathsRegistrySubKey;
                // Registry.GetValue returns null when the key does not exist, and the null default
                // when the value is absent. The as cast also turns non-string values into null, so
                // callers must expect null.
                return Registry.GetValue(key, valueName, null) as string;
            }
        }
    }
}

namespace Tallatix.BusinessComponents.Administration.Objects
{
    using System;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using Tallatix.BusinessComponents.Administration.Constants;
    using Tallatix.BusinessComponents.Core.Objects;

    public enum CompanyInfoFilter
    {
        None
    }

    public interface ICompanyInfo
    {
        Guid Guid { get; }
        string Name { get; }
    }

    public interface ICompanyManager
    {
        bool IsApplicationEnabled(string applicationShortName);
        ICompanyInfo GetActiveCompanyInfo();
        ReadOnlyCollection<ICompanyInfo> LoadCompanyInfoList(CompanyInfoFilter filter);
    }

    internal class CompanyInfo : ICompanyInfo
    {
        public Guid Guid { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// Reads the companies from Firmen.xml in the company database path:
    /// &lt;Firmen Aktiv="guid"&gt;&lt;Firma Guid="…" Name="…" Anwendungen="LFO LOHN" /&gt;…&lt;/Firmen&gt;.
    /// Aktiv names the active company, Anwendungen the applications enabled for it.
    /// </summary>
    internal class CompanyManager : ICompanyManager
    {
        private readonly SessionInstance _session;

        internal CompanyManager(SessionInstance session)
        {
            _session = session;
        }

        public bool IsApplicationEnabled(string applicationShortName)
        {
            XElement active = FindActive(Load());
            string applications = active == null ? null : (string)active.Attribute("Anwendungen");
            // Names may be separated by space, semicolon or comma and are compared ignoring case.
            // For example, Anwendungen="LFO;lohn" enables "LOHN". No active company or no
            // attribute gives false.
            return applications != null && applications.Split(new[] { ' ', ';', ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Any(a => string.Equals(a, applicationShortName, StringComparison.OrdinalIgnoreCase));
        }

        public ICompanyInfo GetActiveCompanyInfo()
        {
            XElement active = FindActive(Load());
            return active == null ? null : ToCompanyInfo(active);
        }

        public ReadOnlyCollection<ICompanyInfo> LoadCompanyInfoList(CompanyInfoFilter filter)
        {
            return new ReadOnlyCollection<ICompanyInfo>(Load().Root.Elements("Firma").Select(ToCompanyInfo).ToList());
        }

        private XDocument Load()
        {
            // Reads the file again on every call. A null Company path makes Path.Combine throw.
            return XDocument.Load(Path.Combine(_session.Information.Paths[PathParameter.Company], SessionConstants.CompanyListFileName));
        }

        private static XElement FindActive(XDocument document)
        {
            // If Aktiv is absent, the nullable comparison is false for every element, and no
            // active company is found. A Firma element without a Guid attribute makes the cast
            // throw.
            return document.Root.Elements("Firma").FirstOrDefault(f => (Guid)f.Attribute("Guid") == (Guid?)document.Root.Attribute("Aktiv"));
        }

        private static ICompanyInfo ToCompanyInfo(XElement element)
        {
            // An absent Name becomes null, while an absent Guid makes the explicit conversion
            // throw.
            return new CompanyInfo { Guid = (Guid)element.Attribute("Guid"), Name = (string)element.Attribute("Name") };
        }
    }
}
