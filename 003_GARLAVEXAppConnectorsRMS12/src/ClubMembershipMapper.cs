/*
 * Maps ClubMembership records and answers two membership lookups. One returns a club's members as
 * a DataSet limited to the requested properties. The other finds one membership for a given club
 * and party through a nested criteria class that writes its own WHERE clause. Both pass a criteria
 * object to the base Search and work on the ArrayList it returns.
 */
using System.Data;
using System.Collections;

using GARLAVEX.Platform;
using GARLAVEX.Platform.DB;
using GARLAVEX.Entities;

namespace GARLAVEX.AppConnectors.RMS12
{
    /// <summary>
    /// Custom mapper for a ClubMembership entity to and from an RMS 12 database
    /// </summary>
    public class ClubMembershipMapper : DBEntityMapper, IMembershipQuery
    {
        #region constructors

        public ClubMembershipMapper()
            : base(typeof(ClubMembership))
        {
        }

        #endregion

        #region IMembershipQuery Members

        /// <summary>
        /// Searches on ClubId equal to clubId, ordered by orderProperty. The resulting entities are
        /// then flattened into a DataSet that holds only the named properties.
        /// </summary>
        public DataSet GetMembershipList(int clubId, string[] properties, string orderProperty)
        {
            DBEntityMapCriteria emc = new DBEntityMapCriteria(this, "ClubId", clubId, orderProperty);
            ArrayList entList = Search(emc);

            return EntitySupport.EntitiesToDataSet(entList, properties);
        }

        /// <summary>
        /// Returns null when Search gives null or an empty list. When several rows match, only the
        /// first is returned.
        /// </summary>
        public Entity GetCustomerMembership(int clubId, int partyId)
        {
            ClubMembershipCriteria emc = new ClubMembershipCriteria(this, clubId, partyId);

            ArrayList entList = Search(emc);

            if (entList != null && entList.Count > 0)
            {
                return entList[0] as Entity;
            }

            return null;
        }

        #endregion

        #region Supporting Class ClubMembershipCriteria

        /// <summary>
        /// Criteria that narrows a search to one club and one party, using the columns of the table
        /// aliased a.
        /// </summary>
        public class ClubMembershipCriteria : DBEntityMapCriteria
        {
            private int _clubId;
            private int _partyId;

            public override void AppendSearchClause(ref string query)
            {
                if (query != null)
                {
                    // Appends WHERE rather than AND, so the query built so far must not already
                    // contain a WHERE. For example, club 4 and party 10 add " WHERE ( a.ClubId=4
                    // AND a.PartyId=10 )". A null query is left null.
                    query += string.Format(" WHERE ( a.ClubId={0} AND a.PartyId={1} )", _clubId, _partyId);
                }
            }

            public ClubMembershipCriteria(DBEntityMapper dbem, int clubId, int partyId) : base(dbem)
            {
                _clubId = clubId;
                _partyId = partyId;
            }
        }
        #endregion
    }
}
