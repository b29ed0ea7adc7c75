/*
 * Implements a dense stage over any IFeatureSet, with weights indexed [input, output] plus one
 * bias per output. A training step runs ComputeOutputs and then sets gradients: on the last stage
 * through UpdateOutputGradients with targets, otherwise through the following stage calling
 * SetGradientAt. It then runs UpdateWeightsAndGradients, which hands input gradients back through
 * the input's SetGradientAt. GetDerivativeAt reads the sums stored by ComputeOutputs, so that call
 * must come first.
 */
using System;
using System.Collections.Generic;

namespace Ocr.NeuralNetwork
{
    public class FullyConnected : IFeatureSet
    {
        private double[,] _weights;
        private double[] _sums;
        private double[] _biases;
        public double[] Values;
        private double[] _gradient;
        private int _size = 2;
        private IFeatureSet _input;

        public FullyConnected( IFeatureSet fs, int size )
        {
            _input = fs;
            _size = size;

            _weights = new double[ _input.GetSize(), _size ];
            _sums = new double[ _size ];
            _biases = new double[ _size ];
            Values = new double[ _size ];
            _gradient = new double[ _size ];
        }

        public void InitWeights( Random rnd )
        {
            for( int i = 0 ; i < _size ; i++ )
            {
                double range = 2.4;

                for( int j = 0 ; j < _input.GetSize() ; j++ )
                {
                    // Uniform in [-2.4, 2.4) over fan-in plus one for the bias; with 4 inputs each
                    // weight and bias lies within ±0.48.
                    _weights[ j, i ] = ( ( rnd.NextDouble() * 2 * range ) - range ) / ( _input.GetSize() + 1 );
                }

                _biases[ i ] = ( ( rnd.NextDouble() * 2 * range ) - range ) / ( _input.GetSize() + 1 );
            }
        }

        public void ComputeOutputs()
        {
            for( int o = 0 ; o < _size ; o++ )
            {
                _sums[ o ] = 0;

                for( int i = 0 ; i < _input.GetSize() ; i++ )
                {
                    // Reads the input through GetValueAt, so a FeatureMap input is consumed in
                    // row-major order.
                    _sums[ o ] += _input.GetValueAt( i ) * _weights[ i, o ];
                }

                _sums[ o ] += _biases[ o ];

                Values[ o ] = Sigmoid( _sums[ o ] );
            }
        }

        public double GetError( double[] tValue )
        {
            double error = 0;

            for( int i = 0 ; i < _size ; i++ )
            {
                error += Math.Abs( tValue[ i ] - Values[ i ] );
            }

            return error;
        }

        public void UpdateOutputGradients( double[] tValue )
        {
            for( int i = 0 ; i < _size ; i++ )
            {
                double dx = GetDerivativeAt( i );

                // The error term is target minus output, which is why the weight update below adds
                // rather than subtracts.
                _gradient[ i ] = dx * ( tValue[ i ] - Values[ i ] );
            }
        }

        public void UpdateWeightsAndGradients( double alpha )
        {
            // Input gradients are computed before any weight changes, so they use the same weights
            // that produced the outputs; swapping the two loops would mix in the updated weights.
            for( int i = 0 ; i < _input.GetSize() ; i++ )
            {
                double dx = _input.GetDerivativeAt( i );

                double sum = 0.0;

                for( int j = 0 ; j < _size ; j++ )
                {
                    sum += _gradient[ j ] * _weights[ i, j ];
                }

                _input.SetGradientAt( dx * sum, i );
            }

            for( int j = 0 ; j < _size ; j++ )
            {
                for( int i = 0 ; i < _input.GetSize() ; i++ )
                {
                    // Each weight moves by the learning rate times this output's gradient times
                    // the input value that fed it; the bias acts as an input fixed at 1.
                    _weights[ i, j ] += ( alpha * _gradient[ j ] ) * _input.GetValueAt( i );
                }

                _biases[ j ] += ( alpha * _gradient[ j ] ) * 1;
            }

        }


        public override string ToString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            for( int i = 0 ; i < _size ; i++ )
            {
                sb.AppendFormat( "{0:F3}=", Values[ i ] );
                for( int w = 0 ; w < _input.GetSize() ; w++ )
                {
                    sb.AppendFormat( "{0:F3}*{1:F3}", _input.GetValueAt( w ), _weights[ w, i ] );

                    // A line break follows only the last term, so with an input of size zero all
                    // outputs share one line.
                    if( w < _input.GetSize() - 1 )
                    {
                        sb.AppendFormat( "+" );
                    }
                    else
                    {
                        sb.AppendLine();
                    }
                }
            }

            return sb.ToString();
        }

        private const double A = 1.7159;
        private const double S = 2.0 / 3.0;

        public static double Sigmoid( double x )
        {
            return A * Math.Tanh( S * x );
        }

        #region IFeatureSet Members

        public int GetSize()
        {
            return _size;
        }

        public IEnumerable<double> GetValues()
        {
            return Values;
        }

        public double GetValueAt( int i )
        {
            return Values[ i ];
        }

        public void SetGradientAt( double value, int i )
        {
            _gradient[ i ] = value;
        }

        public double GetDerivativeAt( int i )
        {
            return A * S * Math.Pow( 1 / Math.Cosh( S * _sums[ i ] ), 2 );
        }

        #endregion
    }
}
