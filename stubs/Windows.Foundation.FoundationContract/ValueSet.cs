// Stand-in for Windows.Foundation.Collections.ValueSet of the Windows SDK contracts (not served):
// only the type, so that types holding one (the toolkit's activation args) load under Mono.
namespace Windows.Foundation.Collections
{
    public sealed class ValueSet
    {
    }
}
