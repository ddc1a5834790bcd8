using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.Entities
{
	/// <summary>
	/// Summary description for SubscriberGroup.
	/// </summary>
	public class SubscriberGroup : Group
	{

	}
}
