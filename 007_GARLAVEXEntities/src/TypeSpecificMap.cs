/*
 * Abstract base for the account map subclasses, holding the account id and store account id they
 * share; both properties are virtual so a subclass can override them.
 */
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;
using GARLAVEX.Platform.Entities;

namespace GARLAVEX.Entities
{
		public abstract class TypeSpecificMap : Entity
		{
				private AccountMap.AcctId _posAcctId;
				private BusinessId _sbaAcctId;

				public TypeSpecificMap() : base()
				{
				}
				
				public virtual AccountMap.AcctId PosAcctId
				{
						get { return _posAcctId; }
						set { _posAcctId = value; }
				}		

				public virtual BusinessId SbaAcctId
				{
						get { return _sbaAcctId; }
						set { _sbaAcctId = value; }
				}		
		}
}
