// IxviVex.Resources.Strings: the plug-in's string resources (the .resx and its designer class are missing; written
// from the keys that ActClass_CustomSubEntities and Merge2Word.HtmlAndFileHelpers read, in their plainest form). Callers name it also
// as IxviVex.Quotes4act.Resources.Strings and as bare Strings: those point here.
namespace IxviVex.Resources
{
    internal class Strings
    {
        // Field values and formats (ActClass_CustomSubEntities)
        internal static string StringsUpper1 { get { return "TRUE"; } }
        internal static string StringsUpper2 { get { return "YES"; } }
        internal static string StringsLower1 { get { return "true"; } }
        internal static string StringsLower2 { get { return "yes"; } }
        internal static string True { get { return "True"; } }
        internal static string False { get { return "False"; } }
        internal static string fieldprefix { get { return "_"; } }
        internal static string Currency { get { return "$"; } }
        internal static string currencyAlt { get { return ","; } }
        internal static string CurrencySymbol { get { return "$"; } }
        internal static string SystemLocale { get { return "en-US"; } }
        internal static string lessThan255Characters { get { return "en-US"; } }
        internal static string Division0 { get { return "en-US"; } }
        internal static string Period { get { return "."; } }
        internal static string HHmm { get { return "HH:mm"; } }
        internal static string TwoDigitNumeric { get { return "0.00"; } }
        internal static string DisplayName { get { return "DisplayName"; } }
        internal static string PartnerNumber { get { return "{0}{1}"; } }
        internal static string frmClass_getFieldDescriptor_Field_Exception { get { return "The field \"{0}\" was not found."; } }
        internal static string setFieldErrorMsg { get { return "The field \"{0}\" could not be set to \"{1}\": {2}"; } }
        internal static string partnerNumberNotFoundMessage_part1 { get { return ": no number was found in the field \""; } }
        internal static string partnerNumberNotFoundMessage_part2 { get { return "\"."; } }

        // Word HTML handling (Merge2Word.HtmlAndFileHelpers): temp file extensions, Word-only markup to strip, image references
        internal static string mergeprocess_GetTempFileName_HTM { get { return ".htm"; } }
        internal static string mergeprocess_GetTempFileName_HTML { get { return ".html"; } }
        internal static string mergeprocess_FilterWordDocHTML_find { get { return "\r\n"; } }
        internal static string mergeprocess_FilterWordDocHTML_replace { get { return " "; } }
        internal static string mergeprocess_FilterWordDocHTML_start1 { get { return "<!--[if"; } }
        internal static string mergeprocess_FilterWordDocHTML_end1 { get { return "<![endif]-->"; } }
        internal static string mergeprocess_FilterWordDocHTML_start2 { get { return "<xml>"; } }
        internal static string mergeprocess_FilterWordDocHTML_end2 { get { return "</xml>"; } }
        internal static string mergeprocess_FilterWordDocHTML_start3 { get { return "<meta "; } }
        internal static string mergeprocess_FilterWordDocHTML_end3 { get { return ">"; } }
        internal static string mergeprocess_FilterWordDocHTML_start4 { get { return "<link "; } }
        internal static string mergeprocess_FilterWordDocHTML_end4 { get { return ">"; } }
        internal static string mergeprocess_FilterWordDocHTML_start5 { get { return "<o:p"; } }
        internal static string mergeprocess_FilterWordDocHTML_end5 { get { return ">"; } }
        internal static string mergeprocess_FilterWordDocHTML_start6 { get { return "<o:"; } }
        internal static string mergeprocess_FilterWordDocHTML_end6 { get { return ">"; } }
        internal static string mergeprocess_FilterWordDocHTML_start7 { get { return "</o:"; } }
        internal static string mergeprocess_FilterWordDocHTML_end7 { get { return ">"; } }
        internal static string mergeprocess_FilterWordDocHTML_start8 { get { return "<w:"; } }
        internal static string mergeprocess_FilterWordDocHTML_end8 { get { return ">"; } }
        internal static string mergeprocess_FilterWordDocHTML_start9 { get { return "</w:"; } }
        internal static string mergeprocess_FilterWordDocHTML_end9 { get { return ">"; } }
        internal static string mergeprocess_FilterWordDocHTML_start10 { get { return "<v:"; } }
        internal static string mergeprocess_FilterWordDocHTML_end10 { get { return ">"; } }
        internal static string mergeprocess_FilterWordDocHTML_start11 { get { return "</v:"; } }
        internal static string mergeprocess_FilterWordDocHTML_end11 { get { return ">"; } }
        internal static string mergeprocess_FilterWordDocHTML_start12 { get { return "<m:"; } }
        internal static string mergeprocess_FilterWordDocHTML_end12 { get { return ">"; } }
        internal static string mergeprocess_FilterWordDocHTML_start13 { get { return "</m:"; } }
        internal static string mergeprocess_FilterWordDocHTML_end13 { get { return ">"; } }
        internal static string mergeprocess_FilterWordDocHTML_start14 { get { return "<style"; } }
        internal static string mergeprocess_FilterWordDocHTML_end14 { get { return "</style>"; } }
        internal static string mergeprocess_FilterWordDocHTML_start15 { get { return "<!--"; } }
        internal static string mergeprocess_FilterWordDocHTML_end15 { get { return "-->"; } }
        internal static string mergeprocess_FilterWordDocHTML_start16 { get { return "<![if"; } }
        internal static string mergeprocess_FilterWordDocHTML_end16 { get { return "]>"; } }
        internal static string mergeprocess_FilterWordDocHTML_start17 { get { return "<![endif"; } }
        internal static string mergeprocess_FilterWordDocHTML_end17 { get { return "]>"; } }
        internal static string mergeprocess_FilterWordDocHTML_remove1 { get { return "&nbsp;"; } }
        internal static string mergeprocess_FilterWordDocHTML_remove2 { get { return "<span></span>"; } }
        internal static string mergeprocess_FilterWordDocHTML_remove3 { get { return "<p></p>"; } }
        internal static string mergeprocess_GetDocumentName_separator { get { return "/"; } }
        internal static string mergeprocess_GetImagePath_src { get { return "src=\""; } }
        internal static string mergeprocess_GetImagePath_end { get { return "\""; } }
        internal static string mergeprocess_MakeWordImagePathsAbsolute_protocol { get { return "://"; } }
        internal static string mergeprocess_MakeWordImagePathsAbsolute_startsWith { get { return "file:"; } }
        internal static string mergeprocess_MakeWordImagePathsAbsolute_prefix { get { return "file:///"; } }
        internal static string mergeprocess_MakeWordImagePathsAbsolute_find { get { return "\\"; } }
        internal static string mergeprocess_MakeWordImagePathsAbsolute_replace { get { return "/"; } }
        internal static string mergeprocess_MakeWordImagePathsAbsolute_HTML_protocol { get { return "://"; } }
        internal static string mergeprocess_MakeWordImagePathsAbsolute_HTML_startsWith { get { return "file:"; } }
        internal static string mergeprocess_MakeWordImagePathsAbsolute_HTML_prefix { get { return "file:///"; } }
        internal static string mergeprocess_MakeWordImagePathsAbsolute_HTML_find { get { return "\\"; } }
        internal static string mergeprocess_MakeWordImagePathsAbsolute_HTML_replace { get { return "/"; } }
        internal static string mergeprocess_EmbedImages_protocol { get { return "://"; } }
        internal static string mergeprocess_EmbedImages_startsWith { get { return "cid:"; } }
        internal static string mergeprocess_EmbedImages_find { get { return "/"; } }
        internal static string mergeprocess_EmbedImages_replace { get { return "\\"; } }
        internal static string mergeprocess_EmbedImages_separator { get { return "@"; } }
        internal static string mergeprocess_EmbedImages_format { get { return "cid:{0}"; } }
        internal static string mergeprocess_SaveAsHtml_pr_files { get { return "\\"; } }
        internal static string mergeprocess_GetHTML_pr_files { get { return "\\"; } }
        internal static string mergeprocess_GetHTML_src { get { return "src=\""; } }
        internal static string mergeprocess_GetHTML_startHTML { get { return "<head"; } }
        internal static string mergeprocess_GetHTML_endHTML { get { return "</head>"; } }
        internal static string mergeprocess_GetHTML_endHTML_tag { get { return "</head>"; } }
        internal static string mergeprocess_GetHTML_endHTML_tag2 { get { return "</head>"; } }

        // Log lines of Merge2Word.Merge(Merge_Records)
        internal static string RootCompName_MergePDFContacts_PDFs { get { return "PDF documents"; } }
        internal static string RootCompName_MergePDFContacts_Docs { get { return "Word documents"; } }
        internal static string RootCompName_MergePDFContacts_emails { get { return "e-mails"; } }
        internal static string RootCompName_MergePDFContacts_contacts { get { return "related contacts"; } }
        internal static string Merge2Word_Merge_DEBUG { get { return "Merging to {0} from a {1}."; } }
        internal static string s40f52d6569bd4c7f89ad5a359621e813 { get { return "Merge finished."; } }
    }
}
