// Stand-in for the Hmg.Core plug-in kernel and its fragments registry (not served by any registry):
// a small working replacement with only the members the SEPA wizard calls. The kernel reads every
// *.xml file of its Fragments folder:
//   <Fragment>
//     <Component Name="…" Type="namespace.class, assembly" />
//     <Extension Point="extension point name" Type="extender class, assembly" Property="value" … />
//   </Fragment>
// kernel[name] creates a new instance of the named component; an extension point's extenders are
// instances of their Type with the remaining attributes set as properties.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Hmg.Core.Components.Fragments.Config;

namespace Hmg.Core.Common
{
	public interface IRegistry
	{
		ExtensionPoint GetExtensionPoint(string name);
	}

	public class Kernel
	{
		private readonly FragmentsRegistry _registry;

		public Kernel(string fragmentsPath)
		{
			_registry = new FragmentsRegistry(fragmentsPath);
		}

		/// <summary>The kernel's service of that type (the registry), or null.</summary>
		public object this[Type service]
		{
			get { return service.IsInstanceOfType(_registry) ? _registry : null; }
		}

		/// <summary>A new instance of the component registered under that name.</summary>
		public object this[string componentName]
		{
			get
			{
				XElement component = _registry.Fragments.Elements("Component").FirstOrDefault(c => (string)c.Attribute("Name") == componentName);
				if (component == null)
				{
					throw new KeyNotFoundException("Komponente nicht registriert: " + componentName);
				}
				return Activator.CreateInstance(Type.GetType((string)component.Attribute("Type"), true));
			}
		}
	}

	internal class FragmentsRegistry : IRegistry
	{
		internal readonly List<XElement> Fragments = new List<XElement>();

		public FragmentsRegistry(string fragmentsPath)
		{
			if (Directory.Exists(fragmentsPath))
			{
				foreach (string file in Directory.GetFiles(fragmentsPath, "*.xml").OrderBy(f => f, StringComparer.Ordinal))
				{
					Fragments.Add(XDocument.Load(file).Root);
				}
			}
		}

		public ExtensionPoint GetExtensionPoint(string name)
		{
			List<XElement> extensions = Fragments.SelectMany(f => f.Elements("Extension")).Where(e => (string)e.Attribute("Point") == name).ToList();
			if (extensions.Count == 0)
			{
				return null;
			}
			ExtensionPoint point = new ExtensionPoint();
			foreach (XElement extension in extensions)
			{
				Type type = Type.GetType((string)extension.Attribute("Type"), true);
				object extender = Activator.CreateInstance(type);
				foreach (XAttribute attribute in extension.Attributes().Where(a => a.Name != "Point" && a.Name != "Type"))
				{
					PropertyInfo property = type.GetProperty(attribute.Name.LocalName);
					if (property == null)
					{
						throw new InvalidDataException(type.FullName + " hat keine Eigenschaft " + attribute.Name.LocalName);
					}
					property.SetValue(extender, Convert.ChangeType(attribute.Value, property.PropertyType, CultureInfo.InvariantCulture), null);
				}
				point.Extenders.Add(extender);
			}
			return point;
		}
	}
}

namespace Hmg.Core.Components.Fragments.Config
{
	public class ExtensionPoint
	{
		public ExtensionPoint()
		{
			Extenders = new List<object>();
		}

		public IList<object> Extenders { get; private set; }
	}
}
