/*
 * Resolves merge tags to values and sends merged emails to a record's payer contact. TryMergeField
 * answers invoice fee and invoice number tags straight from a merge record and passes every other
 * tag to TryGetMergeFieldValue. MergeTemplateText fills a fixed set of curly-brace tokens and then
 * runs the Act text merge over the result. Both send methods build the plain body through
 * MergeTemplateText and hand it, with subject, sheet arrays and attachments, to
 * MailComposer.SendContactMail. One of them also exports HTML from the open Word document, while
 * the other takes ready-made HTML and embedded images.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Windows.Forms;

using Word = Microsoft.Office.Interop.Word;
using AngleSharp;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using AngleSharp.Html.Parser;
using AngleSharp.Xhtml;
using AngleSharp.Css;
using AngleSharp.Text;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.Opportunities;
using Act.Framework.Groups;
using Act.Framework.Activities;

using Path = System.IO.Path;


namespace IxviVex
{
    /// <summary>
    /// Handles merging data and other stuff to &amp; from the Word2010 app.
    /// </summary>
    public partial class Merge2Word
    {
        #region private methods

        #region word integration



        /// <summary>
        /// Returns true with outStr set when the tag resolves; blank or unhandled tags fall through
        /// to the general lookup, whose result decides the return value.
        /// </summary>
        private bool TryMergeField(string bookMarkFieldName, Contact c, FenlaVia_MergeRecord m, decimal fee, out string outStr, int r, string LINKTYPE)
        {
            outStr = null;

            try
            {
                if (!String.IsNullOrWhiteSpace(bookMarkFieldName))
                {

                    try
                    {

                        bookMarkFieldName = RemoveAngleBracketed(bookMarkFieldName);


                        // A tag such as "paypac:fee" gives type "paypac" and tag "fee"; only the
                        // first two colon-separated parts are read.
                        string[] mergeArray = bookMarkFieldName.Split(':');
                        if (mergeArray.Length > 0)
                        {

                            string typeStr = "";
                            string tagStr = "";
                            
                            string tmpStr = "";

                            if (mergeArray.Length > 1)
                            {
                                typeStr = mergeArray[0];
                                tagStr = mergeArray[1];                               
                            }
                            else
                            {
                                // A tag with no colon, such as "{{Fee}}", is treated as type
                                // "paypacmerge", so bare fee and invoice number tags still resolve
                                // here.
                                typeStr = "paypacmerge";
                                tagStr = mergeArray[0];
                            }


                            typeStr = typeStr.Replace("{{", "").Replace("}}", "");


                            tmpStr = tagStr;


                            tmpStr = tmpStr.Replace("{{", "").Replace("}}", "");


                            // The type match is case-sensitive, while the tag match below is
                            // lowercased, so "{{FEE}}" works but "PayPac:fee" falls through to the
                            // general lookup.
                            switch (typeStr)
                            {
                                case "paypac":
                                case "paypacfee":
                                case "paypacmerge":                           
                                                              

                                    switch (tmpStr.ToLower())
                                    {
                                        case "fee":

                                            outStr = FormatAmount(m.invoiceTotal);

                                            return true;

                                        case "invoicenumber":

                                            outStr = m.invoiceNumber;
                                            return true;

                                        default:
                                            break;
                                    }

                                    break;
                                default:
                                    break;
                            }

                        }

                    }
                    catch (Exception ex)
                    {
                        // Any failure while parsing the tag merges it as an empty string and still
                        // reports success.
                        outStr = "";
                        return true;
                    }
                }



                // Receives the tag after angle-bracketed text was stripped, with the payer as the
                // only record passed to the lookup.
                return TryGetMergeFieldValue(bookMarkFieldName, c, null, m.Payer, null, null, null, fee, out outStr, r, LINKTYPE);
            }
            finally
            {
                // Runs on every exit path, including the general lookup, and removes tab
                // characters from any non-empty result.
                if (!String.IsNullOrWhiteSpace(outStr))
                {
                    outStr = outStr.Replace("\u0009", "");
                }                
            }

            
        }

        
        /// <summary>
        /// Token replacement is case-sensitive and runs before the Act merge, so these fixed tokens
        /// take priority over same-named Act fields.
        /// </summary>
        private string MergeTemplateText(string mergeText, string onBehalfOf, FenlaVia_MergeRecord pp, string invoiceDate)
        {
            // EmailToName becomes the file name without folder or extension, so "C:\out\Jane
            // Doe.docx" gives "Jane Doe".
            string fileName = System.IO.Path.GetFileNameWithoutExtension(onBehalfOf);
            string mergedText = mergeText.Replace("{{EmailToName}}", fileName);
            // The date is written as the full month name, the day without a leading zero, a comma
            // and the four-digit year.
            mergedText = mergedText.Replace("{{DateToday}}", DateTime.Now.ToString("MMMM d, yyyy"));
            mergedText = mergedText.Replace("{{InvoiceDate}}", invoiceDate);
            mergedText = mergedText.Replace("{{InvoiceNumber}}", pp.invoiceNumber);

            ActClass_TextMerge ActMerge = new ActClass_TextMerge(actContext);

            // The Act merge fills the remaining curly-bracket fields from the payer contact and
            // the current user's record.
            string body = ActMerge.MergeText_CurlyBackets(mergedText, null, pp.Payer, null, null, null, actContext.Users.get_MyRecord(), '.');


            return body;
        }




        private void SendMergedEmailWithHtml(string strBody, string sendApp, List<String> ATTACHMENTS, FenlaVia_MergeRecord pp, ref WordClass word, string onBehalfOf, string emailToName, object[] shtV, object[] shtH, string subject, bool sendAsHTML, string subject2)
        {
            try
            {
                string errorStr = "";
                string fileHtmlBody = null;

                // HTML is taken from the Word document only when sendApp is given; otherwise the
                // mail goes out with no HTML body.
                if (!String.IsNullOrEmpty(sendApp))
                {
                    fileHtmlBody = GetHtml(word.doc, onBehalfOf, emailToName, false, out errorStr);
                }

                string html = fileHtmlBody;

                ActClass_TextMerge ActMerge = new ActClass_TextMerge(actContext);
                string body;

                if (String.IsNullOrEmpty(strBody))
                {
                    body = "";
                }
                else
                {
                    // sendApp is passed as the EmailToName source, and subject2 is passed as the
                    // invoice date.
                    body = MergeTemplateText(strBody, sendApp, pp, subject2);
                }


                MailDispatch.MailComposer outlook = new MailDispatch.MailComposer(actContext);
                // ATTACHMENTS must not be null, since it is converted to an array here.
                outlook.SendContactMail(emailFrom, null, pp.Payer, null, null, shtV, shtH, subject, body, html, null, sendAsHTML, ATTACHMENTS.ToArray(), null);
            }
            catch (Exception ex)
            {
                throw ex;

            }
        }

        /// <summary>
        /// Unlike the method above, this one never reads the Word document; the caller supplies the
        /// HTML body and the images to embed.
        /// </summary>
        private void SendMergedEmail(string strBody, string sendApp, string htmlBody, List<String> ATTACHMENTS, FenlaVia_MergeRecord pp, ref WordClass word, string onBehalfOf, string emailToName, object[] sheetV , object[] sheetH, string subject, bool sendAsHTML, List<ActClass_Outlook_EmbeddedItem> IMAGES, string subject2)
        {
            EmailSending.EmailDraftComposer email2 = new EmailSending.EmailDraftComposer(actContext);
            ActClass_TextMerge ActMerge = new ActClass_TextMerge(actContext);
            string body;


            if (String.IsNullOrEmpty(strBody))
            {
                body = "";
            }
            else
            {
                body = MergeTemplateText(strBody, sendApp, pp, subject2);
            }


            MailDispatch.MailComposer outlook = new MailDispatch.MailComposer(actContext);
            outlook.SendContactMail(emailFrom, null, pp.Payer, null, null, sheetV, sheetH, subject, body, htmlBody, IMAGES, sendAsHTML, ATTACHMENTS.ToArray(), null);


        }


        #endregion word integration
        #endregion private methods;
    }
}
