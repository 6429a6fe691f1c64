// Stand-in for the telemetry client Lannetra.Components.Telemetry, which sends usage data to the
// maker: it keeps the records in memory and sends nothing.
using System.Collections.Generic;

namespace Lannetra.Components.Telemetry
{
	public enum AggregationType { Add }

	public class Field
	{
		public Field(string name, int value, AggregationType aggregation)
		{
			Name = name;
		}

		public string Name { get; }
	}

	public class Record
	{
		public Record(string name, Field[] fields)
		{
			Name = name;
			Fields = fields;
		}

		public string Name { get; }
		public Field[] Fields { get; }
	}

	public class Telemetry
	{
		private static readonly Telemetry _instance = new Telemetry();
		private readonly List<Record> _records = new List<Record>();

		public static Telemetry GetCurrentInstance() => _instance;

		/// <summary>The records added so far, oldest first.</summary>
		public IReadOnlyList<Record> Records => _records;

		public void AddRecord(Record record, bool immediately)
		{
			_records.Add(record);
		}
	}
}
