/*
 * Contract for an indexed numeric feature vector that also stores gradients and reports
 * derivatives per index.
 */
using System.Collections.Generic;

namespace Ocr.NeuralNetwork {
    public interface IFeatureSet {
        int GetSize();

        IEnumerable<double> GetValues();

        double GetValueAt(int i);

        void SetGradientAt(double value, int i);

        double GetDerivativeAt(int i);
    }
}
