/*
 * Writes component results back into an entity's field storage. GetFieldParameter passes a field's
 * stored value into a component. SaveReturnValue and SaveParameterValue resolve a field name
 * through the mapper's property map and overwrite that field's FieldStorage. IsLoad returning
 * false marks this handler as the saving direction.
 */
using System;
using System.Windows.Forms;
using System.Web;
using System.Data.SqlClient;

using GARLAVEX.Platform;
using GARLAVEX.Platform.DB;

namespace GARLAVEX.Platform
{
	public class ComponentSaveHandler : ComponentHandler
	{
		public override bool IsLoad()
		{
			return false;
		}

		public override object GetFieldParameter(DBField dbField)
		{
			object o = null;

			// A null field yields a null parameter rather than an exception.
			if (dbField != null)
			{
				o = dbField.FieldStorage;
			}

			return o;
		}

		public override void SaveReturnValue(object objReturn)
		{
			if (_cpm != null && _cpm.Field != null &&
					_cpm.Field.Length > 0 && _mapper != null)
			{
				string fieldName = _cpm.Field;

				DBPropertyMap prop = _mapper.FindPropertyMap(fieldName);
				// A missing property map only logs a warning; nothing is stored and no exception
				// is raised.
				if (prop == null)
				{
					string msg=String.Format("Component Map Field not found in Property Map for Field {0} and Entity {1}!",FieldName,EntityName);
					Logger.LogWarning(Logger.Logs.Component, "ComponentFactory.ExecuteFieldComponent()", "{NoPropertyMap}", null,msg);
				}

				if (prop != null && prop.Field != null)
				{
					// Enum values are stored as integers, so an enum member with value 2 is stored
					// as 2.
					if (objReturn != null && objReturn.GetType().BaseType == typeof(Enum))
					{
						objReturn = (int) objReturn;
					}

					prop.Field.FieldStorage = objReturn;
				}
			}
		}

		public override bool IsParameterSavable(ComponentParameter parm)
		{
			bool rc = false;

			if (parm != null)
			{
				// Only field-bound parameters with a non-empty field name can be written back.
				rc = parm.IsFieldParameter() && parm.Field != null && parm.Field.Length > 0;
			}

			return rc;
		}

		public override void SaveParameterValue(ComponentParameter parm, object objValue)
		{
			if (parm != null && parm.Field != null && parm.Field.Length > 0 && _mapper != null)
			{
				string fieldName = parm.Field;

				DBPropertyMap prop = _mapper.FindPropertyMap(fieldName);
				// Unlike SaveReturnValue, an unmapped field is skipped here without any warning.
				if (prop != null && prop.Field != null)
				{
					if (objValue != null && objValue.GetType().BaseType == typeof(Enum))
					{
						objValue = (int)objValue;
					}

					prop.Field.FieldStorage = objValue;
				}
			}
		}

		public ComponentSaveHandler(ComponentFactory cf,
							ComponentPropertyMap cpm,
							Entity entity,
							DBEntityMapper mapper) :
					base(cf, cpm, entity, mapper)
		{
		}
	}
}
