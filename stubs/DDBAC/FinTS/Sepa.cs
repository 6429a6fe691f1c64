// Stand-in for DDBAC.Net.FinTS.SEPA's order types: SEPA transfers (single, multiple, dated, instant),
// direct debits (core and B2B) and standing orders. Each carries its pain message (SEPAPainMessage);
// the bank books transfers and debits through Submit and keeps standing orders (SepaBank.cs).
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DDBAC.Net.FinTS.SEPA
{
	/// <summary>What SEPA orders share: the pain message.</summary>
	public abstract partial class BACSepaTransaction : BACTransactionBase
	{
		internal BACSepaTransaction(BACAccount account, string code) : base(account, code)
		{
		}

		public BACSepaMessage SEPAPainMessage { get; } = new BACSepaMessage();
	}

	/// <summary>The control sum of an order with several transactions.</summary>
	public class BACTotalsField
	{
		public decimal Value { get; set; }

		public string Currency { get; set; }
	}

	public class SEPASingRemitt : BACSepaTransaction
	{
		public SEPASingRemitt(BACAccount account) : base(account, "HKCCS") { }

		internal override void Execute(XDocument bankFile, XElement account) => Submit(bankFile, account, false, false);
	}

	public class InstantSingRemitt : BACSepaTransaction
	{
		public InstantSingRemitt(BACAccount account) : base(account, "HKIPZ") { }

		internal override void Execute(XDocument bankFile, XElement account) => Submit(bankFile, account, false, true);
	}

	public class SubmitPostdatedSEPASingRemitt : BACSepaTransaction
	{
		public SubmitPostdatedSEPASingRemitt(BACAccount account) : base(account, "HKCSE") { }

		internal override void Execute(XDocument bankFile, XElement account) => Submit(bankFile, account, true, false);
	}

	/// <summary>A dated instant transfer.</summary>
	public class InstantSingRemittRecipient : BACSepaTransaction
	{
		public InstantSingRemittRecipient(BACAccount account) : base(account, "HKIPE") { }

		internal override void Execute(XDocument bankFile, XElement account) => Submit(bankFile, account, true, true);
	}

	public class SEPAMultRemitt : BACSepaTransaction
	{
		public SEPAMultRemitt(BACAccount account) : base(account, "HKCCM") { }

		public bool OptOut { get; set; }

		public bool SingleBooking_Desired { get; set; }

		public BACTotalsField TotalsField { get; } = new BACTotalsField();

		internal override void Execute(XDocument bankFile, XElement account) => Submit(bankFile, account, false, false, SingleBooking_Desired, OptOut);
	}

	public class SubmitPostdatedSEPAMultRemitt : BACSepaTransaction
	{
		public SubmitPostdatedSEPAMultRemitt(BACAccount account) : base(account, "HKCME") { }

		public bool OptOut { get; set; }

		public bool SingleBooking_Desired { get; set; }

		public BACTotalsField TotalsField { get; } = new BACTotalsField();

		internal override void Execute(XDocument bankFile, XElement account) => Submit(bankFile, account, true, false, SingleBooking_Desired, OptOut);
	}

	public class InstantMultiRemitt : BACSepaTransaction
	{
		public InstantMultiRemitt(BACAccount account) : base(account, "HKIPM") { }

		public bool OptOut { get; set; }

		public BACTotalsField TotalsField { get; } = new BACTotalsField();

		internal override void Execute(XDocument bankFile, XElement account) => Submit(bankFile, account, false, true, !SEPAPainMessage.BtchBookg, OptOut);
	}

	public class InstantPostdatedMultiRemitt : BACSepaTransaction
	{
		public InstantPostdatedMultiRemitt(BACAccount account) : base(account, "HKIPM") { }

		public bool OptOut { get; set; }

		public BACTotalsField TotalsField { get; } = new BACTotalsField();

		internal override void Execute(XDocument bankFile, XElement account) => Submit(bankFile, account, true, true, !SEPAPainMessage.BtchBookg, OptOut);
	}

	public class SubmitPostdatedSEPASingDirDeb : BACSepaTransaction
	{
		public SubmitPostdatedSEPASingDirDeb(BACAccount account) : base(account, "HKDSE") { }

		internal override void Execute(XDocument bankFile, XElement account) => Submit(bankFile, account, true, false);
	}

	public class SubmitPostdatedSEPAB2BSingDirDeb : BACSepaTransaction
	{
		public SubmitPostdatedSEPAB2BSingDirDeb(BACAccount account) : base(account, "HKBSE") { }

		internal override void Execute(XDocument bankFile, XElement account) => Submit(bankFile, account, true, false);
	}

	public class SubmitPostdatedSEPAMultDirDeb : BACSepaTransaction
	{
		public SubmitPostdatedSEPAMultDirDeb(BACAccount account) : base(account, Parameter.HBCICode) { }

		public bool SingBooking_Desired { get; set; }

		public BACTotalsField TotalsField { get; } = new BACTotalsField();

		internal override void Execute(XDocument bankFile, XElement account) => Submit(bankFile, account, true, false, SingBooking_Desired);

		/// <summary>The bank's parameters for core direct debits with several debits (HIDMES).</summary>
		public class Parameter
		{
			public const string HBCICode = "HKDME";

			public Parameter(BACSegment segment)
			{
				SubmitPostdatedSEPAMultDirDeb_Param = new DirDebParameters(segment);
			}

			public DirDebParameters SubmitPostdatedSEPAMultDirDeb_Param { get; }
		}
	}

	public class SubmitPostdatedSEPAB2BMultDirDeb : BACSepaTransaction
	{
		public SubmitPostdatedSEPAB2BMultDirDeb(BACAccount account) : base(account, Parameter.HBCICode) { }

		public bool SingBooking_Desired { get; set; }

		public BACTotalsField TotalsField { get; } = new BACTotalsField();

		internal override void Execute(XDocument bankFile, XElement account) => Submit(bankFile, account, true, false, SingBooking_Desired);

		/// <summary>The bank's parameters for B2B direct debits with several debits (HIBMES).</summary>
		public class Parameter
		{
			public const string HBCICode = "HKBME";

			public Parameter(BACSegment segment)
			{
				SubmitPostdatedSEPAMultDirDeb_Param = new DirDebParameters(segment);
			}

			public DirDebParameters SubmitPostdatedSEPAMultDirDeb_Param { get; }
		}
	}

	/// <summary>
	/// Lead times in bank workdays and whether the control sum is required, from the parameter group
	/// (group 5) of a direct-debit parameter segment of version 1: min/max for FNAL/RCUR, min/max for
	/// FRST/OOFF, ..., "Summenfeld benötigt" as element 6. All null without a segment.
	/// </summary>
	public class DirDebParameters
	{
		internal DirDebParameters(BACSegment segment)
		{
			Min_LeadTime_FNALRCUR = segment?[5, 1] as int?;
			Max_LeadTime_FNALRCUR = segment?[5, 2] as int?;
			Min_LeadTime_FRSTOOFF = segment?[5, 3] as int?;
			Max_LeadTime_FRSTOOFF = segment?[5, 4] as int?;
			TotalsField_Required = segment?[5, 6] as bool?;
		}

		public int? Min_LeadTime_FRSTOOFF { get; }

		public int? Max_LeadTime_FRSTOOFF { get; }

		public int? Min_LeadTime_FNALRCUR { get; }

		public int? Max_LeadTime_FNALRCUR { get; }

		public bool? TotalsField_Required { get; }
	}

	/// <summary>Schedule of a standing order; dates as yyyyMMdd.</summary>
	public class BACStandingOrderDetails
	{
		public string Execute_FirstTimeOn { get; set; }

		public string LastScheduledDate { get; set; }

		/// <summary>M (monthly) or W (weekly).</summary>
		public string TimeUnit { get; set; }

		public int PeriodLen { get; set; }

		public int ExecDay { get; set; }
	}

	public partial class SetupSEPAStandingOrder : BACSepaTransaction
	{
		public SetupSEPAStandingOrder(BACAccount account) : base(account, "HKCDE") { }

		public BACStandingOrderDetails StandingOrder_Details { get; } = new BACStandingOrderDetails();
	}

	public partial class ModifySEPAStandingOrder : BACSepaTransaction
	{
		public ModifySEPAStandingOrder(BACAccount account) : base(account, "HKCDN") { }

		public string OrderID { get; set; }

		public BACStandingOrderDetails StandingOrder_Details { get; } = new BACStandingOrderDetails();
	}

	public partial class CancelSEPAStandingOrder : BACSepaTransaction
	{
		public CancelSEPAStandingOrder(BACAccount account) : base(account, "HKCDL") { }

		public string OrderID { get; set; }

		public BACStandingOrderDetails StandingOrder_Details { get; } = new BACStandingOrderDetails();
	}

	/// <summary>The account's SEPA standing orders as the bank holds them; enumerates the answer.</summary>
	public partial class AllSEPAStandingOrders : BACTransactionBase, IEnumerable<AllSEPAStandingOrders.Response>
	{
		private readonly List<Response> _responses = new List<Response>();

		public AllSEPAStandingOrders(BACAccount account) : base(account, "HKCDB")
		{
			ExecutingAccount = account;
		}

		public BACAccount ExecutingAccount { get; }

		/// <summary>The pain formats the caller can read.</summary>
		public BACEntryList<DescriptorItem> SEPAPainMsg_Supported { get; } = new BACEntryList<DescriptorItem>();

		public IEnumerator<Response> GetEnumerator() => _responses.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

		public class Response
		{
			public string OrderID { get; internal set; }

			public BACSepaMessage SEPAPainMessage { get; internal set; }

			public BACStandingOrderDetails StandingOrder_Details { get; internal set; }
		}

		public class DescriptorItem
		{
			public string SEPADescriptor { get; set; }
		}
	}
}
