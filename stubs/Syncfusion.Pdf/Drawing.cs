// Stand-in for Syncfusion's Syncfusion.Drawing types (part of Syncfusion.Pdf), which no package
// registry here serves. Only the members PelbeTia calls: a point and a size in PDF points.
namespace Syncfusion.Drawing
{
    public struct PointF
    {
        public PointF(float x, float y) { X = x; Y = y; }
        public float X { get; set; }
        public float Y { get; set; }
    }

    public struct SizeF
    {
        public SizeF(float width, float height) { Width = width; Height = height; }
        public float Width { get; set; }
        public float Height { get; set; }
    }
}
