using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Ocr;
using Ocr.NeuralNetwork;
using SkiaSharp;

namespace OcrTrain
{
    /// <summary>
    /// Makes Ocr's network weights from glyphs drawn here:
    ///   dotnet run --project tools/OcrTrain -c Release -- Ocr/Properties
    /// writes weights.bin (the char net) and FullyConnected_Exponent.bin (the exponent net) in the
    /// 9-byte records Network.LoadWeights reads, in about two minutes. The fixed seed gives the same
    /// files each run.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Every random choice, including the shuffles and initial weights in Trainer, comes from
        /// this one instance in a fixed order. That is what makes the output files repeatable.
        /// </summary>
        private static readonly Random Random = new Random(20261213);
        private static RecognitionEngine _engine;

        public static int Main(string[] args)
        {
            // The output directory must already exist. Otherwise the program exits with code 2 and
            // writes nothing.
            var outDir = args.Length > 0 ? args[0] : "Ocr/Properties";
            if (!Directory.Exists(outDir))
            {
                Console.Error.WriteLine("usage: OcrTrain OUTPUT_DIRECTORY (Ocr/Properties)");
                return 2;
            }
            var faces = Glyphs.Faces();
            Console.WriteLine("fonts: " + faces.Count);
            // Only the page's thresholding is used while drawing samples, not its engine's weights.
            _engine = new RecognitionEngine();
            var clock = Stopwatch.StartNew();

            var charNet = TrainCharNet(faces);
            // Char net: layers 1, 2 and 4 to 6 are written, and layer 3 is not.
            Write(Path.Combine(outDir, "weights.bin"), charNet, 1, 2, 4, 5, 6);
            Console.WriteLine("char net written, " + clock.Elapsed.TotalSeconds.ToString("F0") + " s");

            var expoNet = TrainExponentNet(faces);
            // Exponent net: only layers 1 and 2 are written.
            Write(Path.Combine(outDir, "FullyConnected_Exponent.bin"), expoNet, 1, 2);
            Console.WriteLine("exponent net written, " + clock.Elapsed.TotalSeconds.ToString("F0") + " s");
            return 0;
        }

        /// <summary>
        /// Each record is the layer index as one byte followed by one weight as an 8-byte double,
        /// hence 9 bytes. Weights go out in array order, layer by layer, in the order given.
        /// </summary>
        private static void Write(string path, Network net, params int[] layers)
        {
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                foreach (var l in layers)
                {
                    foreach (var w in net.Layers[l]._weights)
                    {
                        writer.Write((byte)l);
                        writer.Write(w);
                    }
                }
            }
        }

        private static double Jitter(double amount)
        {
            // Uniform in [-amount, amount). For example, Jitter(0.08) scales a size by 0.92 to
            // 1.08.
            return (Random.NextDouble() * 2 - 1) * amount;
        }

        // ---------------------------------------------------------------- the char net

        /// <summary>
        /// Fixed feature maps: smoothing, four edge directions and a centre-surround spot, each
        /// giving about ±2 on a clean edge; the sampling layer averages them as they are.
        /// </summary>
        private static void SetFixedFeatures(Network net)
        {
            // Layer 1 layout: six biases first, then six 5×5 kernels stored row by row from index
            // 6. For example, map 2, row 1, column 3 is at 6 + 50 + 5 + 3 = 64.
            var feature = net.Layers[1]._weights;
            Func<int, int, double>[] kernels =
            {
                (i, j) => 2.0 / 25,
                (i, j) => (j - 2) / 15.0,
                (i, j) => (i - 2) / 15.0,
                (i, j) => (i + j - 4) / 20.0,
                (i, j) => (j - i) / 20.0,
                (i, j) => Math.Abs(i - 2) <= 1 && Math.Abs(j - 2) <= 1 ? 1.0 / 5 : -9.0 / 16 / 5
            };
            for (int m = 0; m < 6; m++)
            {
                feature[m] = 0;
                for (int i = 0; i < 5; i++)
                {
                    for (int j = 0; j < 5; j++)
                    {
                        // Each centre-surround kernel sums to zero: 9 × 1/5 = 1.8 in the middle
                        // against 16 × -9/80 = -1.8 around it. A flat patch therefore gives 0.
                        feature[6 + m * 25 + i * 5 + j] = kernels[m](i, j);
                    }
                }
            }
            var sample = net.Layers[2]._weights;
            for (int m = 0; m < 6; m++)
            {
                // Sampling layer: two weights per map, a bias of 0 and a fixed gain of 1.5.
                sample[2 * m] = 0;
                sample[2 * m + 1] = 1.5;
            }
        }

        /// <summary>
        /// The inputs of the first fully connected layer for a box, through the library's own
        /// LoadBox (BoxToMNIST and GetAltInputs) and its feature and sampling layers.
        /// </summary>
        private static double[] Features(Network net, PageImage pi, Box box)
        {
            net.LoadBox(pi, box);
            // Layers 1 to 3 must run in order, each from the one before. The clone keeps the
            // stored features from being overwritten by the next LoadBox.
            for (int i = 1; i <= 3; i++)
            {
                net.Layers[i].Calculate(net.Layers[i - 1]);
                net.Layers[i].ApplyActivationFunction();
            }
            return (double[])net.Layers[3].Nodes.Clone();
        }

        private static void AddCharSamples(Network net, List<SKTypeface> faces, int[] sizes, int variants, List<double[]> inputs, List<int> targets)
        {
            // "split" is left out here. It is trained only from the run-together pairs below.
            var labels = Enumerable.Range(0, Network.IdToChar.Count).Where(i => Network.IdToChar[(byte)i] != "split").ToList();
            var split = Network.CharToId["split"];
            var pairParts = "0123456789abcdeknrsuxyz".Select(c => c.ToString()).ToArray();
            var jobs = new List<Tuple<List<Glyph>, int>>();
            foreach (var face in faces)
            {
                foreach (var size in sizes)
                {
                    for (int v = 0; v < variants; v++)
                    {
                        foreach (var label in labels)
                        {
                            var g = new Glyph { Text = Glyphs.TextOf(Network.IdToChar[(byte)label]), Face = face, Size = (float)(size * (1 + Jitter(0.08))), ScaleX = (float)(1 + Jitter(0.15)) };
                            jobs.Add(Tuple.Create(new List<Glyph> { g }, label));
                        }
                        // Two glyphs run together, which the net should call "split".
                        for (int p = 0; p < 8; p++)
                        {
                            var a = new Glyph { Text = pairParts[Random.Next(pairParts.Length)], Face = face, Size = size, ScaleX = (float)(1 + Jitter(0.1)) };
                            // The second glyph reuses the first one's width scale, so the pair
                            // looks like one word.
                            var b = new Glyph { Text = pairParts[Random.Next(pairParts.Length)], Face = face, Size = size, ScaleX = a.ScaleX };
                            jobs.Add(Tuple.Create(new List<Glyph> { a, b }, (int)split));
                        }
                    }
                }
            }
            // Five slots a page, each slot a single glyph or a run-together pair.
            const int slot = 120;
            // The last page may hold fewer than five slots.
            for (int start = 0; start < jobs.Count; start += 5)
            {
                var page = jobs.Skip(start).Take(5).ToList();
                var drawn = new List<Glyph>();
                for (int s = 0; s < page.Count; s++)
                {
                    // Slot s starts drawing near 20 + 120·s and is searched from 10 + 120·s. For
                    // example, slot 2 is drawn at about 260 ± 4 and searched over 250 to 370.
                    float x = 20 + s * slot + (float)Jitter(4);
                    float baseline = 120 + page[s].Item1[0].Size * 0.36f + (float)Jitter(6);
                    foreach (var g in page[s].Item1)
                    {
                        g.X = x;
                        g.Baseline = baseline;
                        // A pair overlaps by a fifth of its first glyph, so the two touch.
                        x += g.Advance() * 0.8f;
                        drawn.Add(g);
                    }
                }
                var pi = new PageImage(Glyphs.Draw(drawn), Glyphs.PageWidth, Glyphs.PageHeight, _engine);
                var components = Glyphs.Components(pi);
                for (int s = 0; s < page.Count; s++)
                {
                    var box = Glyphs.BoxBetween(components, 10 + s * slot, 10 + (s + 1) * slot);
                    // Slots with no box, or a box under 2 px tall, are skipped. Inputs and targets
                    // are only ever added together, so they stay paired.
                    if (box == null || box.Height() < 2)
                    {
                        continue;
                    }
                    inputs.Add(Features(net, pi, box));
                    targets.Add(page[s].Item2);
                }
            }
        }

        private static Network TrainCharNet(List<SKTypeface> faces)
        {
            var net = new Network(true);
            SetFixedFeatures(net);
            var inputs = new List<double[]>();
            var targets = new List<int>();
            // Training uses six sizes with two variants each. The check set uses sizes 32 and 50,
            // which are not among them.
            AddCharSamples(net, faces, new[] { 22, 28, 36, 46, 58, 72 }, 2, inputs, targets);
            var testInputs = new List<double[]>();
            var testTargets = new List<int>();
            AddCharSamples(net, faces, new[] { 32, 50 }, 1, testInputs, testTargets);
            Console.WriteLine("char samples: " + inputs.Count + " to train, " + testInputs.Count + " to check");

            // Only layers 4 and up are trained. 1177 is taken as the length of layer 3's output,
            // and the Features arrays must be that long.
            var trainer = new Trainer(net.Layers.Skip(4), 1177, Random);
            trainer.Train(inputs, targets, 30, 0.02, 32, Random, epoch =>
            {
                // Reports after epochs 5, 10, …, 30.
                if (epoch % 5 == 4)
                {
                    Console.WriteLine("  epoch " + (epoch + 1) + ": train " + Accuracy(trainer, inputs, targets) + ", check " + Accuracy(trainer, testInputs, testTargets));
                }
            });
            return net;
        }

        private static string Accuracy(Trainer trainer, List<double[]> inputs, List<int> targets)
        {
            int right = 0;
            for (int i = 0; i < inputs.Count; i++)
            {
                if (trainer.Predict(inputs[i]) == targets[i]) right++;
            }
            // An empty list gives 0/0, which prints as "NaN%".
            return (100.0 * right / inputs.Count).ToString("F1") + "%";
        }

        // ---------------------------------------------------------------- the exponent net

        private static readonly string[] Bases = "0123456789abnxyz)".Select(c => c.ToString()).ToArray();
        private static readonly string[] Raised = "0123456789abnxyz".Select(c => c.ToString()).ToArray();
        private static readonly string[] Followers = "0123456789abnxyz+=()".Select(c => c.ToString()).ToArray();

        /// <summary>
        /// Pairs drawn side by side: both on the line or both raised (none), a raised smaller
        /// glyph after one on the line (start), and one on the line after a raised glyph (end).
        /// Inputs come from Box.GetExpoNetInput with each glyph's own label, mapped as
        /// Network.GetExponentScores maps them.
        /// </summary>
        private static Network TrainExponentNet(List<SKTypeface> faces)
        {
            var inputs = new List<double[]>();
            var targets = new List<int>();
            // The kind cycles 0 to 3, giving 1000 tries of each before skips.
            for (int n = 0; n < 4000; n++)
            {
                var kind = n % 4;
                var face = faces[Random.Next(faces.Count)];
                // Base sizes range from 30 to 69.
                float size = 30 + Random.Next(40);
                float small = size * (float)(0.6 + Jitter(0.08));
                // Example: size 50 lifts the raised glyph by about 50 × 0.73 × 0.45 ≈ 16 px. That
                // glyph is drawn at about 0.6 of the size.
                float raise = size * 0.73f * (float)(0.45 + Jitter(0.12));
                var aRaised = kind == 3 || kind == 1;
                var bRaised = kind == 1 || kind == 2;
                // Kind 0 is a base then a follower, both on the line. Kind 1 is two raised glyphs.
                // Kind 2 is a base on the line then a raised glyph. Kind 3 is a raised glyph then
                // a follower on the line.
                var a = new Glyph { Text = kind == 2 ? Pick(Bases) : Pick(Raised), Face = face };
                var b = new Glyph { Text = kind == 3 ? Pick(Followers) : kind == 0 ? Pick(Followers) : Pick(Raised), Face = face };
                if (kind == 0) a.Text = Pick(Bases);
                const float baseline = 140;
                a.Size = aRaised ? small : size;
                a.Baseline = aRaised ? baseline - raise : baseline;
                a.X = 200;
                b.Size = bRaised ? small : size;
                b.Baseline = bRaised ? baseline - raise : baseline;
                // The gap between the two glyphs is 2% to 10% of the size.
                b.X = a.X + a.Advance() + (float)(size * (0.02 + Random.NextDouble() * 0.08));
                var pi = new PageImage(Glyphs.Draw(new[] { a, b }), Glyphs.PageWidth, Glyphs.PageHeight, _engine);
                var components = Glyphs.Components(pi);
                // The components are split at b's left edge into the two boxes.
                var boxA = Glyphs.BoxBetween(components, 0, b.X);
                var boxB = Glyphs.BoxBetween(components, b.X, Glyphs.PageWidth);
                if (boxA == null || boxB == null)
                {
                    continue;
                }
                // Maps 0 to -1 and 1 to 1, as GetExponentScores does at run time.
                inputs.Add(boxA.GetExpoNetInput(a.Text, boxB, b.Text).Select(x => x * 2 - 1).ToArray());
                // Output 0 none, 1 an exponent starts at b, 2 the exponent ends before b.
                targets.Add(kind == 2 ? 1 : kind == 3 ? 2 : 0);
            }
            Console.WriteLine("exponent samples: " + inputs.Count);
            var net = new Network(false);
            // The exponent net has five inputs. Every layer after layer 0 is trained.
            var trainer = new Trainer(net.Layers.Skip(1), 5, Random);
            trainer.Train(inputs, targets, 150, 0.05, 16, Random, epoch =>
            {
                if (epoch % 50 == 49)
                {
                    Console.WriteLine("  epoch " + (epoch + 1) + ": " + Accuracy(trainer, inputs, targets));
                }
            });
            return net;
        }

        private static string Pick(string[] from)
        {
            return from[Random.Next(from.Length)];
        }
    }
}
