/*
 * Assembles either a character classifier or a smaller three-way network, loads their weights, and
 * runs forward passes on page boxes. On the character path, LoadBox crops, rotates and pads a box
 * to 32x32, LoadInputs loads it, and Calculate runs every layer after the input. The other path
 * writes its input straight into layer 0 in GetExponentScores. The three scoring methods lock the
 * instance because every call shares the same layer node arrays, and they read the output layer's
 * nodes directly after the pass.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Diagnostics;
using Ocr.Properties;

namespace Ocr.NeuralNetwork
{
    public class Network
    {
        /// <summary>
        /// Set only in the character network, where it is layer 3; LoadInputs writes the extra
        /// inputs through it.
        /// </summary>
        public AlternateInputLayer AltInput;

        public List<Layer> Layers = new List<Layer>();
        public bool CharNetwork;

        /// <summary>
        /// Keys 0 to 60 are output node indices, so the character network's final layer has 61
        /// nodes; a label may be several characters long.
        /// </summary>
        public static Dictionary<byte, string> IdToChar = new Dictionary<byte, string> { 
                                                                                        {0,"0"}, {1,"1"}, {2,"2"}, {3,"3"}, {4,"4"}, {5,"5"}, {6,"6"}, {7,"7"}, {8,"8"}, {9,"9"},
                                                                                        {10,"a"}, {11,"b"}, {12,"c"}, {13,"d"}, {14,"e"}, {15,"f"}, {16,"g"}, {17,"h"}, {18,"i"}, 
                                                                                        {19,"k"}, {20,"l"}, {21,"m"}, {22,"n"}, {23,"o"}, {24,"p"}, {25,"q"}, {26,"r"}, {27,"s"}, 
                                                                                        {28,"t"}, {29,"u"}, {30,"w"}, {31,"x"}, {32,"y"}, {33,"z"}, {34,"π"}, {35,"+"}, {36,"("},
                                                                                        {37,")"}, {38,"."}, {39,"<"}, {40,">"}, {41,"<="}, {42,">="}, {43,"times"}, {44,"|"},
                                                                                        {45,","}, {46,";"}, {47,"/"}, {48,"∫"}, {49,"{"}, {50,"}"}, {51,"["}, {52,"]"}, {53,"θ"}, 
                                                                                        {54,"j"}, {55,"v"}, {56,"A"}, {57,"B"}, {58,"R"}, {59, "="}, {60, "split"}};
        public static Dictionary<string, byte> CharToId = null;

        static Network()
        {
            // ToDictionary throws on duplicate keys, so every label must stay unique or type
            // initialization fails.
            CharToId = IdToChar.ToDictionary( kvp => kvp.Value, kvp => kvp.Key );
        }

        public void LoadWeights( byte[] buffer )
        {
            int layerSize = 1;
            int doubleSize = sizeof( double );
            // Each record is one layer-index byte followed by an eight-byte double in the
            // machine's byte order, nine bytes in all; the buffer should hold whole records.
            int blocksize = layerSize + doubleSize;

            int countPerLayer = buffer.Length / blocksize;

            byte lastLayerIndex = 0;
            for( int i = 0, j = 0 ; j < buffer.Length ; j += blocksize )
            {
                // The weight counter restarts whenever the layer byte changes, so each layer's
                // records must be contiguous and in weight order; a layer that reappears later
                // starts again at index 0.
                if( buffer[ j ] != lastLayerIndex )
                {
                    i = 0;
                    lastLayerIndex = buffer[ j ];
                }

                var valueBits = new byte[ doubleSize ];
                for( int k = 0 ; k < doubleSize ; k++ )
                {
                    valueBits[ k ] = buffer[ j + k + layerSize ];
                }

                Layers[ buffer[ j ] ].SetWeight( i, BitConverter.ToDouble( valueBits, 0 ) );
                i++;
            }
        }

        public void LoadWeights( string fileName = null )
        {
            // Without a file name, the embedded resource matching the network kind is used.
            byte[] weights = CharNetwork ? Properties.Resources.weights_bin : Properties.Resources.FullyConnected_Exponent;
            LoadWeights( fileName == null ? weights : File.ReadAllBytes( fileName ) );
        }

        public Network( bool isCharNetwork = true )
        {
            CharNetwork = isCharNetwork;

            if( CharNetwork )
            {
                // A 32x32 input feeds six 5x5 maps of 28x28 (4704 nodes), then 2x2 pooling to 6 *
                // 14 * 14 = 1176 nodes, one extra input for 1177, then 250, 125 and a 61-way
                // softmax.
                Layers.Add( new InputImage( 32, 32 ) );
                Layers.Add( new FeatureLayer( (InputImage)Layers[ 0 ], 6, 5, 28 ) );
                Layers.Add( new SampleLayer( 6, 2, 14 ) );
                Layers.Add( new AlternateInputLayer( 1176, 1 ) );
                Layers.Add( new FullyConnectedLayer( 250, 1177 ) );
                Layers.Add( new FullyConnectedLayer( 125, 250 ) );
                Layers.Add( new FullyConnectedLayerSoftMax( IdToChar.Count, 125 ) );

                AltInput = (AlternateInputLayer)Layers[ 3 ];
            }
            else
            {
                // Five inputs, five hidden nodes and a three-way softmax; AltInput stays null
                // here.
                Layers.Add( new InputImage( 5, 1 ) );
                Layers.Add( new FullyConnectedLayer( 5, 5 ) );
                Layers.Add( new FullyConnectedLayerSoftMax( 3, 5 ) );
            }


        }

        public void LoadBox( PageImage pi, Box box, int orientation = 0 )
        {
            var mnist = InputImage.BoxToMNIST( pi, box );

            int w = 0;
            int h = 0;

            switch( orientation )
            {
                case 90:
                case 270:
                    h = box.Width();
                    w = box.Height();
                    break;

                default:
                    w = box.Width();
                    h = box.Height();
                    break;
            }

            var padded = new byte[ 32 * 32 ];

            for( int i = 0 ; i < mnist.Length ; i++ )
            {
                var val = mnist[ i ];

                int x;
                int y;
                // Orientation 90 sends row r, column c to (27 - r, c), 270 sends it to (r, 27 - c)
                // and 180 to (27 - c, 27 - r); any other value leaves the grid as it is.
                switch( orientation )
                {
                    case 270:
                        x = i / InputImage.MnistSide;
                        y = InputImage.MnistSide - i % InputImage.MnistSide - 1;
                        break;
                    case 180:
                        x = InputImage.MnistSide - i % InputImage.MnistSide - 1;
                        y = InputImage.MnistSide - i / InputImage.MnistSide - 1;
                        break;
                    case 90:
                        x = InputImage.MnistSide - i / InputImage.MnistSide - 1;
                        y = i % InputImage.MnistSide;
                        break;
                    default:
                        x = i % InputImage.MnistSide;
                        y = i / InputImage.MnistSide;
                        break;
                }

                // The 28x28 grid sits inside a two-pixel border in the 32x32 buffer; unrotated,
                // source index 30 (column 2, row 1) lands at 4 + 3 * 32 = 100.
                padded[ x + 2 + ( y + 2 ) * 32 ] = val;
            }

            double ratio1 = (double)w / ( w + h );

            LoadInputs( padded, box.GetAltInputs( pi ) );
        }

        public void LoadInputs( byte[] paddedMnist, double[] altInputs )
        {
            var inLayer = (InputImage)Layers[ 0 ];
            inLayer.ClearValues();

            for( int y = 0 ; y < inLayer.Height ; y++ )
            {
                for( int x = 0 ; x < inLayer.Width ; x++ )
                {
                    // Bytes 0 to 255 map linearly to -1 to 1, so a zero border pixel becomes -1.
                    var val = ( paddedMnist[ x + y * inLayer.Width ] / 255.0 ) * 2 - 1;
                    inLayer.SetValue( x, y, val );
                }
            }

            // The array itself is kept, not copied, and is read on the next Calculate.
            AltInput.AltInput = altInputs;
        }

        public void Calculate( bool softmax = true )
        {
            Layer prevLayer = Layers[ 0 ];

            // Layer 0 is never calculated; each later layer reads the one before it, so inputs
            // must be loaded first.
            for( int i = 1 ; i < Layers.Count ; i++ )
            {
                Layers[ i ].Calculate( prevLayer );


                if( softmax || i < Layers.Count - 1 ) // Softmax applied in calculation of output when softmax (but we do want the activation for hidden layers)
                {
                    Layers[ i ].ApplyActivationFunction();
                }

                prevLayer = Layers[ i ];
            }
        }

        public static string[] zeroStartExponentA = new string[] { ",", "=", "(", "+", "-", ".", "/", "times" }; // ^0+1, ^0(9
        public static string[] zeroStartExponentB = new string[] { ",", "=", ")", "/", "times" }; //((x+5)^0)
        public static string[] zeroEndExponentA = new string[] { ",", "=", "(", "+", "-", ".", "/", "times" }; // ^0+1, ^0(9

        public double[] GetExponentScores( Box a, string labelA, Box b, string labelB )
        {
            // When both boxes are at most one pixel tall the network is skipped: output 2 is 1 and
            // the others are the smallest positive double.
            if( a.Height() <= 1 && b.Height() <= 1 )
            {
                return new double[] { double.Epsilon, double.Epsilon, 1.0 };
            }

            lock( this )
            {
                // Replaces layer 0's node array with the mapped input; the next layer reads only
                // its first five entries.
                Layers[ 0 ].Nodes = a.GetExpoNetInput( labelA, b, labelB ).Select( x => x * 2 - 1 ).ToArray();

                Calculate();

                var zeroStart = zeroStartExponentA.Contains( labelA ) || zeroStartExponentB.Contains( labelB );
                var zeroEnd = zeroEndExponentA.Contains( labelA );

                var lastLayer = Layers.Last();

                if( zeroStart )
                {
                    // Zeroing outputs after softmax leaves the remaining scores unnormalized.
                    lastLayer.Nodes[ 1 ] = 0;
                }

                if( zeroEnd )
                {
                    lastLayer.Nodes[ 2 ] = 0;
                }

                // A copy is returned, so later calls that reuse the same node array cannot change
                // it.
                return (double[])lastLayer.Nodes.Clone();
            }
        }

        public Dictionary<string, double> GetRawNnScores( PageImage pi, Box box )
        {
            lock( this )
            {
                LoadBox( pi, box );

                // Skipping the final softmax yields raw weighted sums keyed by label; the box is
                // read unrotated.
                Calculate( false );

                var lastLayer = Layers.Last().Nodes;

                var rawDict = new Dictionary<string, double>();

                for( int i = 0 ; i < lastLayer.Count() ; i++ )
                {
                    rawDict.Add( IdToChar[ (byte)i ], lastLayer[ i ] );
                }

                return rawDict;
            }
        }

        public Dictionary<string, double> OutputDictionary( PageImage pv, Box box, int orientation = 0 )
        {
            lock( this )
            {
                LoadBox( pv, box, orientation );

                Calculate();

                double[] output = Layers.Last().Nodes;

                double sum = 0;

                for( int i = 0 ; i < output.Count() ; i++ )
                {
                    // The clamp writes into the last layer's node array in place, and the sum
                    // feeds only the debug assertion.
                    if( output[ i ] < 0 )
                    {
                        output[ i ] = 0;
                    }

                    sum += output[ i ];
                }

                Debug.Assert( sum > 0, "All outputs less than zero" );


                var dict = new Dictionary<string, double>();

                for( int i = 0 ; i < IdToChar.Count ; i++ )
                {
                    dict.Add( IdToChar[ (byte)i ], output[ i ] );
                }


                return dict;
            }
        }
    }
}
