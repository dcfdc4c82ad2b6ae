/*
 * Seven vehicle order kinds; None is zero, so unset orders read as None.
 */
namespace TTXNA.src.Engine.Vehicles {
    public enum OrderType {
        None, FullLoad, Unload, TransferTake, TransferFull, TransferEmpty, NonStop
    }
}
