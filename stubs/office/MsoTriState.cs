// Stand-in for the Office core interop assembly (office.dll, Microsoft.Office.Core; not served): MsoTriState.
namespace Microsoft.Office.Core
{
    public enum MsoTriState
    {
        msoTrue = -1,
        msoFalse = 0
    }
}
