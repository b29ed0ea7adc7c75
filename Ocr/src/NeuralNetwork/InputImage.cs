/*
 * Turns a box on a page image into a 28x28 inverted grayscale byte grid, and serves as the
 * network's input layer. BoxToMNIST centers the box in a square and averages the page pixels under
 * each grid cell. It then inverts them, stretches the sampled range to 0..255 and records that
 * range on the box as Contrast. Calculate does nothing because the forward pass starts from the
 * layer after this one.
 */
using System;
using System.Linq;


namespace Ocr.NeuralNetwork
{
    public class InputImage : ImageLayer
    {
        public const int MnistSide = 28;

        public InputImage( int width, int height )
            : base( width, height, 0 )
        {

        }

        public static byte[] BoxToMNIST( PageImage pi, Box box )
        {
            int width = MnistSide;
            int height = MnistSide;
            int count = width * height;

            byte[] unpadded = new byte[ count ];

            var xLeft = (double)box.Left;
            var yTop = (double)box.Top;

            int boxWidth = box.Width();
            int boxHeight = box.Height();

            int endy = MnistSide - 1;
            int endx = MnistSide - 1;
            int starty = 0;
            int startx = 0;

            double pixelWidth;
            if( boxWidth > boxHeight )
            {
                // The shorter side is padded evenly; for a box 28 wide and 14 high the top moves
                // up 7, each cell spans one page pixel, and sampling starts at row 7.
                yTop -= ( boxWidth - boxHeight ) / 2.0;

                boxHeight = boxWidth;

                pixelWidth = (double)boxWidth / MnistSide;


                starty = (int)Math.Floor( ( box.Top - yTop ) / pixelWidth );
                endy = (int)Math.Min( Math.Ceiling( ( box.Bottom - yTop + 1 ) / pixelWidth ), MnistSide - 1 );
            }
            else if( boxHeight > boxWidth )
            {
                xLeft -= ( boxHeight - boxWidth ) / 2.0;
                boxWidth = boxHeight;
                pixelWidth = (double)boxWidth / MnistSide;
                startx = (int)Math.Floor( ( box.Left - xLeft ) / pixelWidth );
                endx = (int)Math.Min( Math.Ceiling( ( box.Right - xLeft + 1 ) / pixelWidth ), MnistSide - 1 );
            }
            else
            {
                pixelWidth = (double)boxWidth / MnistSide;
            }


            // brightest collects the largest inverted value and darkest the smallest.
            byte brightest = 0;
            byte darkest = 255;
            // Rows and columns outside the start and end range are never sampled; they stay 0 and
            // take no part in the brightest and darkest search.
            for( int y = starty ; y <= endy ; y++ )
            {
                double cy = y * pixelWidth + yTop;
                for( int x = startx ; x <= endx ; x++ )
                {
                    double cx = x * pixelWidth + xLeft;
                    var unpx = pi.GetAvgOrig( cx, cy, cx + pixelWidth, cy + pixelWidth );

                    byte v = (byte)( 255 - unpx );
                    if( v > brightest )
                    {
                        brightest = v;
                    }

                    if( v < darkest )
                    {
                        darkest = v;
                    }

                    unpadded[ x + y * MnistSide ] = v;
                }
            }

            int diff = brightest - darkest;

            // A uniform crop leaves the values unstretched and the box's Contrast unchanged.
            if( diff > 0 )
            {
                for( int y = starty ; y <= endy ; y++ )
                {
                    for( int x = startx ; x <= endx ; x++ )
                    {
                        // The integer stretch maps darkest to 0 and brightest to 255; with darkest
                        // 40 and brightest 200, a value of 120 becomes 80 * 255 / 160 = 127.
                        unpadded[ x + y * MnistSide ] = (byte)( ( unpadded[ x + y * MnistSide ] - darkest ) * 255 / diff );
                    }
                }

                box.Contrast = diff / 255.0;
            }

            return unpadded;
        }

        public override void Calculate( Layer prev )
        {
        }
    }
}
