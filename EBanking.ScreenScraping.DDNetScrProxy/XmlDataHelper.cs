/*
 * Reads and writes typed values in XML located by XPath relative to a given node, and appends
 * status, purpose-text, TAN and template-built elements to a parent. Getters fall back to the
 * caller's default when the XPath matches nothing, while setters never create missing nodes, so
 * targets must already exist, for instance by first copying a template in with
 * CreateElementFromTemplate. Amounts keep their sign in a PREFIX attribute beside CURRENCY, dates
 * live in DAY, MONTH and YEAR attributes, and every number or date is converted with the invariant
 * culture so the text does not depend on the thread's locale.
 */
using System;
using System.IO;
using System.Xml;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;

namespace EBanking.ScreenScraping.DDNetScrProxy
{
    public sealed class XmlDataHelper
    {
        //========================================================================
        // Get text value of an XP expression
        //========================================================================
        public static string GetNodeText(XmlNode xmlNode, string sXPath, string sDefaultText)
        {
            Trace.Assert(xmlNode != null);

            // Only a missing match yields the default; a matching node with empty text returns an
            // empty string. InnerText joins the text of all descendants, and an attribute path
            // such as @TYPE yields the attribute's value.
            if (xmlNode.SelectSingleNode(sXPath) == null)
            {
                //No node defined
                return sDefaultText;
            }

            //Return text
            return xmlNode.SelectSingleNode(sXPath).InnerText;
        }


        //========================================================================
        // Get text value of an XP expression
        //========================================================================
        public static string GetNodeTextNoEmpty(XmlNode xmlNode, string sXPath, string sDefaultText)
        {
            Trace.Assert(xmlNode != null);

            if (xmlNode.SelectSingleNode(sXPath) == null)
            {
                return sDefaultText;
            }

            // Here an empty match also falls back, so both a missing node and an empty one such as
            // PURPOSE in the templates give sDefaultText.
            string sText = xmlNode.SelectSingleNode(sXPath).InnerText;

            //No empty string -> return the default
            if (string.IsNullOrEmpty(sText))
            {
                return sDefaultText;
            }

            return sText;
        }


        //========================================================================
        // Get amount value of an XP expression or a defaul value, if not present
        //========================================================================
        public static decimal GetNodeAmount(XmlNode xmlNode, string sXPath, decimal decDefaultAmount, ref string sCurrency)
        {
            Trace.Assert(xmlNode != null);

            decimal decAmount = Convert.ToDecimal(0);
            // The currency is reset to EUR before any check, so on every default path the caller
            // gets EUR whatever it passed in.
            sCurrency = "EUR";

            // The XPath should select the amount element itself, since CURRENCY and PREFIX are
            // read as its attributes.
            XmlNode node = xmlNode.SelectSingleNode(sXPath);
            if (node == null)
            {
                //No node defined
                return decDefaultAmount;
            }

            //Empty CURRENCY or PREFIX -> return default
            if (node.SelectSingleNode("@CURRENCY[. != '']") == null || node.SelectSingleNode("@PREFIX[. != '']") == null)
            {
                // Both attributes must be present and non-empty; otherwise the default comes back
                // unchanged, sign included.
                return decDefaultAmount;
            }

            // The text is parsed with the invariant culture, so '.' is the decimal point; empty or
            // non-numeric text throws FormatException instead of giving the default.
            decAmount = Convert.ToDecimal(node.InnerText, CultureInfo.InvariantCulture);

            sCurrency = node.SelectSingleNode("@CURRENCY").InnerText;

            const string sMinus = "-";
            // Only a PREFIX of exactly '-' negates; '+' or any other value keeps the parsed
            // number. Example: CURRENCY='USD' PREFIX='-' with text 12.50 returns -12.50 and sets
            // sCurrency to USD.
            if (node.SelectSingleNode("@PREFIX").InnerText == sMinus)
            {
                decAmount = -decAmount;
            }

            return decAmount;
        }


        //========================================================================
        // Get amount value of an XP expression or a defaul value, if not present
        //========================================================================
        public static decimal GetNodeAmount(XmlNode xmlNode, string sXPath, decimal decDefaultAmount, ref string sCurrency, ref char cSollHaben)
        {
            Trace.Assert(xmlNode != null);

            decimal decAmount = Convert.ToDecimal(0);
            sCurrency = "EUR";
            // Outputs start as EUR and 'C', the values left in place on both default paths.
            cSollHaben = 'C';

            XmlNode node = xmlNode.SelectSingleNode(sXPath);
            if (node == null)
            {
                //No node defined
                return Math.Abs(decDefaultAmount);
            }

            //Empty CURRENCY or PREFIX -> return default
            if (node.SelectSingleNode("@CURRENCY[. != '']") == null || node.SelectSingleNode("@PREFIX[. != '']") == null)
            {
                // Both default paths return the default's magnitude, e.g. -5 gives 5 with
                // cSollHaben 'C'.
                return Math.Abs(decDefaultAmount);
            }

            decAmount = Convert.ToDecimal(node.InnerText, CultureInfo.InvariantCulture);

            sCurrency = node.SelectSingleNode("@CURRENCY").InnerText;

            const string sMinus = "-";
            // The parsed number is returned without negation; the sign goes into cSollHaben only.
            // Example: PREFIX='-' and text 12.50 give 12.50 with 'D'; PREFIX='+' gives 12.50 with
            // 'C'.
            cSollHaben = ((node.SelectSingleNode("@PREFIX").InnerText == sMinus) ? 'D' : 'C');

            return decAmount;
        }


        //========================================================================
        // Get date value of an XP expression or a defaul value, if not present
        //========================================================================
        public static DateTime GetNodeDate(XmlNode xmlNode, string sXPath, DateTime dtDefaultDate)
        {
            Trace.Assert(xmlNode != null);

            DateTime dtDate = new DateTime();

            // The XPath must select the DATE element itself, whose DAY, MONTH and YEAR attributes
            // are read.
            XmlNode node = xmlNode.SelectSingleNode(sXPath);
            if (node == null)
            {
                //No node defined
                return dtDefaultDate;
            }
            else if (node.SelectSingleNode("@DAY[. != '']") != null && node.SelectSingleNode("@MONTH[. != '']") != null && node.SelectSingleNode("@YEAR[. != '']") != null)
            {
                // Reached only when all three attributes are non-empty; one empty attribute, as in
                // the LAST_EXECUTION placeholder of the standing-order template, sends control to
                // the default branch instead.
                const string sDay = "@DAY";
                const string sMonth = "@MONTH";
                const string sYear = "@YEAR";
                // Attributes are parsed as integers of any digit width, so MONTH='01' and
                // MONTH='1' both give January; non-numeric text throws FormatException and an
                // impossible combination such as MONTH='13' throws ArgumentOutOfRangeException
                // from the DateTime constructor.
                dtDate = new DateTime(Convert.ToInt32(node.SelectSingleNode(sYear).InnerText, CultureInfo.InvariantCulture),
                                      Convert.ToInt32(node.SelectSingleNode(sMonth).InnerText, CultureInfo.InvariantCulture),
                                      Convert.ToInt32(node.SelectSingleNode(sDay).InnerText, CultureInfo.InvariantCulture)
                                      );
            }
            else
            {
                dtDate = dtDefaultDate;
            }

            return dtDate;
        }


        //========================================================================
        // Get Int32 value of an XP expression or a default value, if not present
        //========================================================================
        public static int GetNodeInt32(XmlNode xmlNode, string sXPath, int iDefaultValue)
        {
            Trace.Assert(xmlNode != null);

            XmlNode node = xmlNode.SelectSingleNode(sXPath);

            if (node == null)
            {
                return iDefaultValue;
            }

            // A match with empty or non-numeric text throws FormatException rather than returning
            // iDefaultValue; only a missing match gives the default.
            return Convert.ToInt32(node.InnerText, CultureInfo.InvariantCulture);
        }


        //========================================================================
        // Set text value of an XP expression
        //========================================================================
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool SetNodeText(XmlNode xmlNode, string sXPath, string sText)
        {
            // The return value is marshalled as a one-byte boolean for unmanaged callers; true
            // means the first match's InnerText was replaced, which also removes any child
            // elements of that node.
            Trace.Assert(xmlNode != null);

            if (xmlNode.SelectSingleNode(sXPath) == null)
            {
                //No node defined
                return false;
            }

            xmlNode.SelectSingleNode(sXPath).InnerText = sText;
            return true;
        }


        //========================================================================
        // Set amount value of an XP expression
        //========================================================================
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool SetNodeAmount(XmlNode xmlNode, string sXPath, decimal decAmount, string sCurrency)
        {
            // The text always holds the magnitude and the sign moves into PREFIX. Example: -12.50
            // in USD writes 12.50 with CURRENCY='USD' and PREFIX='-'; zero writes PREFIX='+'.
            decimal decAbsAmount = Math.Abs(decAmount);
            Trace.Assert(xmlNode != null);

            // The match must be an element, because attributes are set on it; an attribute or text
            // match casts to null and returns false like a missing node.
            XmlElement node = xmlNode.SelectSingleNode(sXPath) as XmlElement;
            if (node == null)
            {
                //No node defined
                return false;
            }

            node.InnerText = System.Convert.ToString(decAbsAmount, CultureInfo.InvariantCulture);
            node.SetAttribute("CURRENCY", sCurrency);

            if (decAmount < Convert.ToDecimal(0))
            {
                node.SetAttribute("PREFIX", "-");
            }
            else
            {
                node.SetAttribute("PREFIX", "+");
            }

            return true;
        }

        //========================================================================
        // Set amount value of an XP expression
        //========================================================================
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool SetNodeAmount(XmlNode xmlNode, string sXPath, decimal decAbsAmount, string sCurrency, [MarshalAs(UnmanagedType.U2)] char cSollHaben)
        {
            Trace.Assert(xmlNode != null);

            XmlElement node = xmlNode.SelectSingleNode(sXPath) as XmlElement;
            if (node == null)
            {
                //No node defined
                return false;
            }

            // The amount is written as given, without Math.Abs, so the caller passes the
            // magnitude.
            node.InnerText = System.Convert.ToString(decAbsAmount, CultureInfo.InvariantCulture);
            node.SetAttribute("CURRENCY", sCurrency);

            // Only 'D' writes PREFIX '-'; 'C' and any other character write '+'.
            node.SetAttribute("PREFIX", ((cSollHaben == 'D') ? "-" : "+"));

            return true;
        }


        //========================================================================
        // Set date value of an XP expression
        //========================================================================
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool SetNodeDate(XmlNode xmlNode, string sXPath, DateTime dtDate)
        {
            Trace.Assert(xmlNode != null);

            // As with GetNodeDate, the XPath selects the DATE element; only its three attributes
            // are written and its content is left alone.
            XmlElement node = xmlNode.SelectSingleNode(sXPath) as XmlElement;

            if (node == null)
            {
                //No node defined
                return false;
            }

            // The dd and MM formats pad to two digits and yyyy gives four, matching the template
            // form; e.g. day 5 of month 3 is written as DAY='05' MONTH='03'.
            const string sDate = "dd";
            const string sDay = "DAY";
            node.SetAttribute(sDay, dtDate.ToString(sDate, CultureInfo.InvariantCulture));

            const string sMonth = "MM";
            const string sxMonth = "MONTH";
            node.SetAttribute(sxMonth, dtDate.ToString(sMonth, CultureInfo.InvariantCulture));

            const string sYear = "yyyy";
            const string sxYear = "YEAR";
            node.SetAttribute(sxYear, dtDate.ToString(sYear, CultureInfo.InvariantCulture));

            return true;
        }


        //========================================================================
        // Set Int32 value of an XP expression
        //========================================================================
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool SetNodeInt32(XmlNode xmlNode, string sXPath, int iValue)
        {
            Trace.Assert(xmlNode != null);

            XmlNode node = xmlNode.SelectSingleNode(sXPath);

            if (node == null)
            {
                //No node defined
                return false;
            }

            // The integer is written in invariant form, e.g. -7 as '-7', which GetNodeInt32 parses
            // back to the same value.
            node.InnerText = System.Convert.ToString(iValue, CultureInfo.InvariantCulture);
            return true;
        }


        //========================================================================
        // Set value of an XP expression
        //========================================================================
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool SetNodeValue(XmlNode xmlNode, string sXPath, byte[] aValue)
        {
            Trace.Assert(xmlNode != null);

            bool bResult = false;
            string b64String;

            // A null array returns true without checking that the XPath matches anything, so true
            // here does not prove the node exists.
            if (null == aValue)
            {
                return true;
            }
            // Bytes are stored as Base64 text, replacing the node's content.
            b64String = Convert.ToBase64String(aValue);
            if (xmlNode.SelectSingleNode(sXPath) != null)
            {
                xmlNode.SelectSingleNode(sXPath).InnerText = b64String;
                bResult = true;
            }
            return bResult;
        }

        //========================================================================
        // Set value of an XP expression
        //========================================================================
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool SetNodeValue(XmlNode xmlNode, string sXPath, [MarshalAs(UnmanagedType.U1)] bool bValue)
        {
            Trace.Assert(xmlNode != null);

            bool bResult = false;
            // Convert.ToString gives the capitalised forms True and False.
            string strBool = Convert.ToString(bValue, CultureInfo.InvariantCulture);

            if (xmlNode.SelectSingleNode(sXPath) != null)
            {
                xmlNode.SelectSingleNode(sXPath).InnerText = strBool;
                bResult = true;
            }
            return bResult;
        }

        //========================================================================
        // Format and indent XmlStr
        //========================================================================
        public static string FormatIndentXml(XmlDocument xmlDoc)
        {
            Trace.Assert(xmlDoc != null);

            string strResult = "";

            // Serialises the whole document through an XmlTextWriter with indented formatting into
            // an in-memory StringWriter; the document itself is not changed.
            using (StringWriter sw = new StringWriter(new System.Text.StringBuilder(), CultureInfo.InvariantCulture))
            {
                XmlTextWriter xmlTW = new XmlTextWriter(sw);

                xmlTW.Formatting = Formatting.Indented;
                xmlDoc.Save(xmlTW);
                strResult = sw.ToString();
            }

            return strResult;
        }


        //========================================================================
        // Create STATUS element
        //========================================================================
        public static void CreateStatusElement(XmlElement xmlElemParent, int lCode, string sSeverity, string sDescription)
        {
            Trace.Assert(xmlElemParent != null);

            const string sFunction = "FUNCTION";
            // Every new element comes from the parent's OwnerDocument because AppendChild rejects
            // nodes created by another document.
            XmlElement elemFunction = xmlElemParent.OwnerDocument.CreateElement(sFunction);

            const string sStatusCode = "STATUSCODE";
            XmlElement elemCode = xmlElemParent.OwnerDocument.CreateElement(sStatusCode);
            elemCode.InnerText = lCode.ToString(CultureInfo.InvariantCulture);
            elemFunction.AppendChild(elemCode);

            const string sSeverityElem = "SEVERITY";
            XmlElement elemSeverity = xmlElemParent.OwnerDocument.CreateElement(sSeverityElem);
            elemSeverity.InnerText = sSeverity;
            elemFunction.AppendChild(elemSeverity);

            const string sDescriptionElem = "DESCRIPTION";
            XmlElement elemDescription = xmlElemParent.OwnerDocument.CreateElement(sDescriptionElem);
            elemDescription.InnerText = sDescription;
            elemFunction.AppendChild(elemDescription);

            // The result is a FUNCTION element with STATUSCODE, SEVERITY and DESCRIPTION children
            // in that order, appended after the parent's existing children; repeated calls add
            // further FUNCTION siblings.
            xmlElemParent.AppendChild(elemFunction);
        }


        //========================================================================
        // Create STATUS/ERROR element
        //========================================================================
        public static void CreateStatusElementError(XmlElement xmlElemParent, string sDescription)
        {
            // Fixed code and severity for the error case, passed unchanged to CreateStatusElement.
            const int lCode = 9000;
            const string sSeverity = "ERROR";

            CreateStatusElement(xmlElemParent, lCode, sSeverity, sDescription);
        }


        //========================================================================
        // Create STATUS/SUCCESS element
        //========================================================================
        public static void CreateStatusElementSuccess(XmlElement xmlElemParent, string sDescription)
        {
            // Fixed code and severity for the success case; otherwise identical to
            // CreateStatusElementError.
            const int lCode = 20;
            const string sSeverity = "SUCCESS";

            CreateStatusElement(xmlElemParent, lCode, sSeverity, sDescription);
        }


        //========================================================================
        // Create PURPOSE element
        //========================================================================
        public static void CreatePurposeTextElement(XmlElement xmlElementParent, string sText, int splitAfterCharacterCount)
        {
            Trace.Assert(xmlElementParent != null);

            // Null or empty text adds nothing; otherwise the text is cut into consecutive chunks,
            // each becoming one TEXT child.
            if (String.IsNullOrEmpty(sText))
            {
                return;
            }

            int len = sText.Length;
            // splitAfterCharacterCount must be above zero for pos to advance. Example: 10
            // characters with a size of 4 give chunks starting at 0, 4 and 8; at 8, 8 + 4 exceeds
            // 10, so the last chunk is shortened to 2, producing TEXT elements of 4, 4 and 2
            // characters.
            for (int pos = 0; pos < len; pos += splitAfterCharacterCount)
            {
                if (pos + splitAfterCharacterCount > len)
                {
                    splitAfterCharacterCount = len - pos;
                }
                CreatePurposeTextElement(xmlElementParent, sText.Substring(pos, splitAfterCharacterCount));
            }
        }


        //========================================================================
        // Create PURPOSE/TEXT element
        //========================================================================
        public static void CreatePurposeTextElement(XmlElement xmlElementParent, string sText)
        {
            Trace.Assert(xmlElementParent != null);

            // Null or empty text adds no element, so callers may pass optional text unchecked.
            if (String.IsNullOrEmpty(sText))
            {
                return;
            }

            const string sTextElem = "TEXT";
            XmlElement elemText = xmlElementParent.OwnerDocument.CreateElement(sTextElem);

            elemText.InnerText = sText;

            xmlElementParent.AppendChild(elemText);
        }

        //========================================================================
        // Create TAN_USED element
        //========================================================================
        public static void CreateTanUsedElement(XmlElement xmlElementParent, [MarshalAs(UnmanagedType.U1)] bool bTanUsed)
        {
            Trace.Assert(xmlElementParent != null);

            const string sTanUsed = "TAN_USED";
            string strTanUsed;
            const bool bUsedYes = true;

            XmlElement elemTanUsed = xmlElementParent.OwnerDocument.CreateElement(sTanUsed);
            // The flag is written in lower case as yes or no inside a new TAN_USED child.
            if (bTanUsed == bUsedYes)
            {
                strTanUsed = "yes";
            }
            else
            {
                strTanUsed = "no";
            }

            elemTanUsed.InnerText = strTanUsed;

            xmlElementParent.AppendChild(elemTanUsed);
        }


        //========================================================================
        // Create blank element
        //========================================================================
        public static XmlElement CreateElement(XmlElement xmlElementParent, string sElementName)
        {
            Trace.Assert(xmlElementParent != null);

            // The new element is appended last and returned empty so the caller can fill or extend
            // it.
            XmlElement newElement = xmlElementParent.OwnerDocument.CreateElement(sElementName);
            xmlElementParent.AppendChild(newElement);

            return newElement;
        }


        //========================================================================
        // Create element from template text
        //========================================================================
        public static XmlElement CreateElementFromTemplate(XmlElement xmlElemParent, string sXmlTemplate)
        {
            Trace.Assert(xmlElemParent != null);

            // The template is parsed in its own XmlDocument, so malformed text throws XmlException
            // before the target document is touched.
            XmlDocument xdNewElemTemplate = new XmlDocument();
            xdNewElemTemplate.LoadXml(sXmlTemplate);

            // ImportNode with deep=true copies the whole subtree into the parent's document, which
            // AppendChild requires; the returned element is that copy, so SetNode calls on it
            // change the target document and never the template.
            XmlElement deNewElement = (XmlElement)xmlElemParent.OwnerDocument.ImportNode(xdNewElemTemplate.DocumentElement, true);

            xmlElemParent.AppendChild(deNewElement);

            return deNewElement;
        }
    }
}
