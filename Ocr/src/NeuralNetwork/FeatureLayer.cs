/*
 * Implements a convolution over an image layer as explicit per-node connection lists. For each
 * output node the constructor builds one bias link and one link per receptive-field pixel, and all
 * nodes of a map point at the same weight slots. Calculate walks those lists into raw weighted
 * sums, and ApplyActivationFunction squashes them in a separate later call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ocr.NeuralNetwork
{
    /// <summary>
    /// A ToNeuronIndex of int.MaxValue marks a bias link, which adds its weight alone.
    /// </summary>
    public struct Connection
    {
        public int ToNeuronIndex;
        public int ToWeightIndex;
        public Connection( int toNeuronIndex, int toWeightIndex )
        {
            ToNeuronIndex = toNeuronIndex;
            ToWeightIndex = toWeightIndex;
        }
    }
    public class FeatureLayer : Layer
    {
        List<List<Connection>> _Connections;
        int mapSize;

        /// <summary>
        /// The first mapCount weights are per-map biases, followed by each map's kernel; 6 maps of
        /// 5x5 give 6 + 150 = 156 weights shared by 6 * 28 * 28 = 4704 nodes.
        /// </summary>
        public FeatureLayer( ImageLayer imageLayer, int mapCount, int receptiveFieldEdge, int edge )
            : base( mapCount * edge * edge, mapCount * receptiveFieldEdge * receptiveFieldEdge + mapCount )
        {
            mapSize = edge * edge;
            int receptiveFieldSize = receptiveFieldEdge * receptiveFieldEdge;


            _Connections = new List<List<Connection>>();

            for( int m = 0 ; m < mapCount ; m++ )
            {
                for( int dy = 0 ; dy < edge ; dy++ )
                {
                    for( int dx = 0 ; dx < edge ; dx++ )
                    {
                        int wIdx = mapCount + m * receptiveFieldSize;
                        List<Connection> c = new List<Connection>();

                        c.Add( new Connection( int.MaxValue, m ) );

                        for( int i = 0 ; i < receptiveFieldEdge ; i++ )
                        {
                            for( int j = 0 ; j < receptiveFieldEdge ; j++ )
                            {
                                // The window's top-left corner is (dx, dy); edge plus
                                // receptiveFieldEdge minus one must fit the image, as 28 + 5 - 1 =
                                // 32 does.
                                int neuronIndex = dx + j + ( dy + i ) * imageLayer.Width;
                                c.Add( new Connection( neuronIndex, wIdx++ ) );
                            }
                        }

                        // Lists go in map, row, column order, so list i serves node i = m * edge *
                        // edge + dy * edge + dx.
                        _Connections.Add( c );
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
            for( int i = 0 ; i < Nodes.Count() ; i++ )
            {
                double sum = 0;

                foreach( var neuron in _Connections[ i ] )
                {
                    if( neuron.ToNeuronIndex == int.MaxValue )
                        sum += _weights[ neuron.ToWeightIndex ];
                    else
                        sum += _weights[ neuron.ToWeightIndex ] * prev.Nodes[ neuron.ToNeuronIndex ];
                }

                Nodes[ i ] = sum;
            }
        }
    }
}
