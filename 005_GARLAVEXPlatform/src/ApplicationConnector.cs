/*
 * Abstract base for an application's connection settings. Subclasses supply three library file
 * names and two mapper factories. The base builds the table, map and procedure libraries from
 * those names on first access and then caches them. It also holds an impersonation context, a
 * public connector name, an interactive-logon flag and a retry-connection flag.
 */
#region Using
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Activation;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Remoting.Messaging;
using System.Resources;
using System.Security.Principal;

using GARLAVEX.Platform.DB;
#endregion Using

namespace GARLAVEX.Platform
{
	public abstract class ApplicationConnector
	{
		// Instance variables
		DB.TableLibrary _tableLibrary = null;
		/// <summary>
		/// Each library field stays null until its property getter first runs, and then holds that
		/// one instance for the life of the connector.
		/// </summary>
		DB.MapLibrary _mapLibrary = null;
		DB.ProcLibrary _procLibrary = null;

		protected ImpersonationContext _impersonationContext = null;

		private bool _interactiveLogon = false;

		/// <summary>
		/// Starts true, so retrying is on unless a caller clears it.
		/// </summary>
		private bool _retryConnection = true;

		#region Implementation of Abstract Properties, Methods & Methods
		
		public string AppConnectorName = null;

		#endregion Implementation of Abstract Properties, Methods & Methods

		public ApplicationConnector()
		{

		}

		#region Methods (Impersonation)
		public virtual ImpersonationContext ImpersonationContext
		{
			get 
			{ 
				return _impersonationContext;
			}

			set
			{
				_impersonationContext = value;
			}
		}
		#endregion Methods (Impersonation)


		public DB.TableLibrary TableLibrary
		{
			get 
			{
				if (_tableLibrary == null)
				{
					// The subclass's file-name method is called only here, on first access; a
					// later change in what it returns does not rebuild the cached library.
					_tableLibrary = new DB.TableLibrary(this.GetTableLibaryFilename());
				}

				return _tableLibrary;
			}
		}

		public DB.MapLibrary MapLibrary
		{
			get 
			{
				if(_mapLibrary == null)
				{
					// Same pattern as TableLibrary: built once from GetEntityMapFilename, then
					// reused.
					_mapLibrary = new DB.MapLibrary(this.GetEntityMapFilename());
				}

				return _mapLibrary;
			}
		}

		public DB.ProcLibrary ProcLibrary
		{
			get 
			{
				if(_procLibrary == null)
				{
					_procLibrary = new DB.ProcLibrary(this.GetProcLibraryFilename());
				}

				return _procLibrary;
			}
		}

		public abstract DB.DBEntityMapper EntityMapperFactory(Type entityType);
		public abstract MapperComponent MapperComponent();

		/// <summary>
		/// Each of these three file-name methods feeds exactly one of the lazily built libraries
		/// above.
		/// </summary>
		public abstract string GetTableLibaryFilename();
		public abstract string GetEntityMapFilename();
		public abstract string GetProcLibraryFilename();

		public bool InteractiveLogon
		{
			get 
			{
				return _interactiveLogon;
			}
			set
			{
				_interactiveLogon = value;
			}
		}

		public bool RetryConnection 
		{
			get 
			{
				return _retryConnection;
			}
			set
			{
				_retryConnection = value;
			}
		}
	}
}
