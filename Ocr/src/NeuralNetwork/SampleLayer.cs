/*
 * Averages square blocks of the previous layer's feature maps, stepped two cells apart, with one
 * output map per input map. Each average is scaled by a per-map coefficient and a per-map bias is
 * added. The constructor records each node's bias link and block links. Calculate forms the raw
 * values, and ApplyActivationFunction squashes them in a later call.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace Ocr.NeuralNetwork
{

    public class SampleLayer : Layer
    {
        List<List<Connection>> _Connections;
        int _mapSize;
        int receptiveFieldSize;

        /// <summary>
        /// Two weights per map: the bias at 2m and the shared coefficient at 2m + 1.
        /// </summary>
        public SampleLayer( int mapCount, int receptiveFieldEdge, int edge )
            : base( mapCount * edge * edge, mapCount * 2 )
        {
            _mapSize = edge * edge;

            receptiveFieldSize = receptiveFieldEdge * receptiveFieldEdge;
            // The input map edge is recovered as edge times the field edge, 14 * 2 = 28 in the
            // character network.
            int nextMapEdge = edge * receptiveFieldEdge;

            int nextMapSize = nextMapEdge * nextMapEdge;
            _Connections = new List<List<Connection>>();

            double receptiveFieldSizeRec = 1.0 / receptiveFieldSize;

            for( int m = 0 ; m < mapCount ; m++ )
            {
                for( int m2 = 0 ; m2 < mapCount ; m2++ )
                {
                    int offset = m2 * nextMapSize;

                    // Only m2 == m gets past this check, so each output map reads only the input
                    // map with the same index, at offset m * nextMapSize.
                    if( m2 != m )
                        continue;


                    for( int dy = 0 ; dy < edge ; dy++ )
                    {
                        for( int dx = 0 ; dx < edge ; dx++ )
                        {
                            int neuronIndex = dx + dy * edge + m * _mapSize;

                            int wIdx = m * 2;
                            List<Connection> c = new List<Connection>();
                            c.Add( new Connection( int.MaxValue, wIdx++ ) );

                            for( int i = 0 ; i < receptiveFieldEdge ; i++ )
                            {
                                for( int j = 0 ; j < receptiveFieldEdge ; j++ )
                                {
                                    // For map 1, dx 3 and dy 0, the block is input nodes 790, 791,
                                    // 818 and 819.
                                    c.Add( new Connection( j + dx * 2 + ( i + dy * 2 ) * nextMapEdge + offset, wIdx ) );
                                }
                            }

                            _Connections.Add( c );
                        }
                    }
                }
            }

        }

        public override void ApplyActivationFunction()
        {
            for( int i = 0 ; i < Nodes.Count() ; i++ )
            {
                Nodes[ i ] = ActivationFunction( Nodes[ i ] );
            }
        }

        public override void Calculate( Layer prev )
        {
            double receptiveFieldSizeRec = 1.0 / receptiveFieldSize;
            for( int i = 0 ; i < Nodes.Count() ; i++ )
            {
                double sum = 0;

                foreach( var neuron in _Connections[ i ] )
                {
                    // Multiplying each input by the reciprocal makes the result the coefficient
                    // times the block mean plus the bias; for values 0.2, 0.4, 0.6 and 0.8,
                    // coefficient 2 and bias 0.1, the sum is 1.1.
                    if( neuron.ToNeuronIndex == int.MaxValue )
                        sum += _weights[ neuron.ToWeightIndex ];
                    else
                        sum += _weights[ neuron.ToWeightIndex ] * prev.Nodes[ neuron.ToNeuronIndex ] * receptiveFieldSizeRec;
                }

                Nodes[ i ] = sum;
            }
        }
    }
}
