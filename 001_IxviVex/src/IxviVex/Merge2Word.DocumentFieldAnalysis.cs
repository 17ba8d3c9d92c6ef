/*
 * Scans a Word document opened through Interop to find which data sheets its merge content draws
 * on. It reports them through out flags and a list of other sheet names. Three passes run in
 * order, over merge fields, legacy form fields and checkbox controls. Each pass derives a sheet
 * name from a field name and routes it through a switch that sets a flag, ignores it, or records
 * it once in formTable. All passes write to the same out parameters, so a flag set by an earlier
 * pass stays set while a progress dialog is shown.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Text;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Microsoft.Office.Interop.Word;
using Act.Shared.Utilities;
using Microsoft.Win32;
using System.Data.OleDb;
using Act.Shared.Collections;
using System.Runtime.InteropServices;
using System.Data.SqlClient;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic;

namespace IxviVex
{
    public partial class Merge2Word
    {
        /// <summary>
        /// NoInlining keeps the JIT from inlining this method into callers. The result is true when
        /// any flag is set or any sheet name or message was collected. An unreadable document
        /// returns false after closing the progress dialog and showing a message box, with every
        /// out parameter still assigned as C# requires.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool AnalyzeDocumentFields(WordClass con, out bool nonchoices, out bool mkt, out bool oc, out bool sugar, out bool other, out bool pyp, out bool extraform, out bool eip, out List<string> formTable, out List<string> message, out bool cfc)
        {

            // The dialog title uses the document name, or an empty string when con.doc is null, so
            // the dialog can be built before the null check below.
            ProgressForm progress = new ProgressForm("Loading ...", con.doc?.Name ?? "", 10);
            progress.progressbar.Style = ProgressBarStyle.Marquee;
            progress.progressbar.MarqueeAnimationSpeed = 1000;
            progress.Show();
            progress.Refresh();
            // getout is false, so the assignments below start every flag off as false.
            bool getout = false;
            _Document doc = con.doc;
            if (doc == null)
            {
                progress.Close();
                MessageBox.Show("Unable to read the form.");
                nonchoices = false; mkt = false; oc = false; sugar = false; other = false; pyp = false; extraform = false;
                eip = false; cfc = false;
                formTable = new List<string>(); message = new List<string>();
                return false;
            }
            // fiels is kept in its own variable so the same reference can be released once all
            // passes are done.
            Fields fiels = doc.Fields;
            nonchoices = getout; mkt = getout; oc = getout; sugar = getout; other = getout; pyp = getout;
            extraform = getout; eip = getout;
            cfc = false;
            formTable = new List<string>(); message = new List<string>();
            if (fiels != null && fiels.Count > 0)
            {
                // Each field is handled on its own: its code text is read and classified by
                // prefix, then its COM wrappers are released before the next field.
                foreach (Field f in fiels)
                {
                    if (f == null) continue;
                    Range fc = f.Code;
                    Range fr = f.Result;
                    // Only the code text decides the classification; the result range is fetched
                    // only so it can be released later.
                    string fieldcode = fc.Text;
                    progress.stepprogresbar(fieldcode);
                    // "MERGEFIELD TEK_Cfc_" is exactly 19 characters, so the Substring below
                    // removes just this prefix. For example, code "MERGEFIELD TEK_Cfc_C:Title \*
                    // MERGEFORMAT" leaves "C:Title \* MERGEFORMAT". Its first space-separated
                    // token "C:Title" gives sheet "C" and field "Title" for the switch below.
                    if (!string.IsNullOrWhiteSpace(fieldcode) && fieldcode.StartsWith("MERGEFIELD TEK_Cfc_"))
                    {
                        try
                        {
                            // The first 19 characters are dropped. A code shorter than that
                            // throws, and the empty catch below skips the field.
                            string nam = fieldcode.Substring(19);
                            string[] txt = nam.Split(' ');
                            // Only the first token before a space holds the sheet:field pair;
                            // switches after it play no part.
                            if (txt != null && txt.Length > 0 && !string.IsNullOrWhiteSpace(txt[0]))
                            {
                                string[] tempvalue = txt[0].Split(':');
                                if (tempvalue != null)
                                {
                                    string sheet = "", fie = "";
                                    // Only an exact two-part split yields a sheet. A token with no
                                    // colon, or with two colons such as "A:B:C", falls back to the
                                    // "Articles" sheet, with the first part as the field name.
                                    if (tempvalue.Length == 2)
                                    {
                                        sheet = tempvalue[0];//sheetname
                                        fie = tempvalue[1];//field name
                                    }
                                    else
                                    {
                                        sheet = "Articles";
                                        fie = tempvalue[0];
                                    }
                                    // Case labels are checked top to bottom and the first match
                                    // wins, using ordinal, case-sensitive comparison; that is why
                                    // both "M" and "m" are listed. A name that matches no label
                                    // reaches default.
                                    switch (sheet)
                                    {
                                        // Sheet names in this group are recognized but set no
                                        // flag.
                                        case "M":
                                        case "m":
                                        case string name when name == StringDecoder.Strings.FJXR3KWvpK(78270) || name == StringDecoder.Strings.FJXR3KWvpK(78278) || name == StringDecoder.Strings.FJXR3KWvpK(78286):
                                            break;
                                        case "C":
                                        case "c":
                                        case string name when name == StringDecoder.Strings.FJXR3KWvpK(78310) || name == StringDecoder.Strings.FJXR3KWvpK(78328) || name == StringDecoder.Strings.FJXR3KWvpK(78346):
                                            nonchoices = true;
                                            break;
                                        case string name when name == StringDecoder.Strings.FJXR3KWvpK(78294) || name == StringDecoder.Strings.FJXR3KWvpK(78302) || name == StringDecoder.Strings.FJXR3KWvpK(78364) || name == StringDecoder.Strings.FJXR3KWvpK(78382) || name == StringDecoder.Strings.FJXR3KWvpK(78400):
                                            oc = true;
                                            break;
                                        case "G":
                                        case "g":
                                        case string name when name == StringDecoder.Strings.FJXR3KWvpK(78454) || name == StringDecoder.Strings.FJXR3KWvpK(78468) || name == StringDecoder.Strings.FJXR3KWvpK(78482):
                                            other = true;
                                            break;
                                        case "O":
                                        case "o":
                                        case string name when name == StringDecoder.Strings.FJXR3KWvpK(78418) || name == StringDecoder.Strings.FJXR3KWvpK(78436)
                                            || name == StringDecoder.Strings.FJXR3KWvpK(78496) || name == StringDecoder.Strings.FJXR3KWvpK(78522)
                                            || name == StringDecoder.Strings.FJXR3KWvpK(78548) || name == StringDecoder.Strings.FJXR3KWvpK(78574)
                                            || name == StringDecoder.Strings.FJXR3KWvpK(78600) || name == StringDecoder.Strings.FJXR3KWvpK(78640)
                                            || name == StringDecoder.Strings.FJXR3KWvpK(78672) || name == StringDecoder.Strings.FJXR3KWvpK(78704)
                                            || name == StringDecoder.Strings.FJXR3KWvpK(78736) || name == StringDecoder.Strings.FJXR3KWvpK(78772)
                                            || name == StringDecoder.Strings.FJXR3KWvpK(78810):
                                            extraform = true;
                                            break;
                                        // Unrecognized sheets are collected without duplicates, in
                                        // the order first seen: if sheet "Prices" reaches default
                                        // from two fields, it is added once.
                                        default:
                                            if (!formTable.Contains(sheet))
                                                formTable.Add(sheet);
                                            break;
                                    }
                                }
                            }
                        }
                        catch { }
                    }
                    else if (!string.IsNullOrWhiteSpace(fieldcode) && fieldcode.StartsWith(@"MERGEFIELD TEK_EXVL"))
                    {
                        try
                        {
                            // A 23-character skip is used here. A short code throws and is
                            // ignored.
                            string nam = fieldcode.Substring(23);
                            // The prefix check covers 19 characters but 23 are skipped, so four
                            // more characters after "TEK_EXVL" are dropped before the sheet:field
                            // token is read.
                            string[] txt = nam.Split(' ');
                            if (txt.Length > 0)
                            {
                                string[] tempvalue = txt[0].Split(':');
                                // Unlike the branch above, a token that is not exactly sheet:field
                                // is ignored here. There is no "Articles" fallback and formTable
                                // is not touched.
                                if (tempvalue.Length == 2)
                                {
                                    string sheet = tempvalue[0];
                                    string fie = tempvalue[1];
                                    // Only the field part is compared; cfc becomes true when it
                                    // equals either of the two names, whatever the sheet part
                                    // holds.
                                    if (fie == StringDecoder.Strings.FJXR3KWvpK(78900) || fie == StringDecoder.Strings.FJXR3KWvpK(78932))
                                    {
                                        cfc = true;
                                    }
                                }
                            }
                        }
                        catch { }
                    }
                    // Each release sits in its own try with an empty catch, so a failed release
                    // does not skip the others or end the loop. Looping until the count reaches
                    // zero drops every reference the runtime wrapper holds.
                    try
                    {
                        while (Marshal.ReleaseComObject(fc.Text) > 0) ;
                    }
                    catch
                    {
                    }
                    try
                    {
                        while (Marshal.ReleaseComObject(fc) > 0) ;
                    }
                    catch
                    {
                    }
                    try
                    {
                        while (Marshal.ReleaseComObject(fr) > 0) ;
                    }
                    catch
                    {
                    }
                    // The field itself is released last, after its code and result ranges; none of
                    // these wrappers may be used again in this iteration.
                    try
                    {
                        while (Marshal.ReleaseComObject(f) > 0) ;
                    }
                    catch
                    {
                    }
                }
            }
            // The second pass reads legacy form fields through con.doc; its results add to the
            // flags and formTable left by the merge-field pass.
            if (con.doc.FormFields != null)
            {
                int count = con.doc.FormFields.Count;
                StringBuilder sb = new StringBuilder();
                StringBuilder fullname = new StringBuilder();
                if (count > 0)
                {
                    int i = 0;
                    foreach (FormField formField in con.doc.FormFields)
                    {
                        if (formField == null) continue;
                        List<string> ls = new List<string>();
                        // Every bookmark name on the form field's range is gathered, since each
                        // one is classified as a separate sheet_field name.
                        foreach (Bookmark b in formField.Range.Bookmarks)
                        {
                            if (b == null) continue;
                            ls.Add(b.Name);
                        }
                        sb.AppendLine($"form type: {formField.Type}, {formField.Name}, {ls}");
                        // When the range carries no bookmark, the form field's own name is
                        // classified instead, so each form field contributes at least one name.
                        if (ls.Count == 0) ls.Add(formField.Name);
                        if (ls.Count > 0)
                            foreach (string l in ls)
                            {

                                try
                                {
                                    // Splitting on the first underscore only keeps later
                                    // underscores in the field part. "C_First_Name" gives sheet
                                    // "C" and field "First_Name", while "Total" with no underscore
                                    // goes to sheet "Articles".
                                    string[] tempvalue = l.Split(new char[] { '_' }, 2);
                                    string sheet = "";
                                    string fie = "";
                                    if (tempvalue.Length == 2)
                                    {
                                        sheet = tempvalue[0];//sheetname
                                        fie = tempvalue[1];//field name
                                    }
                                    else
                                    {
                                        sheet = "Articles";
                                        fie = tempvalue[0];
                                    }
                                    // This switch lists only upper-case single letters, so
                                    // "c_Name" does not meet the "C" label and is handled by
                                    // whichever guard matches, or by default.
                                    switch (sheet)
                                    {
                                        case string name when name == StringDecoder.Strings.FJXR3KWvpK(79012) || name == StringDecoder.Strings.FJXR3KWvpK(79020):
                                            break;
                                        case "C":
                                        case string name when name == StringDecoder.Strings.FJXR3KWvpK(79036):
                                            nonchoices = true;
                                            break;
                                        case string name when name == StringDecoder.Strings.FJXR3KWvpK(79028) || name == StringDecoder.Strings.FJXR3KWvpK(79054):
                                            oc = true;
                                            break;
                                        case "G":
                                        case string name when name == StringDecoder.Strings.FJXR3KWvpK(79072):
                                            other = true;
                                            break;
                                        case "O":
                                        case string name when name == StringDecoder.Strings.FJXR3KWvpK(79086):
                                            extraform = true;
                                            break;
                                        default:
                                            if (!formTable.Contains(sheet))
                                                formTable.Add(sheet);
                                            break;
                                    }
                                }
                                catch { }
                            }
                        i++;
                    }
                }
            }

            // The third pass reads checkbox controls embedded as inline shapes, classified into
            // the same flags and formTable.
            if (con.doc.InlineShapes != null)
            {
                int count = con.doc.InlineShapes.Count;
                foreach (InlineShape s in con.doc.InlineShapes)
                {
                    // Any failure on one shape, such as a missing property or a value that is not
                    // a string, is swallowed and the next shape is read.
                    try
                    {
                        if (s.OLEFormat != null)
                        {
                            var formfield = s.OLEFormat;
                            // Only ActiveX checkboxes of this class are read; other OLE objects
                            // are passed over.
                            if (formfield.ClassType == "Forms.CheckBox.1")
                            {

                                // The control object is late-bound, so its property is read by
                                // name through reflection and held as dynamic; the string calls
                                // below bind at run time.
                                dynamic vv = s.OLEFormat.Object.GetType().InvokeMember("OLEFormat", BindingFlags.GetProperty, null, s.OLEFormat.Object, null);
                                if (string.IsNullOrWhiteSpace(vv))
                                    vv = s.OLEFormat.Object.GetType().InvokeMember("OLEFormat", BindingFlags.GetProperty, null, s.OLEFormat.Object, null);
                                // The value splits on its first period: "O.Agree.Yes" gives sheet
                                // "O" and field "Agree.Yes", and a value with no period goes to
                                // sheet "Articles".
                                string[] tempvalue = vv.Split(new char[] { '.' }, 2);
                                string sheet = "";
                                string fie = "";
                                if (tempvalue.Length == 2)
                                {
                                    sheet = tempvalue[0];//sheetname
                                    fie = tempvalue[1];//field name
                                }
                                else
                                {
                                    sheet = "Articles";
                                    fie = tempvalue[0];
                                }
                                // The routing matches the merge-field pass, but only "O" has a
                                // lower-case label here; "c" or "g" reach default unless a guard
                                // matches.
                                switch (sheet)
                                {
                                    case string name when name == StringDecoder.Strings.FJXR3KWvpK(79336) || name == StringDecoder.Strings.FJXR3KWvpK(79344):
                                        break;
                                    case "C":
                                    case string name when name == StringDecoder.Strings.FJXR3KWvpK(79360):
                                        nonchoices = true;
                                        break;
                                    case string name when name == StringDecoder.Strings.FJXR3KWvpK(79352) || name == StringDecoder.Strings.FJXR3KWvpK(79378):
                                        oc = true;
                                        break;
                                    case "G":
                                    case string name when name == StringDecoder.Strings.FJXR3KWvpK(79432):
                                        other = true;
                                        break;
                                    case "O":
                                    case "o":
                                    case string name when name == StringDecoder.Strings.FJXR3KWvpK(79396) || name == StringDecoder.Strings.FJXR3KWvpK(79414)
                                        || name == StringDecoder.Strings.FJXR3KWvpK(79446) || name == StringDecoder.Strings.FJXR3KWvpK(79472)
                                        || name == StringDecoder.Strings.FJXR3KWvpK(79498) || name == StringDecoder.Strings.FJXR3KWvpK(79524)
                                        || name == StringDecoder.Strings.FJXR3KWvpK(79550) || name == StringDecoder.Strings.FJXR3KWvpK(79590)
                                        || name == StringDecoder.Strings.FJXR3KWvpK(79622) || name == StringDecoder.Strings.FJXR3KWvpK(79654)
                                        || name == StringDecoder.Strings.FJXR3KWvpK(79686) || name == StringDecoder.Strings.FJXR3KWvpK(79722)
                                        || name == StringDecoder.Strings.FJXR3KWvpK(79760):
                                        extraform = true;
                                        break;
                                    default:
                                        if (!formTable.Contains(sheet))
                                            formTable.Add(sheet);
                                        break;
                                }
                            }
                        }
                    }
                    catch { }
                }
            }

            // The Fields collection is released once all three passes are done, ignoring failures
            // as above.
            try
            {
                while (Marshal.ReleaseComObject(fiels) > 0) ;
            }
            catch
            {
            }
            // The collection is then fetched again from the document and released the same way.
            try
            {
                while (Marshal.ReleaseComObject(con.doc.Fields) > 0) ;
            }
            catch
            {
            }


            // This is the normal exit for the dialog; the early return above closes it separately.
            progress.Close();
            // For example, a document whose only match is an unrecognized sheet leaves every flag
            // false but formTable non-empty, so the method still returns true.
            return nonchoices || mkt || oc || sugar || other || pyp || extraform || eip || formTable.Count > 0 || message.Count > 0;

        }
    }
}
