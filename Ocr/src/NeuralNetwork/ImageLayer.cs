/*
 * Stores a width-by-height grid row-major in the flat node array; with width 32, SetValue(3, 1, v)
 * writes node 35.
 */
namespace Ocr.NeuralNetwork
{
    public abstract class ImageLayer : Layer
    {
        public int Width;
        public int Height;

        public void SetValue( int x, int y, double value )
        {
            Nodes[ x + y * Width ] = value;
        }

        public ImageLayer( int width, int height, int weightCount )
            : base( width * height, weightCount )
        {
            Width = width;
            Height = height;
        }
    }
}
