/*
 * Holds one mutable RGB colour as three bytes; the parameterless constructor gives black, which
 * Palette uses for new and out-of-range entries.
 */
namespace SpriteEd
{
    public class Colour
    {
        public byte Red { get; set; }
        public byte Green { get; set; }
        public byte Blue { get; set; }

        public Colour()
        {
            Red = 0;
            Green = 0;
            Blue = 0;
        }
        
        public Colour(byte red, byte green, byte blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
        }
    }
}
