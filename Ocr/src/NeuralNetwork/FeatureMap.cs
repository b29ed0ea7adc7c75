/*
 * Holds a two-dimensional grid of activations with matching gradient and stored-sum grids, all
 * indexed [x, y]. It exposes them through IFeatureSet as a flat row-major sequence, so a dense
 * stage can read values and write gradients back. InputValues loads a flat array into both the
 * values and the sums that GetDerivativeAt later reads. CalcError and CalcGradient compare a
 * target grid with the values passed through Sigmoid.
 */
using System;
using System.Collections.Generic;

namespace Ocr.NeuralNetwork
{
    public class FeatureMap : IFeatureSet
    {
        public int Width;
        public int Height;
        public double[,] Values;
        public double[,] Gradient;
        private double[,] _sums;

        public FeatureMap( int size )
            : this( size, size )
        {
        }

        public FeatureMap( int sizex, int sizey )
        {
            Values = new double[ sizex, sizey ];
            Gradient = new double[ sizex, sizey ];
            _sums = new double[ sizex, sizey ];

            Width = sizex;
            Height = sizey;
        }

        private const double A = 1.7159;
        private const double S = 2.0 / 3.0;
        public double Sigmoid( double x )
        {
            // The scaling puts Sigmoid(1) at about 1.0.
            return A * Math.Tanh( S * x );
        }

        public double CalcError( double[,] target )
        {
            double error = 0;

            for( int j = 0 ; j < Height ; j++ )
            {
                for( int i = 0 ; i < Width ; i++ )
                {
                    // Values pass through Sigmoid here, so the error is the sum of absolute
                    // differences between the target and the squashed grid.
                    double val = Sigmoid( Values[ i, j ] );
                    error += Math.Abs( target[ i, j ] - val );
                }
            }

            return error;
        }

        public void InputValues( params double[] input )
        {
            for( int j = 0 ; j < Height ; j++ )
            {
                for( int i = 0 ; i < Width ; i++ )
                {
                    // Input is row-major: with Width 28, input[30] goes to (2, 1).
                    Values[ i, j ] = input[ i + j * Width ];
                    _sums[ i, j ] = input[ i + j * Width ];
                }
            }
        }

        public void CalcGradient( double[,] target )
        {
            for( int j = 0 ; j < Height ; j++ )
            {
                for( int i = 0 ; i < Width ; i++ )
                {
                    double val = Sigmoid( Values[ i, j ] );
                    double diff = target[ i, j ] - val;
                    double dx = SigmoidDiff( Values[ i, j ] );
                    Gradient[ i, j ] = dx * diff;
                }
            }
        }

        public double SigmoidDiff( double x )
        {
            double a = Sigmoid( x );

            // Equals 1 - a * a for a = Sigmoid(x), which is 1 at x = 0.
            return ( 1 - a ) * ( 1 + a );
        }

        #region IFeatureSet Members

        public int GetSize()
        {
            return Width * Height;
        }

        public IEnumerable<double> GetValues()
        {
            for( int y = 0 ; y < Height ; ++y )
            {
                for( int x = 0 ; x < Width ; ++x )
                {
                    yield return Values[ x, y ];
                }
            }
        }

        public double GetValueAt( int i )
        {
            return Values[ i % Width, i / Width ];
        }

        public void SetGradientAt( double value, int i )
        {
            Gradient[ i % Width, i / Width ] = value;
        }

        public double GetDerivativeAt( int i )
        {
            // A * S * sech² of the scaled stored sum is the slope of Sigmoid at that sum, about
            // 1.144 at zero; only InputValues sets the sums it reads.
            return A * S * Math.Pow(1/Math.Cosh( S * _sums[ i % Width, i / Width ] ),2);
        }

        #endregion
    }
}
