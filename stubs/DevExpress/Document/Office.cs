// Stand-in for DevExpress Office (DevExpress.Office, DevExpress.Office.Utils); not the real library: measurement units of the plain document stand-in.
namespace DevExpress.Office
{
    /// <summary>Unit in which shape sizes of a document are given.</summary>
    public enum DocumentUnit
    {
        Document,
        Centimeter,
        Millimeter
    }
}

namespace DevExpress.Office.Utils
{
    using DevExpress.Office;

    /// <summary>Converts document units to PDF points (1/72 inch).</summary>
    public static class Units
    {
        public static float ToPoints(float value, DocumentUnit unit)
        {
            switch (unit)
            {
                case DocumentUnit.Centimeter: return value * 72f / 2.54f;
                case DocumentUnit.Millimeter: return value * 72f / 25.4f;
                default: return value * 72f / 300f;
            }
        }
    }
}
