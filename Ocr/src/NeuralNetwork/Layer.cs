/*
 * Base of every layer: a node array, a flat weight array sized by the subclass, and a Calculate
 * step that fills the nodes from the previous layer, with ApplyActivationFunction as an optional
 * second step.
 */
using System;

namespace Ocr.NeuralNetwork
{
    public abstract class Layer
    {
        public double[] _weights;
        public double[] Nodes;

        public abstract void Calculate( Layer prev );

        public Layer( int nodeCount, int weightCount )
        {
            Nodes = new double[ nodeCount ];
            _weights = new double[ weightCount ];
        }

        public void ClearValues()
        {
            for( int i = 0 ; i < Nodes.Length ; i++ )
            {
                Nodes[ i ] = -1;
            }
        }

        public void SetWeight( int weightIdx, double value )
        {
            _weights[ weightIdx ] = value;
        }

        public virtual void ApplyActivationFunction()
        {
        }


        private const double bound = 1.0e+20;
        /// <summary>
        /// Equals tanh(value), so 0 maps to 0 and 1 to about 0.762; the exponential is clamped at
        /// 1e20 so it stays finite.
        /// </summary>
        public double ActivationFunction( double value )
        { return 2 / ( 1 + Exp( -2 * value ) ) - 1; }

        private static double Exp( double value ) { return Bound( Math.Exp( value ) ); }
        private static double Bound( double value ) { if( value < -bound ) return -bound; else return value > bound ? bound : value; }
    }
}
