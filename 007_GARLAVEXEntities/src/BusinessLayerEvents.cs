/*
 * Names the business-layer events, numbered zero to five, as one enumeration.
 */
namespace GARLAVEX.Entities
{
    public enum BusinessLayerEvents
    {
        AddToTransaction = 0,
        SetCustomer = 1,
        PreTransaction = 2,
        PostTransaction = 3,
        OrderClose = 4,
        CalculateDiscounts = 5
    }
}
