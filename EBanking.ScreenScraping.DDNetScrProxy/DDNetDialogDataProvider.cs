/*
 * Supplies TANs to the banking library's dialogs by asking the host through TanQuery first, and
 * falls back to the library's own dialog when the host returns nothing. QueryTAN turns the
 * contact, the challenge-response data and the two-step procedure into XML strings and passes them
 * to TanQuery. It then either stores the host's TAN on the contact or calls the base dialog, and
 * finally reports through IsTanUsed. The two private SaveToXml overloads fill fixed XML templates
 * node by node, and a null argument yields the empty template instead of null.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Xml;

using DDBAC.Net;
using DDBAC.Net.UI;

namespace EBanking.ScreenScraping.DDNetScrProxy
{
    public sealed class DDNetDialogDataProvider : BACDialogDataProvider
    {
        /// <summary>
        /// If several handlers subscribe, only the string returned by the last one reaches
        /// QueryTAN.
        /// </summary>
        public event QueryForTanEvent TanQuery;
        /// <summary>
        /// Raised once for each QueryTAN call whose contact is not null.
        /// </summary>
        public event IsTanUsedEvent IsTanUsed;

        public DDNetDialogDataProvider()
        {
        }

        protected string raise_TanQuery(string sBacContact, string sBacChallengeResponseData, string sBacTwoStepProcedureData, string sBacSegment)
        {
            // Copying the event to a local means a handler that unsubscribes after the null check
            // cannot cause a null reference on the call.
            QueryForTanEvent handler = TanQuery;
            if (handler != null)
            {
                return handler(sBacContact, sBacChallengeResponseData, sBacTwoStepProcedureData, sBacSegment);
            }
            // Null when nobody subscribes, which makes QueryTAN fall back to the base dialog.
            return null;
        }

        protected void raise_IsTanUsed(bool bIsUsed)
        {
            IsTanUsedEvent handler = IsTanUsed;
            if (handler != null)
            {
                handler(bIsUsed);
            }
        }

        /// <summary>
        /// When aContact is null the method returns OK without asking anyone and without raising
        /// either event. Example: if the host answers "123456", the contact's TAN entry becomes
        /// "123456" and the result stays OK; if the host answers null or an empty string, the base
        /// dialog's result is returned.
        /// </summary>
        public sealed override BACDialogResults QueryTAN(IntPtr hWnd, BACContact aContact, BACChallengeResponseData aChallengeResponse, BACTwoStepProcedure aConcreteTwoStepProcedure, BACSegment aOrderSegment)
        {
            BACDialogResults dlgResults = BACDialogResults.OK;

            if (aContact != null)
            {
                // --- query the frontend application for the TAN: -----------------
                string sBacContact = aContact.SaveToXml();
                // this.SaveToXml selects the private overloads below, which accept null arguments,
                // unlike the call on aContact.
                string sBacChallengeResponseData = this.SaveToXml(aChallengeResponse);
                string sBacTwoStepProcedureData = this.SaveToXml(aConcreteTwoStepProcedure);
                // The order segment is never serialized, so handlers always receive an empty
                // segment string.
                string sBacSegment = string.Empty;
                string sTanFromFrontend = raise_TanQuery(sBacContact, sBacChallengeResponseData, sBacTwoStepProcedureData, sBacSegment);
                // --- if not empty --> use it: ------------------------------------
                if (string.IsNullOrEmpty(sTanFromFrontend))
                {
                    // --- get TAN internally: --------------------
                    dlgResults = base.QueryTAN(hWnd, aContact, aChallengeResponse, aConcreteTwoStepProcedure, aOrderSegment);
                }
                else
                {
                    // --- pass the TAN retrieved to the server: --
                    aContact["TAN"] = sTanFromFrontend;
                }
                // --- notify front-end whether TAN was used ... -------------------
                if (aConcreteTwoStepProcedure != null && aChallengeResponse != null)
                {
                    // When both the procedure and the challenge are present, true is reported
                    // whatever the dialog result.
                    raise_IsTanUsed(true);
                }
                else
                {
                    // Otherwise true is reported only for an OK result; a TAN from the host leaves
                    // the result at OK, so that case also reports true.
                    bool bIsNotUsed = (dlgResults == BACDialogResults.OK);
                    raise_IsTanUsed(bIsNotUsed);
                }
            }

            return dlgResults;
        }

        /// <summary>
        /// Serializes the two-step procedure settings for the host.
        /// </summary>
        private string SaveToXml(BACTwoStepProcedure aConcreteTwoStepProcedure)
        {
            XmlDocument aXmlDocument = new XmlDocument();
            // The template fixes the element names and their order; for a null procedure it is
            // returned with every element empty.
            aXmlDocument.LoadXml("<TwoStepProcedureData><ChallengeLength/><ChallengeName/><ChallengeStructured/><DelayedTANAllowed/><ID/><MultipleTANAllowed/><Name/><NumberOfActiveTanLists/><NumberOfTANMedias/><SecurityFunction/><TANFormat/><TANLength/><TanProcess/><ZkaTanVerfahren/><ZkaTanVerfahrenVersion/></TwoStepProcedureData>");

            if (aConcreteTwoStepProcedure == null)
            {
                return aXmlDocument.InnerXml;
            }

            XmlElement docElem = aXmlDocument.DocumentElement;

            string sNodeName;

            sNodeName = "ChallengeLength";
            // Each helper writes the property into the child element named by sNodeName, with the
            // Int32, Text or Value variant chosen per property.
            XmlDataHelper.SetNodeInt32(docElem, sNodeName, aConcreteTwoStepProcedure.ChallengeLength);

            sNodeName = "ChallengeName";
            XmlDataHelper.SetNodeText(docElem, sNodeName, aConcreteTwoStepProcedure.ChallengeName);

            sNodeName = "ChallengeStructured";
            XmlDataHelper.SetNodeValue(docElem, sNodeName, aConcreteTwoStepProcedure.ChallengeStructured);

            sNodeName = "DelayedTANAllowed";
            XmlDataHelper.SetNodeValue(docElem, sNodeName, aConcreteTwoStepProcedure.DelayedTANAllowed);

            sNodeName = "ID";
            XmlDataHelper.SetNodeText(docElem, sNodeName, aConcreteTwoStepProcedure.ID);

            sNodeName = "MultipleTANAllowed";
            XmlDataHelper.SetNodeValue(docElem, sNodeName, aConcreteTwoStepProcedure.MultipleTANAllowed);

            sNodeName = "Name";
            XmlDataHelper.SetNodeText(docElem, sNodeName, aConcreteTwoStepProcedure.Name);

            sNodeName = "NumberOfActiveTanLists";
            XmlDataHelper.SetNodeInt32(docElem, sNodeName, aConcreteTwoStepProcedure.NumberOfActiveTanLists);

            sNodeName = "NumberOfTANMedias";
            XmlDataHelper.SetNodeInt32(docElem, sNodeName, aConcreteTwoStepProcedure.NumberOfTANMedias);

            sNodeName = "SecurityFunction";
            XmlDataHelper.SetNodeInt32(docElem, sNodeName, aConcreteTwoStepProcedure.SecurityFunction);

            sNodeName = "TANFormat";
            XmlDataHelper.SetNodeInt32(docElem, sNodeName, aConcreteTwoStepProcedure.TANFormat);

            sNodeName = "TANLength";
            XmlDataHelper.SetNodeInt32(docElem, sNodeName, aConcreteTwoStepProcedure.TANLength);

            sNodeName = "TanProcess";
            XmlDataHelper.SetNodeInt32(docElem, sNodeName, aConcreteTwoStepProcedure.TanProcess);

            sNodeName = "ZkaTanVerfahren";
            XmlDataHelper.SetNodeText(docElem, sNodeName, aConcreteTwoStepProcedure.ZkaTanVerfahren);

            sNodeName = "ZkaTanVerfahrenVersion";
            XmlDataHelper.SetNodeText(docElem, sNodeName, aConcreteTwoStepProcedure.ZkaTanVerfahrenVersion);

            return aXmlDocument.InnerXml;
        }

        /// <summary>
        /// Serializes the challenge data for the host, including any image and the nested optical
        /// and photo groups.
        /// </summary>
        private string SaveToXml(BACChallengeResponseData aChallengeResponse)
        {
            XmlDocument aXmlDocument = new XmlDocument();
            // Both nested groups are already in the template, so their child elements exist even
            // when the matching property is null.
            aXmlDocument.LoadXml("<ChallengeResponseData><IsTanInputRequired/><AdditionalData/><Challenge/><ChallengeTimestamp/><DialogHeader/><DialogTitle/><OpticalTanParameterData><BDE1/><BDE2/><BDE3/><StartCode/><Version/></OpticalTanParameterData><OrderHash/><OrderReference/><PhotoTan><MimeType/><PhotoData/></PhotoTan><SegmentVersion/><TanDescription/><TANListNumber/></ChallengeResponseData>");

            if (aChallengeResponse == null)
            {
                return aXmlDocument.InnerXml;
            }

            XmlElement docElem = aXmlDocument.DocumentElement;

            string sNodeName;

            // AdditionalData is written only when it is an Image, as BMP bytes; any other object
            // leaves that element as it is in the template.
            if (aChallengeResponse.AdditionalData != null && aChallengeResponse.AdditionalData is Image)
            {
                MemoryStream packageStream = null;
                try
                {
                    packageStream = new MemoryStream();
                    Image aImage = (Image)aChallengeResponse.AdditionalData;
                    // Saving as BMP gives the host one image format whatever the image's source
                    // encoding.
                    aImage.Save(packageStream, ImageFormat.Bmp);
                    byte[] aBuffer = packageStream.ToArray();

                    sNodeName = "AdditionalData";
                    XmlDataHelper.SetNodeValue(docElem, sNodeName, aBuffer);
                }
                finally
                {
                    // The stream is disposed even if saving or copying the image throws.
                    if (packageStream != null)
                        packageStream.Dispose();
                }
            }

            sNodeName = "IsTanInputRequired";
            XmlDataHelper.SetNodeValue(docElem, sNodeName, aChallengeResponse.IsTanInputRequired);

            sNodeName = "Challenge";
            XmlDataHelper.SetNodeText(docElem, sNodeName, aChallengeResponse.Challenge);

            DateTime aChallengeTimestamp = aChallengeResponse.ChallengeTimestamp;
            XmlDataHelper.SetNodeDate(docElem, "ChallengeTimestamp", aChallengeTimestamp);

            sNodeName = "DialogHeader";
            XmlDataHelper.SetNodeText(docElem, sNodeName, aChallengeResponse.DialogHeader);

            sNodeName = "DialogTitle";
            XmlDataHelper.SetNodeText(docElem, sNodeName, aChallengeResponse.DialogTitle);

            // Nested values are reached through a slash path below the root element; when this
            // group is null its children stay empty and the document keeps the same shape.
            if (aChallengeResponse.OpticalTanParameterData != null)
            {
                sNodeName = "OpticalTanParameterData/BDE1";
                XmlDataHelper.SetNodeText(docElem, sNodeName, aChallengeResponse.OpticalTanParameterData.BDE1);

                sNodeName = "OpticalTanParameterData/BDE2";
                XmlDataHelper.SetNodeText(docElem, sNodeName, aChallengeResponse.OpticalTanParameterData.BDE2);

                sNodeName = "OpticalTanParameterData/BDE3";
                XmlDataHelper.SetNodeText(docElem, sNodeName, aChallengeResponse.OpticalTanParameterData.BDE3);

                sNodeName = "OpticalTanParameterData/StartCode";
                XmlDataHelper.SetNodeText(docElem, sNodeName, aChallengeResponse.OpticalTanParameterData.StartCode);

                sNodeName = "OpticalTanParameterData/Version";
                XmlDataHelper.SetNodeInt32(docElem, sNodeName, aChallengeResponse.OpticalTanParameterData.Version);
            }

            sNodeName = "OrderHash";
            XmlDataHelper.SetNodeValue(docElem, sNodeName, aChallengeResponse.OrderHash);

            sNodeName = "OrderReference";
            XmlDataHelper.SetNodeText(docElem, sNodeName, aChallengeResponse.OrderReference);

            // Same pattern as the optical data: a null PhotoTan leaves MimeType and PhotoData
            // empty.
            if (aChallengeResponse.PhotoTan != null)
            {
                sNodeName = "PhotoTan/MimeType";
                XmlDataHelper.SetNodeText(docElem, sNodeName, aChallengeResponse.PhotoTan.MimeType);

                sNodeName = "PhotoTan/PhotoData";
                XmlDataHelper.SetNodeValue(docElem, sNodeName, aChallengeResponse.PhotoTan.PhotoData);
            }

            sNodeName = "SegmentVersion";
            XmlDataHelper.SetNodeInt32(docElem, sNodeName, aChallengeResponse.SegmentVersion);

            sNodeName = "TanDescription";
            XmlDataHelper.SetNodeText(docElem, sNodeName, aChallengeResponse.TanDescription);

            sNodeName = "TANListNumber";
            XmlDataHelper.SetNodeText(docElem, sNodeName, aChallengeResponse.TANListNumber);

            return aXmlDocument.InnerXml;
        }
    }
}
