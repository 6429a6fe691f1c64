// Stand-in for DDBAC.Net's segments as the screen-scraping proxy builds and reads them: a new
// order segment, its data elements by name ("Zahlungsbetrag1", "Wert1": group Zahlungsbetrag, element
// Wert, first of each; "1" alone: the group's one element), the bank's answer (BACMessage with its
// transactions and their response segments) and the data objects in them (turnovers, pain messages).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace DDBAC.Net
{
	public partial class BACSegment
	{
		/// <summary>An empty order segment of this type and version.</summary>
		public BACSegment(string type, int version)
			: this(new XElement("Segment", new XAttribute("Type", type), new XAttribute("Version", version)), 0)
		{
		}

		/// <summary>The account that InsertOrderingAccount put in.</summary>
		internal BACAccount OrderingAccount { get; private set; }

		/// <summary>The SEPA message whose segment this is.</summary>
		internal BACSepaMessage SepaMessage { get; set; }

		public object this[string deg, string de]
		{
			get
			{
				var (groupName, groupNumber) = Split(deg);
				var group = _groups.Where(g => BaseName(g.Name) == groupName).ElementAtOrDefault(groupNumber - 1);
				var element = group == null ? null : Find(group, de == "1" ? groupName : Split(de).Name, de == "1" ? 1 : Split(de).Number);
				return element is DataElement data ? data.Data : element?.Typed();
			}
			set
			{
				var (groupName, groupNumber) = Split(deg);
				var (name, number) = de == "1" ? (groupName, 1) : Split(de);
				var groups = _groups.Where(g => BaseName(g.Name) == groupName).ToList();
				while (groups.Count < groupNumber)
				{
					groups.Add(new Group(groupName));
					_groups.Add(groups.Last());
				}
				var group = groups[groupNumber - 1];
				var elements = group.Elements.ToList();
				var same = elements.Where(e => BaseName(e.Name) == name).ToList();
				while (same.Count < number)
				{
					same.Add(new Element(name, BACFormatType.bacftAlphanumeric, ""));
					elements.Add(same.Last());
				}
				elements[elements.IndexOf(same[number - 1])] = ToElement(name, value);
				_groups[_groups.IndexOf(group)] = new Group(group.Name, elements.ToArray());
			}
		}

		public void InsertOrderingAccount(BACAccount account)
		{
			OrderingAccount = account;
			this["Kontoverbindung1", "Kontonummer1"] = account.AccountNumber;
			this["Kontoverbindung1", "Kreditinstitutcode1"] = account.BankCode;
		}

		/// <summary>The position (from 1) of the number-th group of this name, or -1.</summary>
		public int FindDEGPos(string name, int number)
		{
			var group = _groups.Where(g => BaseName(g.Name) == name).ElementAtOrDefault(number - 1);
			return group == null ? -1 : _groups.IndexOf(group) + 1;
		}

		public int GetGDInteger(int deg, string name, int number) => Convert.ToInt32(GD(deg, name, number)?.Typed() ?? 0, CultureInfo.InvariantCulture);

		public decimal GetGDDecimal(int deg, string name, int number) => Convert.ToDecimal(GD(deg, name, number)?.Typed() ?? 0m, CultureInfo.InvariantCulture);

		public DateTime GetGDDate(int deg, string name, int number) => GD(deg, name, number)?.Typed() as DateTime? ?? DateTime.MinValue;

		public bool IsGDNull(int deg, string name, int number) => string.IsNullOrEmpty(GD(deg, name, number)?.Text);

		public int GetDEInteger(string name, int number) => Convert.ToInt32(DE(name, number)?.Typed() ?? 0, CultureInfo.InvariantCulture);

		public bool IsDENull(string name, int number) => string.IsNullOrEmpty(DE(name, number)?.Text);

		/// <summary>The segment as the bank sends it: groups joined by '+', elements by ':', ended by "'".</summary>
		internal string ToFinTS() =>
			string.Join("+", _groups.Select(g => string.Join(":", g.Elements.Select(e => Regex.Replace(e.Text ?? "", "[?+:']", "?$0"))))) + "'";

		private Element GD(int deg, string name, int number) =>
			deg >= 1 && deg <= _groups.Count ? Find(_groups[deg - 1], name, number) : null;

		private Element DE(string name, int number) =>
			_groups.SelectMany(g => g.Elements).Where(e => BaseName(e.Name) == name).ElementAtOrDefault(number - 1);

		private static Element Find(Group group, string name, int number) =>
			group.Elements.Where(e => BaseName(e.Name) == name).ElementAtOrDefault(number - 1);

		/// <summary>"Zeile2" is the second Zeile; a name without a number is the first.</summary>
		private static (string Name, int Number) Split(string name)
		{
			var match = Regex.Match(name, "^(.*?)([0-9]*)$");
			return (match.Groups[1].Value, match.Groups[2].Value == "" ? 1 : int.Parse(match.Groups[2].Value));
		}

		private static string BaseName(string name) => Split(name).Name;

		private static Element ToElement(string name, object value)
		{
			switch (value)
			{
				case null:
					return new Element(name, BACFormatType.bacftAlphanumeric, "");
				case bool flag:
					return new Element(name, BACFormatType.bacftYesNo, flag ? "J" : "N");
				case int number:
					return new Element(name, BACFormatType.bacftNumeric, number.ToString(CultureInfo.InvariantCulture));
				case decimal amount:
					return new Element(name, BACFormatType.bacftValue, amount.ToString(CultureInfo.InvariantCulture));
				case DateTime date:
					return new Element(name, BACFormatType.bacftDate, date.ToString("yyyyMMdd", CultureInfo.InvariantCulture));
				case BACDataObject data:
					return new DataElement(name, data);
				default:
					return new Element(name, BACFormatType.bacftAlphanumeric, Convert.ToString(value, CultureInfo.InvariantCulture));
			}
		}

		private class DataElement : Element
		{
			public DataElement(string name, BACDataObject data) : base(name, BACFormatType.bacftObject, "")
			{
				Data = data;
			}

			public BACDataObject Data { get; }
		}
	}

	public partial class BACSepaMessage
	{
		private BACSegment _segment;

		/// <summary>The order segment that carries this message.</summary>
		public BACSegment Segment
		{
			get => _segment;
			set
			{
				_segment = value;
				if (value != null)
					value.SepaMessage = this;
			}
		}
	}

	public partial class BACMessage
	{
		/// <summary>The bank's result code (20: order executed, 9xxx: rejected).</summary>
		public int ResultCode { get; internal set; }

		public List<BACTransaction> Transactions { get; } = new List<BACTransaction>();
	}

	/// <summary>One order of a message with the bank's response segments.</summary>
	public class BACTransaction
	{
		public BACSegments ResponseSegments { get; } = new BACSegments();
	}

	public static class BACSegmentsExtensions
	{
		/// <summary>The index of the first segment of this type from <paramref name="start"/> on, or -1.</summary>
		public static int FindSegmentType(this BACSegments segments, string type, int start) =>
			segments.FindIndex(start, segment => segment.Type == type);
	}

	/// <summary>
	/// A data block of a response segment (turnovers, a pain message). It is kept here as the object it
	/// describes; WriteToObject copies its properties into the caller's object.
	/// </summary>
	public class BACDataObject
	{
		private readonly object _data;

		internal BACDataObject(object data)
		{
			_data = data;
		}

		/// <summary>Greater than 0 when the bank sent data.</summary>
		public int GetDataLength => _data == null ? 0 : 1;

		public void WriteToObject(object target)
		{
			foreach (var property in target.GetType().GetProperties())
			{
				var source = _data.GetType().GetProperty(property.Name);
				var value = source?.GetValue(_data, null);
				if (value == null || property.GetIndexParameters().Length > 0)
					continue;
				if (property.CanWrite && property.GetSetMethod() != null)
					property.SetValue(target, value, null);
				else if (property.GetValue(target, null) is IList list && value is IEnumerable items)
				{
					list.Clear();
					foreach (var item in items)
						list.Add(item);
				}
			}
		}
	}
}
