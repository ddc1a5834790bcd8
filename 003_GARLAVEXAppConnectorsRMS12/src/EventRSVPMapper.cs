/*
 * Maps EventRSVP records and answers two membership lookups. One returns an event's RSVPs as a
 * DataSet of the chosen properties. The other finds a single RSVP for a given event and party
 * through a nested criteria class. Both pass a criteria object to the base Search and read the
 * ArrayList it returns.
 */
using System.Data;
using System.Collections;

using GARLAVEX.Platform;
using GARLAVEX.Platform.DB;
using GARLAVEX.Entities;

namespace GARLAVEX.AppConnectors.RMS12
{
    /// <summary>
    /// Custom mapper for a EventRSVP entity to and from an RMS 12 database
    /// </summary>
    public class EventRSVPMapper : DBEntityMapper, IMembershipQuery
    {
        #region constructors

        public EventRSVPMapper()
            : base(typeof(EventRSVP))
        {
        }

        #endregion

        #region IMembershipQuery Members

        /// <summary>
        /// Searches on EventId equal to eventId, sorted by orderProperty. The entities are then
        /// turned into a DataSet that contains only the listed properties.
        /// </summary>
        public DataSet GetMembershipList(int eventId, string[] properties, string orderProperty)
        {
            DBEntityMapCriteria emc = new DBEntityMapCriteria(this, "EventId", eventId, orderProperty);
            ArrayList entList = Search(emc);

            return EntitySupport.EntitiesToDataSet(entList, properties);
        }

        /// <summary>
        /// Returns the first matching entity. It returns null when Search yields null or no
        /// entries, and any further matches are ignored.
        /// </summary>
        public Entity GetCustomerMembership(int eventId, int partyId)
        {
            EventRSVPCriteria emc = new EventRSVPCriteria(this, eventId, partyId);

            ArrayList entList = Search(emc);

            if (entList != null && entList.Count > 0)
            {
                return entList[0] as Entity;
            }

            return null;
        }
        #endregion

        #region Supporting Class EventRSVPCriteria

        /// <summary>
        /// Criteria that restricts a search to one event and one party, using columns of the table
        /// aliased a.
        /// </summary>
        public class EventRSVPCriteria : DBEntityMapCriteria
        {
            private int _eventId;
            private int _partyId;

            public override void AppendSearchClause(ref string query)
            {
                if (query != null)
                {
                    // Appends WHERE, not AND, so the base query must not already contain a WHERE.
                    // For example, event 12 and party 3 add " WHERE ( a.EventId=12 AND a.PartyId=3
                    // )". A null query is left null.
                    query += string.Format(" WHERE ( a.EventId={0} AND a.PartyId={1} )", _eventId, _partyId);
                }
            }

            public EventRSVPCriteria(DBEntityMapper dbem, int eventId, int partyId) : base(dbem)
            {
                _eventId = eventId;
                _partyId = partyId;
            }
        }
        #endregion
    }
}
