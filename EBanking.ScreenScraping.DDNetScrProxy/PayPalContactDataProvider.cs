using DDBAC.Net;


namespace EBanking.ScreenScraping.DDNetScrProxy
{
  /// <summary>
  /// Feeds the PayPal API credentials to the banking library by answering its option lookups; the
  /// values come from the properties, which must be set before the library asks for them.
  /// </summary>
  public sealed class PayPalContactDataProvider : BACContactDataProvider
  {
    private string _PayPalApiSignature;
    private string _PayPalApiPassword;
    private string _PayPalApiUserName;

    public string PayPalApiSignature
    {
      get { return _PayPalApiSignature; }
      set { _PayPalApiSignature = value; }
    }

    public string PayPalApiPassword
    {
      get { return _PayPalApiPassword; }
      set { _PayPalApiPassword = value; }
    }

    public string PayPalApiUserName
    {
      get { return _PayPalApiUserName; }
      set { _PayPalApiUserName = value; }
    }

    public sealed override string GetOptions(string sName)
    {
      // Option names are matched exactly and case-sensitively; the app id is always answered with
      // an empty string.
      if (sName == "PayPalApiAppId")
      {
        return string.Empty;
      }
      else if (sName == "PayPalApiPassword")
      {
        // the Paypal API Password component of the API credentials
        return this.PayPalApiPassword;
      }
      else if (sName == "PayPalApiSignature")
      {
        // the Paypal API Signature component of the API credentials
        return this.PayPalApiSignature;
      }
      else if (sName == "PayPalApiUserName")
      {
        // the Paypal API UserName component of the API credentials
        return this.PayPalApiUserName;
      }
      else
      {
        // Every other option name is left to the base provider.
        return base.GetOptions(sName);
      }
    }
  }
}
