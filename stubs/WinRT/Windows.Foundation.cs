// Stand-in for the Windows Runtime type Windows.Foundation.TypedEventHandler<TSender, TResult>
// (Windows.winmd), compiled only when not building on Windows.
namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}
