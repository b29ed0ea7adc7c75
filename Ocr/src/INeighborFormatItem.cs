/*
 * Contract for a labeled item that reports string-keyed probabilities and builds a graph Node from
 * a current one.
 */
using Ocr.Graph;
using System.Collections.Generic;

namespace Ocr {
    public interface INeighborFormatItem {
        Dictionary<string, double> GetProbabilityDictionary();

        string GetLabel();

        void SetLabel(string newLabel);

        double ProbLetter();

        Node ToGraph(Node curNode);
    }
}
