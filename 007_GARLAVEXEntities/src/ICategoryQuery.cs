/*
 * Declares queries that move products from an old department or category to new ones, identified
 * by business ids.
 */
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.Entities
{
    public interface ICategoryQuery
    {
        void ChangeProductDepartmentCategory (BusinessId oldDeptCategoryId, BusinessId newDepartmentId, BusinessId newDeptCategoryId);
        void ChangeProductDepartment (BusinessId oldDepartmentId, BusinessId oldDeptCategoryId, BusinessId newDepartmentId);
    }
}
