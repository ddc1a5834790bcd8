/*
 * Builds the business layer's event library: the constructor names it, tags it with
 * VSFLayer.Business, and registers one BusinessEvent for each id from 0 to 5.
 */
namespace GARLAVEX.Entities
{
    using GARLAVEX.Platform;
    using GARLAVEX.Platform.Framework;

    /// <summary>
    /// Provides event library from business layer.
    /// </summary>
    public class BusinessEventLibrary : EventLibrary
    {
        /// <summary>
        /// Initializes a new instance of the BusinessEventLibrary class.
        /// </summary>
        public BusinessEventLibrary() : 
                base("BusinessLayerEventLibrary", VSFLayer.Business)
        {
            // Each event is passed to AddEvent before the reused variable is replaced;
            // BusinessRuleLibrary subscribes its rules to ids 3 and 5.
            BusinessEvent businessEvent;
            businessEvent = new BusinessEvent(0);
            AddEvent(businessEvent);
            businessEvent = new BusinessEvent(1);
            AddEvent(businessEvent);
            businessEvent = new BusinessEvent(2);
            AddEvent(businessEvent);
            businessEvent = new BusinessEvent(3);
            AddEvent(businessEvent);
            businessEvent = new BusinessEvent(5);
            AddEvent(businessEvent);
            businessEvent = new BusinessEvent(4);
            AddEvent(businessEvent);
        }
    }
}
