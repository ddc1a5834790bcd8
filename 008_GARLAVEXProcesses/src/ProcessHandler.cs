/*
 * Holds two factory callbacks, one creating DTOs and one creating mappers, which are fixed at
 * construction and exposed read-only. The single-callback constructors chain to the two-argument
 * one and pass null for the other callback, so either property can return null and must be checked
 * before it is invoked.
 */
using System.Web.Services.Protocols;

using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;
using GARLAVEX.Platform.Data;
using GARLAVEX.Platform.DB;
using GARLAVEX.Platform.Framework;

using GARLAVEX.Entities;
using GARLAVEX.Processes.CentralWebService;

namespace GARLAVEX.Processes
{
	public class ProcessHandler
	{
        private CreateDTOCallback _createDTOCallback;
        private CreateMapperCallback _createMapperCallback;

        public CreateDTOCallback DTOCreator 
        {
            get { return _createDTOCallback; }
        }

        public CreateMapperCallback MapperCreator
        {
            get { return _createMapperCallback; }
        }

        public ProcessHandler(CreateDTOCallback createDTOCallback) : this(createDTOCallback, null) 
        {
        }

        public ProcessHandler(CreateMapperCallback createMapperCallback) : this(null, createMapperCallback)
        {
        }

		public ProcessHandler(CreateDTOCallback createDTOCallback, CreateMapperCallback createMapperCallback) 
		{
            _createDTOCallback = createDTOCallback;
            _createMapperCallback = createMapperCallback;
		}
	}
}
