/*
 * Checks how Network.LoadWeights places a stream of weight records into its layers. Each record is
 * a layer index byte followed by an eight-byte double in the machine's byte order, 9 bytes a
 * record. A run of records for one layer fills that layer's weights from index 0.
 */
using System;
using System.Collections.Generic;
using Ocr.NeuralNetwork;
using Xunit;

namespace ZalleTo.Tests.Ocr
{
    public class NetworkTests
    {
        private static byte[] Records(params Tuple<byte, double>[] records)
        {
            var buffer = new List<byte>();
            foreach (var record in records)
            {
                buffer.Add(record.Item1);
                // BitConverter uses the machine's byte order, the same order LoadWeights reads
                // back.
                buffer.AddRange(BitConverter.GetBytes(record.Item2));
            }
            return buffer.ToArray();
        }

        [Fact]
        public void LoadWeightsPutsEachRunOfRecordsIntoItsLayerFromTheStart()
        {
            var net = new Network(true);
            // Six records, 54 bytes: two for layer 1, three for layer 4, one for layer 6.
            net.LoadWeights(Records(
                Tuple.Create((byte)1, 0.5), Tuple.Create((byte)1, -0.25),
                Tuple.Create((byte)4, 1.5), Tuple.Create((byte)4, 2.5), Tuple.Create((byte)4, 3.5),
                Tuple.Create((byte)6, -7.0)));

            // Layer 1 gets its two values in order; the next slot keeps its default of 0, so the
            // layer holds more than it was given.
            Assert.Equal(new[] { 0.5, -0.25, 0.0 }, net.Layers[1]._weights[0..3]);
            Assert.Equal(new[] { 1.5, 2.5, 3.5, 0.0 }, net.Layers[4]._weights[0..4]);
            Assert.Equal(-7.0, net.Layers[6]._weights[0]);
            // Layer 5 gets no records, so its weights stay 0.
            Assert.Equal(0.0, net.Layers[5]._weights[0]);
        }

        [Fact]
        public void MoreRecordsThanALayerHoldsAreRefused()
        {
            var net = new Network(false);
            var records = new List<Tuple<byte, double>>();
            // Nineteen records for layer 2 are more than Network(false) gives that layer, so
            // loading throws instead of spilling over.
            for (int i = 0; i < 19; i++)
            {
                records.Add(Tuple.Create((byte)2, 1.0));
            }
            Assert.Throws<IndexOutOfRangeException>(() => net.LoadWeights(Records(records.ToArray())));
        }

        [Fact]
        public void EmbeddedWeightsFitTheLayersTheConstructorBuilds()
        {
            // The overload without arguments loads the embedded weights; the test passes when
            // neither network throws.
            new Network(true).LoadWeights();
            new Network(false).LoadWeights();
        }
    }
}
