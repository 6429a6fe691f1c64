/*
 * Classifies the bank code given to the constructor as a credit card, a loyalty program or the
 * single code tested by IsPaypal. It then translates that code into a replacement code, a display
 * name and access parameters. Two static dictionaries hold the entries; the static constructor
 * fills them once and all instances share them. Every instance method looks up the normalized code
 * stored at construction. The mapping methods search the credit-card map first and then the
 * loyalty map, and fall back to the caller's argument or null when neither holds the code.
 */
using DDBAC.Net;
using System;
using System.Resources;

using System.Collections.Generic;

namespace EBanking.ScreenScraping.DDNetScrProxy
{
	/////////////////////////////////////////////////////
	/// Class : BankCodeMapper

  public class BankCodeMapper: IDisposable
  {
    /// <summary>
    /// Set once in the constructor, always at least eight characters long, and used as the key for
    /// every lookup.
    /// </summary>
    private string m_sBankCode;
    /// <summary>
    /// Keyed by normalized code and written only in the static constructor. Its keys all begin with
    /// "02", so they never collide with the loyalty map's keys.
    /// </summary>
    private static Dictionary<string, BankCodeMapperData> _mapCreditCard = new Dictionary<string,BankCodeMapperData>();
    /// <summary>
    /// Keys all begin with "01". Every entry here is built with a null access parameter, so
    /// GetAccessParam returns null for any loyalty code.
    /// </summary>
    private static Dictionary<string, BankCodeMapperData> _mapLoyaltyProgram = new Dictionary<string,BankCodeMapperData>();

    //constructor
    public BankCodeMapper(string sBankCode)
    {
      // Default for null or empty input, so lookups never run with a null key; Dictionary throws
      // on a null key.
      m_sBankCode = "00000000";
      if (!string.IsNullOrEmpty(sBankCode))
      {
        // Pads short codes with leading zeros so they match the map keys; for example, "2001000"
        // becomes "02001000". PadLeft never truncates, so a code longer than eight characters
        // stays as it is and matches no key.
        m_sBankCode = sBankCode.PadLeft(8, '0');
      }
    }

    /// <summary>
    /// Empty; called only through Dispose(true).
    /// </summary>
    private void ReleaseResources()
    {
    }

    public bool IsCreditCard()
    {
      if (_mapCreditCard.ContainsKey(m_sBankCode))
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Compares against one fixed code rather than a map. That code is also a loyalty-map key, so
    /// IsLoyaltyProgram returns true for it as well.
    /// </summary>
    public bool IsPaypal()
    {
      if (m_sBankCode == "01005000")
      {
        return true;
      }

      return false;
    }

    public bool IsLoyaltyProgram()
    {
      if (_mapLoyaltyProgram.ContainsKey(m_sBankCode))
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// The lookup uses the code given to the constructor, not sBankCode; the argument is only
    /// returned when neither map holds that code. Example: new
    /// BankCodeMapper("2001000").MapBankCode("x") pads the code to "02001000", finds the
    /// credit-card entry and returns "51230500".
    /// </summary>
    public string MapBankCode(string sBankCode)
    {
      string sRetVal = sBankCode;

      // The credit-card map is searched first, so it would win if a code were ever in both maps;
      // the differing key prefixes currently keep the maps disjoint.
      if (_mapCreditCard.ContainsKey(m_sBankCode))
      {
        BankCodeMapperData bankCodeData = _mapCreditCard[m_sBankCode];
        sRetVal = bankCodeData.BankCode;
      }
      else
      {
        if (_mapLoyaltyProgram.ContainsKey(m_sBankCode))
        {
          BankCodeMapperData programCodeData = _mapLoyaltyProgram[m_sBankCode];
          sRetVal = programCodeData.BankCode;
        }
      }

      return sRetVal;
    }

    /// <summary>
    /// Same lookup order and fallback as MapBankCode, but returns the entry's name. For example,
    /// codes "02004000" and "02007000" yield the same name because their entries hold identical
    /// data.
    /// </summary>
    public string MapBankName(string sBankName)
    {
      string sRetVal = sBankName;

      if (_mapCreditCard.ContainsKey(m_sBankCode))
      {
        BankCodeMapperData bankCodeData = _mapCreditCard[m_sBankCode];
        sRetVal = bankCodeData.BankName;
      }
      else
      {
        if (_mapLoyaltyProgram.ContainsKey(m_sBankCode))
        {
          BankCodeMapperData programCodeData = _mapLoyaltyProgram[m_sBankCode];
          sRetVal = programCodeData.BankName;
        }
      }

      return sRetVal;
    }

    /// <summary>
    /// Returns null both when the code is unknown and when its entry was built with a null access
    /// parameter. That covers two credit-card entries and every loyalty entry, so callers must
    /// check for null and cannot tell the two cases apart.
    /// </summary>
    public AccessParameterData GetAccessParam()
    {
      AccessParameterData accessData = null;

      if (_mapCreditCard.ContainsKey(m_sBankCode))
      {
        BankCodeMapperData bankCodeData = _mapCreditCard[m_sBankCode];
        accessData = bankCodeData.AccessParam;
      }
      else
      {
        if (_mapLoyaltyProgram.ContainsKey(m_sBankCode))
        {
          BankCodeMapperData programCodeData = _mapLoyaltyProgram[m_sBankCode];
          accessData = programCodeData.AccessParam;
        }
      }

      return accessData;
    }

		#region static initialization of maps

    /// <summary>
    /// Runs once, before the first instance is created or any static member is used. Dictionary.Add
    /// throws on a duplicate key, which would fail type initialization and make every later use of
    /// the class throw TypeInitializationException, so each key may appear only once per map.
    /// </summary>
    static BankCodeMapper()
    {
      //////////////////////////////////
      // credit cards
      _mapCreditCard.Add
      (
        "02001000", 
        new BankCodeMapperData
          (
            "51230500",
            "American Express",
            new AccessParameterData
                (
                  "Kartennummer",
                  0,
                  15,
                  15,
                  0,
                  0
                )
          )
      );

      _mapCreditCard.Add
      (
        "02002000",
        new BankCodeMapperData
          (
            "37010050",
            "Postbank Kreditkarte",
            new AccessParameterData
                (
                  "Kreditkartennummer",
                  1,
                  13,
                  16,
                  0,
                  0
                )
          )
      );

      _mapCreditCard.Add
      (
        "02003000",
        new BankCodeMapperData
          (
            "10070000",
            "Deutsche Bank Kreditkarte",
            new AccessParameterData
                (
                  "Kartennummer",
                  1,
                  16,
                  16,
                  0,
                  0
                )
          )
      );

      _mapCreditCard.Add
      (
        "02004000",
        new BankCodeMapperData
          (
            "10040000",
            "Commerzbank Kreditkarte",
            new AccessParameterData
                (
                  "Kreditkartennummer",
                  0,
                  16,
                  16,
                  0,
                  0
                )
          )
      );

      // A different key from the entry above but identical data, so both codes map to the same
      // code, name and parameters.
      _mapCreditCard.Add
      (
        "02007000",
        new BankCodeMapperData
          (
            "10040000",
            "Commerzbank Kreditkarte",
            new AccessParameterData
                (
                  "Kreditkartennummer",
                  0,
                  16,
                  16,
                  0,
                  0
                )
          )
      );

      // Built with a null access parameter, so GetAccessParam returns null for this code even
      // though IsCreditCard returns true.
      _mapCreditCard.Add
      (
        "02005000",
        new BankCodeMapperData
          (
            "10050000",
            "ADAC Kreditkarte",
            null
          )
      );

      _mapCreditCard.Add
      (
        "02008000",
        new BankCodeMapperData
          (
            "12030000",
            "DKB Kreditkarte",
            new AccessParameterData
                (
                  "Kreditkartennummer",
                  0,
                  16,
                  16,
                  0,
                  0
                )
          )
      );

      _mapCreditCard.Add
      (
        "02009000",
        new BankCodeMapperData
          (
            "99931401",
            "Lufthansa Kreditkarte",
            new AccessParameterData
                (
                  "Kreditkartennummer",
                  1,
                  16,
                  16,
                  0,
                  0
                )
          )
      );

      _mapCreditCard.Add
      (
        "02010000",
        new BankCodeMapperData
          (
            "27020000",
            "Volkswagen Kreditkarte",
            new AccessParameterData
                (
                  "Kreditkartennummer",
                  1,
                  13,
                  16,
                  0,
                  0
                )
          )
      );

      _mapCreditCard.Add
      (
        "02011000",
        new BankCodeMapperData
          (
            "20130600",
            "Barclay Kreditkarte",
            new AccessParameterData
                (
                  "Product-ID/Konto",
                  1,
                  8,
                  16,
                  0,
                  0
                )
          )
      );

      _mapCreditCard.Add
      (
        "02012000",
        new BankCodeMapperData
          (
            "30020900",
            "TARGOBANK Kreditkarte",
            new AccessParameterData
                (
                  "Kreditkartennummer",
                  1,
                  13,
                  16,
                  0,
                  0
                )
          )
      );

      _mapCreditCard.Add
      (
        "02016000",
        new BankCodeMapperData
          (
            "20050550",
            "Haspa Kreditkarte",
            new AccessParameterData
                (
                  "Kreditkartennummer",
                  1,
                  16,
                  16,
                  0,
                  0
                )
          )
      );

      _mapCreditCard.Add
      (
        "02017000",
        new BankCodeMapperData
          (
            "25020600",
            "Santander Kreditkarte",
            new AccessParameterData
                (
                  "Kreditkartennummer",
                  0,
                  16,
                  16,
                  0,
                  0
                )
          )
      );

      _mapCreditCard.Add
      (
        "02018000",
        new BankCodeMapperData
          (
            "50050201",
            "1822direkt Kreditkarte",
            new AccessParameterData
                (
                  "Kreditkartennummer",
                  1,
                  16,
                  16,
                  0,
                  0
                )
          )
      );

      // Like "02005000", this credit-card entry has no access parameter, so GetAccessParam yields
      // null for it.
      _mapCreditCard.Add
      (
        "02019000",
        new BankCodeMapperData
          (
            "99959997",
            "ebay Kreditkarte",
            null
          )
      );

      //////////////////////////////////
      // loyalty programs
      _mapLoyaltyProgram.Add
      (
        "01002000",
        new BankCodeMapperData
          (
            "LYT-PAYB",
            "Payback",
            null
          )
      );

      _mapLoyaltyProgram.Add
      (
        "01003000",
        new BankCodeMapperData
          (
            "LYT-MILE",
            "Miles&More",
            null
          )
      );

      _mapLoyaltyProgram.Add
      (
        "01003004",
        new BankCodeMapperData
          (
            "LYT-BAHNBONUS",
            "BahnBonus",
            null
          )
      );

      _mapLoyaltyProgram.Add
      (
        "01003003",
        new BankCodeMapperData
          (
            "LYT-BAHNCOMFORT",
            "BahnComfort",
            null
          )
      );

      _mapLoyaltyProgram.Add
      (
        "01002001",
        new BankCodeMapperData
          (
            "LYT-DEUC",
            "DeutschlandCard",
            null
          )
      );

      // The same key that IsPaypal tests, so that code is also reported as a loyalty program and
      // maps to this entry's code and name.
      _mapLoyaltyProgram.Add
      (
        "01005000",
        new BankCodeMapperData
          (
            "LYT-PAPI",
            "Paypal",
            null
          )
      );
    }
		#endregion

		#region IDisposable Members

    /// <summary>
    /// disposing is true only when called from Dispose(); with false, nothing is released.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        ReleaseResources();
      }
    }

		/// <summary>
		/// Dispose the object.
		/// </summary>
		public void Dispose()
		{
			this.Dispose( true );
			// Tells the runtime not to run a finalizer for this object, since Dispose has already
			// done the cleanup.
			GC.SuppressFinalize( this );
		}
		#endregion
	}
}
