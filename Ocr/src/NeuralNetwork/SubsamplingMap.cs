/*
 * Shrinks an input feature map by averaging each non-overlapping square block of cells, scaling
 * that average by one shared coefficient, adding one bias and passing the result through Sigmoid.
 * The output side is the input width divided by the block size, rounded down. InitializeWeights
 * sets the coefficient and the bias that Apply later reads.
 */
using System;

namespace Ocr.NeuralNetwork
{
    public class SubsamplingMap : FeatureMap
    {
        public double coff;
        
        public double bias;

        public FeatureMap InputFeatureMap;

        private int _neighborSize;

        public SubsamplingMap(int neighborSize, FeatureMap inputFeatureMap)
            : base(inputFeatureMap.Width / neighborSize)
        {
            InputFeatureMap = inputFeatureMap;
            _neighborSize = neighborSize;
        }

        public void InitializeWeights(Random rnd)
        {
            bias = 0;
            // NextDouble in [0, 1) maps to [-2.4, 2.4); for example, 0.75 gives 0.75 * 4.8 - 2.4 =
            // 1.2.
            coff = rnd.NextDouble() * 2.0 * 2.4 - 2.4;
        }

        public void Apply()
        {
            int neighborsCount = _neighborSize * _neighborSize;

            for (int j = 0; j < Height; j++)
            {
                for (int i = 0; i < Width; i++)
                {
                    double sum = 0.0;

                    for (int subJ = 0; subJ < _neighborSize; subJ++)
                    {
                        for (int subI = 0; subI < _neighborSize; subI++)
                        {
                            // With block size 2, output cell (3, 1) sums input cells (6..7, 2..3).
                            sum += InputFeatureMap.Values[i * _neighborSize + subI, j * _neighborSize + subJ];
                        }
                    }

                    Values[i, j] = Sigmoid(sum / neighborsCount * coff + bias);
                }
            }
        }
    }
}
