/*
 * Defines the club interval choices and the standard or customer-select club types.
 */
namespace GARLAVEX.Entities
{
	public enum ClubInterval
	{
		Monthly = 0,
		Quarterly = 1,
		OnEvent = 2,
	}

	public enum ClubType
	{
		Standard = 0,
		CustomerSelect = 1,
	}


}
