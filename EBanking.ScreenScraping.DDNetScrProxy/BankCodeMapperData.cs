using System;

namespace EBanking.ScreenScraping.DDNetScrProxy
{
	/// <summary>
	/// Value type: copies share the same AccessParameterData reference, so disposing it through one
	/// copy affects all the others.
	/// </summary>
	struct BankCodeMapperData
	{
		/// <SUMMARY>
		/// Carrys the BankCode of the bank.
		/// </SUMMARY>
		private String m_sBankCode;

		/// <SUMMARY>
		/// Carrys the BankName of the bank.
		/// </SUMMARY>
		private String m_sBankName;

		/// <SUMMARY>
		/// Carrys the AccessParameterData instance of the bank accessing its account
		/// </summary>
		private AccessParameterData m_accessParam;

		#region Constructor

		/// <SUMMARY>
		/// Constructor Initialises a new instance of BankCodeMapperData
		/// </SUMMARY>
		/// <PARAM name="sBankCode">A <c>String</c> BankCode of the bank</PARAM>
		/// <PARAM name="sBankName">A <c>String</c> BankName of the bank</PARAM>
		/// <PARAM name="accessParam">An <c>AccessParameterData</c> instance</PARAM>
		public BankCodeMapperData(String sBankCode, String sBankName, AccessParameterData accessParam)
		{
			m_sBankCode = sBankCode;
			m_sBankName = sBankName;
			m_accessParam = accessParam;
		}
		#endregion

		#region Properties

		public String BankCode
		{
			get
			{
				return m_sBankCode;
			}
		}

		public String BankName
		{
			get
			{
				return m_sBankName;
			}
		}

		public AccessParameterData AccessParam
		{
			get
			{
				return m_accessParam;
			}
		}
		#endregion
	}
}
