/*
 * Groups letter boxes into one box whose bounds enclose them all, and decides whether the group
 * reads as a word or as math. Enumeration flattens every letter's components.
 * EnumerateNeighborFormat yields each letter for math, or else a single word marker at the
 * horizontal midpoint.
 */
using Ocr.NeuralNetwork;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Ocr
{
    public class WordBox : Box
    {
        public readonly Box[] Letters;
        public const int MinLettersForWord = 3;

        public WordBox( params Box[] letters ) : base( GetBounds( letters ) )
        {
            // The array is copied, so later changes to the caller's array don't affect Letters,
            // though the boxes themselves are shared.
            Letters = new Box[ letters.Length ];

            for( int i = 0 ; i < letters.Length ; i++ )
            {
                Letters[ i ] = letters[ i ];
            }
        }

        private static Tuple<int, int, int, int> GetBounds( Box[] boxes )
        {
            // Min and Max throw on an empty sequence, so a WordBox needs at least one letter.
            var left = boxes.Min( x => x.Left );
            var top = boxes.Min( x => x.Top );
            var right = boxes.Max( x => x.Right );
            var bottom = boxes.Max( x => x.Bottom );

            return Tuple.Create( left, top, right, bottom );
        }

        public override IEnumerator<ConnectedComponentBox> GetEnumerator()
        {
            return Letters.SelectMany( box => box ).GetEnumerator();
        }

        public override IEnumerable<INeighborFormatItem> EnumerateNeighborFormat()
        {
            if( IsMath() )
            {
                foreach( var letter in Letters )
                {
                    yield return letter;
                }
            }
            else
            {
                // Integer midpoint: Left 10 and Right 25 give 17.
                yield return new Marker( Marker.Word, Left + ( Right - Left ) / 2, this );
            }
        }

        private static HashSet<string> wordWhitelist = new HashSet<string>
                        {
                            "or","of","if"
                        };

        private static HashSet<string> mathWhitelist = new HashSet<string>
                        {
                            "log", "sin", "cos", "tan", "csc", "sec", "cot", "sinh", "cosh", "tanh", "csch", "sech", "coth",
                            "arcsin", "arccos", "arctan", "arccsc", "arcsec", "arccot",
                            "abc", "pqr", "xyz"
                        };

        private bool IsMath()
        {
            var str = string.Join( "", Letters.Select( x => x.BestString ) ).ToLower();

            // The letter count, not the string length, picks the branch, since one letter's
            // BestString can be several characters: letters '>=' and '1' make '>=1', which reads
            // as math.
            if( Letters.Length < MinLettersForWord )
            {
                if( wordWhitelist.Contains( str ) )
                {
                    return false;
                }

                return true;
            }
            else
            {
                // With three or more letters only the listed names count as math, so 'sin' is math
                // and 'the' is a word.
                if( mathWhitelist.Contains( str ) )
                {
                    return true;
                }

                return false;
            }
        }
    }
}
