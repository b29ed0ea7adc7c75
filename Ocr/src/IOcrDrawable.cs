/*
 * Contract for anything that renders itself as a list of LineDrawable items.
 */
using System.Collections.Generic;

namespace Ocr {
    public interface IOcrDrawable {
        List<LineDrawable> Draw();
    }
}
