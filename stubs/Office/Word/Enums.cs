// Stand-in for Word (Microsoft.Office.Interop.Word): the Wd* enumerations that 001 names, with the members it uses
// (and the few that the stand-in itself tells apart: save formats and options, collapse end, the character unit).
namespace Microsoft.Office.Interop.Word
{
    public enum WdAlertLevel { wdAlertsNone, wdAlertsAll }
    public enum WdAutoFitBehavior { wdAutoFitFixed, wdAutoFitContent, wdAutoFitWindow }
    public enum WdBorderType { wdBorderTop, wdBorderLeft, wdBorderBottom, wdBorderRight, wdBorderHorizontal, wdBorderVertical }
    public enum WdBreakType { wdPageBreak }
    public enum WdCollapseDirection { wdCollapseStart, wdCollapseEnd }
    public enum WdContentControlType { wdContentControlRichText, wdContentControlText, wdContentControlComboBox, wdContentControlCheckBox }
    public enum WdDefaultFilePath { wdUserTemplatesPath }
    public enum WdDefaultTableBehavior { wdWord9TableBehavior }
    public enum WdDeleteCells { wdDeleteCellsEntireRow }
    public enum WdFieldType { wdFieldEmpty, wdFieldDocVariable, wdFieldFormTextInput, wdFieldFormCheckBox }
    public enum WdHeaderFooterIndex { wdHeaderFooterPrimary }
    public enum WdInlineShapeType { wdInlineShapePicture, wdInlineShapeEmbeddedOLEObject }
    public enum WdLineSpacing { wdLineSpaceSingle }
    public enum WdLineStyle { wdLineStyleNone, wdLineStyleSingle, wdLineStyleDouble }
    public enum WdMovementType { wdExtend }
    public enum WdNewDocumentType { wdNewBlankDocument }
    public enum WdParagraphAlignment { wdAlignParagraphLeft, wdAlignParagraphRight }
    public enum WdPreferredWidthType { wdPreferredWidthPercent }
    public enum WdRelativeHorizontalPosition { wdRelativeHorizontalPositionPage }
    public enum WdRelativeHorizontalSize { wdRelativeHorizontalSizePage }
    public enum WdRelativeVerticalPosition { wdRelativeVerticalPositionPage }
    public enum WdRelativeVerticalSize { wdRelativeVerticalSizePage }
    public enum WdSaveFormat { wdFormatDocumentDefault, wdFormatHTML, wdFormatPDF }
    public enum WdSaveOptions { wdDoNotSaveChanges, wdSaveChanges }
    public enum WdUnderline { wdUnderlineNone, wdUnderlineSingle }
    public enum WdUnits { wdCharacter = 1, wdLine, wdCell } // 001 also passes the number 1 as the character unit
    public enum WdWindowState { wdWindowStateMaximize }
    public enum WdWrapType { wdWrapSquare }
}
