/*
 * Finds the TenderAccountMap for a pair of POS account and tender. The search criteria filter on
 * the PosAcctId field through the base criteria and append a tam.TenderID condition. GetAccountMap
 * returns the first match, or null when none matches.
 */
using System.Collections;

using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;
using GARLAVEX.Platform.DB;
using GARLAVEX.Entities;

namespace GARLAVEX.AppConnectors.RMS12 {
    public class TenderAccountMapMapper : DBEntityMapper, ITenderAccountMapQuery {

        public TenderAccountMapMapper()
            : base(typeof(TenderAccountMap)) {
        }

        /// <summary>
        /// When several maps match, the first one returned by Search is used.
        /// </summary>
        public TenderAccountMap GetAccountMap(BusinessId posAcctId, BusinessId tenderId) {
            Entity retEntity = null;

            TenderAccountSearchCriteria searchCrit = new TenderAccountSearchCriteria(this,posAcctId,tenderId);
			
            ArrayList entities = Search(searchCrit);
            if ((entities.Count > 0))
                retEntity = (Entity) entities[0];

            return (TenderAccountMap) retEntity;
        }

        #region Nested TenderAccountSearchCriteria class

        protected class TenderAccountSearchCriteria : DBEntityMapCriteria {
            private BusinessId _posAcctId;
            private BusinessId _tenderId;
			
			public BusinessId PosAcctId {
				get {
					return _posAcctId;
				}
				set {
					_posAcctId = value;
				}
			}

            public BusinessId TenderId {
                get {
                    return _tenderId;
                }
                set {
                    _tenderId = value;
                }
            }

            public override void AppendTableNames(ref string query) {
                base.AppendTableNames(ref query);
            }

            /// <summary>
            /// A null tender id is written as 0; for example, id 4 appends AND (tam.TenderID=4).
            /// </summary>
            public override void AppendSearchClause(ref string query) {
                if (query != null) {
                    query += " AND (tam.TenderID=" +
                        ((_tenderId != null) ? _tenderId.Value : 0) + ")";
                }
            }

            public TenderAccountSearchCriteria(DBEntityMapper dbem, BusinessId posAcctId) 
                : base(dbem, "PosAcctId", posAcctId.Value) {
            }

			/// <summary>
			/// posAcctId.Value is read in the base call, so a null posAcctId throws
			/// NullReferenceException; the tender id is stored for AppendSearchClause.
			/// </summary>
			public TenderAccountSearchCriteria(DBEntityMapper dbem, BusinessId posAcctId, BusinessId tenderId) 
                : base(dbem, "PosAcctId", posAcctId.Value) {
				_tenderId = tenderId;
			}
        }

        #endregion
    }
}
