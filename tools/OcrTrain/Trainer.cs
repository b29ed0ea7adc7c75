using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ocr.NeuralNetwork;

namespace OcrTrain
{
    /// <summary>
    /// Trains a stack of the library's fully connected layers (tanh, the last one softmax) by
    /// backpropagation of the cross-entropy, in minibatches with momentum, straight into the
    /// layers' own weight arrays (per node: bias, then one weight an input).
    /// </summary>
    internal class Trainer
    {
        private readonly Layer[] _layers;
        private readonly int[] _sizes;
        private readonly double[][] _velocity;

        public Trainer(IEnumerable<Layer> layers, int inputCount, Random random)
        {
            _layers = layers.ToArray();
            // _sizes[l] is the input count of layer l, and _sizes[l + 1] is its node count.
            _sizes = new[] { inputCount }.Concat(_layers.Select(l => l.Nodes.Length)).ToArray();
            _velocity = _layers.Select(l => new double[l._weights.Length]).ToArray();
            for (int l = 0; l < _layers.Length; l++)
            {
                // Uniform bound √(6/(in + out)). For example, 5 inputs and 5 nodes give √0.6 ≈
                // 0.77.
                var bound = Math.Sqrt(6.0 / (_sizes[l] + _sizes[l + 1]));
                var w = _layers[l]._weights;
                for (int i = 0; i < w.Length; i++)
                {
                    // Positions that are multiples of nIn + 1 are biases, and they start at 0.
                    w[i] = i % (_sizes[l] + 1) == 0 ? 0 : (random.NextDouble() * 2 - 1) * bound;
                }
            }
        }

        private double[][] Forward(double[] input)
        {
            var acts = new double[_layers.Length + 1][];
            acts[0] = input;
            for (int l = 0; l < _layers.Length; l++)
            {
                int nIn = _sizes[l], nOut = _sizes[l + 1];
                var w = _layers[l]._weights;
                var x = acts[l];
                var y = new double[nOut];
                for (int k = 0; k < nOut; k++)
                {
                    int o = k * (nIn + 1);
                    double sum = w[o];
                    for (int i = 0; i < nIn; i++)
                    {
                        sum += w[o + 1 + i] * x[i];
                    }
                    y[k] = sum;
                }
                if (l < _layers.Length - 1)
                {
                    for (int k = 0; k < nOut; k++) y[k] = Math.Tanh(y[k]);
                }
                else
                {
                    // Subtracting the maximum keeps Math.Exp from overflowing and leaves the
                    // softmax unchanged.
                    var max = y.Max();
                    double total = 0;
                    for (int k = 0; k < nOut; k++) total += y[k] = Math.Exp(y[k] - max);
                    for (int k = 0; k < nOut; k++) y[k] /= total;
                }
                acts[l + 1] = y;
            }
            return acts;
        }

        public int Predict(double[] input)
        {
            var output = Forward(input).Last();
            // On a tie, the lowest index wins.
            return Array.IndexOf(output, output.Max());
        }

        private void Backward(double[] input, int target, double[][] grads)
        {
            var acts = Forward(input);
            // For softmax with cross-entropy, the output error is the probabilities minus the
            // one-hot target.
            var delta = (double[])acts[_layers.Length].Clone();
            delta[target] -= 1;
            for (int l = _layers.Length - 1; l >= 0; l--)
            {
                int nIn = _sizes[l], nOut = _sizes[l + 1];
                var w = _layers[l]._weights;
                var g = grads[l];
                var x = acts[l];
                var prevDelta = l > 0 ? new double[nIn] : null;
                for (int k = 0; k < nOut; k++)
                {
                    var d = delta[k];
                    if (d == 0) continue;
                    int o = k * (nIn + 1);
                    g[o] += d;
                    for (int i = 0; i < nIn; i++)
                    {
                        g[o + 1 + i] += d * x[i];
                        // Uses the weights as they stood before this batch. They change only after
                        // all threads finish.
                        if (prevDelta != null) prevDelta[i] += d * w[o + 1 + i];
                    }
                }
                if (prevDelta != null)
                {
                    // This is the tanh derivative 1 − y². For l > 0, x is the previous layer's
                    // tanh output.
                    for (int i = 0; i < nIn; i++) prevDelta[i] *= 1 - x[i] * x[i];
                }
                delta = prevDelta;
            }
        }

        public void Train(List<double[]> inputs, List<int> targets, int epochs, double rate, int batch, Random random, Action<int> report)
        {
            var order = Enumerable.Range(0, inputs.Count).ToArray();
            // A fixed split of each batch, so the sums and the files do not depend on the core count.
            const int threads = 4;
            for (int epoch = 0; epoch < epochs; epoch++)
            {
                // Fisher–Yates shuffle, drawn from the caller's Random so each run is the same.
                for (int i = order.Length - 1; i > 0; i--)
                {
                    int j = random.Next(i + 1);
                    (order[i], order[j]) = (order[j], order[i]);
                }
                for (int start = 0; start < order.Length; start += batch)
                {
                    // The last batch can be shorter. The division by count below averages over the
                    // samples actually used.
                    int count = Math.Min(batch, order.Length - start);
                    var partial = new double[threads][][];
                    Parallel.For(0, threads, t =>
                    {
                        // Thread t takes samples t, t + 4, … into its own gradients. Backward only
                        // reads the shared weights.
                        var grads = _layers.Select(l => new double[l._weights.Length]).ToArray();
                        for (int n = t; n < count; n += threads)
                        {
                            Backward(inputs[order[start + n]], targets[order[start + n]], grads);
                        }
                        partial[t] = grads;
                    });
                    for (int l = 0; l < _layers.Length; l++)
                    {
                        var w = _layers[l]._weights;
                        var v = _velocity[l];
                        for (int i = 0; i < w.Length; i++)
                        {
                            double g = 0;
                            // Partial sums are added in thread order, so the floating-point
                            // results do not depend on scheduling.
                            for (int t = 0; t < threads; t++) g += partial[t][l][i];
                            // Momentum 0.9 applied to the batch's mean gradient.
                            v[i] = 0.9 * v[i] - rate * g / count;
                            w[i] += v[i];
                        }
                    }
                }
                report(epoch);
            }
        }
    }
}
