/*
 * Maps each ReasonCode to a ReasonCode element under a ReasonCodes root, with its ids, title,
 * type, code, time frame and sync stamps.
 */
#region Using

using System;
using GARLAVEX.Entities;
using GARLAVEX.Platform.Data;
using GARLAVEX.Platform.Entities;

#endregion

namespace GARLAVEX.DTOs
{
    /// <summary>
    /// Several names change on the way out: Description becomes Title, ReasonType becomes Type,
    /// TimeFrame becomes TimeFrameType, and StartDate and EndDate become TimeFrameStart and
    /// TimeFrameEnd. Updated goes in RemoteSync.
    /// </summary>
    [DTOXmlElement("ReasonCodes", null, typeof(ReasonCode), "ReasonCode")]
    [DTOXmlNamespace]
    [DTOXmlMap(typeof(ReasonCode), null, "GarlavexId", "Id")]
    [DTOXmlMap(typeof(ReasonCode), null, "GlobalId", "RemoteId")]
    [DTOXmlMap(typeof(ReasonCode), null, "Description", "Title")]
    [DTOXmlMap(typeof(ReasonCode), null, "ReasonType", "Type")]
    [DTOXmlMap(typeof(ReasonCode), null, "Code", "Code")]
    [DTOXmlMap(typeof(ReasonCode), null, "TimeFrame", "TimeFrameType")]
    [DTOXmlMap(typeof(ReasonCode), null, "StartDate", "TimeFrameStart")]
    [DTOXmlMap(typeof(ReasonCode), null, "EndDate", "TimeFrameEnd")]
    [DTOXmlMap(typeof(ReasonCode), null, "Created", "Created")]
    [DTOXmlMap(typeof(ReasonCode), null, "Updated", "RemoteSync")]
    [DTOXmlMap(typeof(ReasonCode), null, "CentralSync", "CentralSync")]
    [DTOXmlElement(null, null, null, "ReasonCodes")]

    public class CentralReasonCodeDTO: DTO
    {

    }
}
