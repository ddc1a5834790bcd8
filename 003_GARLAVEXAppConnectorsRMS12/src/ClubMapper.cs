/*
 * Counts a club's members without naming the membership table here. It asks a freshly created
 * ClubMembership entity for its mapper, takes that mapper's first mapped table, and runs a row
 * count on it filtered by ClubId.
 */
using GARLAVEX.Platform;
using GARLAVEX.Platform.DB;
using GARLAVEX.Entities;

namespace GARLAVEX.AppConnectors.RMS12
{
    /// <summary>
    /// Custom mapper for a Club entity to and from an RMS 12 database
    /// </summary>
    public class ClubMapper : DBEntityMapper, IClubQuery
    {
        #region constructors

        public ClubMapper()
            : base(typeof(Club))
        {
        }

        #endregion

        #region IClubQuery Members

        /// <summary>
        /// Returns 0 when the membership mapper's TablesToMap is null. Otherwise it returns the
        /// number of rows whose ClubId equals idClub; for example, idClub 5 gives the filter "
        /// WHERE ClubId=5".
        /// </summary>
        public int GetMembershipCount(int idClub)
        {
            int membersCount = 0;

            // there should only be one mapper for ClubMembership records
            DBEntityMapper dbMembershipMap = BusinessRegistry.Factory.CreateClubMembership().EntityMapper;
            if (dbMembershipMap.TablesToMap != null)
            {
                DBTable dbMembershipTable = dbMembershipMap.TablesToMap[0] as DBTable;
                string membershipTableName = dbMembershipTable.Name;
                string searchWhereClause = string.Format(" WHERE ClubId={0}", idClub);

                // The using block disposes the row-count query as soon as the count has been read.
                using (DBRowCountQuery cQuery = new DBRowCountQuery())
                {
                    membersCount = cQuery.GetRowCount(membershipTableName, searchWhereClause);
                }
            }

            return membersCount;
        }

        #endregion
    }
}
