/*
 * Maps each SiteDevice to a Device element under a Devices root, with its two identifiers, name,
 * operator, model, version, status and last check-in.
 */
#region Using

using System;
using GARLAVEX.Platform.Data;
using GARLAVEX.Platform.Entities;

#endregion

namespace GARLAVEX.DTOs
{
    /// <summary>
    /// Hardware is sent as Model and Software as Version, and Updated is carried in RemoteSync; no
    /// Created or CentralSync mapping is declared for devices.
    /// </summary>
    [DTOXmlElement(null, null, null, "Devices")]
    [DTOXmlNamespace]
    [DTOXmlMap(typeof(SiteDevice), null, "GarlavexId", "Id")]
    [DTOXmlMap(typeof(SiteDevice), null, "GlobalId", "RemoteId")]
    [DTOXmlMap(typeof(SiteDevice), null, "Name", "Name")]
    [DTOXmlMap(typeof(SiteDevice), null, "Operator", "Operator")]
    [DTOXmlMap(typeof(SiteDevice), null, "Hardware", "Model")]
    [DTOXmlMap(typeof(SiteDevice), null, "Software", "Version")]
    [DTOXmlMap(typeof(SiteDevice), null, "OperatingSystem", "OperatingSystem")]
    [DTOXmlMap(typeof(SiteDevice), null, "Status", "Status")]
    [DTOXmlMap(typeof(SiteDevice), null, "LastCheckin", "LastCheckin")]
    [DTOXmlMap(typeof(SiteDevice), null, "Updated", "RemoteSync")]
    [DTOXmlElement("Devices", null, typeof(SiteDevice), "Device")]
    public class CentralDevicesDTO : DTO
    {

    }
}
