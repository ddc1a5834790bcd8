/*
 * Maps Category entities through the base DBEntityMapper and adds two bulk updates that move RMS
 * item rows to new department and category ids. Each update builds one UPDATE statement from the
 * ids' ToString text, runs it on a new DBQuery, and then closes that query.
 */
using GARLAVEX.Platform;
using GARLAVEX.Platform.DB;
using GARLAVEX.Entities;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.AppConnectors.RMS12
{
    /// <summary>
    /// Custom mapper for a Category entity to and from an RMS 12 database
    /// </summary>
    public class CategoryMapper : DBEntityMapper, ICategoryQuery
    {
        #region constructors

        public CategoryMapper()
            : base(typeof(Category))
        {
        }

        #endregion

        #region ICategoryQuery Members

        /// <summary>
        /// Every item in the old category moves to the new department and category in one
        /// statement, whatever department it had before. For example, old category 7, new
        /// department 3 and new category 9 give "UPDATE item set DepartmentId=3, CategoryId=9 where
        /// CategoryId=7".
        /// </summary>
        public void ChangeProductDepartmentCategory(BusinessId oldDeptCategoryId, BusinessId newDepartmentId, BusinessId newDeptCategoryId)
        {
            string updateString;
            DBQuery dbQuery = new DBQuery();
            
            updateString = string.Format("UPDATE item set DepartmentId={0}, CategoryId={1} where CategoryId={2}",
                    newDepartmentId.ToString(), newDeptCategoryId.ToString(), oldDeptCategoryId.ToString());
            dbQuery.ExecuteSqlCommand(updateString);
            dbQuery.Close();
        }

        /// <summary>
        /// Only items that match both the old department and the old category change. Only their
        /// DepartmentId is rewritten; CategoryId keeps its old value.
        /// </summary>
        public void ChangeProductDepartment(BusinessId oldDepartmentId, BusinessId oldDeptCategoryId, BusinessId newDepartmentId)
        {
            string updateString;
            DBQuery dbQuery = new DBQuery();

            updateString = string.Format("UPDATE item set DepartmentId={0} where DepartmentId={1} AND CategoryId={2}",
                    newDepartmentId.ToString(), oldDepartmentId.ToString(), oldDeptCategoryId.ToString());
            dbQuery.ExecuteSqlCommand(updateString);
            dbQuery.Close();
        }
        #endregion
    }
}
