// Stand-in for OxyPlot.WindowsForms.PngExporter (not served by any registry): the same members,
// rendering through OxyPlot.SkiaSharp's PngExporter.
using System.IO;

namespace OxyPlot.WindowsForms
{
    public class PngExporter
    {
        public int Width { get; set; } = 700;
        public int Height { get; set; } = 400;

        public void Export(IPlotModel model, Stream stream)
        {
            new OxyPlot.SkiaSharp.PngExporter { Width = Width, Height = Height }.Export(model, stream);
        }
    }
}
