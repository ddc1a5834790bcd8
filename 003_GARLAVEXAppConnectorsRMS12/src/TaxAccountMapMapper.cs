/*
 * Finds the TaxAccountMap for a pair of POS account and tax. The search criteria filter on the
 * PosAcctId field through the base criteria and append a tam.TaxID condition. GetAccountMap
 * returns the first match, or null when none matches.
 */
using System.Collections;

using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;
using GARLAVEX.Platform.DB;
using GARLAVEX.Entities;

namespace GARLAVEX.AppConnectors.RMS12 {
    public class TaxAccountMapMapper : DBEntityMapper, ITaxAccountMapQuery {

        public TaxAccountMapMapper()
            : base(typeof(TaxAccountMap)) {
        }

        /// <summary>
        /// When several maps match, the first one returned by Search is used.
        /// </summary>
        public TaxAccountMap GetAccountMap(BusinessId posAcctId, BusinessId taxId) {
            Entity retEntity = null;

            TaxAccountSearchCriteria searchCrit = new TaxAccountSearchCriteria(this,posAcctId,taxId);
			
            ArrayList entities = Search(searchCrit);
            if ((entities.Count > 0))
                retEntity = (Entity) entities[0];

            return (TaxAccountMap) retEntity;
        }

        #region Nested TaxAccountSearchCriteria class

        protected class TaxAccountSearchCriteria : DBEntityMapCriteria {
            private BusinessId _posAcctId;
            private BusinessId _taxId;
			
			public BusinessId PosAcctId {
				get {
					return _posAcctId;
				}
				set {
					_posAcctId = value;
				}
			}

            public BusinessId TaxId {
                get {
                    return _taxId;
                }
                set {
                    _taxId = value;
                }
            }

            public override void AppendTableNames(ref string query) {
                base.AppendTableNames(ref query);
            }

            /// <summary>
            /// A null tax id is written as 0; for example, id 5 appends AND (tam.TaxID=5).
            /// </summary>
            public override void AppendSearchClause(ref string query) {
                if (query != null) {
                    query += " AND (tam.TaxID=" +
                        ((_taxId != null) ? _taxId.Value : 0) + ")";
                }
            }

            public TaxAccountSearchCriteria(DBEntityMapper dbem, BusinessId posAcctId) 
                : base(dbem, "PosAcctId", posAcctId.Value) {
            }

			/// <summary>
			/// posAcctId.Value is read in the base call, so a null posAcctId throws
			/// NullReferenceException; the tax id is stored for AppendSearchClause.
			/// </summary>
			public TaxAccountSearchCriteria(DBEntityMapper dbem, BusinessId posAcctId, BusinessId taxId) 
                : base(dbem, "PosAcctId", posAcctId.Value) {
				_taxId = taxId;
			}
        }

        #endregion
    }
}
