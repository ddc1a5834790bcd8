/*
 * Maps GroupMembership records and answers two membership lookups. One lists a group's members as
 * a DataSet restricted to the requested properties. The other finds one party's membership in one
 * group through a nested criteria class. Both pass a criteria object to the base Search and work
 * on the ArrayList of entities it returns.
 */
using System.Data;
using System.Collections;

using GARLAVEX.Platform;
using GARLAVEX.Platform.DB;
using GARLAVEX.Entities;

namespace GARLAVEX.AppConnectors.RMS12
{
    /// <summary>
    /// Custom mapper for a GroupMembership entity to and from an RMS 12 database
    /// </summary>
    public class GroupMembershipMapper : DBEntityMapper, IMembershipQuery
    {
        #region constructors

        public GroupMembershipMapper()
            : base(typeof(GroupMembership))
        {
        }

        #endregion

        #region IMembershipQuery Members

        /// <summary>
        /// Searches on GroupId equal to groupId, ordered by orderProperty. It then converts the
        /// entities into a DataSet that holds only the named properties.
        /// </summary>
        public DataSet GetMembershipList(int groupId, string[] properties, string orderProperty)
        {
            DBEntityMapCriteria emc = new DBEntityMapCriteria(this, "GroupId", groupId, orderProperty);
            ArrayList entList = Search(emc);

            return EntitySupport.EntitiesToDataSet(entList, properties);
        }

        /// <summary>
        /// Returns null when Search gives null or an empty list. Otherwise it returns the first
        /// entity, even if several match.
        /// </summary>
        public Entity GetCustomerMembership(int groupId, int partyId)
        {
            GroupMembershipCriteria emc = new GroupMembershipCriteria(this, groupId, partyId);

            ArrayList entList = Search(emc);

            if (entList != null && entList.Count > 0)
            {
                return entList[0] as Entity;
            }

            return null;
        }

        #endregion

        #region Supporting Class GroupMembershipCriteria

        /// <summary>
        /// Criteria that narrows a search to one group and one party, using the columns of the
        /// table aliased a.
        /// </summary>
        public class GroupMembershipCriteria : DBEntityMapCriteria
        {
            private int _groupId;
            private int _partyId;

            public override void AppendSearchClause(ref string query)
            {
                if (query != null)
                {
                    // Appends WHERE rather than AND, so the preceding query must carry no WHERE of
                    // its own. For example, group 2 and party 8 add " WHERE ( a.GroupId=2 AND
                    // a.PartyId=8 )". A null query stays null.
                    query += string.Format(" WHERE ( a.GroupId={0} AND a.PartyId={1} )", _groupId, _partyId);
                }
            }

            public GroupMembershipCriteria(DBEntityMapper dbem, int groupId, int partyId) : base(dbem)
            {
                _groupId = groupId;
                _partyId = partyId;
            }
        }
        #endregion
    }
}
