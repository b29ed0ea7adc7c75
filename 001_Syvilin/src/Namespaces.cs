// clsFprint.3.cs names these namespaces in its usings but uses nothing from them; they are
// declared here so the usings resolve.
namespace MWArray
{
}

namespace MTH
{
}

namespace SWQuickOps
{
}
