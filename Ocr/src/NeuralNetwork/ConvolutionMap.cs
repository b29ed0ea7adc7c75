/*
 * Produces one output feature map by sliding a square kernel over a stack of input maps. The
 * constructor sizes the square output from the first input map's width. InitializeWeights fills
 * the kernel with small random values and zeroes the bias. Apply writes each output cell as
 * Sigmoid of the kernel-weighted input windows, summed over all maps, plus the bias. While kernel
 * and bias are still all zero, Apply yields Sigmoid(0) = 0 everywhere.
 */
using System;
using System.Linq;


namespace Ocr.NeuralNetwork
{
    public class ConvolutionMap : FeatureMap
    {
        public int KernalSize;
        public FeatureMap[] InputFeatureMaps;
        public double[, ,] Kernal;
        public double bias;
        private int _offset;
        /// <summary>
        /// Output side is the input width minus the kernel plus one. With a 32-wide input and kernel 5
        /// that gives 32 - 5 + 1 = 28.
        /// </summary>
        public ConvolutionMap( int kernalSize, params FeatureMap[] featureMaps )
            : base( featureMaps.First().Width - kernalSize + 1 )
        {
            KernalSize = kernalSize;
            InputFeatureMaps = featureMaps;
            _offset = kernalSize / 2;
            Kernal = new double[ featureMaps.Length, kernalSize, kernalSize ];
        }

        public void InitializeWeights( Random rnd )
        {
            bias = 0;

            for( int i = 0 ; i < InputFeatureMaps.Length ; i++ )
            {
                for( int x = 0 ; x < KernalSize ; x++ )
                {
                    for( int y = 0 ; y < KernalSize ; y++ )
                    {
                        double range = 2.4;
                        // Draws uniformly from [-2.4, 2.4) and divides by the fan-in; a 5x5 kernel
                        // over 6 input maps gives a divisor of 150, so each weight lies within
                        // about ±0.016.
                        Kernal[ i, y, x ] = ( ( rnd.NextDouble() * 2 * range ) - range ) / ( KernalSize * KernalSize * InputFeatureMaps.Length );
                    }
                }
            }
        }

        public void BackProp() { }

        public void Apply()
        {
            for( int y = 0 ; y < Height ; y++ )
            {
                for( int x = 0 ; x < Width ; x++ )
                {
                    double value = 0;

                    for( int z = 0 ; z < InputFeatureMaps.Length ; z++ )
                    {
                        for( int y2 = 0 ; y2 < KernalSize ; y2++ )
                        {
                            for( int x2 = 0 ; x2 < KernalSize ; x2++ )
                            {
                                // The window's top-left input cell is (x, y); the output is kernel
                                // size minus one narrower than the first input map, so x + x2
                                // stays inside every input map that is at least that wide.
                                value += Kernal[ z, x2, y2 ] * InputFeatureMaps[ z ].Values[ x + x2, y + y2 ];
                            }
                        }
                    }

                    Values[ x, y ] = Sigmoid( value + bias );
                }
            }
        }
    }
}
