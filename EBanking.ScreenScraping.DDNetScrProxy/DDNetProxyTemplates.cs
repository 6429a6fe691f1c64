/*
 * Holds XML templates as string constants: empty response skeletons for balance, turnover and
 * standing-order data, single item elements shaped for their lists, and parameter blocks for
 * challenge-response and two-step procedure data. Their shapes match what XmlDataHelper reads and
 * writes, with amounts as VALUE elements carrying CURRENCY and PREFIX attributes and dates as DATE
 * elements with YEAR, MONTH and DAY attributes. A template can therefore be copied into a document
 * with CreateElementFromTemplate and then filled through the SetNode methods. Each placeholder
 * amount is a positive zero in EUR.
 */
using System;

namespace EBanking.ScreenScraping.DDNetScrProxy
{
    public sealed class DDNetProxyTemplates
    {
        /// <summary>
        /// The private constructor blocks instances; the class only groups constants.
        /// </summary>
        private DDNetProxyTemplates()
        {
        }

        /// <summary>
        /// Bare RESPONSE element whose TYPE attribute is left empty for the caller to set.
        /// </summary>
        public const string sRESPONSE_GENERIC = "<RESPONSE TYPE=''/>";

        /// <summary>
        /// Balance response with one BALANCE holding an amount and a date, both placeholders until
        /// overwritten.
        /// </summary>
        public const string sRESPONSE_BALANCE_DATA =
        "<RESPONSE TYPE='BALANCE'>" +
        "<BALANCE>" +
        "<VALUE CURRENCY='EUR' PREFIX='+'>0.00</VALUE>" +
        "<DATE YEAR='1970' MONTH='01' DAY='01'/>" +
        "</BALANCE>" +
        "</RESPONSE>";

        /// <summary>
        /// Turnover response with opening and closing balances and an empty TRANSACTIONS container;
        /// sTURNOVER_DATA_ITEM has the matching TRANSACTION shape for its children.
        /// </summary>
        public const string sRESPONSE_TURNOVER_DATA =
        "<RESPONSE TYPE='TRANSACTION_LIST'>" +
        "<OPENING_BALANCE>" +
        "<VALUE CURRENCY='EUR' PREFIX='+'>0.00</VALUE>" +
        "<DATE YEAR='1970' MONTH='01' DAY='01'/>" +
        "</OPENING_BALANCE>" +
        "<CLOSING_BALANCE>" +
        "<VALUE CURRENCY='EUR' PREFIX='+'>0.00</VALUE>" +
        "<DATE YEAR='1970' MONTH='01' DAY='01'/>" +
        "</CLOSING_BALANCE>" +
        "<TRANSACTIONS></TRANSACTIONS></RESPONSE>";

        /// <summary>
        /// One TRANSACTION with peer account and name, a numeric TXCODE readable by GetNodeInt32,
        /// entry and validity dates, a signed amount and an empty PURPOSE to which
        /// CreatePurposeTextElement can append TEXT children.
        /// </summary>
        public const string sTURNOVER_DATA_ITEM =
        "<TRANSACTION>" +
        "<PEER>" +
        "<ACCOUNT>" +
          "<ACCOUNTID/>" +
        "<FI/>" +
          "<IBAN/>" +
          "<BIC/>" +
        "</ACCOUNT>" +
        "<NAME/>" +
      "</PEER>" +
      "<TXCODE>0</TXCODE>" +
      "<TYPE/>" +
      "<ENTRY_DATE>" +
        "<DATE YEAR='1970' MONTH='01' DAY='01'/>" +
      "</ENTRY_DATE>" +
      "<VALIDITY_DATE>" +
        "<DATE YEAR='1970' MONTH='01' DAY='01'/>" +
      "</VALIDITY_DATE>" +
      "<AMOUNT>" +
        "<VALUE CURRENCY='EUR' PREFIX='+'>0.00</VALUE>" +
      "</AMOUNT>" +
      "<PURPOSE/>" +
      "</TRANSACTION>";

        /// <summary>
        /// Standing-order response whose STANDING_ORDERS element starts empty, matching the
        /// STANDING_ORDER shape of sSTANDINGORDER_DATA_ITEM.
        /// </summary>
        public const string sRESPONSE_STANDINGORDER_DATA =
        "<RESPONSE TYPE='STANDING_ORDERS'>" +
        "<STANDING_ORDERS>" +
        "</STANDING_ORDERS>" +
        "</RESPONSE>";

        /// <summary>
        /// One STANDING_ORDER with STATE preset to new, sender and receiver blocks of the same
        /// layout, and execution dates. LAST_EXECUTION has empty DATE attributes, so GetNodeDate
        /// returns the caller's default for it until SetNodeDate fills them; PERIODE keeps its two
        /// attributes empty for the caller.
        /// </summary>
        public const string sSTANDINGORDER_DATA_ITEM =
                "<STANDING_ORDER>" +
                "<TRANSACTION_ID/>" +
                "<SO_BANK_ID/>" +
                "<STATE>new</STATE>" +
                "<AMOUNT>" + "<VALUE CURRENCY='EUR' PREFIX='+'>0.00</VALUE>" + "</AMOUNT>" +
                "<PURPOSE/>" +
                "<PROGRAM/>" +
                "<STATE_OF_EXECUTION/>" +
                "<STATE_OF_EXECUTION_DESC/>" +
                "<DATE_CREATION>" +
                "<DATE YEAR='1970' MONTH='01' DAY='01'/>" +
                "</DATE_CREATION>" +
                "<TRANSACTION_KEY/>" +
                "<TRANSACTION_KEY_SUPPLEMENT/>" +
                "<DESTINATION/>" +
                "<SENDING_ID/>" +
                "<DBSTATE/>" +
                "<SENDER>" +
                    "<ADDRESS><NAME/></ADDRESS>" +
                    "<ACCOUNT>" +
                        "<ACCOUNTHOLDER/>" +
                        "<FK_ID/>" +
                        "<ACCOUNTID CURRENCY='EUR'/>" +
                        "<FI NAME=''/>" +
                        "<IBAN/>" +
                        "<BIC/>" +
                    "</ACCOUNT>" +
                "</SENDER>" +
                "<RECEIVER>" +
                    "<ADDRESS><NAME/></ADDRESS>" +
                    "<ACCOUNT>" +
                        "<ACCOUNTHOLDER/>" +
                        "<FK_ID/>" +
                        "<ACCOUNTID CURRENCY='EUR'/>" +
                        "<FI NAME=''/>" +
                        "<IBAN/>" +
                        "<BIC/>" +
                    "</ACCOUNT>" +
                "</RECEIVER>" +
                "<FIRST_EXECUTION>" + "<DATE YEAR='1970' MONTH='01' DAY='01'/>" + "</FIRST_EXECUTION>" +
                "<LAST_EXECUTION>" + "<DATE DAY='' MONTH='' YEAR=''/>" + "</LAST_EXECUTION>" +
                "<PERIODE DISPOSITION='' POINTOFTIME=''/>" +
                "</STANDING_ORDER>";

        //XML-template for the element EVTPARAM_CHALLENGE_RESPONSE_DATA
        public const string sEVTPARAM_CHALLENGE_RESPONSE_DATA =
            "<ChallengeResponseData>" +
            "<IsTanInputRequired/>" +
            "<AdditionalData/>" +
            "<Challenge/>" +
            "<ChallengeTimestamp/>" +
            "<DialogHeader/>" +
            "<DialogTitle/>" +
            "<OpticalTanParameterData>" +
            "<BDE1/>" +
            "<BDE2/>" +
            "<BDE3/>" +
            "<StartCode/>" +
            "<Version/>" +
            "</OpticalTanParameterData>" +
            "<OrderHash/>" +
            "<OrderReference/>" +
            "<PhotoTan>" +
            "<MimeType/>" +
            "<PhotoData/>" +
            "</PhotoTan>" +
            "<SegmentVersion/>" +
            "<TanDescription/>" +
            "<TANListNumber/>" +
            "</ChallengeResponseData>";


        //XML-template for the element EVTPARAM_TWOSTEP_PROCEDURE_DATA
        public const string sEVTPARAM_TWOSTEP_PROCEDURE_DATA =
            "<TwoStepProcedureData>" +
            "<ChallengeLength/>" +
            "<ChallengeName/>" +
            "<ChallengeStructured/>" +
            "<DelayedTANAllowed/>" +
            "<ID/>" +
            "<MultipleTANAllowed/>" +
            "<Name/>" +
            "<NumberOfActiveTanLists/>" +
            "<NumberOfTANMedias/>" +
            "<SecurityFunction/>" +
            "<TANFormat/>" +
            "<TANLength/>" +
            "<TanProcess/>" +
            "<ZkaTanVerfahren/>" +
            "<ZkaTanVerfahrenVersion/>" +
            "</TwoStepProcedureData>";
    }
}
