using System;

namespace EBanking.ScreenScraping.DDNetScrProxy
{
	/// <summary>
	/// Stores credentials to access an account of type user defined user id (UserDefinedUserId) and user defined pin/ tan
	/// (UserDefinedPinAndTan)
	/// </summary>
	public class AccessParameterData
		: IDisposable
	{
		#region Member variables

		/// <summary>
		/// Containing description like "Benutzerkennung für das Onlinebanking"
		/// </summary>
		private String m_sDesc;

		/// <summary>
		/// The type of the access parameter (numeric, alpha numeric or text)
		/// </summary>
		private int m_iType;

		/// <summary>
		/// The minimum length of the credential
		/// </summary>
		private int m_iLenMin;

		/// <summary>
		/// The maximum length of the credential
		/// </summary>
		private int m_iLenMax;

		/// <summary>
		/// Has the credential to be encrypted?
		/// </summary>
		private int m_iCrypt;

		/// <summary>
		/// Is the credential optional
		/// </summary>
		private int m_iOptional;
	
		#endregion

		#region Constructor
		/// <summary>
		/// Initializes a new instance of <see cref="AccessParameterData"/>
		/// </summary>
		/// <param name="sDesc">A <see cref="System.String"/> description of the credential</param>
		/// <param name="iType">An <see cref="System.Int32"/> type: 1 = numeric, 2 = alpha numeric, 3 = text</param>
		/// <param name="iLenMin">An <see cref="System.Int32"/> minimum length</param>
		/// <param name="iLenMax">An <see cref="System.Int32"/> maximum length</param>
		/// <param name="iCrypt">An <see cref="System.Int32"/></param>
		/// <param name="iOptional">An <see cref="System.Int32"/></param>
		public AccessParameterData(String sDesc, int iType, int iLenMin, int iLenMax, int iCrypt, int iOptional)
		{
			// The values are stored as given, with no range check. LenMin may exceed LenMax, and
			// the type may be outside 1 to 3.
			m_sDesc = sDesc;
			m_iType = iType;
			m_iLenMin = iLenMin;
			m_iLenMax = iLenMax;
			m_iCrypt = iCrypt;
			m_iOptional = iOptional;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets a <see cref="System.String"/> describing the credential 
		/// for example wise like "Benutzerkennung für OnlineBanking"
		/// </summary>
		public String Desc
		{
			get
			{
				return m_sDesc;
			}
		}

		/// <summary>
		/// Gets an <see cref="System.Int32"/> containing the type of the credential
		/// 1 = numeric, 2 = alpha numeric, 3 = text
		/// </summary>
		public int Type
		{
			get
			{
				return m_iType;
			}
		}

		/// <summary>
		/// Gets an <see cref="System.Int32"/> containing the minimum length of the credential
		/// </summary>
		public int LenMin
		{
			get
			{
				return m_iLenMin;
			}
		}

		/// <summary>
		/// Gets an <see cref="System.Int32"/> containing the maximum length of the credential
		/// </summary>
		public int LenMax
		{
			get
			{
				return m_iLenMax;
			}
		}

		/// <summary>
		/// Gets an <see cref="System.Int32"/> indicating whether the credential has to be encrypted or not
		/// </summary>
		public int Crypt
		{
			get
			{
				return m_iCrypt;
			}
		}

		/// <summary>
		/// Gets an <see cref="System.Int32"/> containing the optional value for the credential
		/// </summary>
		public int Optional
		{
			get
			{
				return m_iOptional;
			}
		}
		#endregion

		#region IDisposable
		#region def. public methods

		/// <summary>
		/// Implementation of IDisposable
		/// </summary>
		/// <param name="disposing">Determines whether this object is disposed or disposing</param>
		protected virtual void Dispose(bool disposing)
		{
			if(disposing)
			{
				// free managed resources
			}
			else
			{
				// free unmanaged resources
			}
		}

		/// <summary>
		/// Implementation of IDisposable
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			// There is no finalizer here; this call only matters for subclasses that add one.
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}
		#endregion
		#endregion
	}
}
