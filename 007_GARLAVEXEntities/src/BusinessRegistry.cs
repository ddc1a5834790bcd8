using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;
using GARLAVEX.Platform.Entities;

namespace GARLAVEX.Entities
{
		/// <summary>
		/// Process-wide static holders for the factory, libraries and current store; none of the
		/// lazy getters lock.
		/// </summary>
		public class BusinessRegistry
		{
				private static BusinessFactory _factory = null;
				private static BusinessEventLibrary _eventLibrary = null;
				private static BusinessRuleLibrary _ruleLibrary = null;
				private static BusinessId _storeId = null;

				/// <summary>Get the entity factory.</summary>
				/// <remarks>Set the Factory in the constructors of derived classes.</remarks>
				public static BusinessFactory Factory 
				{
						get 
						{
								// The default factory is also published to GlobalRegistry, but
								// only on first lazy creation; a factory assigned through the
								// setter is not.
								if (_factory == null)
								{
										_factory = new BusinessFactory();
										GlobalRegistry.Factory = _factory;
								}
								return _factory;
						}
						set { _factory = value; }
				}

				/// <summary>Event library</summary>
				/// <remarks>
				/// Do not put EventLibrary in the derived class constructor.  Since EventLibrary contains a
				/// RuleLibrary in its constructor, you'll get a circular reference exeption if EventLibrary
				/// is set in a RuleLibrary class constructor.  If you need a derived event or rule library
				/// class for a VSF component, then simply ref the base class EventLibrary ie.
				/// EventLibrary library = new MyVSFEventLibrary();  For the best results, simply use 
				/// [Registry].EventLibrary and make sure all rules rules that pertain to your entity methods
				/// are registered there and let the framework manage retrieving the specific library.
				/// </remarks>
				public static BusinessEventLibrary EventLibrary 
				{
						get 
						{
								// Building the event library also makes sure a rule library
								// exists, for the reason given above.
								if (_eventLibrary == null)
								{
										_eventLibrary = new BusinessEventLibrary();
										if (_ruleLibrary == null)
										{
												_ruleLibrary = new BusinessRuleLibrary();
										}
								}
								return _eventLibrary;
						}
						set { _eventLibrary = value; }
				}

				/// <summary>Business Rule Library</summary>
				public static BusinessRuleLibrary RuleLibrary 
				{
						get 
						{ 
								if (_ruleLibrary == null)
								{
										// Build the event library first; it creates the rule library.
										BusinessEventLibrary eventLibrary = EventLibrary;
								}
								if (_ruleLibrary == null)
								{
										_ruleLibrary = new BusinessRuleLibrary();
								}
								return _ruleLibrary;
						}
						set { _ruleLibrary = value; }
				}


				/// <summary>
				/// Read-only; looked up from the machine's site on first use.
				/// </summary>
				public static BusinessId StoreId 
				{
						get 
						{
								// A cached id of zero counts as unset, so after a failed lookup
								// every read retries and logs again.
								if ((_storeId == null) || (_storeId.Value == 0)) 
								{
										// Get the store Id from the Site
										int siteId = GlobalRegistry.MachineConfig.SiteId;
										Site site = new Site();

										if (site.LoadByGarlavexId(new BusinessId(siteId)))
										{
												// Copied so later changes to the site entity do not
												// alter the cached id.
												_storeId = BusinessId.Copy(site.StoreId);
										}
										else
										{
												string errMsg = string.Format("Site not found!  SiteId={0}", (siteId));
												Logger.LogError(Logger.Logs.EVTPOS, "BusinessConfig.StoreId()", null, null, errMsg);
												// Callers get id 0 instead of null when the site is
												// missing.
												_storeId = new BusinessId(0); // for safety
										}
								}
						
								return _storeId;
						}
				}
		}
}
