// Stand-in for DDBAC.Net's dialog data provider (BACBanking.DialogDataProvider, asked by the library
// for a TAN when an order needs one) and DDBAC.Net.UI's TAN challenge data. The library's own TAN
// dialog shows nothing here and is cancelled, so without a provider that answers there is no TAN.
using System;
using DDBAC.Net.UI;

namespace DDBAC.Net
{
	public class BACDialogDataProvider
	{
		public virtual BACDialogResults QueryTAN(IntPtr hWnd, BACContact aContact, BACChallengeResponseData aChallengeResponse, BACTwoStepProcedure aConcreteTwoStepProcedure, BACSegment aOrderSegment) =>
			BACDialogResults.bacdrCancel;
	}

	public static partial class BACBanking
	{
		public static BACDialogDataProvider DialogDataProvider { get; set; } = new BACDialogDataProvider();
	}

	public partial class BACContactDataProvider
	{
		/// <summary>An option the library asks the application for; the library's options by default.</summary>
		public virtual string GetOptions(string sName) => BACConfig.GetOption(sName);
	}
}

namespace DDBAC.Net.UI
{
	/// <summary>The bank's challenge for a TAN.</summary>
	public class BACChallengeResponseData
	{
		public object AdditionalData { get; set; }

		public bool IsTanInputRequired { get; set; }

		public string Challenge { get; set; }

		public string DialogHeader { get; set; }

		public string DialogTitle { get; set; }

		public string OrderReference { get; set; }

		public string TanDescription { get; set; }

		public string TANListNumber { get; set; }

		public DateTime ChallengeTimestamp { get; set; }

		public byte[] OrderHash { get; set; }

		public int SegmentVersion { get; set; }

		public BACOpticalTanParameterData OpticalTanParameterData { get; set; }

		public BACPhotoTan PhotoTan { get; set; }
	}

	public class BACOpticalTanParameterData
	{
		public string BDE1 { get; set; }

		public string BDE2 { get; set; }

		public string BDE3 { get; set; }

		public string StartCode { get; set; }

		public int Version { get; set; }
	}

	public class BACPhotoTan
	{
		public string MimeType { get; set; }

		public byte[] PhotoData { get; set; }
	}

	/// <summary>A TAN procedure of the bank (two-step procedure).</summary>
	public class BACTwoStepProcedure
	{
		public int ChallengeLength { get; set; }

		public int NumberOfActiveTanLists { get; set; }

		public int NumberOfTANMedias { get; set; }

		public int SecurityFunction { get; set; }

		public int TANFormat { get; set; }

		public int TANLength { get; set; }

		public int TanProcess { get; set; }

		public string ChallengeName { get; set; }

		public string ID { get; set; }

		public string Name { get; set; }

		public string ZkaTanVerfahren { get; set; }

		public string ZkaTanVerfahrenVersion { get; set; }

		public bool ChallengeStructured { get; set; }

		public bool DelayedTANAllowed { get; set; }

		public bool MultipleTANAllowed { get; set; }
	}
}
