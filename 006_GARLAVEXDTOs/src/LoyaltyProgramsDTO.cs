/*
 * Lists loyalty programs under a LoyaltyPrograms root, one LoyaltyProgram element each, without
 * nesting their memberships.
 */
using GARLAVEX.Entities;
using GARLAVEX.Platform.Data;

namespace GARLAVEX.DTOs
{
	/// <summary>
	/// Name is sent as Title and Updated as RemoteSync. GarlavexId becomes Id and GlobalId becomes
	/// RemoteId, while Status, AllCustomers, CentralSync and Created keep their names.
	/// </summary>
	[DTOXmlNamespace,
	DTOXmlElement(null, null, null, "LoyaltyPrograms"),
	DTOXmlElement("LoyaltyPrograms", null, typeof(LoyaltyProgram), "LoyaltyProgram"),
	DTOXmlMap(typeof(LoyaltyProgram), null, "GarlavexId", "Id"),
	DTOXmlMap(typeof(LoyaltyProgram), null, "GlobalId", "RemoteId"),
	DTOXmlMap(typeof(LoyaltyProgram), null, "Status", "Status"),
	DTOXmlMap(typeof(LoyaltyProgram), null, "Name", "Title"),
	DTOXmlMap(typeof(LoyaltyProgram), null, "AllCustomers", "AllCustomers"),
	DTOXmlMap(typeof(LoyaltyProgram), null, "Updated", "RemoteSync"),
	DTOXmlMap(typeof(LoyaltyProgram), null, "CentralSync", "CentralSync"),
	DTOXmlMap(typeof(LoyaltyProgram), null, "Created", "Created")]
	public class LoyaltyProgramsDTO : DTO { }
}
