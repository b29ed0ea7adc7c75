/*
 * Computes each node as a raw weighted sum of the previous layer's first inputCount nodes, with
 * weights stored in per-node blocks of bias followed by weights; ApplyActivationFunction squashes
 * them with tanh in a separate call.
 */
using System;
using System.Linq;

namespace Ocr.NeuralNetwork
{
    public class FullyConnectedLayer : Layer
    {
        private int _inputCount;

        public FullyConnectedLayer( int nodeCount, int inputCount )
            : base( nodeCount, ( nodeCount * inputCount ) + nodeCount )
        {
            _inputCount = inputCount;
        }

        public override void Calculate( Layer prev )
        {
            for( int id = 0 ; id < Nodes.Count() ; id++ )
            {
                // Blocks are inputCount + 1 wide; with 250 inputs, node 2's bias sits at 502 and
                // its weights at 503 to 752.
                int w = id * ( _inputCount + 1 );
                double sum = _weights[ w ];
                w++;

                for( int id2 = 0 ; id2 < _inputCount ; id2++ )
                {
                    sum += _weights[ w + id2 ] * prev.Nodes[ id2 ];
                }

                Nodes[ id ] = sum;
            }
        }

        public override void ApplyActivationFunction()
        {
            for( int id = 0 ; id < Nodes.Count() ; id++ )
            {
                Nodes[ id ] = ActivationFunction( Nodes[ id ] );
            }
        }
    }
}
