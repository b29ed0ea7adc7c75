/*
 * Checks the token-level pattern machines. RegularExpression matches a pattern against an array of
 * tokens, either as a whole with IsAccepted or as a prefix with StartsWithMatch. MatchMachine
 * accepts only sequences whose opening tokens are closed by their paired closers, in nesting
 * order.
 */
using System.Collections.Generic;
using Ocr;
using Ocr.RegEx;
using Xunit;

namespace ZalleTo.Tests.Ocr
{
    public class RegExTests
    {
        [Theory]
        [InlineData("startExpression 2 x + 3 = 7 endExpression", true)]
        [InlineData("startExpression - 2 x = startFrac 1 delimFrac 2 endFrac endExpression", true)]
        [InlineData("startExpression x startExp 2 endExp = 4 endExpression", false)]
        [InlineData("startExpression 2 x + 3 endExpression", false)]
        public void LinearEquationPatternAcceptsOnlyLinearEquations(string tokens, bool accepted)
        {
            var machine = new RegularExpression(PageImage.linearEquationRegex);
            // Splitting on single spaces turns the token string into the array the machine
            // matches.
            Assert.Equal(accepted, machine.IsAccepted(tokens.Split(' ')));
        }

        [Fact]
        public void ReservedClassesAndPrefixMatches()
        {
            // Braces group, '|' picks a branch and '*' repeats; digit and alpha are reserved
            // classes matching a single token.
            var machine = new RegularExpression("{digit digit*}|{alpha}");
            Assert.True(machine.IsAccepted(new[] { "1", "2", "3" }));
            // The alpha branch takes one token, so "x y" fails as a whole, yet its "x" prefix
            // matches.
            Assert.False(machine.IsAccepted(new[] { "x", "y" }));
            Assert.True(machine.StartsWithMatch(new[] { "x", "y" }));
        }

        [Theory]
        [InlineData("( x startExp 2 endExp )", true)]
        [InlineData("( x startExp 2 ) endExp", false)]
        [InlineData("( x", false)]
        public void MatchMachineAcceptsOnlyClosedPairsInOrder(string tokens, bool accepted)
        {
            var machine = new MatchMachine(new Dictionary<string, string> { { "(", ")" }, { "startExp", "endExp" } });
            Assert.Equal(accepted, machine.IsAccepted(tokens.Split(' ')));
        }
    }
}
