// DataUtility.cs names these SDK namespaces in its using lines and uses nothing from them; the
// declarations give the names a place in this assembly.
namespace SellaLor.Client
{
}

namespace SellaLor.Model.DataSource
{
}
