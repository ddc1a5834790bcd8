/*
 * Names two shipping carriers for export, each with fixed integer value.
 */
namespace GARLAVEX.Processes
{
    public enum ExportCarriers
    {
        UPS = 0,
        FedEx = 1
    }
}
