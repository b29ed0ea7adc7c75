/*
 * Turns the raw sums into probabilities that add to one, computing exp(x - logSumExp) instead of
 * exp(x) / sum.
 */
using System;
using System.Linq;


namespace Ocr.NeuralNetwork
{
    /// <summary>
    /// Softmax output layer computed with the log-sum-exp trick.
    /// </summary>
    public class FullyConnectedLayerSoftMax : FullyConnectedLayer
    {
        public FullyConnectedLayerSoftMax( int nodeCount, int inputCount )
            : base( nodeCount, inputCount )
        {
        }

        public override void ApplyActivationFunction()
        {
            var nMax = Nodes.Max();
            double expSum = 0;

            foreach( double score in Nodes )
            {
                // Subtracting the maximum keeps every exponent at or below zero; for nodes 1 and 2
                // the log-sum-exp is about 2.313, giving 0.269 and 0.731.
                expSum += Math.Exp( score - nMax );
            }

            var logSumExp = nMax + Math.Log( expSum );

            for( int id = 0 ; id < Nodes.Count() ; id++ )
            {
                Nodes[ id ] = Math.Exp( Nodes[ id ] - logSumExp );
            }
        }
    }
}
