using System;
using System.IO;
using System.Collections;


namespace GARLAVEX.Platform.DB
{
	/// <summary>
	/// TableLibrary 은 Common , Client 테이블 정보들을 관리하며, 테이블의 생성, 수정에 이용된다.
	/// </summary>
	public class TableLibrary
	{
		/// <summary>
		/// Table List
		/// </summary>
		public ArrayList Tables 
		{
			get { return _dbTables; }
		}

		/// <summary>
		/// Common DB Version
		/// </summary>
		public string CommonDBVersion 
		{
			get { return _commonDBVersion;  }
		}

		/// <summary>
		/// Client DB Version
		/// </summary>
        public string ClientDBVersion
        {
            get { return _clientDBVersion; }
        }

		/// <summary>
		/// ctor.
		/// </summary>
		/// <param name="definitionFile">정의된 테이블 XML 파일</param>
		public TableLibrary(string definitionFile) : this(definitionFile, false)
		{
		}

		/// <summary>
		/// ctor.
		/// </summary>
		/// <param name="fResetConfigurations">xml파일에 대한 강제 재로딩이 필요하면.. Refresh!!</param>
		/// <param name="definitionFile">정의된 테이블 XML 파일</param>
		public TableLibrary(string definitionFile, bool fResetConfigurations)
		{
			// All state here is static and shared by every instance. A later instance built
			// without a reset keeps the tables already loaded, even if it names another file.
			_definitionFile = definitionFile;
			InitTableLibrary(fResetConfigurations);
		}

		/// <summary>
		/// xml을 다시 읽어 들인다.
		/// </summary>
        public static void ReadTableConfigurations()
		{
			// Cleared first so the re-read starts from an empty list instead of adding to tables
			// already loaded. BuildTables takes it by ref and may replace it.
			_dbTables = null;
			string commonFile = GlobalRegistry.MachineConfig.CommonConfigPath + _definitionFile;
			TableConfiguration tableConfig = TableConfiguration.ReadTableConfiguration(commonFile);
			if (tableConfig != null)
			{
				_commonDBVersion = tableConfig.DBVersion;
			}
			// This runs even when tableConfig is null. The common file is always applied first, so
			// the client file read after it can build on the same list.
			DBTable.BuildTables(ref _dbTables, tableConfig);

			string clientFile = GlobalRegistry.MachineConfig.ClientConfigPath + _definitionFile;
			// The client file is optional. Without it, only the common tables are loaded and
			// ClientDBVersion keeps its current value.
			if (File.Exists(clientFile))
			{
				tableConfig = TableConfiguration.ReadTableConfiguration(clientFile);
				if (tableConfig != null)
				{
					_clientDBVersion = tableConfig.DBVersion;
					// The true flag marks this as the client pass over the common tables. It runs
					// only when the client file was read.
					DBTable.BuildTables(ref _dbTables, tableConfig, true);
				}
			}
        }

		/// <summary>
		/// Table Definition XML을 로딩하여 Table 정보를 생성한다.
		/// </summary>
		protected static void OpenTableConfigurations()
		{
			// Loads only on first use. Later calls reuse the list until a reset forces a re-read.
			if (_dbTables==null)
			{
				ReadTableConfigurations();
			}
		}

		/// <summary>
		/// 정의된 테이블 정보를 초기화
		/// </summary>
		/// <param name="fResetConfigurations">xml파일에 대한 강제 재로딩이 필요하면.. Refresh!!</param>
		public static void InitTableLibrary(bool fResetConfigurations)
		{
			if (fResetConfigurations)
			{
				ReadTableConfigurations();
			}
			else
			{
				OpenTableConfigurations();
			}
		}

		/// <summary>
		/// Table Library에서 table 정보 가져옴.
		/// </summary>
		/// <param name="tableName">table 이름</param>
		/// <returns>table 정보</returns>
		public DBTable GetTable(string tableName)
		{
			return TableBuilder.FindTable(_dbTables,tableName);
		}
        
		#region database 생성/삭제/수정에 이용되는 function
		/// <summary>
		/// Table을 모두 생성한다.
		/// </summary>
		/// <returns>True/False</returns>
		public bool CreateTables()
		{
			return TableBuilder.CreateTables(_dbTables);
		}
		
		/// <summary>
		/// Table을 모두 삭제한다.
		/// </summary>
		/// <returns>True/False</returns>
		public bool DropTables()
		{
			return TableBuilder.DropTables(_dbTables);
		}

		/// <summary>
		/// Table을 모두 수정한다.
		/// </summary>
		/// <returns>True/False</returns>
		public bool UpdateTables()
		{
			return TableBuilder.UpdateTables(_dbTables);
		}
        
		/// <summary>
		/// Table 정의된 테이블을 생성하는 SQL query를 확인하게 해준다.
		/// </summary>
		/// <returns>생성할 SQL Query</returns>
		public string ViewTableCreateQueries()
		{
			return TableBuilder.ViewTableCreateQueries(_dbTables);
		}
	
		/// <summary>
		/// Table 정의된 테이블을 삭제하는 SQL query를 확인하게 해준다.
		/// </summary>
		/// <returns>삭제할 SQL Queey</returns>
		public string ViewTableDropQueries()
		{
			return TableBuilder.ViewTableDropQueries(_dbTables);
		}
	
		/// <summary>
		/// Table 에 정의된 column List를 Viewing하게 해준다.
		/// </summary>
		/// <returns>Table Struture를 확인한 결과</returns>
		public string ViewTableStructures()
		{
			return TableBuilder.ViewTableStructures(_dbTables);
		}

		/// <summary>
		/// Table에 새로운 column을 추가한다.
		/// </summary>
		/// <param name="tableName">table 이름</param>
		/// <param name="dbField">추가할 column</param>
		/// <returns>True/False</returns>
		public bool AddTableColumn(string tableName, DBField dbField)
		{
			return TableBuilder.AddTableColumn(_dbTables, tableName, dbField);
		}

		/// <summary>
		/// Table에 column을 삭제한다.
		/// </summary>
		/// <param name="tableName">table 이름</param>
		/// <param name="columnName">삭제할 column 이름</param>
		public bool DeleteTableColumn(string tableName, string columnName)
		{
			return TableBuilder.DeleteTableColumn(_dbTables, tableName, columnName);
		}

		#endregion
		
		private static ArrayList _dbTables = null;
		private static string _definitionFile = null;
        /// <summary>
        /// Reported as "0" until a definition file supplies a version.
        /// </summary>
        private static string _commonDBVersion = "0";
        private static string _clientDBVersion = "0";
	}
}
