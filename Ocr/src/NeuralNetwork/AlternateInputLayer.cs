/*
 * Copies the previous layer's first inputCount nodes unchanged, then writes each caller-set
 * AltInput value v as 2v - 1 into the trailing nodes in reverse order, so AltInput[0] lands in the
 * last node and 0.75 becomes 0.5.
 */
namespace Ocr.NeuralNetwork
{
    public class AlternateInputLayer : Layer
    {
        private int _inputCount;
        public double[] AltInput;
        public AlternateInputLayer( int inputCount, int extraInputCount )
            : base( inputCount + extraInputCount, 0 )
        {
            _inputCount = inputCount;
            AltInput = new double[ extraInputCount ];
        }

        public override void Calculate( Layer prev )
        {
            for( int id = 0 ; id < _inputCount ; id++ )
            {
                Nodes[ id ] = prev.Nodes[ id ];
            }

            for( int id2 = 0 ; id2 < AltInput.Length ; id2++ )
            {
                int id = Nodes.Length - id2 - 1;
                Nodes[ id ] = AltInput[ id2 ] * 2 - 1;
            }
        }
    }
}
