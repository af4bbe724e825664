/*
 * Plain value structs: a pair of double coordinates, and a color held as four bytes.
 */
namespace Pelberia.Client.Controls.TextOverlay.Legacy.GraphicLayer
{
    public struct Point
    {
        public double X { get; set; }
        public double Y { get; set; }
    }

    public struct Color
    {
        public byte A { get; set; }
        public byte B { get; set; }
        public byte G { get; set; }
        public byte R { get; set; }
    }
}
