using System;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.Entities
{
	/// <summary>
	/// Declares that a category depends on its parent category, so parents are handled before
	/// children.
	/// </summary>
	[DependsOnEntity(typeof(Category), "Parent")]
	public class Category : Entity
	{
		/// <summary>
		/// Zero means a top-level category, which maps to a Department; non-zero maps to a
		/// DepartmentCategory.
		/// </summary>
		private int parentId;
		private BusinessId departmentId;
		private BusinessId deptCategoryId;
		private Category parent;
		public EntityCollection Children;
		private BusinessString categoryCode;

		public Category()
			: base()
		{
			Children = new EntityCollection();
		}

		/// <summary>
		/// Static, so the mapper cast is shared by all categories once it succeeds.
		/// </summary>
		private static ICategoryQuery query;
		private BusinessString name;
		public override BusinessString Name
		{
			set
			{
				name = value;
			}
			get
			{
				return name;
			}
		}
        
		public ICategoryQuery Query
		{
			get
			{
				if (query == null)
					query = EntityMapper as ICategoryQuery;

				if (query == null)
				{
					string message = string.Format("Category Query type is not supported by the installed Application Connector");
					throw new Exception(message);
				}
				return query;
			}
		}
		/// <summary>
		/// Internal (DB) id for the parent category product is in (if in a sub category)
		/// </summary>
		public int ParentId
		{
			set { parentId = value; }
			get { return parentId; }
		}
		/// <summary>
		/// The id the the department field in the Department for this category 
		/// </summary>
		public BusinessId DepartmentId
		{
			set { departmentId = value; }
			get { return departmentId; }
		}
		/// <summary>
		/// The id of the DepartmentCategory for this category (if in a sub category)
		/// </summary>
		public BusinessId DeptCategoryId
		{
			set { deptCategoryId = value; }
			get { return deptCategoryId; }
		}

		/// <summary>
		/// Event to event id reference for parent Category used to update this items ids when doing entity sync 
		/// </summary>
		public int ParentGarlavexId
        {
            // Zero means no parent or a parent without a Garlavex id.
            get 
            {
                if (Parent != null && !BusinessId.NullId(Parent.GarlavexId)) 
                    return Parent.GarlavexId.Value; 
                else 
                    return 0; 
            }
            set
            {
                // Zero clears both the parent object and its id.
                if (value == 0)
                {
                    parent = null;
                    parentId = 0;
                }
                else if (Parent == null || BusinessId.NullId(Parent.GarlavexId) || Parent.GarlavexId.Value != value)
                {
                        Category cat = BusinessRegistry.Factory.CreateCategory();
                        if (cat.LoadByGarlavexId(new BusinessId(value)))
                        {
                            parent = cat;
                            parentId = cat.Id.Value;
                        }
                }
            }
        }

		/// <summary>
		/// In parent/child category usage return the parent category of the current category
		/// </summary>
		public Category Parent
		{
			// A parent with a null id leaves the old parentId in place.
			set
			{
				parent = value;
				if (parent == null)
					this.parentId = 0;
				else if (!BusinessId.NullId(parent.Id))
					this.parentId = parent.Id.Value;
			}

			get
			{
				// Lazily loads the parent from parentId; a failed load yields null and is retried
				// on the next read.
				if (parent == null && parentId != 0)
				{
					parent = BusinessRegistry.Factory.CreateCategory();
					if (!parent.Load(new BusinessId(parentId)))
						parent = null;
				}

				return parent;
			}
		}
		/// <summary>
		/// The category <see cref="Code"/> field differs from <see cref="Name"/> in that its code is most frequently the short name of a category such short name 
		/// is used in the reports automated location management system for site planning (RFID) reference.
		/// </summary>
		public BusinessString Code
		{
			set { categoryCode = value; }
			get { return categoryCode; }
		}
		/// <summary>
		/// Performs an entity sync of-of the target (entityTo) system.
		/// The purpose is to ensure both systems' category trees are accurate. 
		/// In sync we have to make sure the correct sub/parent categories are taken into account.
		/// This method overrides the base method with those instructions
		/// </summary>
		/// <param name="entityTo"></param>
		public override void DataSyncCopyTo(Entity entityTo)
		{
			// Base copy first; the department fields are then rebuilt because the target's tree
			// position may differ.
			base.DataSyncCopyTo(entityTo);
			Category toCat = entityTo as Category;
			if (toCat != null)
			{
				// Same parent on both sides, so the department links carry over unchanged.
				if (toCat.ParentGarlavexId == this.ParentGarlavexId)
				{
					toCat.ParentId = this.ParentId;
					toCat.DepartmentId = this.DepartmentId;
					toCat.DeptCategoryId = this.DeptCategoryId;
				}
				else if (toCat.ParentGarlavexId == 0) // It has lost its parent
				{
					// Create a new DEPT
					bool needsDeletion = false;
					Department d = BusinessRegistry.Factory.CreateDepartment();
					DepartmentCategory dc = BusinessRegistry.Factory.CreateDepartmentCategory();
					if (dc.Load(this.DeptCategoryId))
					{
						needsDeletion = true;
						d.Code = dc.Code;
					}
					else
					{
						d.Code = this.Name;
					}
					d.Name = this.Name;
					d.Save();
					toCat.DepartmentId = d.Id;
					toCat.DeptCategoryId = new BusinessId(0);

					// Products must move before the department category is deleted, or they would
					// point at a deleted row.
					this.Query.ChangeProductDepartmentCategory(this.DeptCategoryId, d.Id, new BusinessId(0));

					if (needsDeletion)
						dc.Delete(false);
				}
				else if (DeptCategoryId == 0 && toCat.Parent != null)
				{
					bool needsDeletion = false;
					DepartmentCategory dc = BusinessRegistry.Factory.CreateDepartmentCategory();
					Department d = BusinessRegistry.Factory.CreateDepartment();
					if (d.Load(this.DepartmentId))
					{
						needsDeletion = true;
						dc.Code = d.Code;
					}
					else
					{
						dc.Code = this.Name;
					}
					dc.Name = this.Name;
					dc.DepartmentId = toCat.Parent.DepartmentId;
					dc.Save();

					toCat.DepartmentId = new BusinessId(0);
					toCat.DeptCategoryId = dc.Id;
					// Products move before the old department is deleted, for the same reason.
					this.Query.ChangeProductDepartmentCategory(this.DepartmentId, dc.DepartmentId, dc.Id);

					if (needsDeletion)
						d.Delete(false);
				}
				else
				{
					// Moved between parents: the existing department category is moved under the
					// new parent's department.
					if (toCat.Parent != null)
					{
						Category parentCategory = BusinessRegistry.Factory.CreateCategory();
						DepartmentCategory dc = BusinessRegistry.Factory.CreateDepartmentCategory();
						if (parentCategory.LoadByGarlavexId(new BusinessId(toCat.ParentGarlavexId)))
						{
							if (dc.Load(this.DeptCategoryId))
							{
								toCat.ParentId = parentCategory.Id.Value;
								if (this.Parent != null && Parent.DepartmentId != 0)
									this.Query.ChangeProductDepartment(this.Parent.DepartmentId, this.DeptCategoryId, parentCategory.DepartmentId);

								dc.DepartmentId = parentCategory.DepartmentId;
								dc.Save(false);
							}
							else
							{
								toCat.ParentId = this.ParentId;
							}
						}
						else
						{
							toCat.ParentId = this.ParentId;
						}

						toCat.DepartmentId = null;
						toCat.DeptCategoryId = this.DeptCategoryId;
					}
					else
					{
						// The target has a different parent id but no loadable parent; values are
						// copied as they are and a warning is logged.
						Logger.LogWarning(Logger.Logs.SYSTEM, "Category - Unrecognized category change. Something is wrong with ID's. GarlavexId={0}, ParentGarlavexId={1}, Name={2}",
							toCat.GarlavexId.ToString(), toCat.ParentGarlavexId.ToString(), (string)this.Name);
						toCat.ParentId = this.ParentId;
						toCat.DepartmentId = this.DepartmentId;
						toCat.DeptCategoryId = this.DeptCategoryId;
					}
				}
			}
		}
		public override void Save(bool isEntitySync)
		{
			// A new category with no department link gets one created before saving: a department
			// category under the parent, or a department when top level.
			if (DepartmentId == null || DepartmentId == 0)
			{
				if (DeptCategoryId == null || DeptCategoryId == 0)
				{
					if (Parent != null) //We have a parent category, so create DepartmentCategory
					{
						DepartmentCategory dc = BusinessRegistry.Factory.CreateDepartmentCategory();
						dc.Name = this.Name;
						dc.Code = this.Code;
						dc.DepartmentId = Parent.DepartmentId;
						// Saved before the base save so the new id can be stored on this category.
						dc.Save(false);
						this.DeptCategoryId = dc.Id;
					}
					else
					{
						Department d = BusinessRegistry.Factory.CreateDepartment();
						d.Name = this.Name;
						d.Code = this.Code;
						d.Save(false);
						DepartmentId = d.Id;
					}
				}
			}

			base.Save(isEntitySync);
		}

		public override bool Load(BusinessId id)
		{
			if (base.Load(id))
			{
				// After any load, code and name are refreshed from the linked department or
				// department category.
				LoadDetails();
				return true;
			}

			return false;
		}
		public override bool LoadByGarlavexId(BusinessId id)
		{
			if (base.LoadByGarlavexId(id))
			{
				LoadDetails();
				return true;
			}

			return false;
		}
		public override bool LoadByGlobalId(BusinessString globalId)
		{
			if (base.LoadByGlobalId(globalId))
			{
				LoadDetails();
				return true;
			}

			return false;
		}

		private void LoadDetails()
		{
			// Top level reads from the Department, otherwise from the DepartmentCategory; load
			// failures are not checked.
			if (parentId == 0)
			{
				Department d = (Department)BusinessRegistry.Factory.CreateEntity("Department");
				d.Load(departmentId);
				this.categoryCode = d.Code;
				this.Name = d.Name;
			}
			else
			{
				DepartmentCategory dc = (DepartmentCategory)BusinessRegistry.Factory.CreateEntity("DepartmentCategory");
				dc.Load(deptCategoryId);
				this.categoryCode = dc.Code;
				this.Name = dc.Name;
			}
		}
	}
}
