// Graph/Node.cs imports Ocr.Algorithms; none of the types it uses lives there any more, so the
// namespace is declared empty.
namespace Ocr.Algorithms
{
}
