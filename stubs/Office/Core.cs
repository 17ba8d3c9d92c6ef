// Stand-in for Office's shared library (Microsoft.Office.Core): the Mso* enumerations that 001's Word code names.
namespace Microsoft.Office.Core
{
    public enum MsoScaleFrom { msoScaleFromTopLeft }
    public enum MsoShapeType { msoPicture }
    public enum MsoTriState { msoFalse, msoTrue, msoCTrue }
}
