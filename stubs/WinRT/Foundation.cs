// Stands in for WinRT Windows.Foundation (the OS runtime): the event handler type the toast events use.
namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}
