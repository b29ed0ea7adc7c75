/*
 * Finds and structures the expression nearest the page centre of a grayscale image. The
 * constructor blurs noisy input by block averaging, then applies a 90-degree rotation and builds
 * an integral image that Thresh uses to compare each pixel with its local mean. Label spirals out
 * from a point, traces and re-thresholds components and grows the expression by sweeps; CharScale,
 * the median cap height kept by TryAddCharScale, scales later thresholds and must be positive
 * before ProccesBox or Sweep run. ProcessExpression rewrites the boxes into systems, matrices,
 * fractions, radicals, logs, integrals and exponents, and FindContainingSystem stacks linear
 * equations found above and below.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Ocr.Graph;
using Ocr.RegEx;

namespace Ocr
{
    public partial class PageImage
    {
        #region Fields
        /// <summary>
        /// One or more digit labels, or optional digits, a '.' and at least one digit, so 12, 3.25
        /// and .5 match but 3. does not; braces group, | alternates and * repeats in the
        /// RegularExpression pattern syntax these strings are built for.
        /// </summary>
        public static readonly string numberRegex = "{digit digit*}|{digit* \\. digit digit*}";
        /// <summary>
        /// A fraction as the label stream presents it: the startFrac marker, an optionally negative
        /// number, delimFrac, another optionally negative number, then endFrac, so only numeric
        /// numerators and denominators fit.
        /// </summary>
        public static readonly string numberFractionRegex = "\"startFrac\" -? {" + numberRegex + "} \"delimFrac\" -? {" + numberRegex + "} \"endFrac\"";
        /// <summary>
        /// A term is a number or numeric fraction optionally followed by one alpha label, or a lone
        /// alpha, e.g. 3x, 5 or y; a coefficient with two letters such as 3xy does not match.
        /// </summary>
        public static readonly string linearTermRegex = "{{" + numberRegex + "}|{" + numberFractionRegex + "} alpha?}|{alpha}";
        /// <summary>
        /// An optional leading minus, then terms joined by + or -, e.g. -2x+3y-1; operators such as
        /// times or centerDot cannot appear between terms.
        /// </summary>
        public static readonly string linearExpressionRegex = "-? {" + linearTermRegex + "} {[+-] {" + linearTermRegex + "}}*";
        /// <summary>
        /// A whole equation between startExpression and endExpression markers with exactly one '=',
        /// e.g. 2x+y=5; FindContainingSystem relies on that single '=' when it looks the '=' box up
        /// with First.
        /// </summary>
        public static readonly string linearEquationRegex = "\"startExpression\" {" + linearExpressionRegex + "} = {" + linearExpressionRegex + "} \"endExpression\"";
        /// <summary>
        /// Built once for the type and shared by every instance; FindContainingSystem feeds it the
        /// label sequence of each candidate equation and keeps stacking equations only while it
        /// accepts.
        /// </summary>
        private static readonly Machine _linearEquationMachine = new RegularExpression(linearEquationRegex, true);

        /// <summary>
        /// Each row lists the labels accepted at one position of a three-letter log prefix;
        /// ProcessLogs sums a box's probabilities over a row and multiplies the three sums, and the
        /// row count of 3 also sets how far it looks ahead.
        /// </summary>
        private static readonly string[][] LogCandidatesSequence = {
            new[] { "l", "latin_l", "1", "]", "|" },
            new[] { "o", "latin_o", "0" },
            new[] { "g", "latin_g", "9" }
        };

        /// <summary>
        /// Labels that may not carry an exponent: GetPositionClassProbabilities never scores
        /// StartExp when the left box has one of these labels.
        /// </summary>
        internal static List<string> NotExpParent = new List<string> { ",", "+", "-", "(", "/", "<", "<=", ">", ">=", "times", "centerDot" };
        /// <summary>
        /// Labels that may not end an exponent; an EndExp score is blocked when the left box's
        /// label is in this list.
        /// </summary>
        internal static List<string> NotEndExp = new List<string> { ",", "+", "-", "(", "/", "<", "<=", ">", ">=", "times", "centerDot" };
        /// <summary>
        /// Labels that may not begin an exponent; StartExp is blocked when the right box's label is
        /// here. Unlike the other two lists it holds ')' and '(' but not '-'.
        /// </summary>
        internal static List<string> NotStartExp = new List<string> { ",", "+", ")", "/", "<", ">", "<=", ">=", "times", "centerDot", "(" };

        /// <summary>
        /// 41 slopes from -0.10 to 0.10 in steps of 0.005, with 0 in the middle.
        /// </summary>
        private static readonly List<decimal> HorzLineLegalSlopes = new List<decimal>
            {
                -0.10M,
                -0.095M,
                -0.09M,
                -0.085M,
                -0.08M,
                -0.075M,
                -0.07M,
                -0.065M,
                -0.06M,
                -0.055M,
                -0.05M,
                -0.045M,
                -0.04M,
                -0.035M,
                -0.03M,
                -0.025M,
                -0.02M,
                -0.015M,
                -0.01M,
                -0.005M,
                0.00M,
                0.005M,
                0.01M,
                0.015M,
                0.02M,
                0.025M,
                0.03M,
                0.035M,
                0.04M,
                0.045M,
                0.05M,
                0.055M,
                0.06M,
                0.065M,
                0.07M,
                0.075M,
                0.08M,
                0.085M,
                0.09M,
                0.095M,
                0.10M
            };

        /// <summary>
        /// Current dimensions in the rotated frame; RotateAndMakeIntegralImage swaps them on a
        /// quarter turn, and every x,y given to GetPixel, Thresh and the labelers is in this frame.
        /// </summary>
        public int Width;
        public int Height;
        /// <summary>
        /// Grayscale buffer in its stored, unrotated layout; the reference is fixed after
        /// construction, while HalfSize overwrites its contents during construction.
        /// </summary>
        public readonly byte[] Data;
        /// <summary>
        /// Set to the constructor's input array and read by GetAvgOrig with OrigWidth as the row
        /// stride, in unrotated coordinates.
        /// </summary>
        public byte[] OrigData;
        public int OrigWidth;
        /// <summary>
        /// Estimated cap height of a character in pixels, 0 until TryAddCharScale first succeeds;
        /// most size limits in labeling, noise removal and the structural passes are fractions or
        /// multiples of it.
        /// </summary>
        public int CharScale;
        /// <summary>
        /// Cap heights accepted by TryAddCharScale, kept sorted so CharScale can be read off as the
        /// median.
        /// </summary>
        public List<int> Heights = new List<int>();
        /// <summary>
        /// Every CharScale value chosen so far; only its count is used, to score how settled the
        /// estimate is.
        /// </summary>
        public List<int> CharScaleHistory = new List<int>();
        /// <summary>
        /// Integral image in the rotated frame: entry x + y*Width holds the sum of all pixels with
        /// x' &lt;= x and y' &lt;= y, read by SumAndCount and Avg.
        /// </summary>
        private uint[] _intImage;
        private uint[] _OrigIntImage;
        /// <summary>
        /// Half-width and half-height of the local window Thresh compares against: a sixteenth of
        /// each dimension, at least 5 pixels.
        /// </summary>
        private int _windowX;
        private int _windowY;
        /// <summary>
        /// Total rotation applied, a multiple of 90 degrees, used by GetRotIndex to address Data
        /// and by TransformPointToOrig to map back.
        /// </summary>
        public int Rotate = 0;
        /// <summary>
        /// Factor TransformPointToOrig multiplies coordinates by when mapping them back to the
        /// original image.
        /// </summary>
        public int Scale = 1;
        /// <summary>
        /// Noise measure of the input before any smoothing, from ComputeNoise.
        /// </summary>
        public double NoiseLevel = 0;
        public RecognitionEngine RecEngine;
        /// <summary>
        /// Expression chosen by the last FindMathGivenBox call, filled through
        /// FindContainingSystem's out parameter and returned by GetExpression.
        /// </summary>
        private ExpressionBox _currentExpression;
        /// <summary>
        /// Default token unless FindMath(CancellationToken) stored one; the spiral, sweep, contour
        /// and fraction searches poll it and stop early with empty or false results.
        /// </summary>
        private CancellationToken _cancelToken;
        /// <summary>
        /// Null unless the constructor was asked to log; every logging step checks for null first,
        /// so logging does not change the result.
        /// </summary>
        internal OcrDebugLog Log;

        /// <summary>
        /// Thresh treats a pixel as ink when it is darker than this fraction of its local mean;
        /// with a mean of 200 the default 0.85 needs a value below 170, while 0.93, used by contour
        /// tracing, accepts anything below 186.
        /// </summary>
        public const double LowThresholdLevel = 0.85;
        public const double HighThresholdLevel = 0.93;

        /// <summary>
        /// Cap on background points a contour trace may use while CharScale is still unknown;
        /// beyond it TraceContour returns an empty set rather than follow a huge shape.
        /// </summary>
        private const int MaxEdgePoints = 5000;

        /// <summary>
        /// Counters exposed to callers; GetViterbiConfidence returns the confidence, which reads
        /// NaN until something assigns it.
        /// </summary>
        public int ViterbiAttempts = 0;
        public double ViterbiConfidence = Double.NaN;

        /// <summary>
        /// Expected answer in neighbor format, set by SetCorrectAnswer; when present
        /// FindMathGivenBox tests the final graph against it.
        /// </summary>
        internal string CorrectLabeledAnswer = null;

        /// <summary>
        /// Results of that test: whether a path matching the whole answer exists, and whether one
        /// matching it as a substring exists.
        /// </summary>
        internal bool GraphContainsCorrectAnswer = false;
        internal bool GraphContainsCorrectAnswerSomewhere = false;
        #endregion

        #region Structs & Enums
        /// <summary>
        /// Layout relation between a box and the box to its right as scored by
        /// GetPositionClassProbabilities: StartExp means the right box begins an exponent, EndExp
        /// that the left box ended one, Normal neither; that method never scores Unknown.
        /// </summary>
        public enum PositionClass
        {
            StartExp,
            EndExp,
            Normal,
            Unknown
        }

        /// <summary>
        /// Pixel coordinate in the rotated frame, used as a HashSet key throughout labeling;
        /// equality is the struct's default field-by-field comparison.
        /// </summary>
        public struct Point
        {
            public readonly int X;
            public readonly int Y;

            public Point(int x, int y)
            {
                X = x;
                Y = y;
            }

            public override int GetHashCode()
            {
                // Shifts X by two bits before mixing in Y: (3,5) hashes to 12 ^ 5 = 9, while (1,0)
                // and (0,4) both hash to 4, so collisions are common but only cost lookup time.
                return (X << 2) ^ Y;
            }
        }
        #endregion

        #region Helper Classes

        /// <summary>
        /// A run of blank rows in one box's slice of the band, used by BreakIntoRows to trace
        /// separating paths between the rows of a matrix or system.
        /// </summary>
        private class Gap
        {
            /// <summary>
            /// index is the box's position in the input list; top and bottom are inclusive rows
            /// relative to the band's top.
            /// </summary>
            public int index;
            public int top;
            public int bottom;
            /// <summary>
            /// Blank runs of the previous box that overlap this one vertically, so a left-to-right
            /// path of gaps can be followed back.
            /// </summary>
            public List<Gap> prevNeighbors;
        }

        /// <summary>
        /// Work item queued by ProccesBox: the component to add, the component whose sweep found
        /// it, and which horizontal directions to sweep from it next.
        /// </summary>
        private class ProcessBoxTask
        {
            public ConnectedComponentBox prevBox;
            public ConnectedComponentBox currBox;
            public bool sweepLeft;
            public bool sweepRight;

            public ProcessBoxTask(ConnectedComponentBox prevBox, ConnectedComponentBox currBox, bool sweepLeft, bool sweepRight)
            {
                this.prevBox = prevBox;
                this.currBox = currBox;
                this.sweepLeft = sweepLeft;
                this.sweepRight = sweepRight;
            }
        }

        /// <summary>
        /// Collects the components of one expression and the pixel sets already consumed, so the
        /// spiral and sweep searches skip ink that was already labeled.
        /// </summary>
        public class LabeledComponents
        {
            /// <summary>
            /// One set per labeled region; IsVisited checks them one by one, so each lookup costs
            /// time in proportion to the number of regions recorded.
            /// </summary>
            private readonly List<HashSet<Point>> _visited;
            private readonly ExpressionBox _expression;

            public LabeledComponents()
            {
                _visited = new List<HashSet<Point>>();
                _expression = new ExpressionBox();
            }

            /// <summary>
            /// Mark pixel as visited, so it won't be used by subsequent components.
            /// </summary>
            /// <param name="points"></param>
            public void MarkAsVisited(HashSet<Point> points)
            {
                _visited.Add(points);
            }

            /// <summary>
            /// Adds references to the other instance's sets rather than copies, so a probe can
            /// start from everything already labeled without marking anything in the original.
            /// </summary>
            public void CopyVisitedFrom(LabeledComponents other)
            {
                foreach (HashSet<Point> list in other._visited)
                    _visited.Add(list);
            }

            /// <summary>
            /// Add box to expression.
            /// </summary>
            /// <param name="ccBox"></param>
            /// <returns></returns>
            public virtual bool AddToExpression(ConnectedComponentBox ccBox)
            {
                _expression.Add(ccBox);
                return true;
            }

            /// <summary>
            /// Point lookup across every recorded set; Point values compare by coordinates.
            /// </summary>
            public bool IsVisited(Point p)
            {
                return _visited.Any(set => set.Contains(p));
            }

            public ExpressionBox GetExpressionBox()
            {
                return _expression;
            }
        }

        /// <summary>
        /// Expression collector that refuses components failing a guard and remembers whether any
        /// was refused; FindContainingSystem uses this to abandon a candidate equation that touches
        /// oversized or overlapping ink.
        /// </summary>
        public class GuardedLabeledComponents : LabeledComponents
        {
            private readonly Func<ConnectedComponentBox, bool> _guardFunc;
            private bool _anyRejected;

            public GuardedLabeledComponents(Func<ConnectedComponentBox, bool> guardFunc)
            {
                _guardFunc = guardFunc;
                _anyRejected = false;
            }

            /// <summary>
            /// A refused box is not added and false is returned, which makes ProccesBox stop
            /// growing the whole cluster.
            /// </summary>
            public override bool AddToExpression(ConnectedComponentBox ccBox)
            {
                if (!_guardFunc.Invoke(ccBox))
                {
                    _anyRejected = true;
                    return false;
                }

                return base.AddToExpression(ccBox);
            }

            public bool AnyRejected()
            {
                return _anyRejected;
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Optionally smooths the input, then applies the rotation and builds the integral image;
        /// the integral image must come last because it is computed from the smoothed Data.
        /// </summary>
        public PageImage(byte[] data, int width, int height, RecognitionEngine re = null, int rotate = 0, bool doLog = false)
        {
            // Checked only in debug builds; the corner reads on the next statement index the last
            // pixel and need width and height above zero.
            Debug.Assert(data.Length >= width * height, "The width * height must not be greater than the length of the data");
            Debug.WriteLine("Corners: {0},{1},{2},{3} {4}x{5} {6} deg", 
                            data[0],
                            data[width - 1],
                            data[width * height - 1],
                            data[width * (height - 1)],
                            width,
                            height,
                            rotate);
            // Data and OrigData start as the same array reference.
            Data = data;
            OrigData = data;
            OrigWidth = width;
            Width = width;
            Height = height;
            Log = doLog ? new OcrDebugLog(this) : null;


            // While the measured noise exceeds 100, up to four passes run, each averaging over
            // blocks twice as wide as the last (2, 4, 8, then 16 pixels); images whose shorter
            // side is 150 pixels or less are never smoothed.
            int resizesDone = 0;
            NoiseLevel = ComputeNoise();
            double noiseLevel = NoiseLevel;
            bool doOnce = true;
            while (noiseLevel > 100 && resizesDone < 4 && Math.Min(Width,Height) > 150)
            {
                if (doOnce && Log != null)
                {
                    Log.Log("BeforeResizing");
                    doOnce = false;
                }
                // HalfSize keeps the dimensions and writes block averages back into Data, so the
                // image is blurred rather than shrunk, and the next noise measure sees the blurred
                // pixels.
                Data = HalfSize(resizesDone + 1);
                if (Log != null)
                {
                    Log.Log("Resizing");
                    Log.ChangeDataArr(CopyRotatedData(), Width, Height);
                }
                noiseLevel = ComputeNoise();
                resizesDone++;
            }

            // Rotate is still 0 up to here, so the smoothing above addressed pixels in stored
            // order; the rotation takes effect only now.
            RotateAndMakeIntegralImage(rotate);
            if (Log != null)
            {
                Log.Log("Leaving PageImage constructor");
                Log.ChangeDataArr(CopyRotatedData(), Width, Height);
            }

            // A fresh RecognitionEngine is created when the caller supplied none.
            RecEngine = re ?? new RecognitionEngine();
        }

        public OcrDebugLog GetLog()
        {
            return Log;
        }

        public double GetCurrentCharScaleConfidence()
        {
            return GetCharScaleConfidenceStatic(CharScaleHistory.Count);
        }

        public static double GetCharScaleConfidenceStatic(int cnt)
        {
            // Logistic curve 1/(1+e^(3-n)) over the number of CharScale updates: 0 updates give
            // about 0.047, 3 give 0.5 and 6 give about 0.953.
            return 1.0 / (1.0 + Math.Exp(-cnt + 3));
        }
        #endregion

        /// <summary>
        /// Replaces every 2^mult by 2^mult block with its integer mean, written into Data; blocks
        /// at the right and bottom edges are partial and average only the pixels that exist. A 2x2
        /// block holding 10, 20, 30 and 41 sums to 101 and becomes 25 everywhere.
        /// </summary>
        private byte[] HalfSize(int mult = 1)
        {
            var blockSize = (int)Math.Pow(2, mult);
            for (int i = 0; i < Height; i += blockSize)
            {
                for (int j = 0; j < Width; j += blockSize)
                {
                    int sum = 0;
                    int count = 0;
                    for (int y = 0; y < blockSize && i + y < Height; y++)
                    {
                        for (int x = 0; x < blockSize && j + x < Width; x++)
                        {
                            // Reads through GetPixel, which matches the stored layout only while
                            // Rotate is 0, as it is during construction.
                            sum += GetPixel(j + x, i + y);
                            count++;
                        }
                    }
                    int avg = sum / count;
                    for (int y = 0; y < blockSize && i + y < Height; y++)
                    {
                        for (int x = 0; x < blockSize && j + x < Width; x++)
                        {
                            Data[j + x + (i + y) * Width] = (byte)avg;
                        }
                    }
                }
            }
            return Data;
        }

        /// <summary>
        /// Estimates the noise level of the image: the variance of the pixels is computed for small windows
        /// around the image center, and the lower quartile of those variances is returned.
        /// </summary>
        /// <returns></returns>
        private double ComputeNoise()
        {
            var list = new List<int>();
            // Samples the central square whose side is a quarter of the shorter dimension; on an
            // 800x600 image that is x 325 to 475 and y 225 to 375, scanned in windows of max(3,
            // 150/20) = 7 pixels.
            var size = Math.Min(Width, Height) / 4;
            var ctr_x = Width / 2;
            var ctr_y = Height / 2;
            var left = ctr_x - size / 2;
            var top = ctr_y - size / 2;
            var right = ctr_x + size / 2;
            var bottom = ctr_y + size / 2;

            var wnd_sz = Math.Max(3, size/20);

            var values = new List<int>();
            var vars = new List<double>();

            for (int i = left; i < right; i += wnd_sz)
            {
                for (int j = top; j < bottom; j += wnd_sz)
                {
                    values.Clear();
                    // Windows are not clipped to the square, so the last window in a row or column
                    // can reach up to wnd_sz-1 pixels past it.
                    for (int k = i; k < i + wnd_sz; k++)
                    {
                        for (int l = j; l < j + wnd_sz; l++)
                        {
                            values.Add(GetPixel(k, l));
                        }
                    }

                    var mean = values.Average();
                    // Population variance of one window; a flat window gives 0, which pulls the
                    // low quantiles toward 0 on plain background.
                    var variance = (1.0 * values.Sum(n => (n - mean) * (n - mean))) / values.Count;
                    vars.Add(variance);
                }
            }

            vars.Sort();
            // Returns the lower-quartile variance: with 100 windows it is index 25, the 26th
            // smallest, so a few windows covering ink strokes do not raise the estimate.
            return vars[vars.Count / 4];
        }

        /// <summary>
        /// Horizontal Sobel response at (x,y): the right column minus the left column, weighted 1,
        /// 2, 1 from top to bottom; a step from 0 on the left to 255 on the right gives 4 * 255 =
        /// 1020. The centre column is skipped because its weight is 0.
        /// </summary>
        private int GetSobel(int x, int y)
        {
            int[] avgKern = { 1, 2, 1 };
            int[] diffKern = { -1, 0, 1 };
            int sum = 0;
            for (int i = 0; i < 3; i++)
            {
                int avg = avgKern[i];
                for (int j = 0; j < 3; j++)
                {
                    if (j == 1) continue;
                    var pixel = GetPixel(x + j - 1, y + i - 1);
                    sum += avg * diffKern[j] * pixel;
                }
            }
            return sum;
        }

        private void RotateAndMakeIntegralImage(int newRotate)
        {
            // Rounds to the nearest multiple of 90 with Math.Round's default round-half-to-even,
            // so 45 becomes 0 and 135 becomes 180.
            var roundedRotate = (int)(Math.Round(newRotate / 90.0) * 90);
            // Rotation accumulates on top of any earlier call and wraps at 360.
            Rotate = (roundedRotate + Rotate) % 360;
            if (Rotate == 360) Rotate = 0;
            // Only an added quarter turn swaps the dimensions; the angle added by this call
            // decides, not the total.
            if (roundedRotate % 180 == 90)
            {
                var temp = Width;
                Width = Height;
                Height = temp;
            }
            // The integral image is rebuilt in the new frame, so it has to be refreshed whenever
            // Rotate or Data changes.
            _intImage = MakeIntegralImage(Data, Width, Height, Rotate);
            // A 1600x1200 frame gives half-windows of 100 by 75 pixels, i.e. a 201x151
            // neighbourhood in Thresh.
            _windowX = Math.Max(Width / 16, 5);
            _windowY = Math.Max(Height / 16, 5);
        }

        /// <summary>
        /// When we rotate the integral image, we get an inverse index depending on how rotate the image is rotated.
        /// The purpose of this method is to find the index of the integral image given the pixel x,y coordinate and the rotation.
        /// </summary>
        private static int GetRotIndex(int x, int y, int rotate, int width, int height)
        {
            // width and height are the rotated-frame dimensions, so the stored buffer is height
            // wide for 90 and 270 degrees. For 90 degrees with a 3x2 rotated frame, (0,0) maps to
            // 0 + 2*2 = 4, the first pixel of the last stored row.
            switch (rotate)
            {
                case 90:
                    return y + (width - 1 - x) * height;
                case 180:
                    return (width - 1 - x) + (height - 1 - y) * width;
                case 270:
                    return (height - 1 - y) + x * height;
                default:
                    return x + y * width;
            }
        }

        /// <summary>
        /// The mapping does not check its input; callers keep x and y inside the rotated frame.
        /// </summary>
        public byte GetPixel(int x, int y)
        {
            return Data[GetRotIndex(x,y,Rotate,Width,Height)];
        }

        /// <summary>
        /// Copy of the image in the rotated frame, row by row, giving the debug log a picture that
        /// matches current coordinates.
        /// </summary>
        public byte[] CopyRotatedData()
        {
            var data = new byte[Width*Height];
            for (int y = 0; y < Height; y++)
                for (int x = 0; x < Width; x++)
                    data[x + y*Width] = GetPixel(x, y);
            return data;
        }

        public NeighborTable GetNeighborTable()
        {
            return RecEngine.GetNeighborTable();
        }

        public ExpressionBox GetExpression()
        {
            return _currentExpression;
        }

        /// <summary>
        /// Column-major build: cnt is the running sum of column i down to row j, and adding the
        /// entry to its left turns it into the rectangle sum from (0,0). For pixels 1, 2 on the
        /// first row and 3, 4 on the second, the entries become 1, 3 and then 4, 10.
        /// </summary>
        private static uint[] MakeIntegralImage(byte[] data, int width, int height, int rotate)
        {
            var iimage = new uint[width*height];
            for (uint i = 0; i < width; i++)
            {
                uint cnt = 0;
                for (uint j = 0; j < height; j++)
                {
                    cnt += data[GetRotIndex((int)i, (int)j, rotate, width, height)];
                    if (i == 0)
                        iimage[i + j * width] = cnt;
                    else
                        iimage[i + j * width] = iimage[i - 1 + j * width] + cnt;
                }
            }
            return iimage;
        }

        /// <summary>
        /// Set the correct answer (in neighborFormat). Will be mostly used for debugging purposes.
        /// </summary>
        /// <param name="correctNeighborFormat"></param>
        public void SetCorrectAnswer(String correctNeighborFormat)
        {
            CorrectLabeledAnswer = correctNeighborFormat;
        }

        public bool DoesGraphContainCorrectAnswer()
        {
            return GraphContainsCorrectAnswer;
        }

        public bool DoesGraphContainCorrectAnswerSomewhere()
        {
            return GraphContainsCorrectAnswerSomewhere;
        }

        public List<INeighborFormatItem> FindMath(CancellationToken cancelToken)
        {
            _cancelToken = cancelToken;
            return FindMath();
        }

        /// <summary>
        /// Orients the page first, then searches around the page centre; the answer is drawn in the
        /// log when logging is on.
        /// </summary>
        public List<INeighborFormatItem> FindMath()
        {
            Orient();

            // Only the centre of the Width/10 by Height/20 box reaches the labeler; its size shows
            // up only in the log drawing.
            var answer = FindMathGivenCenter(Width / 2, Height / 2, Width / 10, Height / 20, RecEngine);
            if (Log!=null)
            {
                var action = Log.Log("Final OCR result");
                foreach (var itm in answer)
                {
                    // Boxes are drawn directly; markers are drawn only when they carry a box and
                    // their label is one of Marker.MathWordMarkers.
                    var box = itm as Box;
                    var marker = itm as Marker;
                    if (box != null)
                    {
                        action.Drawables.Add(new BoxDrawable(box, LineDrawable.ColorType.Green));
                    }
                    else if (marker != null && marker.Box != null && Marker.MathWordMarkers.Contains(marker.GetLabel())){
                        action.Drawables.Add(new BoxDrawable(marker.Box, LineDrawable.ColorType.Green));
                    }
                }
                action.Info.Add(String.Join(" ", answer.Select(x => x.GetLabel())));
            }
            return answer;
        }

        private List<INeighborFormatItem> FindMathGivenCenter(int centerX, int centerY, int width, int height, RecognitionEngine re)
        {
            return FindMathGivenBox(centerX - width / 2, centerY - height / 2, centerX + width / 2, centerY + height / 2, re);
        }

        /// <summary>
        /// Replaces RecEngine with re, so later calls on this instance use the same engine.
        /// </summary>
        private List<INeighborFormatItem> FindMathGivenBox(int left, int top, int right, int bottom, RecognitionEngine re)
        {
            RecEngine = re;
            if (Log != null)
            {
                Log.Log("FindMathGivenBox", new BoxDrawable(left,top,right,bottom,LineDrawable.ColorType.Green));
            }
            // Labels around the box centre and runs the ProcessExpression passes before any system
            // detection.
            var exp_0 = FindAndProcessExpression(left, top, right, bottom, re);

            // Find the system that the expression is part of.
            // _currentExpression will be set by FindContainingSystem
            Node expGraph = FindContainingSystem(exp_0, out _currentExpression);

            // Determine the characters that best fit the expression graph. This might be only a subset of all the characters of the expression,
            // but all of the ones that are part of viterbi output will be reformed into boxes accordingly.
            bool hadProblemLabel;
            // Final pass over the chosen graph; it differs from the calls in FindContainingSystem
            // only in its fourth argument.
            var answer = re.FindBestCharsConsideringContext(expGraph, this, true, true, out hadProblemLabel);
            // Diagnostics only: the answer is compiled into one pattern for a full match and
            // another for a match anywhere, and both are run against the same graph.
            if (CorrectLabeledAnswer != null)
            {
                // Check if the correct answer is actually in the grpah
                var regEx = RegularExpression.RegExFromNf(CorrectLabeledAnswer);
                GraphContainsCorrectAnswer = expGraph.HasPath(this, regEx);
                var regExSubstring = RegularExpression.RegExFromNfSubstring(CorrectLabeledAnswer);
                GraphContainsCorrectAnswerSomewhere = expGraph.HasPath(this, regExSubstring);
            }


            // Answers of three items or fewer are reported as an empty list.
            if (answer.Count <= 3)
            {
                return new List<INeighborFormatItem>();
            }

            return answer;
        }

        public double GetViterbiConfidence()
        {
            return ViterbiConfidence;
        }

        /// <summary>
        /// Check if current expression is a system of equations, and return the graph for the system.
        /// Note that this modifies implicitly modifies the graph of "originalExpression", and returns the graph 
        /// that was modified.
        /// The resulting expression not is not returned, but instead stored in _currentExpression
        /// 
        /// Returns:
        ///     The subgraph belonging to the expression that was determined to contain the resulting expression.
        /// resultingExpression:
        ///     The resulting expression that contains the equations.
        /// </summary>
        /// <param name="originalExpression"></param>
        /// <param name="resultingExpression"></param>
        /// <returns></returns>
        private Node FindContainingSystem(ExpressionBox originalExpression, out ExpressionBox resultingExpression)
        {
            // Get entire subgraph for this expression, marking '=' form a new subgraph...
            var origGraph = originalExpression.CreateFullGraph(RecEngine, this);

            // Determine viterbi-candidate for this expression graph
            bool hadProblemLabel;
            // First guess at the labels of the single expression; hadProblemLabel from this call
            // also gates the upward search below.
            var bestChars = RecEngine.FindBestCharsConsideringContext(origGraph, this, true, false, out hadProblemLabel);


            // Check if we think this expression is a linear equation system.
            var isLinearSystem = _linearEquationMachine.IsAccepted(bestChars.Select(nfi => nfi.GetLabel()));
            #region Conditions to be considered an expression system
            // A non-null list here means the labels matched the linear-equation pattern; otherwise
            // the expression and its graph are returned unchanged.
            List<INeighborFormatItem> originalBestChars = null;
            if (isLinearSystem)
            {
                originalBestChars = bestChars;
            }
            #endregion Conditions to be considered an expression system


            if (originalBestChars == null || !originalBestChars.Any())
            {
                resultingExpression = originalExpression;
                return origGraph;
            }
            #region Convert into system
            // Create EqBox from equals on NOT the viterbi string... because output does not include '='
            var origBestChars = originalBestChars.ToList();
            // Equations ordered top to bottom; index 0 is the highest found so far, and the
            // original sits at index numExtraEqs.
            var equations = new List<Tuple<ExpressionBox, Node>>();
            equations.Add(Tuple.Create(originalExpression, origGraph));
            var numExtraEqs = 0;
            // Upward search, repeated while the last recognition reported no problem label. An
            // accepted pattern holds exactly one '=', so First finds it, and its centre gives the
            // x of the next probe.
            while (!hadProblemLabel)
            {
                var eqBox = bestChars.First(x => x.GetLabel() == "=") as Box;
                if (eqBox == null) break;
                // The probe starts one CharScale above the top equation, reaches CharScale up and
                // down, and stays between that equation's left and right edges; with CharScale 20
                // and a top at y=300 it starts at y=279.
                var top = equations[0].Item1.Top;
                var left = equations[0].Item1.Left;
                var right = equations[0].Item1.Right;
                // Add next equation...
                var guardedExprsn = new GuardedLabeledComponents(ccBox => IsPossibleBoxInNewLinearEquation(ccBox, equations.Select(tuple => tuple.Item1)));
                SpiralAndProcess(guardedExprsn, eqBox.Left + eqBox.Width() / 2, top - CharScale - 1, CharScale, left, right);
                // Any refused component, such as a radical, a piece at least 1.5 CharScale tall or
                // wide, or ink overlapping an accepted equation, ends the upward search.
                if (!guardedExprsn.AnyRejected())
                {
                    var newExpression = guardedExprsn.GetExpressionBox();
                    ProcessExpression(newExpression, RecEngine);
                    var newGraph = newExpression.CreateFullGraph(RecEngine, this);
                    var newBestChars = RecEngine.FindBestCharsConsideringContext(newGraph, this, true, false, out hadProblemLabel);
                    // A new equation is kept only if its own labels also match the linear-equation
                    // pattern; the first failure stops the search.
                    if (isLinearSystem
                        && _linearEquationMachine.IsAccepted(newBestChars.Select(nfi => nfi.GetLabel())))
                    {
                        // Add equation into the front of our collection
                        equations.Insert(0, Tuple.Create(newExpression, newGraph));

                        bestChars = newBestChars;
                        // Counts equations added above, which is also the index of the original
                        // after the inserts.
                        numExtraEqs++;

                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    break;
                }
            }
            // The first downward probe is aligned with the original equation's '='; later probes
            // use the '=' of the last equation added.
            bestChars = origBestChars.ToList();
            // Add more equations...
            while (true)
            {
                var eqBox = bestChars.First(x => x.GetLabel() == "=") as Box;
                if (eqBox == null) break;
                // The probe starts one CharScale below the bottom equation and is bounded by that
                // equation's horizontal extent.
                var bottom = equations.Last().Item1.Bottom;
                var left = equations.Last().Item1.Left;
                var right = equations.Last().Item1.Right;
                var guardedExprsn = new GuardedLabeledComponents(ccBox => IsPossibleBoxInNewLinearEquation(ccBox, equations.Select(tuple => tuple.Item1)));
                SpiralAndProcess(guardedExprsn, eqBox.Left + eqBox.Width() / 2, bottom + CharScale + 1, CharScale, left, right);
                if (!guardedExprsn.AnyRejected())
                {
                    var newExpression = guardedExprsn.GetExpressionBox();
                    ProcessExpression(newExpression, RecEngine);
                    var newGraph = newExpression.CreateFullGraph(RecEngine, this);
                    var newBestChars = RecEngine.FindBestCharsConsideringContext(newGraph, this, true, false, out hadProblemLabel);
                    // Here a problem label in the new equation ends the search at once, whereas
                    // the upward loop reads it only before its next probe.
                    if (!hadProblemLabel && _linearEquationMachine.IsAccepted(newBestChars.Select(nfi => nfi.GetLabel())))
                    {
                        // Add equation into the back of our collection
                        equations.Add(Tuple.Create(newExpression, newGraph));
                        bestChars = newBestChars;

                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    break;
                }
            }
            // Trim off additional equations that are far below.
            if (equations.Count > 1)
            {
                // Gap i is the vertical space between equation i and i+1: top of the lower minus
                // bottom of the upper.
                var distBtwEqs = new List<int>(equations.Count - 1);
                for (int i = 0; i < equations.Count - 1; i++)
                {
                    distBtwEqs.Add(equations[i + 1].Item1.Top - equations[i].Item1.Bottom);
                }
                // Gaps more than 1.5 times the smallest count as a break; with gaps 12, 10 and 40
                // the limit is 15, so only the 40-pixel gap breaks.
                var threshYAxisdist = (int)(distBtwEqs.Min() * 1.5);
                // First, check the previous equations (added above), and see if we need to remove any of these.
                for (int i = numExtraEqs - 1; i >= 0; i--)
                {
                    // Walks upward from the gap just above the original; at the first break it
                    // drops that gap's upper equation and everything above. With numExtraEqs 2 and
                    // gaps 30, 10 (limit 15), i=1 passes, i=0 breaks, and equation 0 is removed.
                    if (distBtwEqs[i] > threshYAxisdist)
                    {
                        // We need to remove previous equations - cannot include those two equations in our answer.
                        equations.RemoveRange(0, i + 1);
                        distBtwEqs.RemoveRange(0, i + 1);
                        numExtraEqs -= i + 1;
                        break;
                    }
                }
                // Then, check the next equations, and make sure that we don't have far away equations.
                for (int i = numExtraEqs; i < distBtwEqs.Count(); i++)
                {
                    if (distBtwEqs[i] > threshYAxisdist)
                    {
                        equations.RemoveRange(i + 1, equations.Count - (i + 1));
                        break;
                    }
                }
            }
            // End:: Trim off additional equations that are far below.


            // Convert EqBoxes into a SystemBox with single system node
            if (equations.Count > 1 && equations.Count <= 4)
            {
                var exprBoxes = new HashSet<ExpressionBox>(equations.Select(tuple => tuple.Item1));
                var sysBox = new SystemBox(exprBoxes);

                // Make a new, larger, ExpBox to hold it all
                resultingExpression = new ExpressionBox();
                resultingExpression.AddBox(sysBox);

                // Make a new graph for the system
                var graphNode0 = new Node();
                var graphNode1 = new Node();
                var graphNode2 = new Node();

                graphNode0.AddOutEdge(new Edge(new Marker("startExpression"), graphNode0, graphNode1));
                graphNode1.AddOutEdge(new Edge(new Marker("startSystem"), graphNode1, graphNode2));

                var prevNode = graphNode2;
                foreach (var node in equations.Select(tuple => tuple.Item2))
                {
                    // CoalesceWith joins the next equation's graph at the current end node; the
                    // assertion expects exactly one terminal node, from which the chain continues.
                    prevNode = prevNode.CoalesceWith(node);
                    var terminalNodes = prevNode.GetTerminalNodes().ToList();
                    Debug.Assert(terminalNodes.Count() == 1, "Number of terminal nodes other than 1.");
                    prevNode = terminalNodes.First();
                }
                var graphNode3 = prevNode;


                var graphNode4 = new Node();
                var graphNode5 = new Node();
                graphNode3.AddOutEdge(new Edge(new Marker("endSystem"), graphNode3, graphNode4));
                graphNode4.AddOutEdge(new Edge(new Marker("endExpression"), graphNode4, graphNode5));

                return graphNode0;

            }

            // Fallback: the original equation, found at index numExtraEqs after any inserts and
            // trims.
            var index = numExtraEqs;
            resultingExpression = equations[index].Item1;
            return equations[index].Item2;
            #endregion Convert into system
        }

        private bool IsPossibleBoxInLinearEquation(ConnectedComponentBox ccBox)
        {
            // Types the component as a side effect, then rejects radicals and anything at least
            // 1.5 CharScale tall or wide; with CharScale 20 a 30-pixel-high piece is refused.
            ccBox.DetectAndSetType(CharScale);
            return ccBox.Type != ConnectedComponentBox.CcType.Radical
                    && ccBox.Height() < CharScale * 1.5
                    && ccBox.Width() < CharScale * 1.5;
        }

        /// <summary>
        /// Takes a look at the CC's relative to the set to determine if it is a possible new box in the linear equation.
        /// </summary>
        private bool IsPossibleBoxInNewLinearEquation(ConnectedComponentBox ccBox, IEnumerable<ExpressionBox> prevExpr)
        {
            // Also refuses a component that Overlaps and OverlapsVertically report against any box
            // of an accepted equation, so ink of an accepted equation is not taken into a new one.
            return IsPossibleBoxInLinearEquation(ccBox) && !(prevExpr.SelectMany(x => x.GetBoxes()).Any(x => x.Overlaps(ccBox) && x.OverlapsVertically(ccBox)));
        }

        private ConnectedComponentBox RotateCcBoxClockwise(ConnectedComponentBox orig)
        {
            // Each point (x,y) becomes (y - Bottom, x); with Bottom 10, point (3,7) becomes
            // (-3,3).
            var newPts = new HashSet<Point>();
            foreach (var pt in orig.Points)
                newPts.Add(new Point(pt.Y - orig.Bottom, pt.X));
            return new ConnectedComponentBox(newPts);
        }

        /// <summary>
        /// Seeds labeling at the centre of the given rectangle; the rectangle's size is not used
        /// further.
        /// </summary>
        private ExpressionBox FindAndProcessExpression(int left, int top, int right, int bottom, RecognitionEngine re)
        {
            var expression = Label((left + right) / 2, (top + bottom) / 2);
            ProcessExpression(expression, re);
            return expression;
        }

        private void ProcessExpression(ExpressionBox expression, RecognitionEngine re)
        {
            // The passes run in this fixed order and later ones read what earlier ones built:
            // ProcessDefiniteIntegrals looks for the ∫ label that the merges produce, and
            // ProccesExponents recurses into the fraction, radical, system and integral boxes
            // created before it.
            ProcessSystemOfEquations(expression);
            ProcessMatrices(expression);
            ProccesFractionRadicalOCR(expression, re);
            TrimOtherProblems(expression);
            MergeBrokenIntegralSign(expression);
            SplitLowerLimitFromIntegralSign(expression);
            IntegralContext(expression);
            ProcessLogs(expression);
            ProcessCommas(expression);
            ProcessDefiniteIntegrals(expression);
            ProccesExponents(expression);
            CombineAdjacentFractions(expression);
        }

        /// <summary>
        /// Splits the boxes between a brace or bracket pair into stacked rows. Each box's column of
        /// the band records which rows hold ink; blank runs are chained left to right into paths,
        /// the row count whose evenly spaced cut lines best fit some paths wins, and every box is
        /// cut along the chosen paths. Returns null whenever no consistent split exists.
        /// </summary>
        private List<ExpressionBox> BreakIntoRows(List<Box> boxList)
        {
            if (boxList == null || !boxList.Any()) return null;

            var bandY1 = boxList.Min(x => x.Top);
            var bandY2 = boxList.Max(x => x.Bottom);
            // bandArr[i, y] is true where box i has ink at row bandY1 + y; a CharacterBox marks
            // only its components' spans, so space between its pieces stays blank.
            var bandArr = new bool[boxList.Count, bandY2 - bandY1 + 1];
            var boxTops = new List<int>();
            var boxBottoms = new List<int>();
            for (int i = 0; i < boxList.Count; i++)
            {
                var box = boxList[i];
                boxTops.Add(box.Top);
                boxBottoms.Add(box.Bottom);
                if (box is CharacterBox)
                {
                    foreach (var cc in box)
                    {
                        var y = cc.Top;
                        while (y <= cc.Bottom)
                        {
                            bandArr[i, y - bandY1] = true;
                            y++;
                        }
                    }
                }
                else
                {
                    var y = box.Top;
                    while (y <= box.Bottom)
                    {
                        bandArr[i, y - bandY1] = true;
                        y++;
                    }
                }
            }

            boxTops.Sort();
            boxBottoms.Sort();
            // Lower median of the tops and upper median of the bottoms; the cut targets are spread
            // between them.
            var medianTop = boxTops[(boxTops.Count - 1) / 2];
            var medianBottom = boxBottoms[boxBottoms.Count / 2];

            // Largest number of separate ink runs seen in any one box's column, which bounds how
            // many rows are tried.
            var neighborMaxMap = 0;

            // Virtual gap spanning the whole band, so every blank run of box 0 has a predecessor.
            var gapList = new List<Gap>() { new Gap { index = 0, top = 0, bottom = bandY2 - bandY1, prevNeighbors = new List<Gap>() } };
            for (int bx = 0; bx < bandArr.GetLength(0); bx++)
            {
                // Counts ink runs: 1 if the column starts with ink, plus one each time ink resumes
                // after a blank run; ink at rows 0-3 and 7-9 gives 2.
                int currNeighborMaxMap = bandArr[bx, 0] ? 1 : 0;

                var newGapList = new List<Gap>();

                var findingStartPt = false;
                var startPt = 0;

                for (int by = 0; by < bandArr.GetLength(1); by++)
                {
                    if (findingStartPt)
                    {
                        if (bandArr[bx, by])
                        {
                            findingStartPt = false;
                            currNeighborMaxMap++;
                            // A blank run ending at by-1 is kept only if it overlaps some kept
                            // blank run of the previous box.
                            var gap = new Gap { index = bx, top = startPt, bottom = by - 1, prevNeighbors = new List<Gap>() };
                            foreach (var pg in gapList)
                            {
                                if (pg.bottom >= gap.top && pg.top <= gap.bottom)
                                {
                                    gap.prevNeighbors.Add(pg);
                                }
                            }
                            if (gap.prevNeighbors.Any())
                            {
                                newGapList.Add(gap);
                            }
                        }
                    }
                    else
                    {
                        if (!bandArr[bx, by])
                        {
                            findingStartPt = true;
                            startPt = by;
                        }
                    }
                }
                // A blank run that reaches the band bottom is closed here without adding an ink
                // run.
                if (findingStartPt)
                {
                    var gap = new Gap { index = bx, top = startPt, bottom = bandArr.GetLength(1) - 1, prevNeighbors = new List<Gap>() };
                    foreach (var pg in gapList)
                    {
                        if (pg.bottom >= gap.top && pg.top <= gap.bottom)
                        {
                            gap.prevNeighbors.Add(pg);
                        }
                    }
                    if (gap.prevNeighbors.Any())
                    {
                        newGapList.Add(gap);
                    }
                }
                // If a box keeps no blank run, for example one inked over the full band height,
                // this list becomes empty and stays empty, and the method returns null below.
                gapList = newGapList;
                neighborMaxMap = Math.Max(neighborMaxMap, currNeighborMaxMap);

            }



            if (!gapList.Any())
            {
                return null;
            }

            // Depth-first enumeration of paths from each blank run of the last box back through
            // prevNeighbors to box 0; arrays compare by reference, so every path found is kept.
            var gapResults = new HashSet<Gap[]>();
            var stk = new Stack<List<Gap>>();

            foreach (var gap in gapList)
            {
                stk.Push(new List<Gap> { gap });
            }
            while (stk.Any())
            {
                // More than 1000 complete paths abandons the split.
                if (gapResults.Count > 1000) return null;
                var newStkItm = stk.Pop();
                var lastGap = newStkItm.Last();
                // Reaching box 0 completes a path; reversing it makes entry i the blank run of box
                // i.
                if (lastGap.index == 0)
                {
                    newStkItm.Reverse();
                    gapResults.Add(newStkItm.ToArray());
                }
                else
                {
                    foreach (var nextGap in lastGap.prevNeighbors)
                    {
                        var newStkItm2 = new List<Gap>(newStkItm) { nextGap };
                        stk.Push(newStkItm2);
                    }
                }
            }


            if (!gapResults.Any())
            {
                return null;
            }


            var bestScores = new Dictionary<int, long>();
            var bestScoreRows = new Dictionary<int, List<Gap[]>>();
            // Row counts from 2 up to the most ink runs in any box are tried; if no box has two
            // runs, bestScores stays empty and null is returned.
            for (int numRows = 2; numRows <= neighborMaxMap; numRows++)
            {
                var bandYs = new int[numRows - 1];
                for (int i = 0; i < bandYs.Length; i++)
                {
                    // Cut targets relative to the band top; with medianTop 100, medianBottom 160,
                    // bandY1 90 and 3 rows they are 100 + 20 - 90 = 30 and 100 + 40 - 90 = 50.
                    bandYs[i] = medianTop + (int)((1.0 * (i + 1) / numRows) * (medianBottom - medianTop)) - bandY1;
                }
                var score = 0L;
                var thisBestScoreRows = new List<Gap[]>();
                foreach (var bandY in bandYs)
                {
                    Gap[] bestMatch = null;
                    var bestMatchScore = Int64.MaxValue;
                    foreach (var gaps in gapResults)
                    {
                        // compute gap score
                        var gapScore = 0L;
                        foreach (var gap in gaps)
                        {
                            if (gap.top <= bandY && bandY <= gap.bottom)
                                continue;
                            // A blank run containing the target costs nothing; otherwise the
                            // squared distance to its nearer edge is added, so a run 3 rows away
                            // adds 9.
                            gapScore += (int)(Math.Pow(gap.top > bandY ? gap.top - bandY : bandY - gap.bottom, 2));
                        }
                        // Each target picks its own cheapest path independently, so two targets
                        // can pick the same path.
                        if (gapScore < bestMatchScore)
                        {
                            bestMatchScore = gapScore;
                            bestMatch = gaps;
                        }
                    }
                    score += bestMatchScore;
                    thisBestScoreRows.Add(bestMatch);
                }
                // Average cost per cut line, so counts with more lines are not penalised merely
                // for having more terms.
                score /= bandYs.Count();
                bestScores.Add(numRows, score);
                bestScoreRows.Add(numRows, thisBestScoreRows);
            }

            if (!bestScores.Any())
            {
                return null;
            }

            var sortedScores = bestScores.OrderBy(x => x.Value);

            // Walks row counts from lowest cost upward and moves on only while the next is a
            // multiple of the current choice; costs ordered 2, 4, 3 end at 4 rows, while 3, 6, 2
            // end at 6.
            var mostDivisibleIdx = 1;
            foreach (var kvp in sortedScores)
            {
                if (kvp.Key % mostDivisibleIdx == 0)
                {
                    mostDivisibleIdx = kvp.Key;
                }
                else
                {
                    break;
                }
            }

            var bestResultRows = bestScoreRows[mostDivisibleIdx];
            if (bestResultRows == null)
                return null;
            // One more row than cut lines: the part above cut j goes to row j, and what remains
            // below the last cut goes to the final row.
            var rows = new ExpressionBox[mostDivisibleIdx];
            for (int i = 0; i < mostDivisibleIdx; i++)
            {
                rows[i] = new ExpressionBox();
            }

            for (int i = 0; i < boxList.Count; i++)
            {
                // Boxes that are not CharacterBoxes are repacked into one holding their components
                // so PartitionOnHorzLine can be used.
                var bx = boxList[i] as CharacterBox;
                if (bx == null)
                {
                    bx = new CharacterBox();
                    foreach (var cc in boxList[i])
                    {
                        bx.Add(cc);
                    }
                }
                for (int j = 0; j < bestResultRows.Count; j++)
                {
                    var bestResultRow = bestResultRows[j];
                    var gap = bestResultRow[i];
                    // Cut line in absolute rows: band top plus the middle of this box's blank run
                    // on path j.
                    var pt = bandY1 + (gap.top + gap.bottom) / 2;
                    var partitionedSets = bx.PartitionOnHorzLine(pt);
                    // If any box cannot be cut at its line, the whole split is abandoned.
                    if (partitionedSets == null)
                    {
                        return null;
                    }
                    foreach (var cc in partitionedSets.Item1)
                    {
                        rows[j].Add(cc);
                    }

                    if (j == bestResultRows.Count - 1)
                    {
                        // set last guy
                        foreach (var cc in partitionedSets.Item2)
                        {
                            rows[j + 1].Add(cc);
                        }
                    }
                    else
                    {

                        // The lower part becomes the box that the next line cuts.
                        bx = new CharacterBox();
                        foreach (var cc in partitionedSets.Item2)
                        {
                            bx.Add(cc);
                        }
                    }
                }
            }

            // If parsed rows are out of order, then this is not a matrix.     
            var orderedRows = new List<ExpressionBox>(rows);
            // Rows must already be in top-to-bottom order by bottom edge; since the paths are
            // chosen independently they can cross, and any crossing rejects the split.
            orderedRows.Sort((x, y) => x.Bottom - y.Bottom);
            for (var i = 0; i < orderedRows.Count; i++)
            {
                if (orderedRows[i] != rows[i])
                {
                    return null;
                }
            }

            // Empty rows are dropped, so fewer rows than the chosen count may come back.
            return rows.Where(x => x.Any()).ToList();
        }

        /// <summary>
        /// Splits each row into columns by projecting every box's horizontal span onto one strip
        /// and cutting inside blank runs wider than half a CharScale; returns null when any cell is
        /// empty, and an empty list for no rows.
        /// </summary>
        private List<List<List<CharacterBox>>> BreakRowsIntoColumns(List<ExpressionBox> rows)
        {
            if (rows == null || !rows.Any()) return new List<List<List<CharacterBox>>>();

            var bandX1 = rows.Min(x => x.Left);
            var bandX2 = rows.Max(x => x.Right);
            var bandArr = new bool[bandX2 - bandX1 + 1];
            foreach (var row in rows)
            {
                foreach (var box in row.GetBoxList())
                {
                    var left = box.Left - bandX1;
                    var right = box.Right - bandX1;
                    for (int x = left; x <= right; x++)
                    {
                        bandArr[x] = true;
                    }
                }
            }
            var partitionings = new List<int>();
            var startPt = -1;
            for (int i = 0; i < bandArr.Length; i++)
            {
                if (!bandArr[i] && startPt == -1)
                {
                    startPt = i;
                }
                else if (bandArr[i] && startPt != -1)
                {
                    var gapWidth = i - startPt;
                    // A blank run at relative positions 100 to 111 has width 12; with CharScale 20
                    // that exceeds 10, so a cut is placed at (100 + 112) / 2 = 106 plus the band's
                    // left edge.
                    if (gapWidth > CharScale * .5)
                    {
                        partitionings.Add((startPt + i) / 2 + bandX1);
                    }
                    startPt = -1;
                }
            }
            // The outer edges bracket the cuts, so k cuts give k + 1 columns.
            partitionings.Insert(0, bandX1);
            partitionings.Add(bandX2);

            var foundMatrix = new List<List<List<CharacterBox>>>();
            foreach (var row in rows)
            {
                var foundRow = new List<List<CharacterBox>>();
                for (int i = 1; i < partitionings.Count; i++)
                {

                    var leftPartition = partitionings[i - 1];
                    var rightPartition = partitionings[i];
                    // Cuts lie in columns blank for every row, so each box fits inside exactly one
                    // column; boxes are taken left to right.
                    var currBoxList = row.GetBoxList()
                                         .Where(x => x.Left >= leftPartition && x.Right <= rightPartition)
                                         .OrderBy(x => x.Left)
                                         .ToList();
                    var foundCol = new List<CharacterBox>(currBoxList.Count);
                    for (int j = 0; j < currBoxList.Count; j++)
                    {
                        // Plain components are wrapped in a CharacterBox so every cell holds the
                        // same box type.
                        var charbox = currBoxList[j] as CharacterBox;
                        if (charbox == null)
                        {
                            charbox = new CharacterBox();
                            foreach (var cc in currBoxList[j])
                            {
                                charbox.Add(cc);
                            }
                            currBoxList[j] = charbox;
                        }
                        foundCol.Add(charbox);
                    }
                    foundRow.Add(foundCol);
                }
                foundMatrix.Add(foundRow);
            }

            // A row with nothing in some column cannot form a matrix.
            if (foundMatrix.Any(r => r.Any(c => c.Count == 0)))
            {
                return null;
            }

            return foundMatrix;
        }

        /// <summary>
        /// Finds the first brace-shaped box and, if the boxes after it split into two or more rows,
        /// replaces the brace and everything after it with one SystemBox.
        /// </summary>
        private void ProcessSystemOfEquations(ExpressionBox expr)
        {
            var boxList = expr.GetBoxList();
            int i;
            ConnectedComponentBox firstNode = null;
            for (i = 0; i < boxList.Count; i++)
            {
                var x = boxList[i] as ConnectedComponentBox;
                // A CharacterBox with a single component is judged by that component.
                if (x == null && boxList[i] is CharacterBox && ((CharacterBox)boxList[i]).Count() == 1)
                {
                    x = ((CharacterBox)boxList[i]).First();
                }
                // Needs a height above twice CharScale and a '{' probability above .75; with
                // CharScale 20 a 45-pixel brace qualifies.
                if (x != null && x.Height() > CharScale * 2 && x.ProbabilityDictionary.TryGetValue("{", out double prob) && prob > .75)
                {
                    firstNode = x;
                    break;
                }
            }
            // At least one box must follow the brace.
            if (firstNode != null && i < boxList.Count - 1)
            {

                var rest = boxList.GetRange(i + 1, boxList.Count - i - 1);
                var rows = BreakIntoRows(rest);
                if (rows != null)
                {
                    var exprBoxes = new HashSet<ExpressionBox>(rows.Where(x => x.Any()));
                    // Only two or more non-empty rows count as a system; otherwise the list is
                    // left untouched.
                    if (exprBoxes.Count > 1)
                    {
                        var sysBox = new SystemBox(firstNode, exprBoxes);
                        // Boxes from the brace to the end are removed and replaced by the
                        // SystemBox.
                        boxList.RemoveRange(i, boxList.Count - i);
                        boxList.Add(sysBox);
                        expr.SetBoxList(boxList);
                        if (Log != null)
                        {
                            var action = Log.Log("ProcessSystem", new BoxDrawable(firstNode, LineDrawable.ColorType.Red));
                            foreach (var row in exprBoxes)
                            {
                                action.Drawables.Add(new BoxDrawable(row, LineDrawable.ColorType.Green));
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Looks for a tall opening '[' or '|' and a later tall closing ']' or '|', breaks the
        /// boxes between them into rows and columns, and replaces the pair and its contents with a
        /// MatrixBox when the first row has more than one column.
        /// </summary>
        private void ProcessMatrices(ExpressionBox expr)
        {
            var boxList = expr.GetBoxList();
            for (int i = 0; i < boxList.Count; i++)
            {
                var firstNode = boxList[i];
                // Recognition runs on each box before the bracket test reads its probabilities.
                RecEngine.MakeProbabilityDictionary(firstNode, this);
                // Openers must be taller than 1.5 CharScale, consist of one component, and score
                // above .5 as '[' or '|'.
                if (firstNode.Height() > CharScale * 1.5
                    && firstNode.Count() == 1
                    && ((firstNode.ProbabilityDictionary.TryGetValue("[", out double prob1) && prob1 > .5) || (firstNode.ProbabilityDictionary.TryGetValue("|", out double prob2) && prob2 > .5)))
                {
                    for (int j = i + 1; j < boxList.Count; j++)
                    {
                        var lastNode = boxList[j];
                        RecEngine.MakeProbabilityDictionary(lastNode, this);
                        if (lastNode != null && lastNode.Height() > CharScale * 1.5
                            && lastNode.Count() == 1
                            && ((lastNode.ProbabilityDictionary.TryGetValue("]", out double prob3) && prob3 > .5) || (lastNode.ProbabilityDictionary.TryGetValue("|", out double prob4) && prob4 > .5)))
                        {
                            if (Log != null)
                            {
                                Log.Log("ProcessMatrices",
                                        new BoxDrawable(firstNode, LineDrawable.ColorType.Green),
                                        new BoxDrawable(lastNode, LineDrawable.ColorType.Green));
                            }

                            // Only the boxes strictly between opener and closer are split into
                            // rows.
                            var rest = boxList.GetRange(i + 1, j - i - 1);
                            var rows = BreakIntoRows(rest);
                            if (rows != null)
                            {
                                var matrixOfCharBoxes = BreakRowsIntoColumns(rows);
                                // A single column, as in |x|, is left alone.
                                if (matrixOfCharBoxes != null && matrixOfCharBoxes.First().Count != 1)
                                {
                                    var vpar1 = new CharacterBox();
                                    foreach (var cc in firstNode)
                                    {
                                        vpar1.Add(cc);
                                    }
                                    var vpar2 = new CharacterBox();
                                    foreach (var cc in lastNode)
                                    {
                                        vpar2.Add(cc);
                                    }
                                    foreach (var r in matrixOfCharBoxes)
                                    {
                                        foreach (var c in r)
                                        {
                                            foreach (var cc in c)
                                            {
                                                // A one-component cell reuses that component's
                                                // probabilities when it has any; otherwise, and for
                                                // multi-component cells, the whole cell is
                                                // recognized.
                                                if (cc.Count() == 1)
                                                {
                                                    cc.First().DetectAndSetType(CharScale);
                                                    if (cc.First().ProbabilityDictionary != null && cc.First().ProbabilityDictionary.Any())
                                                    {
                                                        cc.ProbabilityDictionary = new Dictionary<string, double>(cc.First().ProbabilityDictionary);
                                                    }
                                                    else
                                                    {
                                                        RecEngine.MakeProbabilityDictionary(cc, this);
                                                    }
                                                }
                                                else
                                                {
                                                    RecEngine.MakeProbabilityDictionary(cc, this);
                                                }
                                            }
                                        }
                                    }
                                    var newMtxBox = new MatrixBox(vpar1, vpar2, matrixOfCharBoxes);
                                    // The opener, closer and everything between collapse into one
                                    // MatrixBox at the opener's index.
                                    boxList.RemoveRange(i, j - i + 1);
                                    boxList.Insert(i, newMtxBox);
                                    expr.SetBoxList(boxList);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Two passes over the boxes: the first rebuilds fractions and radicals and lets the engine
        /// split boxes holding several characters, the second merges neighbours the engine judges
        /// to be one character. Both edit boxList in place, and it is stored back at the end.
        /// </summary>
        private void ProccesFractionRadicalOCR(ExpressionBox expr, RecognitionEngine re)
        {
            var boxList = expr.GetBoxList();
            int i = 0;
            // For subswapping/coalescing purposes, we are considering CharacterBoxes
            // to be separate for the most part. If we have a CharacterBox containing one ConnectedComponentBox, just
            // set it to be the ConnectedComponentBox itself.
            for (; i < boxList.Count; i++)
            {

                // The equations of a system are processed recursively by this same pass.
                var systemBox = boxList[i] as SystemBox;
                if (systemBox != null)
                {
                    foreach (var ex in systemBox.Equations)
                    {
                        ProccesFractionRadicalOCR(ex, re);
                    }
                }
                var currChar = boxList[i] as CharacterBox;
                // A CharacterBox of one component is replaced by that component before any other
                // test.
                if (currChar != null && currChar.Count() == 1)
                {
                    boxList[i] = currChar.First();
                }
                currChar = boxList[i] as CharacterBox;
                if (currChar != null)
                {
                    // Fraction or division is tried before radical; only when neither forms does
                    // the box stay a CharacterBox.
                    var frac = currChar.TryMakeFractionOrDivision(CharScale);
                    if (frac != null)
                    {

                        boxList[i] = frac;
                        var fracBox = frac as FractionBox;
                        if (fracBox != null)
                        {
                            if (Log != null)
                            {
                                Log.Log("Fraction",
                                        new BoxDrawable(fracBox.GetLineBox(), LineDrawable.ColorType.Red),
                                        new BoxDrawable(fracBox.Numerator, LineDrawable.ColorType.Green),
                                        new BoxDrawable(fracBox.Denominator, LineDrawable.ColorType.Green));
                            }
                            // Numerator and denominator go through this same pass on their own.
                            ProccesFractionRadicalOCR(fracBox.Numerator, re);
                            ProccesFractionRadicalOCR(fracBox.Denominator, re);

                        }
                    }
                    else
                    {
                        var radBox = currChar.TryMakeRadical(CharScale);
                        if (radBox != null)
                        {
                            if (Log != null)
                            {
                                var action = Log.Log("Radical",
                                    new BoxDrawable(radBox.GetRadical(), LineDrawable.ColorType.Red),
                                    new BoxDrawable(radBox.Radicand, LineDrawable.ColorType.Green));
                                if (radBox.Index != null)
                                {
                                    action.Drawables.Add(new BoxDrawable(radBox.Index, LineDrawable.ColorType.Green));
                                }
                            }
                            boxList[i] = radBox;
                            ProccesFractionRadicalOCR(radBox.Radicand, re);
                            ProccesFractionRadicalOCR(radBox.Index, re);
                        }
                    }
                }
                // Whatever is still a plain box is offered to the engine, which may return it as
                // several characters.
                if (boxList[i] is CharacterBox || boxList[i] is ConnectedComponentBox)
                {
                    // Try to split CharacterBox (if possible)
                    var newBoxes = re.Ocr(boxList[i], this);
                    if (newBoxes.Count > 1)
                    {
                        if (Log != null)
                        {
                            var logEntry = Log.Log("Split");
                            // Log starting character
                            KeyValuePair<string, double> bestMatch = boxList[i].ProbabilityDictionary.OrderByDescending(x => x.Value).First();
                            logEntry.Info.Add("Start:" + bestMatch.Key + ":" + bestMatch.Value);
                            foreach (var nb in newBoxes)
                            {
                                logEntry.Drawables.Add(new BoxDrawable(nb, LineDrawable.ColorType.Green));
                                // Log NEW characters - and remember that we may split it further.
                                bestMatch = nb.ProbabilityDictionary.OrderByDescending(x => x.Value).First();
                                logEntry.Info.Add(bestMatch.Key + ":" + bestMatch.Value);
                            }
                            logEntry.Drawables.Add(new BoxDrawable(boxList[i], LineDrawable.ColorType.Red));
                        }
                        boxList.RemoveAt(i);
                        boxList.InsertRange(i, newBoxes);
                        // Moves past the inserted pieces so the loop's increment lands on the next
                        // original box; a 3-piece split advances i by 2.
                        i += newBoxes.Count - 1;
                    }
                }

            }

            // Merge pass: i advances only when nothing merged, so a merged box is tried again
            // against its new right neighbour.
            i = 0;
            while (i < boxList.Count - 1)
            {
                // Detect ∫ symbol.
                if (i < boxList.Count - 2 && boxList[i].IsDot() && boxList[i + 1] is ConnectedComponentBox && boxList[i + 2].IsDot())
                {
                    // A dot, a component and a dot in a row are offered to TryMerge together; on
                    // success the three are replaced by the merged box.
                    var newBox = re.TryMerge(boxList[i], boxList[i + 1], boxList[i + 2], this);
                    if (newBox != null)
                    {
                        if (Log != null)
                        {
                            var logEntry = Log.Log("MergeIntegral");
                            // Log result
                            KeyValuePair<string, double> bestMatch = newBox.ProbabilityDictionary.OrderByDescending(x => x.Value).First();
                            logEntry.Info.Add("Result:" + bestMatch.Key + ":" + bestMatch.Value);
                            // Log starting character
                            foreach (var box in boxList.Skip(i).Take(3))
                            {
                                logEntry.Drawables.Add(new BoxDrawable(box, LineDrawable.ColorType.Green));
                                // Log NEW characters
                                bestMatch = box.ProbabilityDictionary.OrderByDescending(x => x.Value).First();
                                logEntry.Info.Add(bestMatch.Key + ":" + bestMatch.Value);
                            }
                            logEntry.Drawables.Add(new BoxDrawable(newBox, LineDrawable.ColorType.Red));
                        }
                        boxList.RemoveAt(i);
                        boxList.RemoveAt(i);
                        boxList.RemoveAt(i);
                        boxList.Insert(i, newBox);
                        continue;
                    }
                }
                // Detect only two.
                if ((boxList[i] is CharacterBox || boxList[i] is ConnectedComponentBox) &&
                    (boxList[i + 1] is CharacterBox || boxList[i + 1] is ConnectedComponentBox) &&
                    !boxList[i].IsHorizontalLine() && !boxList[i + 1].IsHorizontalLine())
                {
                    // Pretty low threshold to prevent merging the first two characters when we have something such as (2+a)/3 or (2+a)/8
                    if (i < 4 && (boxList[i].IsDotOrComma() || boxList[i].BestString == ")" || boxList[i + 1].IsDotOrComma() || boxList[i + 1].BestString == ")"))
                    {
                        i++;
                        continue;
                    }
                    // Otherwise the pair is offered to TryMerge, and the merged box replaces both.
                    var newBox = re.TryMerge(boxList[i], boxList[i + 1], this);
                    if (newBox != null)
                    {
                        if (Log != null)
                        {
                            var entry = Log.Log("Merge");
                            // Log result
                            var bestMatch = newBox.ProbabilityDictionary.OrderByDescending(x => x.Value).First();
                            entry.Info.Add("Result:" + bestMatch.Key + ":" + bestMatch.Value);
                            entry.Drawables.Add(new BoxDrawable(newBox, LineDrawable.ColorType.Red));
                            // Log starting character
                            foreach (var nb in boxList.Skip(i).Take(2))
                            {
                                entry.Drawables.Add(new BoxDrawable(nb, LineDrawable.ColorType.Green));
                                // log new characters
                                bestMatch = nb.ProbabilityDictionary.OrderByDescending(x => x.Value).First();
                                entry.Info.Add(bestMatch.Key + ":" + bestMatch.Value);
                            }
                        }
                        boxList.RemoveAt(i);
                        boxList.RemoveAt(i);
                        boxList.Insert(i, newBox);
                    }
                    else
                    {
                        i++;
                    }
                }
                else
                {
                    i++;
                }
            }

            expr.SetBoxList(boxList);
        }

        /// <summary>
        /// Turns an ∫ and the limits beside it into a DefiniteIntegralBox; boxes after the sign are
        /// sorted above or below the sign's vertical midpoint until one straddles it.
        /// </summary>
        private void ProcessDefiniteIntegrals(ExpressionBox expr)
        {
            var boxList = expr.GetBoxList();
            for (int i = 0; i < boxList.Count(); i++)
            {
                if (boxList[i].BestString == "∫")
                {
                    // Boxes with a bottom above this row go to the upper limit and boxes with a
                    // top below it to the lower; a sign spanning rows 100 to 160 divides at 130.
                    var partitionLine = (boxList[i].Top + boxList[i].Bottom) / 2;
                    var top = new ExpressionBox();
                    var bottom = new ExpressionBox();
                    int j = i + 1;
                    // CharacterBoxes are cut along the line, sending upper components to the upper
                    // limit and lower ones to the lower; a CharacterBox that cannot be cut ends
                    // the scan.
                    for (; j < boxList.Count; j++)
                    {
                        var chbox = boxList[j] as CharacterBox;
                        if (chbox != null)
                        {
                            var cpart = chbox.PartitionOnHorzLine(partitionLine);
                            if (cpart != null)
                            {
                                foreach (var cc in cpart.Item1)
                                {
                                    top.Add(cc);
                                }
                                foreach (var cc in cpart.Item2)
                                {
                                    bottom.Add(cc);
                                }
                            }
                            else
                            {
                                break;
                            }
                        }
                        else
                        {
                            // A box crossing the line ends the scan and stays in the list.
                            if (boxList[j].Bottom < partitionLine)
                            {
                                top.AddBox(boxList[j]);
                                continue;
                            }
                            if (boxList[j].Top > partitionLine)
                            {
                                bottom.AddBox(boxList[j]);
                                continue;
                            }
                            break;
                        }
                    }
                    // Applies only if at least one box was absorbed; both limits are reprocessed
                    // for fractions and characters first.
                    if (j > i + 1)
                    {
                        ProccesFractionRadicalOCR(top, RecEngine);
                        ProccesFractionRadicalOCR(bottom, RecEngine);
                        if (Log != null)
                        {
                            Log.Log("DefiniteIntegral",
                                    new BoxDrawable(boxList[i], LineDrawable.ColorType.Green),
                                    new BoxDrawable(bottom, LineDrawable.ColorType.Green),
                                    new BoxDrawable(top, LineDrawable.ColorType.Green));
                        }
                        // Argument order is sign, lower limit, upper limit.
                        var defInt = new DefiniteIntegralBox(boxList[i], bottom, top);
                        boxList.RemoveRange(i, j - i);
                        boxList.Insert(i, defInt);
                    }
                }
            }
            expr.SetBoxList(boxList);
        }

        /// <summary>
        /// First relabels raised dots as centre dots, then for each box asks the engine's exponent
        /// network how it relates to the next box and stores the scores on the box, recursing into
        /// compound boxes.
        /// </summary>
        internal void ProccesExponents(ExpressionBox expr)
        {
            var boxList = expr.GetBoxList();
            // Only interior dots are tested, since both neighbours are read.
            for (int i = 1; i < boxList.Count - 1; i++)
            {
                var cc = boxList[i] as ConnectedComponentBox;
                if (cc != null && cc.IsDot())
                {
                    // y grows downward, so a neighbour bottom more than CharScale/5 below the
                    // dot's bottom means the dot floats above the baseline; with CharScale 20 the
                    // limit is 4, and a dot ending at 96 beside a letter ending at 102 qualifies.
                    if ((boxList[i - 1].Bottom - boxList[i].Bottom > CharScale / 5) ||
                        boxList[i + 1].Bottom - boxList[i].Bottom > CharScale / 5)
                    {
                        cc.Type = ConnectedComponentBox.CcType.CenterDot;
                        cc.BestString = "centerDot";
                        var centerDotDict = new Dictionary<string, double>();
                        centerDotDict["centerDot"] = .95;
                        centerDotDict["."] = .05;
                        cc.ProbabilityDictionary = centerDotDict;
                    }
                }
            }

            for (int i = 0; i < boxList.Count; i++)
            {
                var systemBox = boxList[i] as SystemBox;
                if (systemBox != null)
                {
                    foreach (var ex in systemBox.Equations)
                    {
                        ProccesExponents(ex);
                    }
                }
                var fractionBox = boxList[i] as FractionBox;
                if (fractionBox != null)
                {
                    ProccesExponents(fractionBox.Numerator);
                    ProccesExponents(fractionBox.Denominator);
                }
                var radicalBox = boxList[i] as RadicalBox;
                if (radicalBox != null)
                {
                    ProccesExponents(radicalBox.Radicand);
                    ProccesExponents(radicalBox.Index);
                }
                var defIntBox = boxList[i] as DefiniteIntegralBox;
                if (defIntBox != null)
                {
                    ProccesExponents(defIntBox.UpperLimitBox);
                    ProccesExponents(defIntBox.LowerLimitBox);
                }
                // Lines, systems, integrals, '=' and '∫' get no exponent scores, and the last box
                // has no right neighbour to score against.
                if (boxList[i].IsHorizontalLine() || boxList[i] is SystemBox || boxList[i] is DefiniteIntegralBox || boxList[i].BestString == "=" || boxList[i].BestString == "∫")
                    continue;
                else if (i + 1 < boxList.Count)
                {
                    // Need this for detecting subscripts that are matrices. We need to be able to have the first character be a subscript.
                    var nextBoxIndex = i + 1;
                    // Centre dots are skipped to find the partner, but never past the last box.
                    while (boxList[nextBoxIndex].IsCenterDot() && nextBoxIndex + 1 < boxList.Count)
                    {
                        nextBoxIndex++;
                    }
                    var probs = RecEngine.ExpoNet.GetExponentScores(
                        boxList[i],
                        boxList[i].BestString,
                        boxList[nextBoxIndex],
                        boxList[nextBoxIndex].BestString);
                    // The scores, computed against that partner, are stored with boxList[i + 1] as
                    // the key box.
                    boxList[i].SetExponentProbabilities(boxList[i + 1], probs[1], probs[2], probs[0]);

                    if (Log != null)
                    {
                        var action = Log.Log("Exponents",
                                    new BoxDrawable(boxList[i], LineDrawable.ColorType.Green),
                                    new BoxDrawable(boxList[nextBoxIndex], LineDrawable.ColorType.Green));

                        action.Info.AddRange(new string[] {
                                boxList[i].BestString,    
                                boxList[nextBoxIndex].BestString,
                                "NoExp:" + boxList[i].GetNoExpProbability(boxList[i + 1]),
                                "StartExp:" + boxList[i].GetStartExpProbability(boxList[i + 1]),
                                "EndExp:" + boxList[i].GetEndExpProbability(boxList[i + 1]),
                            });

                        // Drawables: draw callines.
                        var caplineHeight = boxList[i].FindCapLine(boxList[i].BestString);
                        var baselineHeight = boxList[i].FindBaseline(boxList[i].BestString);

                        action.Drawables.Add(new LineDrawable(new Point(boxList[i].Left, caplineHeight),
                                                              new Point(boxList[i].Right, caplineHeight),
                                                              LineDrawable.ColorType.Red));
                        action.Drawables.Add(new LineDrawable(new Point(boxList[i].Left, baselineHeight),
                                                              new Point(boxList[i].Right, baselineHeight),
                                                              LineDrawable.ColorType.Blue));

                         caplineHeight = boxList[nextBoxIndex].FindCapLine(boxList[nextBoxIndex].BestString);
                         baselineHeight = boxList[nextBoxIndex].FindBaseline(boxList[nextBoxIndex].BestString);

                        action.Drawables.Add(new LineDrawable(new Point(boxList[nextBoxIndex].Left, caplineHeight),
                                                  new Point(boxList[nextBoxIndex].Right, caplineHeight),
                                                  LineDrawable.ColorType.Red));
                        action.Drawables.Add(new LineDrawable(new Point(boxList[nextBoxIndex].Left, baselineHeight),
                                                              new Point(boxList[nextBoxIndex].Right, baselineHeight),
                                                  LineDrawable.ColorType.Blue));
                    }
                }
            }
            expr.SetBoxList(boxList);
        }

        /// <summary>
        /// Replaces an l-o-g sequence and any lowered base after it with a LogBox, recursing into
        /// systems, fractions and radicands.
        /// </summary>
        private void ProcessLogs(ExpressionBox expr)
        {
            var boxList = expr.GetBoxList();
            var logCandidate = new List<Box>();

            int i = 0;
            while (i < boxList.Count)
            {
                var systemBox = boxList[i] as SystemBox;
                if (systemBox != null)
                {
                    foreach (var ex in systemBox.Equations)
                    {
                        ProcessLogs(ex);
                    }
                    logCandidate.Clear();
                    i++;
                    continue;
                }
                var fractionBox = boxList[i] as FractionBox;
                if (fractionBox != null)
                {
                    ProcessLogs(fractionBox.Numerator);
                    ProcessLogs(fractionBox.Denominator);
                    logCandidate.Clear();
                    i++;
                    continue;
                }
                var radicalBox = boxList[i] as RadicalBox;
                if (radicalBox != null)
                {
                    ProcessLogs(radicalBox.Radicand);
                    logCandidate.Clear();
                    i++;
                    continue;
                }

                // At least one box must follow the three candidates.
                if (i + LogCandidatesSequence.Length < boxList.Count)
                {
                    double candidateScore = 1.0;
                    int index = 0;
                    for (index = 0; index < LogCandidatesSequence.Length; index++)
                    {
                        var box = boxList[i + index];
                        if (box is SystemBox ||
                            box is FractionBox ||
                            box is RadicalBox)
                        {
                            candidateScore = 0.0;
                            break;
                        }
                        var wantedCharCandidates = LogCandidatesSequence[index];
                        double boxScore = 0;
                        foreach (var wantedChar in wantedCharCandidates)
                        {
                            double prob;
                            // Labels absent from a box's dictionary add 0; a system, fraction or
                            // radical among the three zeroes the score.
                            box.ProbabilityDictionary.TryGetValue(wantedChar, out prob);
                            boxScore += prob;
                        }
                        candidateScore *= boxScore;
                    }
                    // Products above 0.1 pass; per-box sums of 0.8, 0.5 and 0.6 give 0.24.
                    if (candidateScore > 0.1)
                    {
                        if (Log != null)
                        {
                            Log.Log("ProcessLogs",
                                    new BoxDrawable(boxList[i], LineDrawable.ColorType.Green),
                                    new BoxDrawable(boxList[i + 1], LineDrawable.ColorType.Green),
                                    new BoxDrawable(boxList[i + 2], LineDrawable.ColorType.Green));
                        }
                        var logBxes = new Box[] { boxList[i], boxList[i + 1], boxList[i + 2] };
                        var logBox = new ExpressionBox();
                        // Boxes after the 'g' whose top lies more than CharScale/10 below the 'g'
                        // top are collected as the base; the first box that fails, or any fraction
                        // or radical, stops the collection.
                        while (i + index < boxList.Count &&
                            !(boxList[i + index] is FractionBox) &&
                            !(boxList[i + index] is RadicalBox) &&
                            boxList[i + index].Top > boxList[i + 2].Top + CharScale / 10)
                        {
                            logBox.AddBox(boxList[i + index]);
                            index++;
                        }
                        // The sequence is committed if any of the three already reads as its
                        // letter or a base was found; then the three are forced to l, o and g.
                        if (logBxes[0].BestString == "l" ||
                            logBxes[1].BestString == "o" ||
                            logBxes[2].BestString == "g" || logBox.Any())
                        {
                            logBxes[0].ForceCharacter("l");
                            logBxes[1].ForceCharacter("o");
                            logBxes[2].ForceCharacter("g");
                            var logBxBox = new LogBox(logBxes, logBox);
                            // index now counts the three letters plus the base boxes, all of which
                            // the LogBox replaces.
                            boxList.RemoveRange(i, index);
                            boxList.Insert(i, logBxBox);
                        }
                    }
                }
                i++;
                continue;
            }

            expr.SetBoxList(boxList);
        }

        /// <summary>
        /// Takes two boxes and determines if box A's exponent can apply to box B in positioning.
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public Dictionary<PositionClass, double> GetPositionClassProbabilities(Box a, Box b)
        {
            // Plain boxes without probabilities are recognized now; compound boxes get a single
            // empty label with probability 1.
            if (a.ProbabilityDictionary == null || !a.ProbabilityDictionary.Any())
            {
                if (a is ConnectedComponentBox || a is CharacterBox)
                {
                    RecEngine.MakeProbabilityDictionary(a, this);
                }
                else
                {
                    // Compound boxes...
                    a.ProbabilityDictionary = new Dictionary<string, double> { { "", 1.0 } };
                }
            }
            if (b.ProbabilityDictionary == null || !b.ProbabilityDictionary.Any())
            {
                if (b is ConnectedComponentBox || b is CharacterBox)
                {
                    RecEngine.MakeProbabilityDictionary(b, this);
                }
                else
                {
                    // Compound boxes...
                    b.ProbabilityDictionary = new Dictionary<string, double> { { "", 1.0 } };
                }
            }
            Debug.Assert(a.ProbabilityDictionary.Any());
            Debug.Assert(b.ProbabilityDictionary.Any());


            var prob = new Dictionary<PositionClass, double>
            {
                {PositionClass.Normal, 0.0},
                {PositionClass.StartExp, 0.0},
                {PositionClass.EndExp, 0.0}
            };

            // Partition probability space to most likely.

            var probsA = new Dictionary<string, double>();
            // Keeps the most likely labels until their total would reach 0.95 and gives the last
            // one only the remainder; {x:.6, y:.3, z:.1} becomes {x:.6, y:.3, z:.05}.
            var orderedA = a.ProbabilityDictionary.OrderByDescending(x => x.Value);
            var probAaccum = 0.0;
            foreach (var itm in orderedA)
            {
                if (probAaccum + itm.Value < 0.95)
                {
                    probAaccum += itm.Value;
                    probsA[itm.Key] = itm.Value;
                }
                else
                {
                    probsA[itm.Key] = 0.95 - probAaccum;
                    break;
                }
            }

            var probsB = new Dictionary<string, double>();
            var orderedB = b.ProbabilityDictionary.OrderByDescending(x => x.Value);
            var probBaccum = 0.0;
            foreach (var itm in orderedB)
            {
                if (probBaccum + itm.Value < 0.95)
                {
                    probBaccum += itm.Value;
                    probsB[itm.Key] = itm.Value;
                }
                else
                {
                    probsB[itm.Key] = 0.95 - probBaccum;
                    break;
                }
            }

            // Every label pair is weighted by the product of its truncated probabilities, so the
            // pair weights total at most 0.95 * 0.95.
            foreach (var labelA in probsA.Keys)
            {
                foreach (var labelB in probsB.Keys)
                {
                    var symbolProb = probsA[labelA] * probsB[labelB];
                    // Positive values mean the right box's cap line is lower on the page, since y
                    // grows downward, measured in CharScale units.
                    var heightDiffInEms = (1.0 * (GetCaplineForBox(b, labelB) - GetCaplineForBox(a, labelA)) /
                                           CharScale);

                    // A letter followed by a letter or digit whose cap line is more than half a
                    // CharScale lower counts as Normal.
                    if (labelA.Length == 1 && Char.IsLetter(labelA.First()) && labelB.Length == 1 &&
                        Char.IsLetterOrDigit((labelB.First())) && heightDiffInEms > .5)
                    {
                        // Positioned correctly for normal alpha-newpage.
                        prob[PositionClass.Normal] += symbolProb;
                        continue;
                    }
                    var depthDiffInEms = (1.0 * (GetBaselineForBox(b, labelB) - GetBaselineForBox(a, labelA)) /
                                          CharScale);
                    // Cap line and baseline of B both lower, the baseline by at least 0.4
                    // CharScale, and A allowed to end an exponent: the pair scores EndExp.
                    if (heightDiffInEms > 0 && depthDiffInEms >= .4 && !NotEndExp.Contains(labelA))
                    {
                        // End of Exponent
                        prob[PositionClass.EndExp] += symbolProb;
                        continue;
                    }

                    // heightDiff is the horizontal gap from A's right to B's left divided by A's
                    // height, baseline minus cap line.
                    var depthA = GetBaselineForBox(a, labelA) - GetCaplineForBox(a, labelA);
                    // Has to always return positive since we already checked that A is left of B.
                    var heightDiff = (double)(b.Left - a.Right) / depthA;

                    // B sits higher at both lines. With CharScale 20, A 'x' with cap 100 and base
                    // 120 and B '2' with cap 90 and base 104 at a 2-pixel gap give -0.5 and -0.8
                    // ems and a gap ratio of 0.1, so the pair scores StartExp.
                    if (heightDiffInEms < 0 && depthDiffInEms < -.1)
                    {
                        // A letter or digit followed, after a gap of at least 0.4 of its height,
                        // by a box raised more than 0.3 CharScale stays Normal.
                        if (labelA.Length == 1 && Char.IsLetterOrDigit(labelA.First()) && heightDiff >= .4 && heightDiffInEms < -.3)
                        {
                            // If letter-letter diff is small vertically, then it's actually not an issue... single-letter*single-letter.
                            prob[PositionClass.Normal] += symbolProb;
                            continue;
                        }
                        // when A is higher than B and A has low height from B: Exponent

                        // If this symbol is not a non-starting symbol for exponents
                        // AND we do not look like a parent expression for an exponent
                        // AND we are close enough, then do it...
                        if (!NotExpParent.Contains(labelA) && !NotStartExp.Contains(labelB)
                            && heightDiff < .4)
                        {
                            prob[PositionClass.StartExp] += symbolProb;
                            continue;
                        }
                    }
                    // Every pair not claimed above counts as Normal.
                    prob[PositionClass.Normal] += symbolProb;
                }
            }

            // Smooth out probabilites.
            prob[PositionClass.Normal] /= .95;
            // Each class is divided by 0.95; since the pair weights total up to 0.9025, the three
            // values then total up to 0.95.
            prob[PositionClass.StartExp] /= .95;
            prob[PositionClass.EndExp] /= .95;

            return prob;
        }

        /// <summary>
        /// Gets the baseline height for a Box.
        /// <remarks>This is the best guess for a box representing a word or single character.</remarks>
        /// <remarks>This is the Y-value avgerage of baseline for ExpressionBox, FractionBox, RadicalBox</remarks>
        /// </summary>
        /// <param name="b"></param>
        /// <param name="label"></param>
        /// <returns></returns>
        internal int GetBaselineForBox(Box b, String label = null)
        {
            // Compound boxes resolve recursively from their parts, each part using its own
            // BestString; label applies only at a single-glyph box. An ExpressionBox takes the
            // upper median of its children, so baselines 100, 104, 110, 120 give 110.
            if (b is ExpressionBox)
            {
                var baselines = new List<int>();
                foreach (var x in ((ExpressionBox)b).GetBoxes())
                {
                    baselines.Add(GetBaselineForBox(x));
                }
                baselines.Sort();
                return baselines[baselines.Count / 2];
            }
            // A fraction uses the midpoint of its numerator and denominator baselines, with
            // integer division.
            if (b is FractionBox)
            {
                return (GetBaselineForBox(((FractionBox)b).Numerator) + GetBaselineForBox(((FractionBox)b).Denominator)) / 2;
            }
            if (b is RadicalBox)
            {
                return GetBaselineForBox(((RadicalBox)b).Radicand);
            }
            // A system uses the integer mean over its equations.
            if (b is SystemBox)
            {
                var totalBaseline = 0;
                foreach (var x in ((SystemBox)b).Equations)
                {
                    totalBaseline += GetBaselineForBox(x);
                }
                return totalBaseline / ((SystemBox)b).Equations.Count;
            }
            if (b is LogBox)
            {
                var bs = new List<int>();
                foreach (var bx in ((LogBox)b).LogBoxes)
                {
                    bs.Add(GetBaselineForBox(bx));
                }
                bs.Sort();
                return bs[bs.Count / 2];
            }
            if (b is DefiniteIntegralBox)
            {
                return GetBaselineForBox(((DefiniteIntegralBox)b).IntegralSign);
            }
            // Any other box asks FindBaseline for the given label, or for its BestString when none
            // is given.
            return b.FindBaseline(label ?? b.BestString);
        }

        /// <summary>
        /// See GetBaselineForBox... but gets the caplin height.
        /// </summary>
        /// <param name="b"></param>
        /// <param name="label"></param>
        /// <returns></returns>
        internal int GetCaplineForBox(Box b, String label = null)
        {
            // Same dispatch as GetBaselineForBox applied to cap lines: upper median for
            // expressions and log boxes, midpoint for fractions, mean for systems.
            if (b is ExpressionBox)
            {
                var caplines = new List<int>();
                foreach (var x in ((ExpressionBox)b).GetBoxes())
                {
                    caplines.Add(GetCaplineForBox(x));
                }
                caplines.Sort();
                return caplines[caplines.Count / 2];
            }
            if (b is FractionBox)
            {
                return (GetCaplineForBox(((FractionBox)b).Numerator) + GetCaplineForBox(((FractionBox)b).Denominator)) / 2;
            }
            if (b is RadicalBox)
            {
                return GetCaplineForBox(((RadicalBox)b).Radicand);
            }
            if (b is SystemBox)
            {
                var totalCaplineHeight = 0;
                foreach (var x in ((SystemBox)b).Equations)
                {
                    totalCaplineHeight += GetCaplineForBox(x);
                }
                return totalCaplineHeight / ((SystemBox)b).Equations.Count;
            }
            if (b is LogBox)
            {
                var cs = new List<int>();
                foreach (var bx in ((LogBox)b).LogBoxes)
                {
                    cs.Add(GetCaplineForBox(bx));
                }
                cs.Sort();
                return cs[cs.Count / 2];
            }
            if (b is DefiniteIntegralBox)
            {
                return GetCaplineForBox(((DefiniteIntegralBox)b).IntegralSign);
            }
            return b.FindCapLine(label ?? b.BestString);
        }

        /// <summary>
        /// Lowers the comma probability of boxes that cannot be commas by position, recursing into
        /// systems, fractions and radicals; only probabilities change, so the list is not stored
        /// back.
        /// </summary>
        private void ProcessCommas(ExpressionBox expr)
        {
            var boxList = expr.GetBoxList();
            int i = 0;
            while (i < boxList.Count)
            {
                var currBox = boxList[i];
                var systemBox = currBox as SystemBox;
                if (systemBox != null)
                {
                    foreach (var ex in systemBox.Equations)
                    {
                        ProcessCommas(ex);
                    }
                    i++;
                    continue;
                }
                var fractionBox = currBox as FractionBox;
                if (fractionBox != null)
                {
                    ProcessCommas(fractionBox.Numerator);
                    ProcessCommas(fractionBox.Denominator);
                    i++;
                    continue;
                }
                var radicalBox = currBox as RadicalBox;
                if (radicalBox != null)
                {
                    ProcessCommas(radicalBox.Index);
                    ProcessCommas(radicalBox.Radicand);
                    i++;
                    continue;
                }

                // The first and last boxes cannot be commas.
                if (i == 0 || i == boxList.Count - 1)
                {
                    MakeNotComma(currBox);
                    i++;
                    continue;
                }
                // Make commas not commas
                if (currBox.Height() >= CharScale)
                {
                    // A box at least CharScale tall is too tall for a comma.
                    MakeNotComma(currBox);
                }
                // A box whose top is above either neighbour's top is ruled out too; both checks
                // may call MakeNotComma on the same box.
                if (currBox.Top < boxList[i - 1].Top || currBox.Top < boxList[i + 1].Top)
                {
                    MakeNotComma(currBox);
                }
                i++;
            }
        }

        /// <summary>
        /// Sets ',' to 0 and rescales the rest to sum to 1: {',':.6, '.':.3, '1':.1} becomes
        /// {',':0, '.':.75, '1':.25}.
        /// </summary>
        private void MakeNotComma(Box b)
        {
            if (Log != null)
            {
                Log.Log("MakeNotComma", new BoxDrawable(b, LineDrawable.ColorType.Green));
            }
            if (b.ProbabilityDictionary.ContainsKey(","))
            {
                b.ProbabilityDictionary[","] = 0.0;
                var keys = b.ProbabilityDictionary.Keys.ToList();
                double norm = 0.0;
                foreach (var k in keys)
                {
                    norm += b.ProbabilityDictionary[k];
                }
                foreach (var k in keys)
                {
                    b.ProbabilityDictionary[k] /= norm; // smooth it out...
                }
            }
            // BestString is recomputed only if it was the comma, taking the label now most likely.
            if (b.BestString == ",")
            {
                b.BestString = b.ProbabilityDictionary.OrderByDescending(x => x.Value).First().Key;
            }
        }

        /// <summary>
        /// Collapses each run of consecutive FractionBoxes into its first member through MergeWith,
        /// recursing into fractions and radicals.
        /// </summary>
        private void CombineAdjacentFractions(ExpressionBox expr)
        {
            var boxList = expr.GetBoxList();
            for (int i = 0; i < boxList.Count; i++)
            {
                var systemBox = boxList[i] as SystemBox;
                if (systemBox != null)
                {
                    foreach (var ex in systemBox.Equations)
                    {
                        ProccesExponents(ex);
                    }
                }
                var fractionBox = boxList[i] as FractionBox;
                if (fractionBox != null)
                {
                    CombineAdjacentFractions(fractionBox.Numerator);
                    CombineAdjacentFractions(fractionBox.Denominator);
                }
                var radicalBox = boxList[i] as RadicalBox;
                if (radicalBox != null)
                {
                    CombineAdjacentFractions(radicalBox.Radicand);
                    CombineAdjacentFractions(radicalBox.Index);
                }
                // [F1, F2, F3, x] becomes [F1, x] with F2 and F3 merged into F1; i does not
                // advance inside the run.
                if (fractionBox != null)
                {
                    while (i < boxList.Count - 1)
                    {
                        var fracBox = boxList[i + 1] as FractionBox;
                        if (fracBox != null)
                        {
                            if (Log != null)
                            {
                                Log.Log("CombineAdjacentFractions",
                                        new BoxDrawable(fractionBox, LineDrawable.ColorType.Green),
                                        new BoxDrawable(boxList[i + 1], LineDrawable.ColorType.Green));
                            }
                            fractionBox.MergeWith(fracBox);
                            boxList.RemoveAt(i + 1);
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
            expr.SetBoxList(boxList);
        }

        /// <summary>
        /// Cuts the expression at a wide gap between two near-certain digits, keeping the side
        /// nearer the page centre.
        /// </summary>
        private void TrimOtherProblems(ExpressionBox expr)
        {
            var boxList = expr.GetBoxList();
            var partition = Width / 2;
            for (var i = 0; i < boxList.Count() - 1; i++)
            {
                var box0 = boxList[i];
                var box1 = boxList[i + 1];
                // Both boxes must be plain, both above .95 digit probability, and the gap wider
                // than one CharScale.
                if ((box0 is ConnectedComponentBox || box0 is CharacterBox) && (box1 is ConnectedComponentBox || box1 is CharacterBox)
                    && (box0.ProbDigit() > .95 && box1.ProbDigit() > .95) && box1.Left - box0.Right > CharScale)
                {
                    var mid = (box0.Right + box1.Left) / 2;
                    // Gap midpoint right of the centre drops everything after the gap; with Width
                    // 1000 the centre is 500, so a gap centred at 620 keeps the left part.
                    if (mid > partition)
                    {
                        if (Log != null)
                        {
                            Log.Log("TrimOtherProblems",
                                    new BoxDrawable(box0, LineDrawable.ColorType.Green),
                                    new BoxDrawable(box1, LineDrawable.ColorType.Red));
                        }
                        boxList.RemoveRange(i + 1, boxList.Count() - (i + 1));
                    }
                    else
                    {
                        if (Log != null)
                        {
                            Log.Log("TrimOtherProblems",
                                    new BoxDrawable(box0, LineDrawable.ColorType.Red),
                                    new BoxDrawable(box1, LineDrawable.ColorType.Green));
                        }
                        // Otherwise everything up to and including the left digit is dropped and
                        // scanning continues on the shortened list.
                        boxList.RemoveRange(0, i + 1);
                        i = 0;
                    }
                }
            }
            expr.SetBoxList(boxList);
        }

        /// <summary>
        /// Removes a leading label from the first few boxes: a prefix ending in a spaced dot, a
        /// spaced comma, or a ')' that is unmatched or set apart from what follows is deleted from
        /// the front.
        /// </summary>
        private void RemoveProblemLabel(ExpressionBox expr)
        {
            var boxList = expr.GetBoxList();
            var i = 0;
            var isProblemLabel = false;

            var isCommaProblemLabel = false;
            var commaIndex = -1;

            var seenOpenParen = false;
            var openParenIndex = -1;
            // Only positions 0 to 4 are examined, each needs a right neighbour, and the loop stops
            // once a label is found.
            while (i <= 4 && i < boxList.Count() - 1 && (isProblemLabel == false))
            {
                // A dot, or a box whose largest component is a dot, followed by a fraction,
                // radical, horizontal line, or a gap over CharScale/4, ends a label.
                if (boxList[i].IsDot() || boxList[i].OrderByDescending(x => x.Area()).First().IsDot())
                {
                    if ((boxList[i + 1] is FractionBox) || (boxList[i + 1] is RadicalBox) || boxList[i + 1].IsHorizontalLine() ||
                        boxList[i + 1].Left - boxList[i].Right > CharScale / 4)
                    {
                        isProblemLabel = true;
                    }
                }

                // A comma with a gap over CharScale/4 is remembered as a fallback, used only if
                // nothing else is found.
                if (boxList[i].BestString == ",")
                {
                    if (boxList[i + 1].Left - boxList[i].Right > CharScale / 4)
                    {
                        isCommaProblemLabel = true;
                        commaIndex = i;
                    }
                }

                // Scanning stops at the first compound box or box without probabilities.
                if (!(boxList[i] is ConnectedComponentBox) && !(boxList[i] is CharacterBox) ||
                    boxList[i].ProbabilityDictionary == null)
                {
                    break;
                }

                double val;
                // A likely ')' with no earlier '(' ends a label at once.
                if (boxList[i].ProbabilityDictionary.TryGetValue(")", out val) && val > .75)
                {
                    if (!seenOpenParen)
                    {
                        isProblemLabel = true;
                    }
                    else if (openParenIndex == 0)
                    {
                        // When the '(' was the very first box, the box after the ')' decides,
                        // through spacing and the neighbor table's transition likelihoods.
                        var neighborTable = GetNeighborTable();
                        if (neighborTable != null)
                        {
                            var afterCharacter = boxList[i + 1].BestString;

                            if (boxList[i + 1].IsHorizontalLine())
                            {
                                if (i + 2 < boxList.Count)
                                {
                                    // Before a horizontal line, the ')' ends a label if its gap to
                                    // the line is more than twice the gap from the line to the
                                    // next box; gaps of 12 and 4 qualify.
                                    var c1 = boxList[i + 1].Left - boxList[i].Right;
                                    var c2 = boxList[i + 2].Left - boxList[i + 1].Right;
                                    if (c1 > 2 * c2)
                                    {
                                        isProblemLabel = true;
                                    }
                                }
                            }
                            else if ((boxList[i + 1] is FractionBox) || (boxList[i + 1] is RadicalBox))
                            {
                                if (boxList[i + 1].Left - boxList[i].Right > CharScale / 4)
                                {
                                    isProblemLabel = true;
                                }
                            }
                            else if (afterCharacter != "")
                            {
                                var transProbNormal = neighborTable.GetProbFor(")",
                                                                                   NeighborTable.Context.Layout
                                                                                       .Unknown,
                                                                                   NeighborTable.Context.Spacing
                                                                                       .Unknown,
                                                                                   afterCharacter);
                                var transProbExp = neighborTable.GetProbFor(")",
                                    NeighborTable.Context.Layout.Unknown,
                                                                                   NeighborTable.Context.Spacing
                                                                                       .Unknown, "startExp") *
                                               neighborTable.GetProbFor("startExp",
                                                                                   NeighborTable.Context.Layout
                                                                                       .Unknown,
                                                                                   NeighborTable.Context.Spacing
                                                                                       .Unknown, afterCharacter);
                                // If neither the direct transition to the next character nor the
                                // one through startExp reaches a likelihood of 0.01, the ')' is
                                // taken to close a label.
                                if (Math.Max(transProbExp, transProbNormal) < .01)
                                {
                                    isProblemLabel = true;
                                }
                                // An opening bracket more than CharScale/2 after the ')' also
                                // marks a label.
                                if (afterCharacter == "(" || afterCharacter == "[")
                                {
                                    if (boxList[i + 1].Left - boxList[i].Right > CharScale / 2)
                                    {
                                        isProblemLabel = true;
                                    }
                                }
                            }
                        }
                    }
                }

                if (!seenOpenParen && boxList[i].ProbabilityDictionary.TryGetValue("(", out val) && val > .75)
                {
                    seenOpenParen = true;
                    openParenIndex = i;
                }
                i++;
            }
            // The comma fallback removes everything through the comma.
            if (isCommaProblemLabel && !isProblemLabel)
            {
                i = commaIndex + 1;
                isProblemLabel = true;
            }

            if (isProblemLabel)
            {
                if (Log != null)
                {
                    var logEntry = Log.Log("RemoveProblemLabel");

                    for (int k = 0; k < i; k++)
                    {
                        logEntry.Drawables.Add(new BoxDrawable(boxList[k], LineDrawable.ColorType.Red));
                    }
                }
                // i has already moved one past the box that triggered, so a dot found at index 1
                // removes boxes 0 and 1.
                for (int j = 0; j < i; j++)
                {
                    boxList.RemoveAt(0);
                }
            }
            expr.SetBoxList(boxList);
        }

        /// <summary>
        /// Rejoins a sign drawn in pieces at the start of the expression: a dot near the lower-left
        /// end of a bar with Ratio() below .25, the bar, and a dot near its upper-right end are
        /// merged into one CharacterBox and recognized again.
        /// </summary>
        private void MergeBrokenIntegralSign(ExpressionBox expr)
        {
            var boxList = expr.GetBoxList();
            // Needs at least three boxes, since the end check may read index 2.
            if (boxList.Count >= 3)
            {
                var removeFront = false;

                if (boxList[0].IsDot() && boxList[1].Ratio() < .25)
                {
                    var dot = boxList[0];
                    var bar = boxList[1];
                    // Distance from the dot's right-top corner to the bar's left-bottom corner;
                    // with CharScale 40 it must be under 10 pixels.
                    var dist = Math.Sqrt(Math.Pow(bar.Left - dot.Right, 2) + Math.Pow(dot.Top - bar.Bottom, 2));
                    if (dist < CharScale / 4.0)
                    {
                        removeFront = true;
                    }
                }

                // The bar is at index 1 when a front dot matched, otherwise at 0.
                int j = removeFront ? 1 : 0;

                var removeEnd = false;
                if (boxList[j].Ratio() < .25 && boxList[j + 1].IsDot())
                {
                    var bar = boxList[j];
                    var dot = boxList[j + 1];
                    var dist = Math.Sqrt(Math.Pow(dot.Left - bar.Right, 2) + Math.Pow(bar.Top - dot.Bottom, 2));
                    if (dist < CharScale / 4.0)
                    {
                        removeEnd = true;
                    }
                }

                // Three boxes merge when both ends match, two when only one does, none otherwise.
                var numRemove = 0;
                if (removeFront & removeEnd)
                {
                    numRemove = 3;
                }
                else if (removeFront | removeEnd)
                {
                    numRemove = 2;
                }

                var mCC = new CharacterBox();
                for (var i = 0; i < numRemove; i++)
                {
                    foreach (var cc in boxList[0])
                    {
                        mCC.Add(cc);
                    }
                    boxList.RemoveAt(0);
                }
                if (mCC.Any())
                {
                    // The merged pieces are recognized together and put back at the front.
                    RecEngine.MakeProbabilityDictionary(mCC, this);
                    boxList.Insert(0, mCC);
                }
                expr.SetBoxList(boxList);
            }
        }

        /// <summary>
        /// For multi-component CharacterBoxes, finds the prefix of components that reads best as ∫
        /// above 0.9 confidence, splits it from the remaining components, and processes both parts
        /// separately before splicing them back in order.
        /// </summary>
        private void SplitLowerLimitFromIntegralSign(ExpressionBox expr)
        {
            // Revert operations that combine the lower limit tangent with the integral sign.
            var boxList = expr.GetBoxList();
            for (int i = 0; i < boxList.Count; i++)
            {
                var chBox = boxList[i] as CharacterBox;
                if (chBox == null) continue;
                var chBoxList = chBox.ToList();
                if (chBoxList.Count <= 1) continue;
                var splitIndex = 0;
                var maxIntegralConfidence = 0.9;
                var newBox = new CharacterBox();
                // Prefixes grow one component at a time and never include the last; for components
                // a, b, c, {a} and {a, b} are scored, and {a, b} wins if it beats both 0.9 and
                // {a}.
                for (int j = 1; j < chBoxList.Count; j++)
                {
                    newBox.Add(chBoxList[j - 1]);
                    double charProb = 0.0;
                    RecEngine.MakeProbabilityDictionary(newBox, this);
                    newBox.ProbabilityDictionary.TryGetValue("∫", out charProb);
                    if (charProb > maxIntegralConfidence)
                    {
                        // Keep track of the point split
                        maxIntegralConfidence = charProb;
                        splitIndex = j;
                    }
                }
                // If detected found a split
                if (splitIndex > 0)
                {
                    // reprocess twice to make fractions if applicable.
                    var lowerLimit = new ExpressionBox();
                    var rightSide = new ExpressionBox();
                    OcrAction action = null;
                    if (Log != null)
                    {
                        action = Log.Log("SplitLowerLimitFromIntegral");
                    }
                    // The prefix goes into lowerLimit and the rest into rightSide.
                    for (int j = 0; j < chBoxList.Count; j++)
                    {
                        if (j < splitIndex)
                        {
                            if (action != null)
                            {
                                action.Drawables.Add(new BoxDrawable(chBoxList[j], LineDrawable.ColorType.Green));
                            }
                            lowerLimit.Add(chBoxList[j]);
                        }
                        else
                        {
                            if (action != null)
                            {
                                action.Drawables.Add(new BoxDrawable(chBoxList[j], LineDrawable.ColorType.Red));
                            }
                            rightSide.Add(chBoxList[j]);
                        }
                    }
                    ProccesFractionRadicalOCR(lowerLimit, RecEngine);
                    ProccesFractionRadicalOCR(rightSide, RecEngine);
                    var lowerLimitBoxes = lowerLimit.GetBoxList();
                    var rightSideBoxes = rightSide.GetBoxList();
                    // rightSide is inserted first and lowerLimit in front of it, keeping the
                    // original left-to-right order; i then skips every inserted box.
                    boxList.RemoveAt(i);
                    boxList.InsertRange(i, rightSideBoxes);
                    boxList.InsertRange(i, lowerLimitBoxes);
                    i += lowerLimitBoxes.Count + rightSideBoxes.Count - 1;
                }
            }
            expr.SetBoxList(boxList);
        }

        /// <summary>
        /// Manipulate probabilities if there is context to support that an integral sign is present.
        /// </summary>
        /// <param name="expr"></param>
        private void IntegralContext(ExpressionBox expr)
        {
            // Boosts ∫ on the first box when the expression ends like a differential: at least
            // three boxes, a first plain box taller than CharScale, a 'd' second to last, and a
            // plain last box at most CharScale/8 to its right.
            var boxList = expr.GetBoxList();
            if (boxList.Count >= 3 && (boxList[0] is CharacterBox || boxList[0] is ConnectedComponentBox) && boxList[0].Height() > CharScale
                && (boxList[boxList.Count - 2] is CharacterBox || boxList[boxList.Count - 2] is ConnectedComponentBox) && boxList[boxList.Count - 2].BestString == "d"
                && (boxList[boxList.Count - 1] is CharacterBox || boxList[boxList.Count - 1] is ConnectedComponentBox)
                && boxList[boxList.Count - 1].Left - boxList[boxList.Count - 2].Right <= CharScale / 8)
            {
                if (boxList[0].ProbabilityDictionary != null && boxList[0].ProbabilityDictionary.ContainsKey("∫"))
                {
                    if (Log != null)
                    {
                        Log.Log("IntegralContext",
                                new BoxDrawable(boxList[0], LineDrawable.ColorType.Green));
                    }
                    // Doubles ∫ and renormalises: {∫:.4, f:.4, 1:.2} becomes ∫ about .571, f about
                    // .286, 1 about .143. Only probabilities change, so the list is not stored
                    // back.
                    boxList[0].ProbabilityDictionary["∫"] *= 2.0;
                    var norm = boxList[0].ProbabilityDictionary.Sum(kvp => kvp.Value);
                    var keys = boxList[0].ProbabilityDictionary.Keys.ToList();
                    foreach (var k in keys)
                    {
                        boxList[0].ProbabilityDictionary[k] /= norm;
                    }
                }
            }
        }

        /// <summary>
        /// Groups runs of closely spaced letter-like boxes into WordBoxes.
        /// </summary>
        private void FindWords(ExpressionBox expr)
        {
            // Boxes more than CharScale/4 apart belong to different words; with CharScale 20 that
            // is 5 pixels.
            var distanceBetweenWordsAssumption = CharScale / 4;

            var boxList = expr.GetBoxList();

            var wordBoxCandidates = new List<Box>();
            for (var i = 0; i < boxList.Count; i++)
            {
                bool isLastBox = i == boxList.Count - 1;
                bool isFirstBox = i == 0;
                // A box qualifies when it is plain, below 0.9 probability of being a non-letter,
                // and more likely than not to carry no exponent on its right; the last box always
                // passes the exponent test.
                double probNoExp = isLastBox ? 1.0 : boxList[i].GetNoExpProbability(boxList[i + 1]);
                double probStartingExp = isFirstBox ? 0.0 : boxList[i - 1].GetStartExpProbability(boxList[i]);
                if (wordBoxCandidates.Any())
                {
                    // A wide gap closes the pending word: i is rewound to its first box, the run
                    // is replaced by one WordBox, and the loop's increment lands on the box that
                    // closed the word, which is then tested as a new start.
                    if (boxList[i].Left - boxList[i - 1].Right > distanceBetweenWordsAssumption)
                    {
                        // Add word - too much distance to warrant the same category.
                        var wordBox = new WordBox(wordBoxCandidates.ToArray());
                        if (Log != null)
                        {
                            Log.Log("FindWords",
                                    new BoxDrawable(wordBox, LineDrawable.ColorType.Red));
                        }
                        i -= wordBoxCandidates.Count;
                        boxList.RemoveRange(i, wordBoxCandidates.Count);
                        boxList.Insert(i, wordBox);
                        wordBoxCandidates = new List<Box>();
                    }
                    else
                    {
                        // A close box that does not qualify discards the pending candidates.
                        if ((boxList[i] is CharacterBox || boxList[i] is ConnectedComponentBox) && boxList[i].ProbNonLetter() < 0.9 && probNoExp > 0.5)
                        {
                            wordBoxCandidates.Add(boxList[i]);
                        }
                        else
                        {
                            // Cannot add to current word.
                            wordBoxCandidates = new List<Box>();
                        }
                    }
                }
                else
                {
                    // No currently compiled word candidate box... is it a letter?
                    if ((boxList[i] is CharacterBox || boxList[i] is ConnectedComponentBox) && boxList[i].ProbNonLetter() < 0.9 && probNoExp > 0.5)
                    {
                        // A word can start only at the first box or after a wide gap, and not
                        // where the previous box likely begins an exponent on it.
                        if (i == 0 || (boxList[i].Left - boxList[i - 1].Right > distanceBetweenWordsAssumption
                            && probStartingExp < 0.5))
                        {
                            wordBoxCandidates.Add(boxList[i]);
                        }
                    }
                }
            }
            if (wordBoxCandidates.Any())
            {
                var wordBox = new WordBox(wordBoxCandidates.ToArray());

                if (Log != null)
                {
                    Log.Log("FindWordsEnd",
                            new BoxDrawable(wordBox, LineDrawable.ColorType.Red));
                }

                // Pending candidates here always end at the last box, so they are replaced from
                // the tail.
                boxList.RemoveRange(boxList.Count - wordBoxCandidates.Count, wordBoxCandidates.Count);
                boxList.Add(wordBox);
            }

            expr.SetBoxList(boxList);
        }

        public bool Thresh(int xp, int yp, double level = LowThresholdLevel)
        {
            var sumAndCount = SumAndCount(xp, yp);
            var sum = sumAndCount.Item1;
            var count = sumAndCount.Item2;
            // Ink when pixel < level * local mean, tested without division; a pixel of 160 in a
            // window averaging 200 is ink at 0.85.
            return GetPixel(xp, yp) * count < sum * level;
        }

        /// <summary>
        /// Clips the rectangle to the frame and reads its sum from four corner entries of the
        /// integral image; count is the clipped area.
        /// </summary>
        public Tuple<uint, int> SumAndCount(int top, int left, int bot, int right)
        {
            var y1 = Math.Max(top, 0);
            var x1 = Math.Max(left, 0);
            var y2 = Math.Min(bot, Height - 1);
            var x2 = Math.Min(right, Width - 1);
            // Rows 10 to 20 and columns 5 to 9 give a count of 11 * 5 = 55.
            var count = (y2 - y1 + 1) * (x2 - x1 + 1);
            var tw1 = y1 * Width;
            var tw2 = y2 * Width;
            var sum = _intImage[x2 + tw2] - _intImage[x2 + tw1] +
                      _intImage[x1 + tw1] - _intImage[x1 + tw2];
            return new Tuple<uint, int>(sum, count);
        }

        /// <summary>
        /// Window centred on the point, reaching _windowX and _windowY each way before clipping.
        /// </summary>
        public Tuple<uint, int> SumAndCount(int centerX, int centerY)
        {
            return SumAndCount(centerY - _windowY,
                               centerX - _windowX,
                               centerY + _windowY,
                               centerX + _windowX);
        }

        /// <summary>
        /// Maps a point in the rotated frame back to original-image coordinates: undoes the
        /// rotation, applies Scale and clamps to the scaled image.
        /// </summary>
        public Tuple<double, double> TransformPointToOrig(double x, double y, double width, double height)
        {
            var newx = x;
            var newy = y;
            var newWidth = width;
            var newHeight = height;

            // width and height describe the rotated frame; a quarter turn swaps both the axes and
            // the dimensions.
            if (Rotate == 90 || Rotate == 270) // horz rotate
            {
                newx = y;
                newy = x;
                newWidth = height;
                newHeight = width;
            }
            // Then 180 and 270 mirror x, and 90 and 180 mirror y. Rotate 90, a 300x400 frame and
            // point (10,20) give (20,10), then y becomes 300 - 10 = 290, so (20,290).
            if (Rotate == 270 || Rotate == 180)
            {
                newx = newWidth - newx;
            }
            if (Rotate == 90 || Rotate == 180)
            {
                newy = newHeight - newy;
            }
            newWidth *= Scale;
            newHeight *= Scale;
            // Results are clamped to the range 0 to the scaled size.
            newx = Math.Max(Math.Min(newWidth, newx * Scale), 0);
            newy = Math.Max(Math.Min(newHeight, newy * Scale), 0);
            return Tuple.Create(newx, newy);
        }

        /// <summary>
        /// Average in a non-rotated image given the non-rotated coordinates.
        /// Used for output: converting rotated coordinates to the average corrected by an integral.
        /// </summary>
        /// <param name="left"></param>
        /// <param name="top"></param>
        /// <param name="right"></param>
        /// <param name="bottom"></param>
        /// <returns></returns>
        public double GetAvgOrig(double left, double top, double right, double bottom)
        {
            // Both corners are mapped back and min/max restores a proper rectangle, since rotation
            // can swap which corner is which.
            var p1 = TransformPointToOrig(left, top, Width, Height);
            var p2 = TransformPointToOrig(right, bottom, Width, Height);
            left = Math.Min(p1.Item1, p2.Item1);
            top = Math.Min(p1.Item2, p2.Item2);
            right = Math.Max(p1.Item1, p2.Item1);
            bottom = Math.Max(p1.Item2, p2.Item2);
            var relSum = 0.0;
            // Area-weighted mean over a rectangle with fractional edges: each pixel counts by its
            // covered fraction, so x from 0.5 to 2 on row 0 weighs pixel 0 by 0.5 and pixel 1 by
            // 1, over an area of 1.5.
            var subPixArea = (right - left) * (bottom - top);
            var pixX1 = (int)Math.Floor(left);
            var pixY1 = (int)Math.Floor(top);
            var pixX2 = (int)Math.Ceiling(right);
            var pixY2 = (int)Math.Ceiling(bottom);
            for (var i = pixX1; i < pixX2; i++)
            {
                var subPixWidth = Math.Min(i + 1, right) - Math.Max(i, left);
                for (var j = pixY1; j < pixY2; j++)
                {
                    var subPixHeight = Math.Min(j + 1, bottom) - Math.Max(j, top);
                    // add i,j
                    var pixel = OrigData[i + j * OrigWidth];
                    relSum += pixel * subPixWidth * subPixHeight;
                }
            }
            return relSum / subPixArea;
        }

        /// <summary>
        /// Mean of a window whose top-left corner is (left,top), clamped into the frame, with side
        /// window, clipped at the right and bottom edges; window 1 reads the single pixel.
        /// </summary>
        public byte Avg(int left, int top, int window)
        {
            Debug.Assert(window > 0);
            if (top < 0) top = 0;
            if (top > Height - 1) top = Height - 1;
            if (left < 0) left = 0;
            if (left > Width - 1) left = Width - 1;
            if (window == 1)
            {
                return GetPixel(left, top);
            }
            var y2 = Math.Min(top + window - 1, Height - 1);
            var x2 = Math.Min(left + window - 1, Width - 1);
            // tw1 points at the row above top and is used only when top > 0; a 3x3 window at the
            // origin reads the single entry at (2,2) and divides by 9.
            var tw1 = (top - 1) * Width;
            var tw2 = y2 * Width;
            var sum = _intImage[x2 + tw2];
            if (top > 0 && left > 0)
                sum += _intImage[left - 1 + tw1];
            if (left > 0)
                sum -= _intImage[left - 1 + tw2];
            if (top > 0)
                sum -= _intImage[x2 + tw1];
            var count = (y2 - top + 1) * (x2 - left + 1);
            Debug.Assert(count > 0);
            return (byte)(sum / count);
        }

        // ===================================
        //   HELPERS FOR FINDING ALL CHARACTERS

        public bool IsUnvisitedAndInBounds(LabeledComponents lc, int x, int y)
        {
            // Bounds exclude row 0 and column 0, so probes there are treated as out of range; the
            // visited check goes through every set recorded in lc.
            return y > 0 && x > 0 && y < Height && x < Width && !lc.IsVisited(new Point(x, y));
        }

        public bool IsInBounds(int x, int y)
        {
            // Same bounds as above, including the exclusion of row 0 and column 0.
            return y > 0 && x > 0 && y < Height && x < Width;
        }

        public bool IsVisited(LabeledComponents lc, int x, int y)
        {
            return y > 0 && x > 0 && y < Height && x < Width &&
                   lc.IsVisited(new Point(x, y));
        }

        //============================
        // WORK ON EXPRESSION DETECTION

        /// <summary>
        /// Labels the expression around the center of the page.
        /// </summary>
        /// <returns></returns>
        public ExpressionBox Label()
        {
            // Labels around the page centre.
            return Label(Width / 2, Height / 2);
        }

        /// <summary>
        /// Builds the expression around a point: a spiral finds the first accepted component and
        /// ProccesBox grows it, then fraction bars, numerator and denominator extensions, brackets
        /// and braces are searched, and noisy components are removed.
        /// </summary>
        public ExpressionBox Label(int centerX, int centerY)
        {
            var lc = new LabeledComponents();
            // The initial spiral covers the full width and Height/10 above and below the point.
            if (!SpiralAndProcess(lc, centerX, centerY, Height / 10, 0, Width))
            {
                RemoveNoisyComponents(lc);
                return lc.GetExpressionBox();
            }
            if (!lc.GetExpressionBox().Any())
            {
                RemoveNoisyComponents(lc);
                return lc.GetExpressionBox();
            }

            // Repeats while a new fraction bar is found within CharScale above or below; each
            // success enlarges the expression and moves its edges.
            while (LookUpDownForFraction(lc, true, true, CharScale))
            {
            }

            var boxList = lc.GetExpressionBox().GetBoxList();
            foreach (var box in boxList)
            {
                // TryMakeFraction will also filter for Operators!
                var characterBox = box as CharacterBox;
                if (characterBox == null) continue;
                // Only CharacterBoxes that form a FractionBox get their numerator searched upward
                // and their denominator downward, each at half a CharScale.
                var fractionOp = characterBox.TryMakeFractionOrDivision(CharScale) as FractionBox;
                if (fractionOp == null) continue;
                var lcNum = new LabeledComponents();
                // The probe shares lc's visited sets, so it starts from everything labeled so far
                // and finds only new ink.
                lcNum.CopyVisitedFrom(lc);
                foreach (var cc in fractionOp.Numerator)
                {
                    lcNum.AddToExpression(cc);
                }
                // New pieces are copied in unless a box with identical bounds is already present.
                if (LookUpDownForFraction(lcNum, true, false, CharScale / 2))
                {
                    foreach (var cc in lcNum.GetExpressionBox())
                    {
                        // The new component must not be in the current box!
                        if (lc.GetExpressionBox().Any(x => x.Left == cc.Left && x.Top == cc.Top && x.Right == cc.Right && x.Bottom == cc.Bottom)) continue;
                        // compile box...
                        lc.MarkAsVisited(cc.Points);
                        lc.AddToExpression(cc);
                    }
                }

                var lcDen = new LabeledComponents();
                lcDen.CopyVisitedFrom(lc);
                foreach (var cc in fractionOp.Denominator)
                {
                    lcDen.AddToExpression(cc);
                }
                if (LookUpDownForFraction(lcDen, false, true, CharScale / 2))
                {
                    foreach (var cc in lcDen.GetExpressionBox())
                    {
                        // The new component must not be in the current box!
                        if (lc.GetExpressionBox().Any(x => x.Left == cc.Left && x.Top == cc.Top && x.Right == cc.Right && x.Bottom == cc.Bottom)) continue;
                        // compile box...
                        lc.MarkAsVisited(cc.Points);
                        lc.AddToExpression(cc);
                    }
                }
            }
            // Bracket and brace searches use the expression's current extent, so they run after
            // the fraction searches have widened it; noise removal comes last.
            LookLeftRightForMatrixOrSystem(lc);
            SystemSweep(lc);
            RemoveNoisyComponents(lc);
            var result = lc.GetExpressionBox();
            return result;
        }

        /// <summary>
        /// Re-binarizes a box at threshLevel and yields its 8-connected components lazily; with
        /// onlySubset only pixels already in the box's components may stay ink, otherwise the whole
        /// bounding rectangle is reconsidered.
        /// </summary>
        public IEnumerable<ConnectedComponentBox> Rethresh(Box box, double threshLevel, bool onlySubset)
        {
            var width = box.Width();
            var height = box.Height();
            var threshArray = new bool[width, height];
            if (onlySubset)
            {
                var pointsToConsider = new HashSet<Point>(box.SelectMany(cc => cc.Points));
                foreach (var point in pointsToConsider)
                {
                    threshArray[point.X - box.Left, point.Y - box.Top] = true;
                }
            }
            else
            {
                for (var y = 0; y < height; y++)
                {
                    for (var x = 0; x < width; x++)
                    {
                        threshArray[x, y] = true;
                    }
                }
            }

            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    threshArray[x, y] = threshArray[x, y] && Thresh(x + box.Left, y + box.Top, threshLevel);
                }
            }
            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    if (threshArray[x, y])
                    {
                        var foreground = new HashSet<Point>();
                        var queue = new Queue<Point>();
                        var firstPoint = new Point(x + box.Left, y + box.Top);
                        queue.Enqueue(firstPoint);

                        while (queue.Any())
                        {
                            var point = queue.Dequeue();
                            if (threshArray[point.X - box.Left, point.Y - box.Top])
                            {
                                threshArray[point.X - box.Left, point.Y - box.Top] = false;
                                foreground.Add(point);
                                // Neighbours are limited to the box's rectangle; FindNeighbors
                                // also returns the point itself, which is skipped because it was
                                // just cleared.
                                foreach (var neighbor in FindNeighbors(point).Where(n => box.Left <= n.X && n.X <= box.Right && box.Top <= n.Y && n.Y <= box.Bottom))
                                {
                                    queue.Enqueue(neighbor);
                                }
                            }
                        }
                        if (foreground.Any())
                        {
                            // Each flood fill clears its pixels from threshArray, so every pixel
                            // ends up in at most one yielded component.
                            yield return new ConnectedComponentBox(foreground);
                        }
                    }
                }
            }
        }

        /// <summary>
        ///   Spiral around the given point, looking for characters and expressions.
        /// </summary>
        private bool SpiralAndProcess(LabeledComponents lc, int startX, int startY, int maxHeight, int leftBound, int rightBound)
        {
            // Runs the spiral until a seed yields an accepted component and grows the expression
            // from it with ProccesBox; returns true on success, false after more than 10 rejected
            // components while CharScale is unknown, or when the spiral runs out.
            if (Log != null)
            {
                Log.Log("Spiral",
                        new PointDrawable(startX, startY, LineDrawable.ColorType.Red),
                        new BoxDrawable(leftBound, startY - maxHeight, rightBound, startY + maxHeight, LineDrawable.ColorType.Green));
            }

            var foundUnrecognized = new Queue<ConnectedComponentBox>();

            // Type guess used before any CharScale exists: a fifteenth of the frame height.
            var minHeight = Height / 15;
            var consecNoiseCount = 0;
            var iterator = Spiral(lc, startX, startY, maxHeight, leftBound, rightBound);
            while (iterator.MoveNext())
            {
                var curr = iterator.Current;
                var foundAcceptedBox = false;
                foreach (var ccBox in curr)
                {
                    if (!IsNoise(ccBox))
                    {
                        // Until CharScale is known components are queued; the first one
                        // TryAddCharScale accepts sets the scale, and then every queued component,
                        // that one included, is retyped and processed with it.
                        if (CharScale <= 0)
                        {
                            foundUnrecognized.Enqueue(ccBox);
                            ccBox.DetectAndSetType(minHeight);
                            if (TryAddCharScale(ccBox))
                            {
                                foreach (var cc in foundUnrecognized)
                                {
                                    cc.DetectAndSetType(CharScale);
                                    TryAddCharScale(cc);
                                    ProccesBox(lc, cc);
                                }
                                foundAcceptedBox = true;
                            }
                            else
                            {
                                consecNoiseCount++;
                            }
                        }
                        else
                        {
                            // With a known scale every non-noise component is processed at once.
                            ccBox.DetectAndSetType(CharScale);
                            TryAddCharScale(ccBox);
                            ProccesBox(lc, ccBox);
                            foundAcceptedBox = true;
                        }
                    }
                    else
                    {
                        if (CharScale <= 0)
                        {
                            consecNoiseCount++;
                        }
                    }
                }
                // Checked after each seed, so a seed returning many components can cross the limit
                // in one step.
                if (consecNoiseCount > 10)
                {
                    return false;
                }
                if (foundAcceptedBox)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Expand a Spiral from a center point.
        /// </summary>
        /// <param name="startX"></param>
        /// <param name="startY"></param>
        /// <param name="maxHeight"></param>
        /// <param name="leftBound"></param>
        /// <param name="rightBound"></param>
        /// <returns></returns>
        private IEnumerator<List<ConnectedComponentBox>> Spiral(LabeledComponents lc, int startX, int startY, int maxHeight, int leftBound, int rightBound)
        {
            // Probe spacing: a fifth of CharScale, or Width/160 before the scale is known, never
            // below 4.
            var granularity = Math.Max(4, CharScale <= 0 ? Width / 160 : CharScale / 5);
            var topBound = startY - maxHeight;
            var bottomBound = startY + maxHeight;
            // Rings grow four columns per side for every row, so the search spreads four times
            // faster horizontally than vertically.
            foreach (var point in GetSpiralPoints(startX, startY, 4, granularity))
            {
                if (_cancelToken.IsCancellationRequested)
                {
                    yield break;
                }
                var x = point.X;
                var y = point.Y;
                // The first point outside the horizontal bounds ends the whole search, even if the
                // other side is still inside.
                if (x < leftBound || rightBound < x)
                {
                    break;
                }
                // Points outside the vertical range are skipped, not stopped at.
                if (y < topBound || bottomBound < y)
                {
                    continue;
                }
                if (!IsUnvisitedAndInBounds(lc, x, y))
                {
                    continue;
                }
                if (!Thresh(x, y))
                {
                    continue;
                }
                // LabelFindBox marks what it labels in lc, and the iterator is lazy, so later
                // points see those marks.
                yield return LabelFindBox(lc, x, y);
            }
        }
        /// <summary>
        /// Produce a point that traverses in a spiral around a given center point with a specified granularity.
        /// </summary>
        /// <param name="startX"></param>
        /// <param name="startY"></param>
        /// <param name="aspectRatio"></param>
        /// <param name="granularity"></param>
        /// <returns></returns>
        private IEnumerable<Point> GetSpiralPoints(int startX, int startY, int aspectRatio, int granularity)
        {
            // Endless sequence of points around the start, ring by ring: each ring adds one row
            // above and below and aspectRatio columns on each side.
            yield return new Point(startX, startY);
            var oldLeft = 0;
            var oldTop = 0;
            var oldRight = 0;
            var oldBottom = 0;
            while (true)
            {
                var newLeft = oldLeft - aspectRatio;
                var newTop = oldTop - 1;
                var newRight = oldRight + aspectRatio;
                var newBottom = oldBottom + 1;

                // New top and bottom rows over the previous width first, then the new side columns
                // over the full new height, so corners come from the side loops.
                for (var x = oldLeft; x <= oldRight; x++)
                {
                    var y = oldTop - 1;
                    // Keeps only points with x - y divisible by granularity, a diagonal lattice;
                    // with granularity 4 the first ring yields offsets (-1,-1), (1,1), (3,-1),
                    // (-3,1), (-4,0) and (4,0).
                    if ((x - y) % granularity == 0)
                    {
                        yield return new Point(startX + x, startY + y);
                    }
                    y = oldBottom + 1;
                    if ((x - y) % granularity == 0)
                    {
                        yield return new Point(startX + x, startY + y);
                    }
                }
                for (var xDiff = 1; xDiff <= aspectRatio; xDiff++)
                {
                    for (var y = newTop; y <= newBottom; y++)
                    {
                        var x = oldLeft - xDiff;
                        if ((x - y) % granularity == 0)
                        {
                            yield return new Point(startX + x, startY + y);
                        }
                        x = oldRight + xDiff;
                        if ((x - y) % granularity == 0)
                        {
                            yield return new Point(startX + x, startY + y);
                        }
                    }
                }
                oldLeft = newLeft;
                oldTop = newTop;
                oldRight = newRight;
                oldBottom = newBottom;
            }
        }

        /// <summary>
        /// The eight neighbours in order north, north-east, east, south-east, south, south-west,
        /// west, north-west, which turns clockwise on screen since y grows downward; TraceContour's
        /// ring walk depends on this order.
        /// </summary>
        private Point[] GetMooreNeighborhood(Point p)
        {
            return new[]{
                        new Point(p.X,p.Y-1),
                        new Point(p.X+1,p.Y-1),
                        new Point(p.X+1,p.Y),
                        new Point(p.X+1,p.Y+1),
                        new Point(p.X,p.Y+1),
                        new Point(p.X-1,p.Y+1),
                        new Point(p.X-1,p.Y),
                        new Point(p.X-1,p.Y-1)};
        }

        /// <summary>
        /// The four edge-sharing neighbours: south, west, north, east.
        /// </summary>
        private Point[] GetDirectNeighborhood(Point p)
        {
            return new[]{
                        new Point(p.X,p.Y+1),
                        new Point(p.X-1,p.Y),
                        new Point(p.X,p.Y-1),
                        new Point(p.X+1,p.Y)};
        }

        /// <summary>
        /// All nine points of the 3x3 block, including p itself.
        /// </summary>
        private IEnumerable<Point> FindNeighbors(Point p)
        {
            yield return new Point(p.X - 1, p.Y - 1);
            yield return new Point(p.X - 1, p.Y);
            yield return new Point(p.X - 1, p.Y + 1);
            yield return new Point(p.X, p.Y - 1);
            yield return new Point(p.X, p.Y);
            yield return new Point(p.X, p.Y + 1);
            yield return new Point(p.X + 1, p.Y - 1);
            yield return new Point(p.X + 1, p.Y);
            yield return new Point(p.X + 1, p.Y + 1);
        }

        /// <summary>
        /// Breadth-first flood fill of 8-connected ink at the high threshold from (x,y); returns at
        /// most one component and marks its pixels visited.
        /// </summary>
        private List<ConnectedComponentBox> LabelFindBoxSimple(LabeledComponents lc, int x, int y)
        {

            var points = new HashSet<Point>();
            var firstPoint = new Point(x, y);
            var discovered = new HashSet<Point>();
            var queue = new Queue<Point>();
            discovered.Add(firstPoint);
            queue.Enqueue(firstPoint);

            while (queue.Any())
            {
                var point = queue.Dequeue();
                if (IsInBounds(point.X, point.Y) && Thresh(point.X, point.Y, HighThresholdLevel))
                {
                    points.Add(point);
                    foreach (var neighbor in FindNeighbors(point))
                    {
                        // discovered holds every point ever queued, ink or not, so nothing is
                        // examined twice.
                        if (discovered.Add(neighbor))
                        {
                            queue.Enqueue(neighbor);
                        }
                    }
                }
            }
            if (points.Any())
            {
                var minBox = new ConnectedComponentBox(points);
                if (Log != null)
                {
                    var logAction = Log.Log("LabelFindBox");
                    logAction.Drawables.Add(new BoxDrawable(minBox, LineDrawable.ColorType.Green));
                    logAction.Drawables.Add(new PointDrawable(x, y, LineDrawable.ColorType.Red));

                }
                lc.MarkAsVisited(points);
                return new List<ConnectedComponentBox> { minBox };
            }
            else
            {
                return new List<ConnectedComponentBox>();
            }
        }

        /// <summary>
        /// Labels the ink at a point: traces its outline, fills it column by column, scores it with
        /// the recognizer and, unless the score is convincing, tries a few alternative thresholds
        /// from the local histogram, keeping whichever set of components scores best.
        /// </summary>
        private List<ConnectedComponentBox> LabelFindBox(LabeledComponents lc, int x, int y)
        {
            var foundBoxes = new List<ConnectedComponentBox>();
            // Takes time proportional to the number of COMPONENTS of an image.
            var points = TraceContour(x, y, HighThresholdLevel);
            // rect becomes the filled region: for every column, the span between its highest and
            // lowest outline points.
            var rect = new HashSet<Point>();
            if (points.Any())
            {
                var minX = points.Min(p => p.X);
                var maxX = points.Max(p => p.X);
                var maxY = points.Max(p => p.Y);
                var minY = points.Min(p => p.Y);
                var width = maxX - minX;
                var xCenter = (maxX + minX) / 2;
                var yCenter = (maxY + minY) / 2;

                // Within one pixel of an edge counts as touching it.
                var overlapsLeft = minX <= 1;
                var overlapsRight = maxX >= Width - 2;
                var overlapsTop = minY <= 1;
                var overlapsBottom = maxY >= Height - 2;

                // A piece wider than three CharScales touching two adjacent edges, such as a
                // corner of a border, is marked visited and dropped; while CharScale is 0 the
                // width test passes for anything spanning two or more columns.
                if (width > 3 * CharScale &&
                    ((overlapsLeft && overlapsTop) || (overlapsTop && overlapsRight) ||
                     (overlapsRight && overlapsBottom) || (overlapsBottom && overlapsLeft)))
                {
                    // Don't break things in the edges...
                    lc.MarkAsVisited(points);
                    return new List<ConnectedComponentBox>();
                }
                // Each column between minX and maxX holds an outline point because the traced
                // outline is 8-connected; concave parts inside a column get filled.
                for (var xVal = minX; xVal <= maxX; xVal++)
                {
                    var pts = points.Where(p => p.X == xVal).ToList();
                    minY = pts.Min(p => p.Y);
                    maxY = pts.Max(p => p.Y);
                    for (var yVal = minY; yVal <= maxY; yVal++)
                    {
                        rect.Add(new Point(xVal, yVal));
                    }
                }

                // The first candidate is built from the outline points alone.
                var prevBox = new ConnectedComponentBox(points);
                foundBoxes.Add(prevBox);

                // Check for noise...
                double prevScore;
                GetBoxesAndScore(prevBox, out prevScore);
                // A score above 0.98 is accepted as is unless the best label is '.'; noise is not
                // refined either.
                if (!IsNoise(prevBox) && (prevScore <= 0.98 || prevBox.BestString == "."))
                {
                    // It wasn't noise :(
                    var pixelArr = new int[256];
                    var top = prevBox.Top;
                    var botVal = prevBox.Bottom;
                    var leftVal = prevBox.Left;
                    var rightVal = prevBox.Right;

                    // Note: In this threshold image noise calculation, the exact threshold intensity value that we're interested in
                    // may not be contained within the bounding boxes of the characters.
                    // Therefore, we add extra area around the bounding box to make sure we capture the threshold value.
                    // This will merely cancel out noise - will not add too much error.
                    var extraAreaToGrab = Math.Max(5, Math.Min(Height, Width) / 100);
                    // On a 1000x800 frame the margin is max(5, 8) = 8 pixels on each side, clipped
                    // to the frame.
                    top = Math.Max(0, top - extraAreaToGrab);
                    botVal = Math.Min(Height - 1, botVal + extraAreaToGrab);
                    leftVal = Math.Max(0, leftVal - extraAreaToGrab);
                    rightVal = Math.Min(Width - 1, rightVal + extraAreaToGrab);

                    // Sum tables in region.
                    for (var j = top; j <= botVal; j++)
                    {
                        var row = j * Width;
                        for (var i = leftVal; i <= rightVal; i++)
                        {
                            pixelArr[GetPixel(i, j)]++;
                        }
                    }
                    // pixelCount equals the histogram total, since both cover the same clipped
                    // rectangle.
                    var pixelCount = (botVal - top + 1) * (rightVal - leftVal + 1);

                    // sigma is the sum of all intensities, used to get the mean above each
                    // candidate threshold.
                    double sigma = 0;
                    for (int i = 0; i < 256; i++) sigma += i * pixelArr[i];

                    var sigma0 = 0.0;
                    int w0 = 0, w1 = 0;

                    // add epsilon value to variance in case it completely equals pixelcount^2... should not happen but just in case...
                    var sigmaB = 100.0 * Math.Pow(pixelCount, 2);

                    var varValMap = new Dictionary<Byte, Double>();

                    // Otsu-style scan: for threshold i, w0 pixels at or below it with mean oneval
                    // are set against w1 pixels above it with mean twoval.
                    for (int i = 0; i < 256; i++)
                    {
                        w0 += pixelArr[i];
                        if (w0 == 0) continue;
                        w1 = pixelCount - w0;
                        if (w1 == 0) break;

                        sigma0 += i * pixelArr[i];

                        var oneval = sigma0 / w0;
                        var twoval = ((sigma - sigma0) / w1);

                        // Between class variance
                        var varVal = (1.0 * w0 * w1 * (oneval - twoval) * (oneval - twoval));
                        // Only thresholds whose between-class value w0 * w1 * (mean difference)^2
                        // exceeds 100 * pixelCount^2 are kept; 100 pixels split 30 at mean 40 and
                        // 70 at mean 200 give 30 * 70 * 160^2 = 53,760,000, above 1,000,000.
                        if (varVal > sigmaB)
                        {
                            varValMap[(byte)i] = varVal;
                        }
                    }

                    // If no threshold passes, 0 is used, so only pixels of value 0 would count as
                    // ink.
                    if (!varValMap.Any())
                    {
                        varValMap.Add(0, 0.0);
                    }

                    var varValMapTop20 = varValMap.OrderByDescending(kvp => kvp.Value).Take(20).ToList();
                    var lowestThreshold = varValMapTop20.OrderBy(kvp => kvp.Key).FirstOrDefault().Key;
                    var highestThreshold = varValMapTop20.OrderByDescending(kvp => kvp.Key).FirstOrDefault().Key;
                    var optimal = varValMapTop20.OrderByDescending(kvp => kvp.Value).FirstOrDefault().Key;

                    var thresholds = new List<byte>();
                    thresholds.Add(lowestThreshold);
                    if (!thresholds.Contains(optimal))
                    {
                        thresholds.Add(optimal);
                    }
                    if (!thresholds.Contains(highestThreshold))
                    {
                        thresholds.Add(highestThreshold);
                    }

                    foreach (var thresh in thresholds)
                    {
                        var pointsConsider = new HashSet<Point>(rect.Where(p => (byte)(GetPixel(p.X, p.Y)) <= thresh));
                        var connected = new List<ConnectedComponentBox>();
                        var queue = new Queue<Point>();

                        while (pointsConsider.Any())
                        {
                            var first = pointsConsider.First();
                            pointsConsider.Remove(first);
                            queue.Enqueue(first);

                            var keepAll = new HashSet<Point>();
                            while (queue.Any())
                            {
                                var p = queue.Dequeue();
                                keepAll.Add(p);

                                foreach (var n in FindNeighbors(p).Where(pointsConsider.Contains))
                                {
                                    pointsConsider.Remove(n);
                                    queue.Enqueue(n);
                                }
                            }
                            if (keepAll.Any())
                            {
                                connected.Add(new ConnectedComponentBox(keepAll));
                            }
                        }
                        if (connected.Count == 1)
                        {
                            var firstMin = connected[0];
                            if (firstMin.Left == prevBox.Left && firstMin.Top == prevBox.Top && firstMin.Right == prevBox.Right && firstMin.Bottom == prevBox.Bottom)
                            {
                                // no changes
                                break;
                            }
                        }
                        double newScore;
                        var newBoxesQueried = GetBoxesAndScore(connected, out newScore);
                        if (newScore > prevScore)
                        {
                            if (prevBox.Type == ConnectedComponentBox.CcType.HorizontalLine && !newBoxesQueried.Any())
                            {
                                continue;
                            }
                            foundBoxes = newBoxesQueried;
                            prevScore = newScore;
                        }
                    }
                }
                if (Log != null)
                {
                    var action = Log.Log("LabelFindBox");
                    action.Info.Add("Bestscore:" + prevScore);
                    foreach (var itm in foundBoxes)
                    {
                        action.Info.Add("Box:" + itm);
                        action.Info.Add("Contrast:" + itm.Contrast);
                        action.Info.Add("CharScale:" + CharScale);
                        action.Info.Add("CharScaleHistory:" + string.Join(",", CharScaleHistory));
                        action.Info.Add("CharScaleConfidence:" + GetCurrentCharScaleConfidence());
                        action.Info.Add("CharScaleValue:" + itm.GetCharScaleValue(CharScale));

                        action.Drawables.Add(new BoxDrawable(itm, LineDrawable.ColorType.Green));
                    }
                }
                lc.MarkAsVisited(rect);
                return foundBoxes;
            }
            return new List<ConnectedComponentBox>();
        }

        private List<ConnectedComponentBox> GetBoxesAndScore(IEnumerable<ConnectedComponentBox> boxes, out double score)
        {
            var nonRadicalBoxes = new ExpressionBox();
            var radicalMaybes = new List<ConnectedComponentBox>();
            foreach (var box in boxes)
            {
                box.DetectAndSetType(CharScale);
                if (box.Type == ConnectedComponentBox.CcType.Radical)
                {
                    radicalMaybes.Add(box);
                }
                else
                {
                    nonRadicalBoxes.Add(box);
                }
            }

            var fullBoxList = nonRadicalBoxes.GetBoxList();
            fullBoxList.AddRange(radicalMaybes);

            score = 1.0;
            var retCollection = new List<ConnectedComponentBox>();
            foreach (var box in fullBoxList)
            {
                var cc = box as ConnectedComponentBox;
                if (cc != null && !IsNoise(cc))
                {
                    if (cc.Type == ConnectedComponentBox.CcType.Radical || cc.Type == ConnectedComponentBox.CcType.HorizontalLine)
                    {
                        score *= 0.98;
                    }
                    else
                    {
                        RecEngine.MakeProbabilityDictionary(cc, this);
                        score *= cc.ProbabilityDictionary.Values.Max();
                    }
                    retCollection.Add(cc);
                }
                else if (cc == null)
                {
                    var ccs = box.Where(x => !IsNoise(x)).ToArray();
                    if (ccs.Any())
                    {
                        // A couple of CCs are present.
                        foreach (var x in ccs)
                        {
                            if (x.Type == ConnectedComponentBox.CcType.Unknown)
                                RecEngine.MakeProbabilityDictionary(x, this);
                        }
                        if (ccs.Length == 2 && ccs.All(x => x.Type == ConnectedComponentBox.CcType.HorizontalLine) ||
                           (ccs.Length == 3 && ccs.Count(x => x.Type == ConnectedComponentBox.CcType.HorizontalLine) == 1 && ccs.Count(x => x.IsDot()) == 2))
                        {
                            // It's something with two horizontal lines or a division sign... (parser shouldn't consider it as a "character")
                            var cBox = new CharacterBox();
                            foreach (var x in ccs)
                            {
                                cBox.Add(x);
                            }
                            RecEngine.MakeProbabilityDictionary(cBox, this);
                            score *= cBox.ProbabilityDictionary.Values.Max();
                            retCollection.AddRange(ccs);
                        }
                        else
                        {
                            // It's something like a + sign
                            var completePoints = new HashSet<Point>();
                            foreach (var x in ccs)
                            {
                                completePoints.UnionWith(x.Points);
                            }
                            var newBox = new ConnectedComponentBox(completePoints);
                            RecEngine.MakeProbabilityDictionary(newBox, this);
                            score *= newBox.ProbabilityDictionary.Values.Max();
                            retCollection.Add(newBox);
                        }
                    }
                }
            }
            return retCollection;
        }

        /// <summary>
        /// Traces the contour of the component containing the given point.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="threshLevel"></param>
        /// <returns></returns>
        private HashSet<Point> TraceContour(int x, int y, double threshLevel)
        {
            if (!IsInBounds(x, y) || !Thresh(x, y, threshLevel))
            {
                return new HashSet<Point>();
            }
            // Register the "left" and "right" edges of a piece in a hashtable
            // Register the "top", "bottom", "y", "x" corners to do a quick "rect" lookup later for sweeping.
            // Use Moore Neighborhood for checking neighbors.
            var origPoint = new Point(x, y);
            var leftMostPoint = origPoint;
            var currPoint = origPoint;
            var mCurrPoint = origPoint;
            // For termination condition.
            var oldMCurrPoint = origPoint;

            // Points along the traced contour.
            var mooreRetVal = new HashSet<Point>();
            // Background points already used while tracing.
            var retVal = new HashSet<Point>();
            // Performance
            var totalDiscoveredPoints = new HashSet<Point>();
            var discoveredPoints = new Queue<Point>();
            discoveredPoints.Enqueue(new Point(x, y));
            int minContourY;
            int minMaskY;
            do
            {
                var foundGrayPoint = false;
                // Find a point that is adjacent to a non-gray point.
                while (!foundGrayPoint && discoveredPoints.Any())
                {
                    if (_cancelToken.IsCancellationRequested)
                    {
                        return new HashSet<Point>();
                    }
                    var nextPoint = discoveredPoints.Dequeue();
                    // Set point variables rightly.
                    var directPoints = GetDirectNeighborhood(nextPoint);
                    // Look in the direct neighborhood - are we near a non-gray point?
                    foreach (var directNeighbor in directPoints)
                    {
                        if ((!IsInBounds(directNeighbor.X, directNeighbor.Y) || !Thresh(directNeighbor.X, directNeighbor.Y, threshLevel))
                            // And make sure it hasn't been used already.
                            && !retVal.Contains(directNeighbor))
                        {
                            currPoint = leftMostPoint = nextPoint;
                            mCurrPoint = directNeighbor;
                            oldMCurrPoint = mCurrPoint;
                            // Don't evaluate this point again.
                            retVal.Add(mCurrPoint);
                            foundGrayPoint = true;
                            break;
                        }
                    }
                    // Moore Neighborhood - Add all nearby black neighbors
                    foreach (var mooreNeighbor in GetMooreNeighborhood(nextPoint))
                    {
                        if (IsInBounds(mooreNeighbor.X, mooreNeighbor.Y) && Thresh(mooreNeighbor.X, mooreNeighbor.Y, threshLevel) && !(totalDiscoveredPoints.Contains(mooreNeighbor)))
                        {
                            discoveredPoints.Enqueue(mooreNeighbor);
                            totalDiscoveredPoints.Add(mooreNeighbor);
                        }
                    }
                }

                // Anything found yet? If not, stop this trace.
                if (!foundGrayPoint)
                {
                    return new HashSet<Point>();
                }
                // Reset data structures
                mooreRetVal = new HashSet<Point>();
                mooreRetVal.Add(currPoint);
                var minx = new Dictionary<int, int>() { { currPoint.X, currPoint.Y } };
                var maxx = new Dictionary<int, int>() { { currPoint.X, currPoint.Y } };

                minContourY = currPoint.Y;
                minMaskY = mCurrPoint.Y;

                do
                {
                    if (CharScale <= 0 && retVal.Count > MaxEdgePoints)
                    {
                        return new HashSet<Point>();
                    }
                    if (_cancelToken.IsCancellationRequested)
                    {
                        return new HashSet<Point>();
                    }
                    // Add the next point along the contour.
                    var neighborhood = GetMooreNeighborhood(currPoint);
                    // Find the j in the moore neighbourhood of p where maskNeighbour_j (MP) is located
                    var j = 0;
                    for (int k = 0; k < neighborhood.Length; k++)
                    {
                        if (neighborhood[k].X == mCurrPoint.X && neighborhood[k].Y == mCurrPoint.Y)
                        {
                            j = k;
                            break;
                        }
                    }
                    var firstBlackNeighbor = neighborhood[j];

                    // Iterate through the moore neighbourhood in counter-clockwise direction, starting from the first point
                    // index is j + 1 % length of neighbour.
                    var found = false;
                    for (int k = (j + 1) % neighborhood.Length; k != j; k = (k + 1) % neighborhood.Length)
                    {

                        if (IsInBounds(neighborhood[k].X, neighborhood[k].Y) && Thresh(neighborhood[k].X, neighborhood[k].Y, threshLevel))
                        {
                            found = true;
                            currPoint = neighborhood[k];
                            mCurrPoint = firstBlackNeighbor;
                            mooreRetVal.Add(currPoint);
                            retVal.Add(mCurrPoint);

                            // For creating a bounding rectangle.
                            if (!minx.ContainsKey(neighborhood[k].X) || neighborhood[k].Y < minx[neighborhood[k].X])
                            {
                                minx[neighborhood[k].X] = neighborhood[k].Y;
                            }
                            if (!maxx.ContainsKey(neighborhood[k].X) || maxx[neighborhood[k].X] < neighborhood[k].Y)
                            {
                                maxx[neighborhood[k].X] = neighborhood[k].Y;
                            }
                            minContourY = Math.Min(minContourY, currPoint.Y);
                            minMaskY = Math.Min(minMaskY, mCurrPoint.Y);

                            break;
                        }
                        else
                        {
                            mCurrPoint = firstBlackNeighbor = neighborhood[k];
                            minMaskY = Math.Min(minMaskY, mCurrPoint.Y);
                            // mCurrPoint ends up being the last white pixel. There is an assumption in Moore
                            // that the last white point is always adjacent when going clockwise.
                            if (currPoint.X == leftMostPoint.X && currPoint.Y == leftMostPoint.Y && mCurrPoint.X == oldMCurrPoint.X && mCurrPoint.Y == oldMCurrPoint.Y)
                            {
                                break;
                            }
                        }
                    }

                    if (!found)
                    {
                        break;
                    }

                    // Terminate established at: If the last two pixels are
                    // equal to our leftmost pixel and our pixel entered.
                } while (!(currPoint.X == leftMostPoint.X && currPoint.Y == leftMostPoint.Y && mCurrPoint.X == oldMCurrPoint.X && mCurrPoint.Y == oldMCurrPoint.Y));

            } while (minContourY < minMaskY);

            if (Log != null)
            {
                Log.Log("Trace contour",
                    new BoxDrawable(
                        mooreRetVal.Min(p => p.X),
                        mooreRetVal.Min(p => p.Y),
                        mooreRetVal.Max(p => p.X),
                        mooreRetVal.Max(p => p.Y),
                        LineDrawable.ColorType.Green),
                    new PointDrawable(new Point(x, y), LineDrawable.ColorType.Red));
            }
            return mooreRetVal;
        }

        private bool IsNoise(ConnectedComponentBox ccBox)
        {
            // Ignore-edge conditions
            if (ccBox.Left <= 1 || ccBox.Right >= Width - 2 || ccBox.Top <= 1 || ccBox.Bottom >= Height - 2)
            {
                if (ccBox.DetectType(CharScale) != ConnectedComponentBox.CcType.HorizontalLine)
                {
                    var tempBox = new ConnectedComponentBox(ccBox.Points); // Skip trimming...
                    RecEngine.MakeProbabilityDictionary(tempBox, this);
                    var origProb = tempBox.ProbabilityDictionary.OrderByDescending(x => x.Value).First();
                    if (origProb.Value >= 0.99)
                        return false;
                    else
                    {
                        if (Log != null)
                        {
                            var action = Log.Log("Removed edge box");
                            action.Drawables.Add(new BoxDrawable(ccBox, LineDrawable.ColorType.Red));
                            action.Info.Add(ccBox.ToString());
                        }
                        return true;
                    }
                }
            }

            // Noise things: It's _TOO_ tall (almost the screen height) or _TOO_ small
            if (ccBox.Height() * 1.2 > Height ||
                ccBox.Area() < Math.Max(5, Math.Min(Height, Width) / 100))
            {
                return true;
            }
            // Noise things: out of proportion to the character scale
            if (CharScale > 0 && (ccBox.Height() > CharScale * 10 || ccBox.Width() < CharScale / 10 ||
                                  ccBox.Area() > 100 * CharScale * CharScale))
            {
                return true;
            }
            // Noise things: box is < 1/4 charscale x 1/4 charscale and is not a dot or comma.
            if (CharScale > 0 && ccBox.Height() < CharScale / 4 && ccBox.Width() < CharScale / 4)
            {
                RecEngine.MakeProbabilityDictionary(ccBox, this);
                if (!ccBox.IsDotOrComma())
                {
                    return true;
                }
            }
            return false;
        }

        private bool TryAddCharScale(ConnectedComponentBox ccBox)
        {
            if (ccBox.Type == ConnectedComponentBox.CcType.Unknown && ccBox.Ratio() < 3)
            {
                RecEngine.MakeProbabilityDictionary(ccBox, this);
                var kvp =
                    ccBox.ProbabilityDictionary.OrderByDescending(q => q.Value)
                        .First();
                var baselineHeight = ccBox.FindBaseline(kvp.Key);
                var caplineHeight = ccBox.FindCapLine(kvp.Key);
                var capHeight = (baselineHeight - caplineHeight);

                // .9 likelihood and not a symbol without a reliable baseline/cap line.
                if (kvp.Value > .9
                    && !kvp.Key.Equals("∫")
                    && !kvp.Key.Equals(".")
                    && !kvp.Key.Equals(",")
                    && !kvp.Key.Equals("-")
                    && !kvp.Key.Equals("(")
                    && !kvp.Key.Equals(")")
                    && !kvp.Key.Equals("|")
                    && !kvp.Key.Equals("/")
                    && !kvp.Key.Equals("=")
                    )
                {
                    Heights.Add(capHeight);
                    Heights.Sort();
                    // Take the median.
                    CharScale = Heights.Skip(Heights.Count / 2).First();
                    CharScaleHistory.Add(CharScale);
                    if (Log != null)
                    {
                        var action = Log.Log("TryAddCharScale Added");
                        action.Drawables.Add(new BoxDrawable(ccBox, LineDrawable.ColorType.Green));
                        action.Drawables.Add(new LineDrawable(new Point(ccBox.Left, caplineHeight),
                                                              new Point(ccBox.Right, caplineHeight),
                                                              LineDrawable.ColorType.Red));
                        action.Drawables.Add(new LineDrawable(new Point(ccBox.Left, baselineHeight),
                                                              new Point(ccBox.Right, baselineHeight),
                                                              LineDrawable.ColorType.Blue));
                        action.Info.Add("Best:" + kvp.Key + " " + kvp.Value);
                    }
                    return true;
                }
                if (Log != null)
                {
                    var action = Log.Log("TryAddCharScale Fail");
                    action.Drawables.Add(new BoxDrawable(ccBox, LineDrawable.ColorType.Green));
                    action.Info.Add("Best:" + kvp.Key + " " + kvp.Value);
                }
            }
            return false;

        }

        private void ProccesBox(LabeledComponents lc, ConnectedComponentBox ccBox)
        {
            Debug.Assert(CharScale > 0);


            var cluster = new Queue<ProcessBoxTask>();
            cluster.Enqueue(new ProcessBoxTask(null, ccBox, true, true));
            // first-in first-out.
            while (cluster.Any())
            {
                if (_cancelToken.IsCancellationRequested)
                {
                    return;
                }
                var clusterNext = cluster.Dequeue();
                // set variables rightly
                ccBox = clusterNext.currBox;

                if (!lc.AddToExpression(ccBox))
                {
                    // The box was rejected, stop processing.
                    return;
                }

                int capLineY;
                int baselineY;
                // Based on type of mathematical symbol, find appropriate bounding lines.
                if (ccBox.Type == ConnectedComponentBox.CcType.HorizontalLine)
                {
                    // Sweep in spirals instead of scan lines...
                    var maxHeight = Math.Min(CharScale, ccBox.Width());
                    var xVal = (ccBox.Left + ccBox.Right) / 2;
                    SpiralAndProcess(lc, xVal, ccBox.Top - maxHeight / 2, maxHeight, ccBox.Left, ccBox.Right);
                    SpiralAndProcess(lc, xVal, ccBox.Bottom + (3 * maxHeight / 4), (3 * maxHeight / 4), ccBox.Left, ccBox.Right);
                }
                // UNKNOWN could mean that it's a vertical line, such as 'l' or '1' or a 'time' sign...
                // Accumulated radicals.... "~/"
                // UNKNOWN could mean that it passed only bounding box filter.
                else if (ccBox.Type == ConnectedComponentBox.CcType.Radical || ccBox.Ratio() > 2)
                {
                    SpiralAndProcess(lc, (ccBox.Left + ccBox.Right) / 2, (ccBox.Top + ccBox.Bottom) / 2,
                                     ccBox.Height() / 2,
                                     ccBox.Left,
                                     ccBox.Right);
                }


                var sweepWidth = CharScale * 2;
                if (ccBox.Type == ConnectedComponentBox.CcType.HorizontalLine)
                {
                    capLineY = ccBox.Top - CharScale / 3;
                    baselineY = ccBox.Bottom + CharScale / 3;
                }
                else
                {
                    if (ccBox.IsDot())
                    {
                        capLineY = ccBox.Top;
                        baselineY = ccBox.Bottom;
                    }
                    else if (ccBox.Type == ConnectedComponentBox.CcType.Radical)
                    {
                        // For radicals, just don't worry about baselines!
                        capLineY = ccBox.Top;
                        baselineY = ccBox.Bottom;
                    }
                    else
                    {
                        if (ccBox.ProbabilityDictionary == null || !ccBox.ProbabilityDictionary.Any())
                        {
                            RecEngine.MakeProbabilityDictionary(ccBox, this);
                        }
                        var kvp =
                            ccBox.ProbabilityDictionary.OrderByDescending(q => q.Value)
                                .First();

                        var usedBaseline = false;
                        if ((kvp.Value < .9 && !kvp.Key.Equals(".")) || kvp.Key.Equals("="))
                        {
                            baselineY = ccBox.Bottom;
                            capLineY = ccBox.Top;
                        }
                        else
                        {
                            usedBaseline = true;
                            // Use font height == DepthAboveBaseLine (as supposed to using the characters)
                            baselineY = ccBox.FindBaseline(kvp.Key);
                            capLineY = ccBox.FindCapLine(kvp.Key);
                        }

                        // sweepWidth is based on the font height!
                        var fontHeight = Math.Min(CharScale,
                                                  Math.Max(baselineY - capLineY,
                                                           ccBox.Bottom - ccBox.Top) + 1);

                        capLineY = Math.Min(capLineY - (usedBaseline ? fontHeight / 5 : 0), ccBox.Top);
                        baselineY = Math.Max(baselineY + (usedBaseline ? fontHeight / 5 : 0), ccBox.Bottom);

                        // i and j should not be filled.
                        if (usedBaseline && (!kvp.Key.Equals("i")) && (!kvp.Key.Equals("j")) && ccBox.Ratio() < .5)
                        {
                            // i / j dots should be included, since they may be separate.
                            SpiralAndProcess(lc, ccBox.CenterX(), capLineY - CharScale / 6, CharScale / 3, ccBox.Left, ccBox.Right);
                        }
                        if (kvp.Key.Equals("∫"))
                        {
                            SpiralAndProcess(lc, ccBox.Left + ccBox.Width() * 3 / 4, ccBox.Top + ccBox.Height() * 7 / 8, ccBox.Height() / 8, ccBox.Left + ccBox.Width() / 2, ccBox.Right);
                        }
                    }
                }

                if (clusterNext.sweepLeft)
                {
                    // Prevent sweeping up and down
                    if (!clusterNext.sweepRight && clusterNext.prevBox != null)
                    {
                        if (capLineY < clusterNext.prevBox.Top)
                        {
                            var newCC = Sweep(lc, capLineY, clusterNext.prevBox.Top, sweepWidth, ccBox.Right, 1);
                            while (newCC.MoveNext())
                            {
                                cluster.Enqueue(new ProcessBoxTask(clusterNext.currBox, newCC.Current, false, true));
                            }
                        }
                        if (baselineY > clusterNext.prevBox.Bottom)
                        {
                            var newCC = Sweep(lc, clusterNext.prevBox.Bottom, baselineY, sweepWidth, ccBox.Right, 1);
                            while (newCC.MoveNext())
                            {
                                cluster.Enqueue(new ProcessBoxTask(clusterNext.currBox, newCC.Current, false, true));
                            }
                        }
                    }
                    var newBoxes = Sweep(lc, capLineY, baselineY, sweepWidth, ccBox.Left, -1);
                    while (newBoxes.MoveNext())
                    {
                        cluster.Enqueue(new ProcessBoxTask(clusterNext.currBox, newBoxes.Current, true, false));
                    }
                }

                if (clusterNext.sweepRight)
                {
                    // Prevent sweeping up and down
                    if (!clusterNext.sweepLeft && clusterNext.prevBox != null)
                    {
                        if (capLineY < clusterNext.prevBox.Top)
                        {
                            var newCC = Sweep(lc, capLineY, clusterNext.prevBox.Top, sweepWidth, ccBox.Left, -1);
                            while (newCC.MoveNext())
                            {
                                cluster.Enqueue(new ProcessBoxTask(clusterNext.currBox, newCC.Current, true, false));
                            }
                        }
                        if (baselineY > clusterNext.prevBox.Bottom)
                        {
                            var newCC = Sweep(lc, clusterNext.prevBox.Bottom, baselineY, sweepWidth, ccBox.Right, -1);
                            while (newCC.MoveNext())
                            {
                                cluster.Enqueue(new ProcessBoxTask(clusterNext.currBox, newCC.Current, true, false));
                            }
                        }
                    }
                    var newBoxes = Sweep(lc, capLineY, baselineY, sweepWidth, ccBox.Right, 1);
                    while (newBoxes.MoveNext())
                    {
                        cluster.Enqueue(new ProcessBoxTask(clusterNext.currBox, newBoxes.Current, false, true));
                    }
                }
            }
        }

        private IEnumerator<ConnectedComponentBox> Sweep(LabeledComponents lc, int capLine, int baseLine, int sweepWidth, int startX, int dir)
        {
            // "capLine" is SIGNED INTEGER representing TOP Y-boundary
            // "baseLine" is SIGNED INTEGER representing the INCLUSIVE BOTTOM Y-boundary
            // "startX" is SIGNED INTEGER representing the LEFT X-boundary if direction is RIGHT or RIGHT X-boundary if direction is LEFT 
            // "dir" represents the direction to sweep. 1 is right direction, -1 is sweep left.

            Debug.Assert(CharScale > 0);
            if (Log != null)
            {
                if (dir > 0)
                {
                    Log.Log("Sweep Right",
                            new BoxDrawable(startX, capLine, startX + sweepWidth, baseLine,
                                            LineDrawable.ColorType.Green));
                }
                else
                {
                    Log.Log("Sweep Left",
                            new BoxDrawable(startX - sweepWidth, capLine, startX, baseLine, LineDrawable.ColorType.Green));
                }
            }
            var sweepScale = Math.Max(4, CharScale / 5);
            for (var xOffset = 0; xOffset <= sweepWidth; xOffset += sweepScale)
            {
                if (_cancelToken.IsCancellationRequested)
                {
                    yield break;
                }
                for (var y = capLine; y <= baseLine; y++)
                {
                    var diagOff = y % sweepScale;
                    if (dir < 0)
                    {
                        // sweep left...
                        diagOff = sweepScale - diagOff;
                    }
                    var x = dir * (xOffset + diagOff) + startX;
                    if (IsUnvisitedAndInBounds(lc, x, y))
                    {
                        if (Thresh(x, y))
                        {
                            var cCollect = LabelFindBox(lc, x, y);
                            foreach (var ccBox in cCollect)
                            {
                                if (!IsNoise(ccBox))
                                {
                                    ccBox.DetectAndSetType(CharScale);
                                    // It doesn't hurt to try.
                                    TryAddCharScale(ccBox);
                                    yield return ccBox;
                                }
                            }
                        }
                    }
                }
            }
        }

        public bool LookUpDownForFraction(LabeledComponents lc, bool lookUp, bool lookDown, int depth)
        {
            Debug.Assert(CharScale > 0);

            var centerX = (lc.GetExpressionBox().Left + lc.GetExpressionBox().Right) / 2;
            var tmpLc = new LabeledComponents();

            if (lookDown)
            {
                if (Log != null)
                {
                    Log.Log("Look Down for fraction",
                            new LineDrawable(centerX, lc.GetExpressionBox().Bottom + 1, centerX,
                                             lc.GetExpressionBox().Bottom + depth, LineDrawable.ColorType.Green));
                }
                for (var y = lc.GetExpressionBox().Bottom + 1; y <= lc.GetExpressionBox().Bottom + depth; y++)
                {
                    if (_cancelToken.IsCancellationRequested)
                    {
                        return false;
                    }
                    if (IsUnvisitedAndInBounds(tmpLc, centerX, y))
                    {
                        if (Thresh(centerX, y))
                        {
                            var box = LabelFindBox(tmpLc, centerX, y);

                            foreach (var ccBox in box)
                            {
                                ccBox.DetectAndSetType(CharScale);
                                if (!IsNoise(ccBox) &&
                                    ccBox.Width() > Math.Min(CharScale, lc.GetExpressionBox().Width()) &&
                                    ccBox.Height() < CharScale &&
                                    ccBox.Left > 0 && ccBox.Right < Width - 1)
                                {
                                    if (Spiral(tmpLc, (ccBox.Left + ccBox.Right) / 2, ccBox.Bottom + CharScale, CharScale / 2, ccBox.Left, ccBox.Right).MoveNext())
                                    {
                                        ccBox.DetectAndSetType(CharScale);
                                        if (ccBox.Type == ConnectedComponentBox.CcType.HorizontalLine)
                                        {
                                            TryAddCharScale(ccBox);
                                            lc.MarkAsVisited(ccBox.Points);
                                            ProccesBox(lc, ccBox);
                                            return true;
                                        }
                                    }
                                }
                                y = Math.Max(y, ccBox.Bottom);
                                continue;
                            }

                        }
                    }
                }
            }
            tmpLc = new LabeledComponents();
            if (lookUp)
            {
                if (Log != null)
                {
                    Log.Log("Look Up for fraction",
                                new LineDrawable(centerX, lc.GetExpressionBox().Top - 1, centerX,
                                                 lc.GetExpressionBox().Top - depth, LineDrawable.ColorType.Green));
                }
                for (var y = lc.GetExpressionBox().Top - 1; y >= lc.GetExpressionBox().Top - depth; y--)
                {
                    if (_cancelToken.IsCancellationRequested)
                    {
                        return false;
                    }
                    if (IsUnvisitedAndInBounds(tmpLc, centerX, y))
                    {
                        if (Thresh(centerX, y))
                        {
                            var box = LabelFindBox(tmpLc, centerX, y);
                            foreach (var ccBox in box)
                            {

                                ccBox.DetectAndSetType(CharScale);
                                if (!IsNoise(ccBox) &&
                                    ccBox.Width() > Math.Min(CharScale, lc.GetExpressionBox().Width()) &&
                                    ccBox.Height() < CharScale &&
                                    ccBox.Left > 0 && ccBox.Right < Width - 1)
                                {
                                    if (Spiral(tmpLc, (ccBox.Left + ccBox.Right) / 2, ccBox.Top - CharScale, CharScale / 2, ccBox.Left, ccBox.Right).MoveNext())
                                    {
                                        ccBox.DetectAndSetType(CharScale);
                                        if (ccBox.Type == ConnectedComponentBox.CcType.HorizontalLine)
                                        {
                                            TryAddCharScale(ccBox);
                                            lc.MarkAsVisited(ccBox.Points);
                                            ProccesBox(lc, ccBox);
                                            return true;
                                        }
                                    }
                                }
                                y = Math.Min(y, ccBox.Top);
                                continue;
                            }
                        }
                    }
                }
            }
            return false;
        }

        public bool LookLeftRightForMatrixOrSystem(LabeledComponents lc)
        {
            Debug.Assert(CharScale > 0);

            var cBoxList = new List<ConnectedComponentBox>();
            var minHeight = 3 * CharScale / 2;
            var heightMiddle = lc.GetExpressionBox().Top + (lc.GetExpressionBox().Height() / 2);
            var lrCurly = false;

            var tmpLc = new LabeledComponents();
            tmpLc.CopyVisitedFrom(lc);
            foreach (var cc in lc.GetExpressionBox())
            {
                tmpLc.AddToExpression(cc);
            }
            if (Log != null)
            {
                Log.Log("Look Left for Matrix or System",
                        new LineDrawable(lc.GetExpressionBox().Left - 1, heightMiddle, Width / 10, heightMiddle,
                                         LineDrawable.ColorType.Green));
            }
            ConnectedComponentBox first = lc.GetExpressionBox().First().Height() > minHeight ? lc.GetExpressionBox().First() : null;
            for (int x = lc.GetExpressionBox().Left - 1; x >= Width / 10 && first == null; x--)
            {
                if (_cancelToken.IsCancellationRequested)
                {
                    return false;
                }
                if (IsUnvisitedAndInBounds(tmpLc, x, heightMiddle))
                {
                    if (Thresh(x, heightMiddle))
                    {
                        var cCollect = LabelFindBox(tmpLc, x, heightMiddle);
                        foreach (var ccBox in cCollect)
                        {
                            if (!IsNoise(ccBox))
                            {
                                ccBox.DetectAndSetType(CharScale);
                                RecEngine.MakeProbabilityDictionary(ccBox, this);
                                if (ccBox.Height() > minHeight && (ccBox.BestString == "[" || ccBox.BestString == "{"))
                                {
                                    first = ccBox;
                                    lrCurly = ccBox.BestString == "{";
                                }
                                cBoxList.Add(ccBox);
                                tmpLc.GetExpressionBox().Add(ccBox);
                            }
                        }
                    }
                }
            }
            ConnectedComponentBox last = lc.GetExpressionBox().Last().Height() > minHeight || lrCurly ? lc.GetExpressionBox().Last() : null;
            if (first != null && !lrCurly)
            {
                if (Log != null)
                {
                    Log.Log("Look Right for Matrix",
                            new LineDrawable(lc.GetExpressionBox().Right + 1, heightMiddle, 9 * Width / 10,
                                             heightMiddle, LineDrawable.ColorType.Green));
                }
                for (int x = lc.GetExpressionBox().Right + 1; x <= 9 * Width / 10 && last == null; x++)
                {
                    if (_cancelToken.IsCancellationRequested)
                    {
                        return false;
                    }
                    if (IsUnvisitedAndInBounds(tmpLc, x, heightMiddle))
                    {
                        if (Thresh(x, heightMiddle))
                        {
                            var cCollect = LabelFindBox(tmpLc, x, heightMiddle);
                            foreach (var ccBox in cCollect)
                            {
                                if (!IsNoise(ccBox))
                                {
                                    ccBox.DetectAndSetType(CharScale);
                                    RecEngine.MakeProbabilityDictionary(ccBox, this);
                                    if (ccBox.Height() > minHeight && ccBox.BestString == "]")
                                    {
                                        last = ccBox;
                                    }
                                    cBoxList.Add(ccBox);
                                    tmpLc.AddToExpression(ccBox);
                                }
                            }
                        }
                    }
                }
            }
            if (first != null && last != null)
            {
                var yMin = Math.Min(first.Top, last.Top);
                var yMax = Math.Max(first.Bottom, last.Bottom);
                var xMin = first.Left;
                var xMax = last.Right;
                var connectedComponents = Sweep(tmpLc, yMin, yMax, xMax - xMin, xMin, 1);
                while (connectedComponents.MoveNext())
                {
                    cBoxList.Add(connectedComponents.Current);
                }

                // If all horizontal/vertically near, then it's part of the same collection
                var noticeableDistance = CharScale * 4;
                var absorbObjRight = cBoxList.Concat(lc.GetExpressionBox()).OrderBy(x => x.Left).ToList();
                var prevBox = absorbObjRight[0];
                var joinedBoxes = true;
                foreach (var b in absorbObjRight)
                {
                    if (b.Left - prevBox.Left > noticeableDistance)
                    {
                        joinedBoxes = false;
                        break;
                    }
                    prevBox = b;
                }
                if (joinedBoxes)
                {
                    foreach (var ccBox in cBoxList)
                    {
                        lc.MarkAsVisited(ccBox.Points);
                        lc.AddToExpression(ccBox);
                    }
                    return true;
                }
            }
            return false;
        }

        public void SystemSweep(LabeledComponents lc)
        {
            var boxlist = lc.GetExpressionBox().GetBoxList();
            for (var i = 0; i < boxlist.Count; i++)
            {
                var cchar = boxlist[i] as CharacterBox;
                if (cchar != null && cchar.Height() > CharScale * 2 &&
                    cchar.Count() == 1)
                {
                    RecEngine.MakeProbabilityDictionary(cchar, this);

                    if (cchar.BestString == "{")
                    {
                        var yMin = cchar.Top;
                        var yMax = cchar.Bottom;
                        var xMin = cchar.Left;
                        var xMax = lc.GetExpressionBox().Max(x => x.Right);
                        var newBoxes = Sweep(lc, yMin, yMax, xMax - xMin, xMin, 1);
                        while (newBoxes.MoveNext())
                        {
                            lc.AddToExpression(newBoxes.Current);
                        }

                        if (Log != null)
                        {
                            Log.Log("System Sweep", new BoxDrawable(cchar, LineDrawable.ColorType.Green));
                        }
                    }
                }
            }
        }

        public void RemoveNoisyComponents(LabeledComponents lc)
        {
            var boxList = lc.GetExpressionBox().GetBoxList();
            for (int i = 0; i < boxList.Count(); i++)
            {
                var scrubList = boxList[i].ToList();
                var updated = false;
                for (int j = 0; j < scrubList.Count(); j++)
                {
                    scrubList[j].DetectAndSetType(CharScale);
                    if ((IsNoise(scrubList[j]) || !(scrubList[j].Type == ConnectedComponentBox.CcType.Radical || scrubList[j].Height() <= 2 * CharScale || scrubList[j].Width() <= 2 * CharScale))
                        || scrubList[j].Area() < CharScale * CharScale / 100)
                    {
                        if (Log != null)
                        {
                            Log.Log("RemoveNoisy", new BoxDrawable(scrubList[j], LineDrawable.ColorType.Red));
                        }
                        scrubList[j] = null;
                        updated = true;
                    }
                }
                if (updated)
                {
                    var currBoxList = new ExpressionBox();
                    foreach (var cc in scrubList)
                    {
                        if (cc != null)
                        {
                            currBoxList.Add(cc);
                        }
                    }
                    var boxes = currBoxList.GetBoxList();
                    var repairCount = boxes.Count - 1;
                    boxList.RemoveAt(i);
                    boxList.InsertRange(i, boxes);
                    i += repairCount;
                    continue;
                }
            }
            lc.GetExpressionBox().SetBoxList(boxList);
        }
        // END: WORK ON EXPRESSION OBJECT ASSEMBLY
    }
}
