/*
 * Lists the kinds of order. OrdersWindow creates new orders with None.
 */
namespace TTDotNet.Engine.Vehicles
{
    public enum OrderType
    {
        None,
        FullLoad,
        Unload,
        TransferTake,
        TransferFull,
        TransferEmpty,
        NonStop
    }
}
