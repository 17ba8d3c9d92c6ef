/*
 * Fills a Word template with data from Act framework records (my record, contact, company, group,
 * opportunity with its products, and custom sub-entities), all through Word interop and all from
 * the single method doMerge. The template is opened or reopened on a WordClass, the opportunity's
 * products are collected once, and the document is then worked through in a fixed order: floating
 * and inline picture placeholders, legacy form fields, content controls, linked OLE objects,
 * tables, and finally merge fields in primary headers, footers and the main body. Table setup
 * deletes the tag fields it reads, and because it runs before the body field pass, those tags are
 * not merged again as ordinary fields. Each stage has its own catch that reports in a message box,
 * so a failure in one stage does not stop the stages after it. State shared with the rest of
 * Merge2Word includes actContext, currentTemplate, currentEntity and the product descriptor fields
 * that are looked up again for every table.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

using Word = Microsoft.Office.Interop.Word;
using Microsoft.Office.Interop.Word;

using Act.Framework.Contacts;
using Act.Framework.Companies;
using Act.Framework.CustomEntities;
using Act.Framework.MutableEntities;
using Act.Framework.Opportunities;
using Act.Framework.Groups;
using Act.Shared.Collections;

namespace IxviVex
{
    public partial class Merge2Word
    {

        /// <summary>
        /// Runs one complete merge into the template at templatefilename and returns true once it
        /// reaches the end; most stage failures are shown in message boxes instead of being thrown.
        /// wc is passed by ref: when the caller passes null, a new WordClass is created here and
        /// handed back, and otherwise the caller's instance reopens the template, so one Word
        /// instance can serve several merges. displayhiddenproducts only reaches CollectProducts,
        /// and version_number only reaches ResolveMergeFieldValue. NoInlining stops the JIT from
        /// inlining this method, so it always keeps its own stack frame.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool doMerge(string templatefilename, Contact cmyrecord, Contact ccontact, Company ccompany, Group cgroup, Opportunity copportunity, CustomSubEntity customEntity, bool displayhiddenproducts, ref WordClass wc, int version_number)
        {
            // Reading the template field from the opportunity is best effort: an exception leaves
            // currentTemplate as it was, and the merge goes on.
            try
            {
                // Without an opportunity, currentTemplate is not touched at this point.
                if (copportunity != null)
                    currentTemplate = actContext.Opportunities.getField_String(copportunity, StringDecoder.Strings.Decode(81968), null);
            }
            catch
            {
            }

            // The progress form is shown and refreshed before any Word work, so it is painted
            // before the long interop calls begin. Later stages raise progressbar.Maximum by the
            // number of steps they add, so the bar keeps moving as tables and fields are found.
            ProgressForm pf = new ProgressForm("Merging...", "", 3);
            pf.Show();
            pf.Refresh();

            // First progress step, taken before the template is opened.
            pf.stepprogresbar("Opening Form...");

            // A null wc means no Word instance exists yet. The new WordClass opens the template,
            // and because wc is a ref parameter, the caller receives it. A non-null wc reuses the
            // caller's instance and only reopens the template file.
            if (wc == null)
            {
                WriteLog("merge template file passed is null");
                // The three false arguments are passed through to WordClass unchanged; their
                // effect is decided inside WordClass.
                wc = new WordClass(templatefilename, false, false, false);
                WriteLog("merge template file passed is new opportunity");
            }
            else
            {
                WriteLog("merge template file passed is not null");
                // Reopening keeps the existing Word application object, which later stages reach
                // through wc.wordApp for selections.
                wc.Open(templatefilename, false, false, false);
                WriteLog("merge template file passed is re-open template");
            }

            //15/01/2013 Get product dt and calc totals
            decimal totalcost = 0;
            List<OpportunityProduct> oppProdListUnGrp;
            List<OpportunityProduct> oppProdListGrp;
            Dictionary<string, List<OpportunityProduct>> oppProducts;
            // CollectProducts returns four results from one call: the total cost used by header,
            // footer and body fields; the ungrouped and grouped product lists used by product
            // tables; and a dictionary from group name to products, which decides how many copies
            // a grouped table gets. The table stage checks the two lists for null before it counts
            // them.
            CollectProducts(copportunity, displayhiddenproducts, out totalcost, out oppProdListUnGrp, out oppProdListGrp, out oppProducts);

            // Header, footer and body fields see only this first ungrouped product. With no
            // products they receive null.
            OpportunityProduct opportunityProduct = (oppProdListUnGrp != null && oppProdListUnGrp.Count > 0) ? oppProdListUnGrp[0] : null;

            // Both checks only write to the log, and execution continues either way.
            if (wc == null)
            {
                WriteLog("WC word class is null");
            }
            if (wc.doc == null)
            {
                WriteLog("WC word class Document is null");
            }
            // Floating shapes are matched by their exact alternative text, and only while the
            // CustomFunctionatlity feature flag is on. Each shape has its own try, so a shape that
            // fails is left as it was and the loop moves on to the next one.
            if (wc.doc.Shapes.Count > 0)
            {
                foreach (Microsoft.Office.Interop.Word.Shape shape in wc.doc.Shapes)
                {
                    try
                    {
                        // Shapes without alternative text are never changed by this pass.
                        if (!string.IsNullOrWhiteSpace(shape.AlternativeText))
                        {
                            // The "SpecSheet" marker applies only to picture shapes. Any other
                            // shape type that carries this text is left alone.
                            if ((CustomFunctionatlity.TorraRio_Enabled) && (shape.AlternativeText == "SpecSheet"))
                            {
                                if (shape.Type == Microsoft.Office.Core.MsoShapeType.msoPicture)
                                {
                                    try
                                    {
                                        // The product key is not read straight from the
                                        // opportunity. The value of its PNAME field is looked up
                                        // in the "Case Study" pick list, and the matching
                                        // description is taken as the SKU. An empty or whitespace
                                        // description leaves the placeholder in place.
                                        string productSKU = actContext.PickLists.findDescription(actContext.PickLists.getPickList("Case Study", false), actContext.Opportunities.getField_String(copportunity, "PNAME", null));
                                        if (!string.IsNullOrWhiteSpace(productSKU))
                                        {
                                            // CustomFunctionatlity maps the SKU to a file path
                                            // through its spec sheet lookup. The replacement
                                            // happens only when the path is non-empty and the file
                                            // exists on disk.
                                            string specsheetFile = CustomFunctionatlity.TorraRio_GetSpecSheetFile(productSKU);
                                            if ((!string.IsNullOrEmpty(specsheetFile)) && (System.IO.File.Exists(specsheetFile)))
                                            {
                                                // The anchor is read before the shape is deleted,
                                                // because the shape cannot supply it once it is
                                                // gone. The new picture is attached to that same
                                                // anchor range, so it lands in the same paragraph as
                                                // the placeholder.
                                                object range = shape.Anchor;
                                                // Type.Missing fills every optional interop
                                                // argument, so Word uses its defaults for those
                                                // parameters.
                                                object missing = Type.Missing;

                                                // We are first going to remove the orignial shape from the same range
                                                shape.Select(ref missing);
                                                // The placeholder is removed through the
                                                // application's selection, which is why Select is
                                                // called on the shape just before.
                                                wc.wordApp.Selection.Delete(ref missing, ref missing);

                                                // We are going to insert the specsheet in the same parent range
                                                Word.Shape newShape = wc.doc.Shapes.AddPicture(specsheetFile, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref range);

                                                // We are now going to adjust the horizontal and vertical options
                                                newShape.RelativeHorizontalSize = Word.WdRelativeHorizontalSize.wdRelativeHorizontalSizePage;
                                                newShape.RelativeVerticalSize = Word.WdRelativeVerticalSize.wdRelativeVerticalSizePage;
                                                // With both sizes relative to the page, 100 for
                                                // height and width and 0 for relative top and left,
                                                // the picture spans the whole page from its top-left
                                                // corner. Square wrapping, set last, lets any text
                                                // on that page flow around it.
                                                newShape.HeightRelative = 100.0f;
                                                newShape.WidthRelative = 100.0f;
                                                newShape.RelativeHorizontalPosition = Word.WdRelativeHorizontalPosition.wdRelativeHorizontalPositionPage;
                                                newShape.RelativeVerticalPosition = Word.WdRelativeVerticalPosition.wdRelativeVerticalPositionPage;
                                                newShape.TopRelative = 0.0f;
                                                newShape.LeftRelative = 0.0f;
                                                newShape.ScaleWidth(1.0f, Microsoft.Office.Core.MsoTriState.msoCTrue, Microsoft.Office.Core.MsoScaleFrom.msoScaleFromTopLeft);
                                                newShape.ScaleHeight(1.0f, Microsoft.Office.Core.MsoTriState.msoCTrue, Microsoft.Office.Core.MsoScaleFrom.msoScaleFromTopLeft);
                                                newShape.WrapFormat.Type = Word.WdWrapType.wdWrapSquare;
                                            }
                                            else
                                            {
                                                // In this branch the placeholder picture stays in
                                                // the document unchanged.
                                                if (System.IO.File.Exists(specsheetFile))
                                                {
                                                    System.Windows.Forms.MessageBox.Show("Was unable to locate specsheet" + specsheetFile, "Specsheet Locating", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }
                            else if ((CustomFunctionatlity.TorraRio_Enabled) && (shape.AlternativeText == StringDecoder.Strings.Decode(82598)))
                            {
                                // Same replacement as the "SpecSheet" branch, but the marker text,
                                // pick list and opportunity field all come from StringDecoder. For
                                // any one shape, only the first branch whose marker matches runs.
                                if (shape.Type == Microsoft.Office.Core.MsoShapeType.msoPicture)
                                {
                                    try
                                    {
                                        // Same route to the SKU: the opportunity field value is
                                        // looked up in a pick list, and its description is used.
                                        string productSKU = actContext.PickLists.findDescription(actContext.PickLists.getPickList(StringDecoder.Strings.Decode(82676), false), actContext.Opportunities.getField_String(copportunity, StringDecoder.Strings.Decode(82702), null));
                                        if (!string.IsNullOrWhiteSpace(productSKU))
                                        {
                                            // The SKU goes through the spec sheet lookup on
                                            // CustomFunctionatlity, exactly as in the first marker
                                            // branch.
                                            string specsheetFile = CustomFunctionatlity.TorraRio_GetSpecSheetFile(productSKU);
                                            if ((!string.IsNullOrEmpty(specsheetFile)) && (System.IO.File.Exists(specsheetFile)))
                                            {
                                                // The anchor is kept before deletion, as above, so
                                                // the new picture stays in the placeholder's
                                                // paragraph.
                                                object range = shape.Anchor;
                                                object missing = Type.Missing;

                                                shape.Select(ref missing);
                                                wc.wordApp.Selection.Delete(ref missing, ref missing);

                                                // We are going to insert the specsheet in the same parent range
                                                Word.Shape newShape = wc.doc.Shapes.AddPicture(specsheetFile, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref range);

                                                // We are now going to adjust the horizontal and vertical options
                                                newShape.RelativeHorizontalSize = Word.WdRelativeHorizontalSize.wdRelativeHorizontalSizePage;
                                                newShape.RelativeVerticalSize = Word.WdRelativeVerticalSize.wdRelativeVerticalSizePage;
                                                newShape.HeightRelative = 100.0f;
                                                newShape.WidthRelative = 100.0f;
                                                newShape.RelativeHorizontalPosition = Word.WdRelativeHorizontalPosition.wdRelativeHorizontalPositionPage;
                                                newShape.RelativeVerticalPosition = Word.WdRelativeVerticalPosition.wdRelativeVerticalPositionPage;
                                                newShape.TopRelative = 0.0f;
                                                newShape.LeftRelative = 0.0f;
                                                newShape.ScaleWidth(1.0f, Microsoft.Office.Core.MsoTriState.msoCTrue, Microsoft.Office.Core.MsoScaleFrom.msoScaleFromTopLeft);
                                                newShape.ScaleHeight(1.0f, Microsoft.Office.Core.MsoTriState.msoCTrue, Microsoft.Office.Core.MsoScaleFrom.msoScaleFromTopLeft);
                                                newShape.WrapFormat.Type = Word.WdWrapType.wdWrapSquare;
                                            }
                                            else
                                            {
                                                if (System.IO.File.Exists(specsheetFile))
                                                {
                                                    System.Windows.Forms.MessageBox.Show(StringDecoder.Strings.Decode(82730) + specsheetFile, StringDecoder.Strings.Decode(82792), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }
                            else if ((CustomFunctionatlity.TorraRio_Enabled) && (shape.AlternativeText == "CaseStudy"))
                            {
                                // The "CaseStudy" marker takes its SKU from the WP2_CS_PRODUCT_178
                                // opportunity field through the same "Case Study" pick list. It
                                // then resolves the file through the case study lookup on
                                // CustomFunctionatlity instead of the spec sheet lookup; placement
                                // and sizing match the other two branches.
                                if (shape.Type == Microsoft.Office.Core.MsoShapeType.msoPicture)
                                {
                                    try
                                    {
                                        string productSKU = actContext.PickLists.findDescription(actContext.PickLists.getPickList("Case Study", false), actContext.Opportunities.getField_String(copportunity, "WP2_CS_PRODUCT_178", null));
                                        if (!string.IsNullOrWhiteSpace(productSKU))
                                        {
                                            // The variable is named for spec sheets, but here it
                                            // holds the case study file path returned for the SKU.
                                            string specsheetFile = CustomFunctionatlity.TorraRio_GetCaseStudyFile(productSKU);
                                            if ((!string.IsNullOrEmpty(specsheetFile)) && (System.IO.File.Exists(specsheetFile)))
                                            {
                                                object range = shape.Anchor;
                                                // Type.Missing again fills the optional arguments of
                                                // Select, Delete and AddPicture.
                                                object missing = Type.Missing;

                                                // We are first going to remove the orignial shape from the same range
                                                shape.Select(ref missing);
                                                wc.wordApp.Selection.Delete(ref missing, ref missing);

                                                // We are going to insert the specsheet in the same parent range
                                                Word.Shape newShape = wc.doc.Shapes.AddPicture(specsheetFile, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref range);

                                                // We are now going to adjust the horizontal and vertical options
                                                newShape.RelativeHorizontalSize = Word.WdRelativeHorizontalSize.wdRelativeHorizontalSizePage;
                                                newShape.RelativeVerticalSize = Word.WdRelativeVerticalSize.wdRelativeVerticalSizePage;
                                                newShape.HeightRelative = 100.0f;
                                                newShape.WidthRelative = 100.0f;
                                                newShape.RelativeHorizontalPosition = Word.WdRelativeHorizontalPosition.wdRelativeHorizontalPositionPage;
                                                newShape.RelativeVerticalPosition = Word.WdRelativeVerticalPosition.wdRelativeVerticalPositionPage;
                                                newShape.TopRelative = 0.0f;
                                                newShape.LeftRelative = 0.0f;
                                                newShape.ScaleWidth(1.0f, Microsoft.Office.Core.MsoTriState.msoCTrue, Microsoft.Office.Core.MsoScaleFrom.msoScaleFromTopLeft);
                                                newShape.ScaleHeight(1.0f, Microsoft.Office.Core.MsoTriState.msoCTrue, Microsoft.Office.Core.MsoScaleFrom.msoScaleFromTopLeft);
                                                newShape.WrapFormat.Type = Word.WdWrapType.wdWrapSquare;
                                            }
                                            else
                                            {
                                                if (System.IO.File.Exists(specsheetFile))
                                                {
                                                    System.Windows.Forms.MessageBox.Show("Was unable to locate case sudy file" + specsheetFile, "Case Study File Locating", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }

            //16/10/2018 Populate pictures. You have to do the following via shapes!
            try
            {
                // Inline pictures are the second kind of placeholder. Their alternative text names
                // a source (a field code, a staff contact, a spec sheet or a case study), and the
                // picture is replaced either inline at the same size or by a floating full-page
                // picture. One catch covers the whole pass and reports in a message box any
                // failure that happens outside the per-shape retry.
                if (wc.doc.InlineShapes.Count > 0)
                {
                    foreach (Word.InlineShape shape in wc.doc.InlineShapes)
                    {
                        // Per-shape state: Height and Width keep the placeholder's size for the
                        // replacement, newinlineshape records whether an inline replacement was
                        // made, and attempts counts failed passes.
                        float Height = 0.0f;
                        float Width = 0.0f;
                        Word.InlineShape newinlineshape = null;
                        int attempts = 0;
                        // Each pass of this loop tries the whole replacement for one shape. A
                        // success, or a shape that needs no work, reaches the break below. An
                        // exception adds one to attempts; after the first two failures the loop
                        // waits one second and tries again, and after the third it gives up on
                        // this shape. Trace: fail (attempts 1, sleep), fail (2, sleep), fail (3,
                        // break), so a shape costs at most three tries and two seconds of waiting.
                        while (true)
                        {
                            try
                            {
                                // Only pictures that carry alternative text are candidates.
                                // Anything else falls straight through to the break.
                                if (shape.Type == Word.WdInlineShapeType.wdInlineShapePicture)
                                {
                                    if (!string.IsNullOrEmpty(shape.AlternativeText))
                                    {
                                        // addImage stays true unless a floating picture replaces
                                        // the placeholder. Below, it decides whether the
                                        // placeholder is deleted.
                                        bool addImage = true;
                                        // The alternative text must contain the marker string from
                                        // StringDecoder, must not start with the other
                                        // StringDecoder prefix, and must not contain "NOIGNORE".
                                        // Otherwise the picture is left untouched.
                                        if ((!shape.AlternativeText.StartsWith(StringDecoder.Strings.Decode(83026))) && ((shape.AlternativeText.Contains(StringDecoder.Strings.Decode(83036))) && (!shape.AlternativeText.Contains("NOIGNORE"))))
                                        {
                                            // The instruction text begins after the first ']'.
                                            // Without one, index 9 is used, so the text is taken
                                            // from position 10; an alternative text shorter than
                                            // that makes Substring throw, and the retry catch
                                            // handles it. Example: "[X]a:B c" has ']' at 2, giving
                                            // "a:B c", first token "a:B" and code "B".
                                            int startIndex = shape.AlternativeText.IndexOf(']');
                                            if (startIndex == -1)
                                            {
                                                startIndex = 9;
                                            }
                                            string piclistdata = shape.AlternativeText.Substring(startIndex + 1);
                                            // Only the first space-separated token is read; any
                                            // later tokens are ignored.
                                            string[] alttexts = piclistdata.Split(' ');

                                            if (alttexts.Length > 0)
                                            {
                                                // The token is split at ':', and the part after the
                                                // first colon is the source code.
                                                string[] alttextdata = alttexts[0].Split(':');
                                                string pickList_code = "";
                                                // A token without ':' gives no code. Nothing is
                                                // looked up, and the cleanup after this block
                                                // deletes the placeholder.
                                                if (alttextdata.Length > 1)
                                                {
                                                    pickList_code = alttextdata[1];
                                                    object fieldImage = null;
                                                    string imageFile = null;
                                                    // The placeholder's size is captured before any
                                                    // deletion, so an inline replacement can take the
                                                    // same height and width.
                                                    Height = shape.Height;
                                                    Width = shape.Width;
                                                    bool floatingImage = false;

                                                    // The code picks the source. Four StringDecoder
                                                    // prefixes, checked only while the
                                                    // CustomFunctionatlity flag is on, select in turn a
                                                    // staff profile picture, two spec sheet variants and
                                                    // a case study file. Any other code is treated as a
                                                    // field descriptor whose value is an image. Only the
                                                    // spec sheet and case study sources set
                                                    // floatingImage.
                                                    if ((CustomFunctionatlity.TorraRio_Enabled) && (pickList_code.StartsWith(StringDecoder.Strings.Decode(83048))))
                                                    {
                                                        // GetStaffContact resolves the staff contact from
                                                        // the opportunity and the code. When there is none
                                                        // and the picture's parent is a table, that whole
                                                        // table is deleted. imageFile stays null in that
                                                        // case, so the cleanup below also tries to delete
                                                        // the picture, inside its own try.
                                                        Contact staffContact = CustomFunctionatlity.GetStaffContact(actContext, copportunity, pickList_code);
                                                        if (staffContact != null)
                                                        {
                                                            // The profile picture path comes from the staff
                                                            // contact's full name, together with the template
                                                            // file name returned for a StringDecoder string.
                                                            imageFile = CustomFunctionatlity.TorraRio_GetUserProfileFile(actContext.getTemplateFileName(StringDecoder.Strings.Decode(83062)), staffContact.FullName);
                                                        }
                                                        else if (shape.Parent is Word.Table)
                                                        {
                                                            ((Word.Table)shape.Parent).Delete();
                                                        }
                                                    }
                                                    else if ((CustomFunctionatlity.TorraRio_Enabled) && (pickList_code.StartsWith(StringDecoder.Strings.Decode(83096))))
                                                    {
                                                        // The SKU follows the pick-list-description route
                                                        // used in the floating-shape pass, with the pick
                                                        // list and opportunity field taken from
                                                        // StringDecoder.
                                                        string productSKU = actContext.PickLists.findDescription(actContext.PickLists.getPickList(StringDecoder.Strings.Decode(83120), false), actContext.Opportunities.getField_String(copportunity, StringDecoder.Strings.Decode(83146), null));
                                                        if (!string.IsNullOrWhiteSpace(productSKU))
                                                        {
                                                            // Spec sheets found this way become floating
                                                            // pictures instead of inline ones.
                                                            imageFile = CustomFunctionatlity.TorraRio_GetSpecSheetFile(productSKU);
                                                            floatingImage = true;
                                                        }
                                                    }
                                                    else if ((CustomFunctionatlity.TorraRio_Enabled) && (pickList_code.StartsWith(StringDecoder.Strings.Decode(83174))))
                                                    {
                                                        // Second spec sheet variant: same lookup and same
                                                        // floating placement, with its own pick list and
                                                        // field.
                                                        string productSKU = actContext.PickLists.findDescription(actContext.PickLists.getPickList(StringDecoder.Strings.Decode(83198), false), actContext.Opportunities.getField_String(copportunity, StringDecoder.Strings.Decode(83224), null));
                                                        if (!string.IsNullOrWhiteSpace(productSKU))
                                                        {
                                                            imageFile = CustomFunctionatlity.TorraRio_GetSpecSheetFile(productSKU);
                                                            floatingImage = true;
                                                        }
                                                    }
                                                    else if ((CustomFunctionatlity.TorraRio_Enabled) && (pickList_code.StartsWith(StringDecoder.Strings.Decode(83252))))
                                                    {
                                                        // Case study variant: it differs only in resolving
                                                        // the SKU through the case study lookup.
                                                        string productSKU = actContext.PickLists.findDescription(actContext.PickLists.getPickList(StringDecoder.Strings.Decode(83274), false), actContext.Opportunities.getField_String(copportunity, StringDecoder.Strings.Decode(83302), null));
                                                        if (!string.IsNullOrWhiteSpace(productSKU))
                                                        {
                                                            imageFile = CustomFunctionatlity.TorraRio_GetCaseStudyFile(productSKU);
                                                            floatingImage = true;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Generic source: the code names a mutable-entity
                                                        // field, and ResolveFieldImage reads its value for
                                                        // the given records. Only a System.Drawing.Image is
                                                        // used; any other value leaves imageFile null, so
                                                        // the placeholder is removed.
                                                        MutableEntityFieldDescriptor imageField = actContext.MutableEntities.getFieldDescriptor(pickList_code);
                                                        fieldImage = ResolveFieldImage(imageField, cmyrecord, ccontact, ccompany, cgroup, copportunity, null);
                                                        if ((fieldImage != null) && (fieldImage is System.Drawing.Image))
                                                        {
                                                            // The image is written as a PNG to a temporary file
                                                            // whose name includes a new GUID, so each image gets
                                                            // its own file. That file then feeds AddPicture like
                                                            // any other source.
                                                            imageFile = actContext.getTempFileName(string.Format(StringDecoder.Strings.Decode(83326), Guid.NewGuid().ToString(StringDecoder.Strings.Decode(83344))));
                                                            ((System.Drawing.Image)fieldImage).Save(imageFile, System.Drawing.Imaging.ImageFormat.Png);
                                                        }
                                                    }

                                                    // A replacement needs a non-empty path to a file
                                                    // that exists. Otherwise the cleanup below removes
                                                    // the placeholder.
                                                    if ((!string.IsNullOrEmpty(imageFile)) && (System.IO.File.Exists(imageFile)))
                                                    {
                                                        Word.Range imageRange = shape.Range;
                                                        // Inline replacement: the placeholder is deleted
                                                        // first, and the new picture is inserted into its
                                                        // old range, embedded in the document rather than
                                                        // linked.
                                                        if (!floatingImage)
                                                        {
                                                            shape.Delete();
                                                            object linkToFile = false;
                                                            object saveWithDocument = true;
                                                            object pictureRange = imageRange;
                                                            // linkToFile false and saveWithDocument true keep
                                                            // the picture's data inside the merged document,
                                                            // independent of the temporary or template file.
                                                            newinlineshape = wc.doc.InlineShapes.AddPicture(imageFile, ref linkToFile, ref saveWithDocument, ref pictureRange);
                                                            // The placeholder's width and height are applied
                                                            // with the aspect ratio locked.
                                                            newinlineshape.LockAspectRatio = Microsoft.Office.Core.MsoTriState.msoTrue;
                                                            newinlineshape.Width = Width;
                                                            newinlineshape.Height = Height;
                                                        }
                                                        else
                                                        {
                                                            // Floating replacement: the placeholder's range is
                                                            // selected, and the selection's range becomes the
                                                            // anchor for the new picture.
                                                            imageRange.Select();
                                                            object anchor = wc.wordApp.Selection.Range;
                                                            object missing = Type.Missing;
                                                            // The picture is anchored to the placeholder's
                                                            // paragraph and then sized to the whole page, as in
                                                            // the floating-shape pass, but with the aspect ratio
                                                            // unlocked so the height and width can be set
                                                            // separately.
                                                            Word.Shape newShape = wc.doc.Shapes.AddPicture(imageFile, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref anchor);
                                                            newShape.WrapFormat.Type = Word.WdWrapType.wdWrapSquare;
                                                            newShape.LockAspectRatio = Microsoft.Office.Core.MsoTriState.msoFalse;
                                                            newShape.RelativeHorizontalSize = Word.WdRelativeHorizontalSize.wdRelativeHorizontalSizePage;
                                                            newShape.RelativeVerticalSize = Word.WdRelativeVerticalSize.wdRelativeVerticalSizePage;
                                                            newShape.HeightRelative = 100.0f;
                                                            newShape.WidthRelative = 100.0f;
                                                            newShape.RelativeHorizontalPosition = Word.WdRelativeHorizontalPosition.wdRelativeHorizontalPositionPage;
                                                            newShape.RelativeVerticalPosition = Word.WdRelativeVerticalPosition.wdRelativeVerticalPositionPage;
                                                            newShape.TopRelative = 0.0f;
                                                            newShape.LeftRelative = 0.0f;
                                                            newShape.ScaleWidth(1.0f, Microsoft.Office.Core.MsoTriState.msoTrue, Microsoft.Office.Core.MsoScaleFrom.msoScaleFromTopLeft);
                                                            newShape.ScaleHeight(1.0f, Microsoft.Office.Core.MsoTriState.msoTrue, Microsoft.Office.Core.MsoScaleFrom.msoScaleFromTopLeft);
                                                            // Clearing addImage keeps the inline placeholder in
                                                            // the document, because the cleanup below then skips
                                                            // it.
                                                            addImage = false;
                                                        }
                                                    }
                                                    else if (System.IO.File.Exists(imageFile))
                                                    {
                                                        System.Windows.Forms.MessageBox.Show(StringDecoder.Strings.Decode(83350) + imageFile, StringDecoder.Strings.Decode(83390), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                                                    }
                                                }

                                                // Cleanup: a placeholder that matched the marker but
                                                // got no inline replacement and no floating picture
                                                // is deleted, so a missing code, an unresolved
                                                // record or an absent file leaves no stale picture.
                                                // When the inline replacement succeeded,
                                                // newinlineshape is set and the placeholder was
                                                // already deleted above.
                                                if ((newinlineshape == null) & addImage)
                                                {
                                                    try
                                                    {
                                                        shape.Delete();
                                                    }
                                                    catch
                                                    {
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // Reached after a pass without exceptions, including shapes that
                                // needed no work; it ends the retry loop.
                                break;
                            }
                            catch (System.Exception)
                            {
                                attempts++;
                                if (attempts < 3)
                                {
                                    // The one-second pause before retrying gives Word time between
                                    // attempts on the same shape.
                                    System.Threading.Thread.Sleep(1000);
                                    continue;
                                }
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception that escapes the per-shape loop ends the inline picture pass, and
                // the remaining placeholders are not processed.
                MessageBox.Show(ex.Message, "Error.", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }


            // The form field count is read once. When it is zero the loop is skipped, but the
            // content-control pass below still runs.
            int totformfields = wc.doc.FormFields.Count;
            {
                StringBuilder sMyFormFields = new StringBuilder();
                StringBuilder sMyBookmarks = new StringBuilder();

                try
                {
                    if (totformfields > 0)
                    {
                        foreach (FormField myformfield in wc.doc.FormFields)
                        {
                            string bookmarks_listing = string.Empty;

                            // Bookmark names are joined with a trailing comma: bookmarks "Price"
                            // and "Qty" give "Price,Qty,", and that whole string is the key handed
                            // to TryResolveMergeField.
                            foreach (Bookmark myBookmark in myformfield.Range.Bookmarks)
                            {
                                bookmarks_listing = bookmarks_listing + myBookmark.Name + ",";
                            }

                            sMyFormFields.AppendLine(String.Format("FormField,Type: {0}, Name: {1}, bookmarks: {2}", myformfield.Type, myformfield.Name, bookmarks_listing));

                            bool formfield_merged = false;

                            //first compare any bookmarks, then the name
                            string field_codename = bookmarks_listing;
                            // The form field's own name becomes the key only when its range
                            // carries no bookmark. A blank key skips the field.
                            if (string.IsNullOrWhiteSpace(bookmarks_listing))
                                field_codename = myformfield.Name;

                            if (!string.IsNullOrWhiteSpace(field_codename))
                            {
                                object myvalue;
                                // TryResolveMergeField gets no product and 0 for its numeric
                                // argument. A false result or a null value leaves the form field
                                // as it was.
                                formfield_merged = TryResolveMergeField(field_codename, cmyrecord, ccontact, ccompany, cgroup, copportunity, null, 0, out myvalue);

                                if (formfield_merged)
                                {
                                    if (myvalue != null)
                                    {
                                        // Checkboxes take a bool value directly, or parse its text
                                        // with bool.TryParse. Text other than "true" or "false"
                                        // (case-insensitive) yields false, so the box ends up
                                        // unchecked. Text inputs receive the value's ToString, and
                                        // other form field types are not written.
                                        if (myformfield.Type == WdFieldType.wdFieldFormCheckBox)
                                        {
                                            bool bchecked = false;
                                            if (myvalue is System.Boolean)
                                                bchecked = (bool)myvalue;
                                            else
                                                bool.TryParse(myvalue.ToString(), out bchecked);
                                            // The checkbox state goes through SetFormFieldValue
                                            // instead of the range text.
                                            SetFormFieldValue(myformfield, bchecked);
                                        }
                                        else if (myformfield.Type == WdFieldType.wdFieldFormTextInput)
                                        {
                                            // Writing to the range replaces the field's current
                                            // text with the merged value.
                                            myformfield.Range.Text = myvalue.ToString();
                                        }

                                    }
                                }

                            }
                        }
                    }
                }
                catch (Exception exFormFields)
                {
                    MessageBox.Show(exFormFields.Message, "Form Fields Error.", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                // Content controls follow the same key rule as form fields, with Title as the
                // fallback when no bookmark covers the control. Their count is read once, and zero
                // skips the loop.
                int totcontrols = wc.doc.ContentControls.Count;
                try
                {
                    sMyFormFields = new System.Text.StringBuilder();
                    sMyBookmarks = new System.Text.StringBuilder();
                    if (totcontrols > 0)
                    {
                        foreach (ContentControl myfield in wc.doc.ContentControls)
                        {
                            string bookmarks_listing = string.Empty;

                            foreach (Bookmark myBookmark in myfield.Range.Bookmarks)
                            {
                                bookmarks_listing = bookmarks_listing + myBookmark.Name + ",";
                            }

                            sMyFormFields.AppendLine(String.Format("ContentControl,Type: {0},Title: {1},Tag: {2}, Bookmark(s): {3}", myfield.Type, myfield.Title, myfield.Tag,bookmarks_listing));

                            bool formfield_merged = false;

                            //first compare any bookmarks, then the name
                            string field_codename = bookmarks_listing;
                            // For example, a control covered by no bookmark and titled "Address"
                            // is resolved under the key "Address".
                            if (string.IsNullOrWhiteSpace(bookmarks_listing))
                                field_codename = myfield.Title;

                            if (!string.IsNullOrWhiteSpace(field_codename))
                            {
                                object myvalue;
                                // Resolution uses the same arguments as for form fields: no
                                // product and 0.
                                formfield_merged = TryResolveMergeField(field_codename, cmyrecord, ccontact, ccompany, cgroup, copportunity, null, 0,out myvalue);

                                if (formfield_merged)
                                {
                                    if (myvalue != null)
                                    {
                                        // Checkbox controls get Checked set from the value, parsed
                                        // as for form fields. Combo boxes and every other control
                                        // type have their range text replaced by the value's
                                        // ToString.
                                        if (myfield.Type == WdContentControlType.wdContentControlCheckBox)
                                        {
                                            bool bchecked = false;
                                            if (myvalue is System.Boolean)
                                                bchecked = (bool)myvalue;
                                            else
                                                bool.TryParse(myvalue.ToString(), out bchecked);
                                            myfield.Checked = bchecked;
                                        }
                                        else if (myfield.Type == WdContentControlType.wdContentControlComboBox)
                                        {
                                            myfield.Range.Text = myvalue.ToString();
                                        }
                                        else
                                        {
                                            myfield.Range.Text = myvalue.ToString();
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
                catch (Exception exContentControls)
                {
                    MessageBox.Show(exContentControls.Message, "Content Controls Error.", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

            }

            // Linked OLE objects get their source from a merge field
            object linkValue = null;
            // Only inline shapes with an OLEFormat whose ClassType equals a StringDecoder string
            // are processed. The value read from the embedded object through late-bound calls is
            // treated as a merge field name. One catch covers the whole loop, so the first object
            // that fails stops the ones after it.
            try
            {
                foreach (Word.InlineShape oleShape in wc.doc.InlineShapes)
                {
                    if (oleShape.OLEFormat != null)
                    {
                        Word.OLEFormat oleFormat = oleShape.OLEFormat;
                        if (oleFormat.ClassType == StringDecoder.Strings.Decode(83724))
                        {
                            dynamic oleValue = oleShape.OLEFormat.Object.Object().InvokeMember("IsOlePresentationPicture", BindingFlags.GetProperty, null, oleShape.OLEFormat.Object, null);
                            if ((bool)typeof(string).InvokeMember("OlePresentationPictureMetafile", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Static, null, null, new object[] { oleValue }))
                            {
                                oleValue = oleShape.OLEFormat.Object.Object().InvokeMember("SourceFullName", BindingFlags.GetProperty, null, oleShape.OLEFormat.Object, null);
                            }

                            // When TryResolveMergeField finds that name and returns a non-null
                            // value, the value is written back through a late-bound set of
                            // LinkFormat. A name that does not resolve leaves the object as it is.
                            if (TryResolveMergeField(oleValue, cmyrecord, ccontact, ccompany, cgroup, copportunity, null, 0, out linkValue))
                            {
                                if (linkValue != null)
                                {
                                    oleShape.OLEFormat.Object.Object().InvokeMember("LinkFormat", BindingFlags.SetProperty, null, oleShape.OLEFormat.Object, new object[] { linkValue });
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exOle)
            {
                // The message box reports the first OLE failure, and the merge then moves on to
                // the tables.
                MessageBox.Show(exOle.Message, StringDecoder.Strings.Decode(84012), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            //loop through each table row to identify the begin/end tags and find corresponding opportunity products. Needs to:
            //1. Populate table formfield fields
            //2. Repeated the description of the product in the first column of the table between the begin/end product field tag pair
            //3. Displayed discounted price - UnitPrice

            CustomEntityList<CustomSubEntity> reportEntities = null;
            // currentRow, currentColumn and currentStep feed the table error message, so a failure
            // can be located. currentRow is also the next row to write while a table is filled.
            int currentRow = 2;
            int currentColumn = 1;
            string currentStep = "";

            //Process each table to check for mergefields and tables
            try
            {
                // Table stage: each table is checked for a tag row of merge fields, then expanded
                // into product rows, grouped product copies, pick list rows, a sub-entity report
                // or sub-entity rows.
                if ((wc.doc.Tables != null) && (wc.doc.Tables.Count > 0))
                {
                    // The progress maximum grows by tables × (ungrouped count + grouped count),
                    // with a null list counted as 1. Example: 2 tables, 5 ungrouped and 3 grouped
                    // products add 2 × (5 + 3) = 16 steps.
                    pf.progressbar.Maximum = pf.progressbar.Maximum + wc.doc.Tables.Count * (((oppProdListUnGrp == null) ? 1 : oppProdListUnGrp.Count) + ((oppProdListGrp == null) ? 1 : oppProdListGrp.Count));

                    // The table collection is copied before any change, and the loop runs over
                    // this snapshot, because later steps insert rows and paste table copies.
                    // Copies made for product groups are therefore not visited again by this loop.
                    List<Word.Table> tables = new List<Word.Table>();
                    foreach (Word.Table documentTable in wc.doc.Tables)
                    {
                        tables.Add(documentTable);
                    }
                    int tableCount = tables.Count;

                    // tableIndex is 1-based for the progress text, so the list is read at
                    // tableIndex - 1.
                    for (int tableIndex = 1; tableIndex <= tableCount; tableIndex++)
                    {
                        bool groupedTable = false;
                        pf.stepprogresbar(StringDecoder.Strings.Decode(84076) + tableIndex.ToString());
                        // currentRow is reset for every table; the tag scan below may move it to 1
                        // or 3.
                        currentRow = 2;
                        Word.Table table = tables[tableIndex - 1];

                        // A table needs at least one field and at least two rows to be considered.
                        // Other tables are only released below.
                        if ((table.Range.Fields != null) && (table.Range.Fields.Count > 0) && (table.Rows.Count > 1))
                        {
                            bool ungroupedProducts = false;
                            string tableTag = null;
                            ActClass_CustomSubEntities tableEntities = null;
                            bool hasCellText = false;
                            // The tag row is row 1 unless a header marker moves it. columnFields
                            // holds one field name per column, left null for any column whose tag
                            // was not accepted.
                            int tagRow = 1;
                            string[] columnFields = new string[table.Columns.Count];
                            // currentStep names the phase for the error message; it is updated
                            // again at each later phase.
                            currentStep = StringDecoder.Strings.Decode(84140);

                            for (int column = 1; column <= table.Columns.Count; column++)
                            {
                                currentColumn = column;
                                try
                                {
                                    // Cell throws for a position that does not exist, as in rows
                                    // with merged cells. The empty catch below then skips that
                                    // column only.
                                    Word.Cell cell = table.Cell(tagRow, column);
                                    if ((cell.Range.Fields != null) && (cell.Range.Fields.Count > 0))
                                    {
                                        string tagName, fieldName, fieldFormat;
                                        // Only the first field in the tag cell is parsed.
                                        // ParseMergeField splits it into a tag name, a field name
                                        // and a format.
                                        if (ParseMergeField(cell.Range.Fields[1], out tagName, out fieldName, out fieldFormat))
                                        {
                                            // A report tag (a tag name ending with a StringDecoder
                                            // suffix, together with one of two field names) hands
                                            // the whole table to BuildSubEntityReport. The
                                            // entities it returns are marked after the field pass,
                                            // and break stops the column scan.
                                            if (tagName.EndsWith(StringDecoder.Strings.Decode(84230)) && ((fieldName == StringDecoder.Strings.Decode(84260)) || (fieldName == StringDecoder.Strings.Decode(84292))))
                                            {
                                                BuildSubEntityReport(ref table, ref wc, cmyrecord, ccontact, ccompany, cgroup, copportunity, out reportEntities);
                                                break;
                                            }
                                            // A field whose format equals a StringDecoder value
                                            // marks a pick list table. FillPickListTable fills it
                                            // completely, and the column scan ends.
                                            if (fieldFormat.Equals(StringDecoder.Strings.Decode(84324)))
                                            {
                                                FillPickListTable(ref table, fieldName, ref wc, cmyrecord, ccontact, ccompany, cgroup, copportunity);
                                                break;
                                            }
                                            // A header marker in row 1 means the tags sit in row
                                            // 2: tagRow becomes 2, data starts at row 3, and the
                                            // first field in row 2 of the same column is parsed in
                                            // its place.
                                            if ((!string.IsNullOrWhiteSpace(fieldName)) && (fieldName.Equals(StringDecoder.Strings.Decode(84334), StringComparison.CurrentCultureIgnoreCase)))
                                            {
                                                tagRow = 2;
                                                currentRow = 3;
                                                cell = table.Cell(tagRow, column);
                                                ParseMergeField(cell.Range.Fields[1], out tagName, out fieldName, out fieldFormat);
                                            }
                                            // A tag is accepted only when the first cell of the
                                            // row after the tag row is blank or holds the
                                            // StringDecoder text. With tagRow 2 this reads row 3,
                                            // and a table without a row 3 throws into the column
                                            // catch.
                                            if ((table.Rows.Count > 1) && (string.IsNullOrWhiteSpace(table.Rows[tagRow + 1].Cells[1].Range.Text) || (table.Rows[tagRow + 1].Cells[1].Range.Text == StringDecoder.Strings.Decode(84362))))
                                            {
                                                // Two StringDecoder tag names mark an ungrouped
                                                // product table, and a tag containing another
                                                // StringDecoder string marks a grouped table. The
                                                // last accepted tag becomes tableTag, which also
                                                // selects the grouped list or a sub-entity type
                                                // further down.
                                                if ((tagName == StringDecoder.Strings.Decode(84370)) || (tagName == StringDecoder.Strings.Decode(84388)))
                                                {
                                                    ungroupedProducts = true;
                                                }
                                                else if ((!string.IsNullOrWhiteSpace(tagName)) && (tagName.Contains(StringDecoder.Strings.Decode(84406))))
                                                {
                                                    groupedTable = true;
                                                }
                                                tableTag = tagName;
                                                // The field name is stored at index column - 1, so
                                                // columnFields[0] belongs to the first column.
                                                columnFields[column - 1] = fieldName;
                                                // The tag field is deleted once it has been read, so
                                                // the body field pass does not merge it again. The
                                                // text left in the cell then decides hasCellText.
                                                cell.Range.Fields[1].Delete();
                                                string cellText = cell.Range.Text;
                                                // Remaining text other than an empty string or one
                                                // of the three StringDecoder cell-end forms counts
                                                // as content. In that case data writing starts below
                                                // the tag row instead of overwriting it.
                                                if (!(string.IsNullOrEmpty(cellText) || (cellText == StringDecoder.Strings.Decode(84422)) || (cellText == StringDecoder.Strings.Decode(84428)) || (cellText == StringDecoder.Strings.Decode(84438))))
                                                {
                                                    hasCellText = true;
                                                }
                                            }
                                        }
                                    }
                                    // Repeated ReleaseComObject calls drop every runtime wrapper
                                    // reference to the cell's fields, its range and the cell
                                    // itself, freeing the Word objects now instead of at garbage
                                    // collection. Any error is ignored.
                                    try { while (Marshal.ReleaseComObject(cell.Range.Fields) > 0) { } } catch { }
                                    try { while (Marshal.ReleaseComObject(cell.Range) > 0) { } } catch { }
                                    try { while (Marshal.ReleaseComObject(cell) > 0) { } } catch { }
                                }
                                catch
                                {
                                }
                                // When the tag cell held nothing but the field, data writing
                                // starts at the tag row itself and overwrites it. A later column
                                // with text sets it back to 2.
                                if ((!hasCellText) && (currentRow == 2))
                                {
                                    currentRow = 1;
                                }
                                else if ((hasCellText) && (currentRow == 1))
                                {
                                    currentRow = 2;
                                }
                            }

                            // These descriptors are fields of Merge2Word and are looked up again
                            // for each table. A lookup that throws leaves the earlier value in
                            // place. A null descriptor makes the name, link and sub-entity columns
                            // leave out their extra parts.
                            try { nameSuffixField = actContext.Opportunities.getProductFieldDescriptor(StringDecoder.Strings.Decode(84446)); } catch { }
                            try { secondaryCustomField = actContext.Opportunities.getProductFieldDescriptor(StringDecoder.Strings.Decode(84472)); } catch { }
                            try { customSubEntities = new ActClass_CustomSubEntities(actContext, StringDecoder.Strings.Decode(84482)); subEntityFieldDescriptor = customSubEntities.getFieldDescriptor(StringDecoder.Strings.Decode(84512)); } catch { }

                            // A grouped table takes precedence over the ungrouped and sub-entity
                            // branches.
                            if (groupedTable)
                            {
                                // One copy of the table per product group
                                currentStep = StringDecoder.Strings.Decode(84536);
                                List<Word.Table> groupTables = new List<Word.Table>();
                                Word.Range tableRange = table.Range;
                                // The original table's range is copied to the clipboard once,
                                // which replaces whatever the clipboard held.
                                tableRange.Copy();
                                int templateRows = table.Rows.Count;
                                groupTables.Add(table);
                                // For each group after the first, the copy is pasted at the end of
                                // the previous table. The table Word reports at that range is
                                // split at row templateRows + 1, so the copy stands as its own
                                // table. Example: three groups and a 4-row template give two
                                // pastes and three tables in groupTables. With one group or none,
                                // nothing is pasted.
                                for (int groupIndex = 1; groupIndex < oppProducts.Count; groupIndex++)
                                {
                                    object rangeStart = tableRange.End;
                                    object rangeEnd = tableRange.End;
                                    // A collapsed range at the end of the previous table is the
                                    // paste point, so each copy follows the one before it.
                                    tableRange = wc.doc.Range(ref rangeStart, ref rangeEnd);
                                    tableRange.Paste();
                                    Word.Table copiedTable = tableRange.Tables[1];
                                    object splitRow = copiedTable.Rows[templateRows + 1];
                                    copiedTable = copiedTable.Split(ref splitRow);
                                    groupTables.Add(copiedTable);
                                    tableRange = copiedTable.Range;
                                }

                                // Groups are filled in the dictionary's key order, group i going
                                // to the i-th table, starting at the currentRow found by the tag
                                // scan. groupNumber is passed 1-based. With no groups, the
                                // template table stays unfilled.
                                List<string> groupNames = new List<string>();
                                groupNames.AddRange(oppProducts.Keys);
                                int groupNumber = 0;
                                foreach (string groupName in groupNames)
                                {
                                    // FillProductTable receives the group's products, its 1-based
                                    // number, the start row, the column field names and the group
                                    // name.
                                    FillProductTable(oppProducts[groupName].ToArray(), groupNumber + 1, pf, ref wc, groupTables[groupNumber], currentRow, columnFields, groupName);
                                    groupNumber++;
                                }
                            }
                            else if ((ungroupedProducts || (tableTag == StringDecoder.Strings.Decode(84586))) && (columnFields != null) && (columnFields.Length != 0))
                            {
                                currentStep = StringDecoder.Strings.Decode(84622);
                                // The ungrouped flag picks the ungrouped list; the other tag picks
                                // the grouped list. A null or empty list leaves the table as the
                                // template.
                                List<OpportunityProduct> tableProducts = ungroupedProducts ? oppProdListUnGrp : oppProdListGrp;
                                if ((tableProducts != null) && (tableProducts.Count > 0))
                                {
                                    // The products are copied into productRows, and the row count
                                    // and the filling below work from this copy.
                                    List<OpportunityProduct> productRows = new List<OpportunityProduct>();
                                    foreach (OpportunityProduct product in tableProducts)
                                    {
                                        productRows.Add(product);
                                    }

                                    // Image placeholders in the first data row give the picture size per column
                                    Dictionary<int, ImageSize> imageSizes = new Dictionary<int, ImageSize>();
                                    // Row 2 is always read here, even when data starts at row 1 or
                                    // 3. The first picture in a column's row-2 cell records its
                                    // size under the 1-based column number and is then deleted;
                                    // that column receives product images instead of text.
                                    try
                                    {
                                        currentStep = StringDecoder.Strings.Decode(84682);
                                        for (int column = 1; column <= table.Columns.Count; column++)
                                        {
                                            try
                                            {
                                                currentColumn = column;
                                                if ((table.Rows.Count > 1) && (table.Columns.Count >= column) && (table.Cell(2, column).Range.InlineShapes != null) && (table.Cell(2, column).Range.InlineShapes.Count > 0))
                                                {
                                                    try
                                                    {
                                                        Word.InlineShape columnImage = table.Cell(2, column).Range.InlineShapes[1];
                                                        imageSizes.Add(column, new ImageSize { Height = columnImage.Height, Width = columnImage.Width });
                                                        columnImage.Delete();
                                                    }
                                                    catch
                                                    {
                                                    }
                                                }
                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }

                                    currentStep = StringDecoder.Strings.Decode(84730);
                                    // Rows are added only when the table has fewer than 10 rows. A
                                    // larger template is filled in its existing rows, and no rows
                                    // are added.
                                    if (table.Rows.Count < 10)
                                    {
                                        // Each pass inserts one row before the current template
                                        // row. Example: with currentRow 2 and five products, rows
                                        // 2 to 5 give four new rows, which with the template row
                                        // make the five data rows; currentRow 3 gives rows 3 to 6.
                                        for (int rowIndex = currentRow; rowIndex <= productRows.Count + currentRow - 2; rowIndex++)
                                        {
                                            // Rows.Add inserts a new row before beforeRow, which
                                            // then sits one place lower. That row's top border
                                            // takes the line style of its own bottom border. If
                                            // Add returns null, the row now at rowIndex is used,
                                            // and the border copy runs only for a non-null row.
                                            object beforeRow = table.Rows[rowIndex];
                                            Word.Row newRow = table.Rows.Add(ref beforeRow);
                                            if (newRow == null)
                                            {
                                                newRow = table.Rows[rowIndex];
                                            }
                                            if (newRow != null)
                                            {
                                                ((Word.Row)beforeRow).Borders[Word.WdBorderType.wdBorderTop].LineStyle = ((Word.Row)beforeRow).Borders[Word.WdBorderType.wdBorderBottom].LineStyle;
                                            }
                                            // Both row wrappers are released on every pass, so no
                                            // references build up over long product lists.
                                            try { while (Marshal.ReleaseComObject(beforeRow) > 0) { } } catch { }
                                            try { while (Marshal.ReleaseComObject(newRow) > 0) { } } catch { }
                                        }
                                    }

                                    currentStep = StringDecoder.Strings.Decode(84814);
                                    // subTotal adds up product amounts since the last subtotal row
                                    // and is reset by that row.
                                    decimal subTotal = default(decimal);
                                    foreach (OpportunityProduct product in productRows)
                                    {
                                        pf.stepprogresbar(StringDecoder.Strings.Decode(84872) + tableIndex.ToString());
                                        // Item numbers equal to StringDecoder values mark layout
                                        // rows instead of products: a bold heading row with the
                                        // product name, a blank row, a note row, and a subtotal
                                        // row. Each one takes exactly one table row.
                                        if (product.ItemNumber == StringDecoder.Strings.Decode(84960))
                                        {
                                            Word.Cell headingCell = table.Cell(currentRow, 1);
                                            headingCell.Range.Text = product.Name;
                                            headingCell.Range.Font.Bold = 1;
                                            // Merging the first cell with the last cell spreads
                                            // the heading across the full table width. Left
                                            // alignment is set after the merge, so it applies to
                                            // the merged cell.
                                            headingCell.Merge(table.Cell(currentRow, table.Columns.Count));
                                            headingCell.Range.ParagraphFormat.Alignment = Word.WdParagraphAlignment.wdAlignParagraphLeft;
                                            currentRow++;
                                        }
                                        else if (product.ItemNumber == StringDecoder.Strings.Decode(84982))
                                        {
                                            // The blank row is merged across all columns and keeps
                                            // no text.
                                            Word.Cell blankCell = table.Cell(currentRow, 1);
                                            blankCell.Merge(table.Cell(currentRow, table.Columns.Count));
                                            currentRow++;
                                        }
                                        else if (product.ItemNumber == StringDecoder.Strings.Decode(85010))
                                        {
                                            // A note row shows the product name across the full
                                            // width, without bold.
                                            Word.Cell noteCell = table.Cell(currentRow, 1);
                                            noteCell.Range.Text = product.Name;
                                            noteCell.Merge(table.Cell(currentRow, table.Columns.Count));
                                            noteCell.Range.ParagraphFormat.Alignment = Word.WdParagraphAlignment.wdAlignParagraphLeft;
                                            currentRow++;
                                        }
                                        else if (product.ItemNumber == StringDecoder.Strings.Decode(85036))
                                        {
                                            List<string> fieldList = new List<string>();
                                            fieldList.AddRange(columnFields);
                                            // The subtotal goes in the column whose field name is
                                            // a StringDecoder value. IndexOf is 0-based, so the
                                            // amount lands in 1-based column totalColumn + 1 and
                                            // the label in column totalColumn, just to its left.
                                            // Example: a field at index 4 puts the amount in
                                            // column 5 and the label in column 4. With no such
                                            // column the row stays empty, but subTotal is still
                                            // reset.
                                            int totalColumn = fieldList.IndexOf(StringDecoder.Strings.Decode(85064));
                                            if (totalColumn > -1)
                                            {
                                                Word.Cell totalCell = table.Cell(currentRow, totalColumn + 1);
                                                // A non-zero Total on the marker row overrides the
                                                // running sum.
                                                totalCell.Range.Text = (product.Total != decimal.Zero) ? FormatAmount(product.Total) : FormatAmount(subTotal);
                                                totalCell = table.Cell(currentRow, totalColumn);
                                                totalCell.Range.Text = StringDecoder.Strings.Decode(85128);
                                            }
                                            currentRow++;
                                            subTotal = default(decimal);
                                        }
                                        else
                                        {
                                            // An ordinary product adds its Total when its
                                            // upper-cased item number equals a StringDecoder
                                            // value, and DiscountPrice × Quantity otherwise. For
                                            // example, 12.50 × 4 adds 50.00.
                                            if ((!string.IsNullOrWhiteSpace(product.ItemNumber)) && (product.ItemNumber.ToUpper() == StringDecoder.Strings.Decode(85148)))
                                                subTotal = subTotal + product.Total;
                                            else
                                                subTotal = subTotal + product.DiscountPrice * product.Quantity;

                                            // column is 1-based. It advances only for entries that
                                            // carry a field name: in the image branch, through the
                                            // post-increment in Cell, and by one extra step in the
                                            // zero-quantity branch. An empty entry in columnFields
                                            // does not move it.
                                            int column = 1;
                                            foreach (string columnField in columnFields)
                                            {
                                                if (!string.IsNullOrEmpty(columnField))
                                                {
                                                    try
                                                    {
                                                        // Image columns: the product field holds a path. A
                                                        // path that is not an existing file is tried again
                                                        // through getTemplateFileName with a StringDecoder
                                                        // prefix. With no path or no file, the cell stays
                                                        // empty and column still advances.
                                                        if (imageSizes.ContainsKey(column))
                                                        {
                                                            CustomEntityFieldDescriptor imageField = actContext.Opportunities.getOpportunityProductFieldDescriptor(columnField);
                                                            string imagePath = actContext.Opportunities.getProductField_String(product, imageField, null);
                                                            if (!string.IsNullOrWhiteSpace(imagePath))
                                                            {
                                                                if (!System.IO.File.Exists(imagePath))
                                                                {
                                                                    imagePath = actContext.getTemplateFileName(StringDecoder.Strings.Decode(85166) + imagePath);
                                                                }
                                                                if (System.IO.File.Exists(imagePath))
                                                                {
                                                                    object missing = Type.Missing;
                                                                    // The picture is added to the cell with its aspect
                                                                    // ratio locked and the placeholder's width, so its
                                                                    // height follows the picture's own proportions.
                                                                    Word.InlineShape productImage = table.Cell(currentRow, column).Range.InlineShapes.AddPicture(imagePath, ref missing, ref missing, ref missing);
                                                                    productImage.LockAspectRatio = Microsoft.Office.Core.MsoTriState.msoCTrue;
                                                                    productImage.Width = imageSizes[column].Width;
                                                                }
                                                            }
                                                            column++;
                                                            continue;
                                                        }

                                                        // Cell(currentRow, column++) uses the current column
                                                        // and then moves on, so every branch below writes
                                                        // into this cell.
                                                        Word.Cell fieldCell = table.Cell(currentRow, column++);
                                                        Word.Range fieldRange = fieldCell.Range;
                                                        // The amount column prints Total for the
                                                        // StringDecoder item number, and DiscountPrice ×
                                                        // Quantity otherwise, formatted through
                                                        // FormatAmount.
                                                        if (columnField == StringDecoder.Strings.Decode(85200))
                                                        {
                                                            if ((!string.IsNullOrWhiteSpace(product.ItemNumber)) && (product.ItemNumber.ToUpper() == StringDecoder.Strings.Decode(85234)))
                                                                fieldRange.Text = FormatAmount(product.Total);
                                                            else
                                                                fieldRange.Text = FormatAmount(product.DiscountPrice * product.Quantity);
                                                        }
                                                        else if (columnField == StringDecoder.Strings.Decode(85252))
                                                        {
                                                            // A link column adds a hyperlink from the product's
                                                            // secondary field. The value is lower-cased and
                                                            // given a StringDecoder prefix unless it already
                                                            // starts with either of two StringDecoder prefixes.
                                                            object link = (secondaryCustomField != null) ? actContext.Opportunities.getProductField_String(product, secondaryCustomField, null) : null;
                                                            if ((link != null) && (!string.IsNullOrWhiteSpace(link as string)))
                                                            {
                                                                link = ((string)link).ToLower();
                                                                if ((!((string)link).StartsWith(StringDecoder.Strings.Decode(85264))) && (!((string)link).StartsWith(StringDecoder.Strings.Decode(85276))))
                                                                {
                                                                    link = StringDecoder.Strings.Decode(85286) + link;
                                                                }
                                                                object linkStart = fieldRange.Start;
                                                                // The link covers as many characters from the cell's
                                                                // start as the product name has: the name "Desk"
                                                                // links the first 4 characters.
                                                                object linkEnd = fieldRange.Start + product.Name.Length;
                                                                Word.Range linkRange = wc.doc.Range(ref linkStart, ref linkEnd);
                                                                linkRange.Select();
                                                                object missing = Type.Missing;
                                                                // The hyperlink is added through the selection's
                                                                // Hyperlinks collection, which is why the range was
                                                                // selected first.
                                                                wc.wordApp.Selection.Hyperlinks.Add(linkRange, ref link, ref missing, ref missing, ref missing, ref missing);
                                                            }
                                                        }
                                                        else if ((columnField == StringDecoder.Strings.Decode(85304)) || (columnField == StringDecoder.Strings.Decode(85346)))
                                                        {
                                                            // The description starts as the product name. With a
                                                            // suffix field, a non-empty suffix is appended after
                                                            // a StringDecoder separator (or stands alone when
                                                            // the name is empty). The text is written only when
                                                            // that descriptor exists, and then the same
                                                            // hyperlink rule as in the link column applies.
                                                            object link = (secondaryCustomField != null) ? actContext.Opportunities.getProductField_String(product, secondaryCustomField, null) : null;
                                                            string description = product.Name;
                                                            if (nameSuffixField != null)
                                                            {
                                                                string suffix = actContext.Opportunities.getProductField_String(product, nameSuffixField, null);
                                                                if (!string.IsNullOrEmpty(suffix))
                                                                {
                                                                    if (!string.IsNullOrEmpty(description))
                                                                    {
                                                                        description = description + StringDecoder.Strings.Decode(85388);
                                                                    }
                                                                    description = description + suffix;
                                                                }
                                                                fieldRange.Text = description;
                                                            }
                                                            if ((link != null) && (!string.IsNullOrWhiteSpace(link as string)))
                                                            {
                                                                link = ((string)link).ToLower();
                                                                if ((!((string)link).StartsWith(StringDecoder.Strings.Decode(85394))) && (!((string)link).StartsWith(StringDecoder.Strings.Decode(85406))))
                                                                {
                                                                    link = StringDecoder.Strings.Decode(85416) + link;
                                                                }
                                                                object linkStart = fieldRange.Start;
                                                                object linkEnd = fieldRange.Start + product.Name.Length;
                                                                Word.Range linkRange = wc.doc.Range(ref linkStart, ref linkEnd);
                                                                linkRange.Select();
                                                                object missing = Type.Missing;
                                                                wc.wordApp.Selection.Hyperlinks.Add(linkRange, ref link, ref missing, ref missing, ref missing, ref missing);
                                                            }
                                                        }
                                                        else if ((columnField == StringDecoder.Strings.Decode(85434)) || (columnField == StringDecoder.Strings.Decode(85472)))
                                                        {
                                                            // Here the extra text comes from a custom
                                                            // sub-entity: a product field holds its id, the
                                                            // sub-entity is fetched, and its descriptor field is
                                                            // appended after a separator. Any failure in that
                                                            // lookup keeps the plain name.
                                                            object link = (secondaryCustomField != null) ? actContext.Opportunities.getProductField_String(product, secondaryCustomField, null) : null;
                                                            string description = product.Name;
                                                            if ((subEntityFieldDescriptor != null) && (customSubEntities != null))
                                                            {
                                                                try
                                                                {
                                                                    string subEntityId = actContext.Opportunities.getProductField_String(product, StringDecoder.Strings.Decode(85510), false);
                                                                    if (!string.IsNullOrWhiteSpace(subEntityId))
                                                                    {
                                                                        CustomSubEntity subEntity = customSubEntities.getSubEntity(subEntityId);
                                                                        string subEntityText = null;
                                                                        if (subEntity != null)
                                                                        {
                                                                            subEntityText = customSubEntities.getField_String(subEntity, subEntityFieldDescriptor);
                                                                        }
                                                                        if (!string.IsNullOrEmpty(subEntityText))
                                                                        {
                                                                            if (!string.IsNullOrEmpty(description))
                                                                            {
                                                                                description = description + StringDecoder.Strings.Decode(85534);
                                                                            }
                                                                            description = description + subEntityText;
                                                                        }
                                                                    }
                                                                }
                                                                catch
                                                                {
                                                                }
                                                            }
                                                            // The description is always written in this branch,
                                                            // with or without the sub-entity text.
                                                            fieldRange.Text = description;
                                                            if ((link != null) && (!string.IsNullOrWhiteSpace(link as string)))
                                                            {
                                                                link = ((string)link).ToLower();
                                                                if ((!((string)link).StartsWith(StringDecoder.Strings.Decode(85540))) && (!((string)link).StartsWith(StringDecoder.Strings.Decode(85552))))
                                                                {
                                                                    link = StringDecoder.Strings.Decode(85562) + link;
                                                                }
                                                                object linkStart = fieldRange.Start;
                                                                object linkEnd = fieldRange.Start + product.Name.Length;
                                                                Word.Range linkRange = wc.doc.Range(ref linkStart, ref linkEnd);
                                                                linkRange.Select();
                                                                object missing = Type.Missing;
                                                                wc.wordApp.Selection.Hyperlinks.Add(linkRange, ref link, ref missing, ref missing, ref missing, ref missing);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Other columns depend on the product field's
                                                            // display name. One StringDecoder name with zero
                                                            // quantity writes nothing and skips an extra column.
                                                            // Quantity and discount use FormatAmount's
                                                            // three-argument form. Three other names stay blank
                                                            // when quantity is zero. Any other field writes a
                                                            // currency value through FormatAmount, or else the
                                                            // field's string value.
                                                            CustomEntityFieldDescriptor productField = actContext.Opportunities.getOpportunityProductFieldDescriptor(columnField);
                                                            if ((productField.DisplayName == StringDecoder.Strings.Decode(85580)) && (product.Quantity == decimal.Zero))
                                                            {
                                                                // Together with the post-increment above, this moves
                                                                // column by two, so the next field is written one
                                                                // column further right than usual.
                                                                column++;
                                                            }
                                                            else if (productField.DisplayName == StringDecoder.Strings.Decode(85600))
                                                            {
                                                                // Quantity is formatted with an empty third
                                                                // argument, discount with a StringDecoder one.
                                                                fieldRange.Text = FormatAmount(product.Quantity, true, "");
                                                            }
                                                            else if (productField.DisplayName == StringDecoder.Strings.Decode(85620))
                                                            {
                                                                fieldRange.Text = FormatAmount(product.Discount, true, StringDecoder.Strings.Decode(85640));
                                                            }
                                                            else if (!((product.Quantity == decimal.Zero) && ((productField.DisplayName == StringDecoder.Strings.Decode(85646)) || (productField.DisplayName == StringDecoder.Strings.Decode(85660)) || (productField.DisplayName == StringDecoder.Strings.Decode(85674)))))
                                                            {
                                                                CustomEntityFieldDescriptor valueField = actContext.Opportunities.getOpportunityProductFieldDescriptor(columnField);
                                                                // The descriptor's Act field type decides between
                                                                // the currency format and the plain string value.
                                                                if (valueField.ACTFieldType == Act.Framework.Database.FieldDataType.Currency)
                                                                    fieldRange.Text = FormatAmount(actContext.Opportunities.getProductField_Decimal(product, valueField));
                                                                else
                                                                    fieldRange.Text = actContext.Opportunities.getProductField_String(product, valueField, null).ToString();
                                                            }
                                                        }

                                                        // Single line spacing and zero space after keep the
                                                        // filled rows compact. The releases then free the
                                                        // cell and range wrappers.
                                                        fieldCell.Range.ParagraphFormat.LineSpacingRule = Word.WdLineSpacing.wdLineSpaceSingle;
                                                        fieldCell.Range.ParagraphFormat.SpaceAfter = 0f;
                                                        try { while (Marshal.ReleaseComObject(fieldRange) > 0) { } } catch { }
                                                        try { while (Marshal.ReleaseComObject(fieldCell.Range) > 0) { } } catch { }
                                                        try { while (Marshal.ReleaseComObject(fieldCell) > 0) { } } catch { }
                                                    }
                                                    catch
                                                    {
                                                    }
                                                }
                                            }
                                            // Ordinary products move to the next row here; layout
                                            // rows already advanced inside their own branches.
                                            currentRow++;
                                        }
                                    }
                                }
                            }
                            else if (TryCreateSubEntities(tableTag, out tableEntities) && (columnFields != null) && (columnFields.Length != 0))
                            {
                                // Sub-entity tables: a tag that TryCreateSubEntities recognises
                                // yields a sub-entity manager. The sub-entities belonging to
                                // currentEntity are read, sorted ascending by a StringDecoder
                                // field.
                                CustomEntityList<CustomSubEntity> subEntities = tableEntities.manager.GetCustomSubEntities(currentEntity, new SortCriteria[] { new SortCriteria(tableEntities.getFieldDescriptor(StringDecoder.Strings.Decode(85694)), System.ComponentModel.ListSortDirection.Ascending) });
                                if ((subEntities != null) && (subEntities.Count > 0))
                                {
                                    // Rows are added with the same before-row insert as product
                                    // tables, but without the 10-row limit. Example: three
                                    // entities starting at row 2 loop rowIndex 2 to 3, adding two
                                    // rows to the template row.
                                    for (int rowIndex = currentRow; rowIndex <= subEntities.Count + currentRow - 2; rowIndex++)
                                    {
                                        object beforeRow = table.Rows[rowIndex];
                                        Word.Row newRow = table.Rows.Add(ref beforeRow);
                                        if (newRow == null)
                                        {
                                            newRow = table.Rows[rowIndex];
                                        }
                                        if (newRow != null)
                                        {
                                            ((Word.Row)beforeRow).Borders[Word.WdBorderType.wdBorderTop].LineStyle = ((Word.Row)beforeRow).Borders[Word.WdBorderType.wdBorderBottom].LineStyle;
                                        }
                                        try { while (Marshal.ReleaseComObject(beforeRow) > 0) { } } catch { }
                                        try { while (Marshal.ReleaseComObject(newRow) > 0) { } } catch { }
                                    }

                                    foreach (CustomSubEntity subEntity in subEntities)
                                    {
                                        // One progress step per entity, which the earlier Maximum
                                        // increase does not count separately.
                                        pf.stepprogresbar(StringDecoder.Strings.Decode(85746) + tableIndex.ToString());
                                        int column = 1;
                                        foreach (string columnField in columnFields)
                                        {
                                            if (!string.IsNullOrEmpty(columnField))
                                            {
                                                try
                                                {
                                                    // column advances only for entries with a field
                                                    // name, as in product tables.
                                                    Word.Cell fieldCell = table.Cell(currentRow, column++);
                                                    Word.Range fieldRange = fieldCell.Range;
                                                    // Each column's tag field name is read from the
                                                    // entity as a string. A cell that fails is skipped
                                                    // without stopping the row.
                                                    fieldRange.Text = tableEntities.getField_String(subEntity, columnField).ToString();
                                                    fieldCell.Range.ParagraphFormat.LineSpacingRule = Word.WdLineSpacing.wdLineSpaceSingle;
                                                    fieldCell.Range.ParagraphFormat.SpaceAfter = 0f;
                                                    try { while (Marshal.ReleaseComObject(fieldRange) > 0) { } } catch { }
                                                    try { while (Marshal.ReleaseComObject(fieldCell.Range) > 0) { } } catch { }
                                                    try { while (Marshal.ReleaseComObject(fieldCell) > 0) { } } catch { }
                                                }
                                                catch
                                                {
                                                }
                                            }
                                        }
                                        currentRow++;
                                    }
                                }
                            }
                        }

                        // All COM wrappers for the table are released after it is processed,
                        // whether it was filled or not.
                        try { while (Marshal.ReleaseComObject(table.Range.Fields) > 0) { } } catch { }
                        try { while (Marshal.ReleaseComObject(table.Range) > 0) { } } catch { }
                        try { while (Marshal.ReleaseComObject(table.Rows) > 0) { } } catch { }
                        try { while (Marshal.ReleaseComObject(table) > 0) { } } catch { }
                    }
                }
                try { while (Marshal.ReleaseComObject(wc.doc.Tables) > 0) { } } catch { }
            }
            catch (Exception exTables)
            {
                // The message reports where the table stage stopped through currentRow,
                // currentColumn and currentStep. Any remaining tables are not processed.
                MessageBox.Show(exTables.Message + Environment.NewLine + string.Format(StringDecoder.Strings.Decode(85834), currentRow, currentColumn, currentStep), StringDecoder.Strings.Decode(85864), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // Merge fields in headers, footers and the document body
            try
            {
                // Only each section's primary header and footer are merged; first-page and
                // even-page headers and footers are not visited. Fields whose code starts with one
                // StringDecoder string or equals another are skipped.
                foreach (Word.Section section in wc.doc.Sections)
                {
                    Word.Range headerRange = section.Headers[Word.WdHeaderFooterIndex.wdHeaderFooterPrimary].Range;
                    Word.Fields headerFields = headerRange.Fields;
                    // Header fields add to the progress maximum and step it; footer fields do
                    // neither.
                    pf.progressbar.Maximum = pf.progressbar.Maximum + headerFields.Count;
                    foreach (Word.Field headerField in headerFields)
                    {
                        pf.stepprogresbar(StringDecoder.Strings.Decode(85922));
                        Word.Range fieldCode = headerField.Code;
                        if ((!fieldCode.Text.StartsWith(StringDecoder.Strings.Decode(85954))) && (!fieldCode.Text.Equals(StringDecoder.Strings.Decode(85978))))
                        {
                            // The header field is selected before it is resolved, and typing over
                            // the selection then replaces the field with the merged value. A field
                            // that does not resolve stays as it is.
                            headerField.Select();
                            string mergedValue = null;
                            // ResolveMergeFieldValue receives the first ungrouped product, the
                            // custom entity, the total cost and version_number, unlike the
                            // resolver used for form fields.
                            if (ResolveMergeFieldValue(headerField, cmyrecord, ccontact, ccompany, cgroup, copportunity, opportunityProduct, customEntity, totalcost, out mergedValue, version_number, ""))
                            {
                                Word.Selection selection = wc.wordApp.Selection;
                                bool removeLine = false;
                                // An empty value is replaced by a StringDecoder text and marks the
                                // line for the removal steps below.
                                if (string.IsNullOrEmpty(mergedValue))
                                {
                                    mergedValue = StringDecoder.Strings.Decode(86028);
                                    removeLine = true;
                                }
                                // TypeText over a selected field replaces the whole field with
                                // plain text.
                                selection.TypeText(mergedValue);
                                if (removeLine)
                                {
                                    // Line removal: the selection is extended to the end and the
                                    // start of the current line. If that line is blank, the start
                                    // moves back one line and the end one character further. The
                                    // cascade then checks in turn that range, a range one line
                                    // shorter, and a range shifted one line down; the first blank
                                    // one is replaced by a line break. If none is blank, the end
                                    // is pulled back one line (three lines when fields are
                                    // selected) and the selection is cut. A line that is not blank
                                    // keeps the inserted text.
                                    object lineUnit = Word.WdUnits.wdLine;
                                    object extend = Word.WdMovementType.wdExtend;
                                    selection.EndOf(ref lineUnit, ref extend);
                                    selection.StartOf(ref lineUnit, ref extend);
                                    if (string.IsNullOrWhiteSpace(selection.Text))
                                    {
                                        object count = -1;
                                        selection.MoveStart(ref lineUnit, ref count);
                                        count = 1;
                                        // count holds 1 and is passed as both the unit and the
                                        // count. 1 is wdCharacter in WdUnits, so the end moves one
                                        // character.
                                        selection.MoveEnd(ref count, ref count);
                                        if (string.IsNullOrWhiteSpace(selection.Range.Text))
                                        {
                                            selection.TypeText(Environment.NewLine);
                                        }
                                        else
                                        {
                                            count = -1;
                                            selection.MoveEnd(ref lineUnit, ref count);
                                            if (string.IsNullOrWhiteSpace(selection.Range.Text))
                                            {
                                                selection.TypeText(Environment.NewLine);
                                            }
                                            else
                                            {
                                                count = 1;
                                                selection.MoveStart(ref lineUnit, ref count);
                                                selection.MoveEnd(ref lineUnit, ref count);
                                                if (string.IsNullOrWhiteSpace(selection.Range.Text))
                                                {
                                                    selection.TypeText(Environment.NewLine);
                                                }
                                                else
                                                {
                                                    count = -1;
                                                    selection.MoveEnd(ref lineUnit, ref count);
                                                    // Pulling the end back two more lines keeps any
                                                    // selected fields out of the cut.
                                                    if (selection.Fields.Count > 0)
                                                    {
                                                        count = -2;
                                                        selection.MoveEnd(ref lineUnit, ref count);
                                                    }
                                                    try
                                                    {
                                                        // Cut puts the removed lines on the clipboard; if it
                                                        // fails, they stay in place.
                                                        selection.Cut();
                                                    }
                                                    catch
                                                    {
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Footers follow the header rules, except that the field is selected only
                    // after it resolves, so an unresolved footer field is never selected.
                    Word.Range footerRange = section.Footers[Word.WdHeaderFooterIndex.wdHeaderFooterPrimary].Range;
                    Word.Fields footerFields = footerRange.Fields;
                    foreach (Word.Field footerField in footerFields)
                    {
                        Word.Range fieldCode = footerField.Code;
                        if ((!fieldCode.Text.StartsWith(StringDecoder.Strings.Decode(86034))) && (!fieldCode.Text.Equals(StringDecoder.Strings.Decode(86058))))
                        {
                            string mergedValue = null;
                            if (ResolveMergeFieldValue(footerField, cmyrecord, ccontact, ccompany, cgroup, copportunity, opportunityProduct, customEntity, totalcost, out mergedValue, version_number, ""))
                            {
                                footerField.Select();
                                Word.Selection selection = wc.wordApp.Selection;
                                bool removeLine = false;
                                // Same empty-value rule as in headers: the StringDecoder text is
                                // typed and the line-removal cascade runs.
                                if (string.IsNullOrEmpty(mergedValue))
                                {
                                    mergedValue = StringDecoder.Strings.Decode(86108);
                                    removeLine = true;
                                }
                                selection.TypeText(mergedValue);
                                if (removeLine)
                                {
                                    object lineUnit = Word.WdUnits.wdLine;
                                    object extend = Word.WdMovementType.wdExtend;
                                    selection.EndOf(ref lineUnit, ref extend);
                                    selection.StartOf(ref lineUnit, ref extend);
                                    if (string.IsNullOrWhiteSpace(selection.Text))
                                    {
                                        object count = -1;
                                        selection.MoveStart(ref lineUnit, ref count);
                                        count = 1;
                                        // As in the header cascade, count 1 serves as both
                                        // arguments, so the end moves one character.
                                        selection.MoveEnd(ref count, ref count);
                                        if (string.IsNullOrWhiteSpace(selection.Range.Text))
                                        {
                                            selection.TypeText(Environment.NewLine);
                                        }
                                        else
                                        {
                                            count = -1;
                                            selection.MoveEnd(ref lineUnit, ref count);
                                            if (string.IsNullOrWhiteSpace(selection.Range.Text))
                                            {
                                                selection.TypeText(Environment.NewLine);
                                            }
                                            else
                                            {
                                                count = 1;
                                                selection.MoveStart(ref lineUnit, ref count);
                                                selection.MoveEnd(ref lineUnit, ref count);
                                                if (string.IsNullOrWhiteSpace(selection.Range.Text))
                                                {
                                                    selection.TypeText(Environment.NewLine);
                                                }
                                                else
                                                {
                                                    count = -1;
                                                    selection.MoveEnd(ref lineUnit, ref count);
                                                    if (selection.Fields.Count > 0)
                                                    {
                                                        count = -2;
                                                        selection.MoveEnd(ref lineUnit, ref count);
                                                    }
                                                    try
                                                    {
                                                        selection.Cut();
                                                    }
                                                    catch
                                                    {
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // The body pass covers Document.Fields, the main text, after the tables have been
                // processed. Fields whose code starts with a StringDecoder string are skipped, and
                // each remaining field is selected before it is resolved.
                if ((wc.doc.Fields != null) && (wc.doc.Fields.Count > 0))
                {
                    // Body fields add their count to the progress maximum and step it once each.
                    pf.progressbar.Maximum = pf.progressbar.Maximum + wc.doc.Fields.Count;
                    foreach (Word.Field documentField in wc.doc.Fields)
                    {
                        pf.stepprogresbar(StringDecoder.Strings.Decode(86114));
                        Word.Range fieldCode = documentField.Code;
                        if (!fieldCode.Text.StartsWith(StringDecoder.Strings.Decode(86146)))
                        {
                            documentField.Select();
                            string mergedValue = null;
                            // Same arguments as for headers and footers.
                            if (ResolveMergeFieldValue(documentField, cmyrecord, ccontact, ccompany, cgroup, copportunity, opportunityProduct, customEntity, totalcost, out mergedValue, version_number, ""))
                            {
                                Word.Selection selection = wc.wordApp.Selection;
                                bool removeLine = false;
                                if (string.IsNullOrEmpty(mergedValue))
                                {
                                    mergedValue = StringDecoder.Strings.Decode(86170);
                                    removeLine = true;
                                }
                                selection.TypeText(mergedValue);
                                if (removeLine)
                                {
                                    object lineUnit = Word.WdUnits.wdLine;
                                    object extend = Word.WdMovementType.wdExtend;
                                    selection.EndOf(ref lineUnit, ref extend);
                                    selection.StartOf(ref lineUnit, ref extend);
                                    if (string.IsNullOrWhiteSpace(selection.Text))
                                    {
                                        object count = -1;
                                        selection.MoveStart(ref lineUnit, ref count);
                                        count = 1;
                                        selection.MoveEnd(ref count, ref count);
                                        if (string.IsNullOrWhiteSpace(selection.Range.Text))
                                        {
                                            selection.TypeText(Environment.NewLine);
                                        }
                                        else
                                        {
                                            count = -1;
                                            selection.MoveEnd(ref lineUnit, ref count);
                                            if (string.IsNullOrWhiteSpace(selection.Range.Text))
                                            {
                                                selection.TypeText(Environment.NewLine);
                                            }
                                            else
                                            {
                                                count = 1;
                                                selection.MoveStart(ref lineUnit, ref count);
                                                selection.MoveEnd(ref lineUnit, ref count);
                                                if (string.IsNullOrWhiteSpace(selection.Range.Text))
                                                {
                                                    selection.TypeText(Environment.NewLine);
                                                }
                                                else
                                                {
                                                    count = -1;
                                                    selection.MoveEnd(ref lineUnit, ref count);
                                                    if (selection.Fields.Count > 0)
                                                    {
                                                        count = -2;
                                                        selection.MoveEnd(ref lineUnit, ref count);
                                                    }
                                                    try
                                                    {
                                                        selection.Cut();
                                                    }
                                                    catch
                                                    {
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // The selection wrappers are released after each resolved field,
                                // and the field and code wrappers after every field.
                                try { while (Marshal.ReleaseComObject(selection.Range) > 0) { } } catch { }
                                try { while (Marshal.ReleaseComObject(selection) > 0) { } } catch { }
                            }
                        }
                        try { while (Marshal.ReleaseComObject(fieldCode) > 0) { } } catch { }
                        try { while (Marshal.ReleaseComObject(documentField) > 0) { } } catch { }
                    }
                }
                try { while (Marshal.ReleaseComObject(wc.doc.Fields) > 0) { } } catch { }
            }
            catch (Exception exFields)
            {
                // A failure anywhere in the header, footer or body pass ends all three, and the
                // fields after it stay unmerged.
                MessageBox.Show(exFields.Message, StringDecoder.Strings.Decode(86176), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // Mark the records listed in a report table as processed
            if ((reportEntities != null) && (reportEntities.Count > 0))
            {
                // Each entity collected by BuildSubEntityReport gets a StringDecoder status field
                // set to a StringDecoder value and is saved with Update, one at a time. A failure
                // here is not caught inside this method.
                ActClass_CustomSubEntities reportSubEntities = new ActClass_CustomSubEntities(actContext, StringDecoder.Strings.Decode(86240));
                CustomEntityFieldDescriptor statusField = reportSubEntities.getFieldDescriptor(StringDecoder.Strings.Decode(86262));
                foreach (CustomSubEntity reportEntity in reportEntities)
                {
                    reportSubEntities.setField(reportEntity, statusField, StringDecoder.Strings.Decode(86278));
                    reportEntity.Update();
                }
            }

            // The progress form is closed only when the method reaches this point.
            pf.Close();

            try
            {
                // Reaching here returns true to the caller.
                return true;
            }
            catch (Exception exMerge)
            {
                MessageBox.Show(exMerge.Message, StringDecoder.Strings.Decode(86306), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return false;
        }
    }
}
