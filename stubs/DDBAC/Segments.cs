// Stand-in for DDBAC.Net's bank parameter data (BPD): BACBankData with its segments (HIBPA, HIKAZS, ...).
// A segment is written in the bank file as
//   <Segment Type="HICSES" Version="1">
//     <DE Name="MaximaleAnzahlAuftraege1" Format="numeric">1</DE>          (data element group of one element)
//     <DEG Name="ParameterTerminierteSEPAUeberweisung1">                  (data element group)
//       <DE Name="MinimaleVorlaufzeit1" Format="numeric">1</DE> ...
//     </DEG>
//   </Segment>
// Group 1 is the segment header (type, number, version, reference); the children are groups 2, 3, ...
// Format names a BACFormatType without its "bacft" prefix (default alphanumeric).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace DDBAC.Net
{
	public class BACBankData
	{
		internal BACBankData(IEnumerable<XElement> segments)
		{
			Elements = segments.Select(segment => new XElement(segment)).ToList();
			Segments = new BACSegments();
			Segments.AddRange(Elements.Select((segment, index) => new BACSegment(segment, index + 1)));
		}

		internal List<XElement> Elements { get; }

		public BACSegments Segments { get; }

		public BACSegment HIBPA => Segments.Find("HIBPA");
	}

	public class BACSegments : List<BACSegment>
	{
		/// <summary>The segment of this type with the highest version, or of the version named after the type ("HIDSES2").</summary>
		public BACSegment Find(string name)
		{
			var match = Regex.Match(name ?? "", "^([A-Z]+)([0-9]*)$");
			var type = match.Groups[1].Value;
			var version = match.Groups[2].Value;
			return this.Where(segment => segment.Type == type && (version == "" || segment.Version.ToString() == version))
				.OrderByDescending(segment => segment.Version).FirstOrDefault();
		}
	}

	public class BACSegment
	{
		private readonly List<Group> _groups = new List<Group>();

		internal BACSegment(XElement segment, int seqNo)
		{
			Type = (string)segment.Attribute("Type");
			Version = (int)segment.Attribute("Version");
			SeqNo = seqNo;
			_groups.Add(new Group("Segmentkopf",
				new Element("Segmentkennung", BACFormatType.bacftAlphanumeric, Type),
				new Element("Segmentnummer", BACFormatType.bacftNumeric, SeqNo.ToString()),
				new Element("Segmentversion", BACFormatType.bacftNumeric, Version.ToString()),
				new Element("Bezugssegment", BACFormatType.bacftNumeric, RefSeqNo.ToString())));
			foreach (var child in segment.Elements())
			{
				_groups.Add(child.Name == "DEG"
					? new Group((string)child.Attribute("Name"), child.Elements("DE").Select(Element.From).ToArray())
					: new Group((string)child.Attribute("Name"), Element.From(child)));
			}
		}

		public string Type { get; }

		public int Version { get; }

		public int SeqNo { get; }

		public int RefSeqNo { get; }

		/// <summary>Element <paramref name="de"/> of group <paramref name="deg"/> (both from 1) as int, bool, decimal, date or text; null when absent.</summary>
		public object this[int deg, int de]
		{
			get
			{
				var element = deg >= 1 && deg <= _groups.Count && de >= 1 && de <= _groups[deg - 1].Elements.Length ? _groups[deg - 1].Elements[de - 1] : null;
				return element?.Typed();
			}
		}

		public string GetDEString(string name, int repetition) =>
			_groups.SelectMany(group => group.Elements).Where(element => element.Name == name).ElementAtOrDefault(repetition - 1)?.Text;

		public string GetGDString(int deg, string name, int repetition) =>
			_groups[deg - 1].Elements.Where(element => element.Name == name).ElementAtOrDefault(repetition - 1)?.Text;

		public int GetMaxDEG() => _groups.Count;

		public int GetMaxGD(int deg) => _groups[deg - 1].Elements.Length;

		/// <summary>The syntax in segment order: a group of several elements is listed before its elements.</summary>
		public BACSyntax Syntax => new BACSyntax(_groups.SelectMany(group =>
			(group.Elements.Length > 1 ? new[] { new BACSyntaxElement(group.Name, BACFormatType.bacftDEG) } : new BACSyntaxElement[0])
				.Concat(group.Elements.Select(element => new BACSyntaxElement(element.Name, element.Format)))));

		/// <summary>The texts of all data elements after the header.</summary>
		internal IEnumerable<string> Values => _groups.Skip(1).SelectMany(group => group.Elements).Select(element => element.Text);

		private class Group
		{
			public Group(string name, params Element[] elements)
			{
				Name = name;
				Elements = elements;
			}

			public string Name { get; }

			public Element[] Elements { get; }
		}

		private class Element
		{
			public Element(string name, BACFormatType format, string text)
			{
				Name = name;
				Format = format;
				Text = text;
			}

			public string Name { get; }

			public BACFormatType Format { get; }

			public string Text { get; }

			public static Element From(XElement de) => new Element((string)de.Attribute("Name"),
				(BACFormatType)Enum.Parse(typeof(BACFormatType), "bacft" + ((string)de.Attribute("Format") ?? "alphanumeric"), true), de.Value);

			public object Typed()
			{
				if (string.IsNullOrEmpty(Text))
					return null;
				switch (Format)
				{
					case BACFormatType.bacftNumeric:
						return int.Parse(Text, CultureInfo.InvariantCulture);
					case BACFormatType.bacftYesNo:
						return Text == "J";
					case BACFormatType.bacftFloat:
					case BACFormatType.bacftValue:
						return decimal.Parse(Text.Replace(',', '.'), CultureInfo.InvariantCulture);
					case BACFormatType.bacftDate:
						return DateTime.ParseExact(Text, "yyyyMMdd", CultureInfo.InvariantCulture);
					default:
						return Text;
				}
			}
		}
	}

	public class BACSyntax
	{
		internal BACSyntax(IEnumerable<BACSyntaxElement> elements)
		{
			SyntaxElements = elements.ToList();
		}

		public List<BACSyntaxElement> SyntaxElements { get; }
	}

	public class BACSyntaxElement
	{
		internal BACSyntaxElement(string name, BACFormatType format)
		{
			Name = name;
			Format = format;
		}

		public string Name { get; }

		public BACFormatType Format { get; }
	}
}
