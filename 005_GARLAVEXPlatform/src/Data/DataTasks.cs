using System;
using System.IO;
using System.Xml.Schema;

namespace GARLAVEX.Platform.Data 
{
	/// <summary>
	/// DataTasks provides assorted basic data functions.
	/// </summary>
	public class DataTasks
	{
        /// <summary>
        /// Define internal Enum for Deserialization return
        /// </summary>
        protected enum EntityReturnType {SingleEntity, MultipleEntities};
        
		/// <summary>
		/// Define internal Enum for Deserialization/Serialization
		/// </summary>
        protected enum SerializeType {Read, Write};

        /// <summary>
        ///  The Internal Stream Name
        /// </summary>
        protected const string  StreamName      = "{DataTasks.Stream}";
        /// <summary>
        ///  The Default Option to Format Written Files
        /// </summary>
        protected const bool    DefaultFormatting = true;

        /// <summary>
        /// Default constructor
        /// </summary>
        public DataTasks()
        {
        }

        /// <summary>
        /// Close and clear DTO and Stream
        /// </summary>
        /// <param name="dto">the data object</param>
        /// <param name="stream">the data stream</param>
        /// <param name="serializeType">the serialize type</param>
        private static void CloseDataSources(ref DTO dto, ref Stream stream, SerializeType serializeType)
        {
            // Both dto and stream are passed by ref, so the caller's own variables are set to null
            // here, and a second call on the same pair does nothing. That is why the public
            // readers and writers can call this again in their finally blocks without closing
            // twice.
            if (dto != null)
            {
                // The serialize type picks which end call pairs with the begin call made earlier.
                // Writers must pass Write and readers Read, or the DTO is closed on the wrong
                // side.
                if (serializeType == SerializeType.Write)
                    dto.EndSerialization();
                else
                    dto.EndDeserialization();
                dto = null;
            }
            if (stream != null)
            {
                // Close the Stream 
                stream.Close();
                stream = null;
            }
        }

        /// <summary>
        /// Reads a Business Object(s) from the the passed stream
        /// </summary>
        /// <param name="name">The name (used for internal logging)</param>
        /// <param name="stream">The Stream to read</param>
        /// <param name="dto">The dto to deserialize the payload</param>
        /// <param name="entityReturn">The Desired Return Type</param>
        /// <returns>The byte read</returns>
        protected static object ReadStreamEntities(string name, Stream stream, ref DTO dto, EntityReturnType entityReturn) 
        {
            // A null DTO returns null without touching the stream, so the caller still owns it and
            // must close it.
            if (dto == null)
            {
                Logger.LogError(Logger.Logs.Process, "DataTasks.ReadStreamEntities()", name, null, "DTO is NULL!");
                return null;
            }
            EntityCollection eCollection = null;
            BusinessObject bObj = null;
            try
            {
                // From here on the DTO owns the stream. The finally block below closes the stream
                // and clears the caller's dto reference whether deserialization succeeds or fails.
                dto.BeginDeserialization(stream);
                // DeserializeNextObject returns null at the end of the payload, and that ends the
                // loop. An empty payload gives a null object in single mode and a null collection
                // (not an empty one) in multiple mode.
                while ((bObj = (BusinessObject) dto.DeserializeNextObject()) != null)
                {
                    // In single mode the loop stops at the first object and bObj keeps it. Any
                    // further objects in the payload are left unread.
                    if (entityReturn == EntityReturnType.SingleEntity)
                        break;
                    // The collection is created lazily, so a caller can't tell an empty payload
                    // from a failed read: both return null.
                    if (eCollection == null)
                        eCollection = new EntityCollection();
                    eCollection.Add(bObj);
                }
            }
            catch(Exception exc)
	        {
                // On any exception, partial results are discarded so the caller sees null rather
                // than a half-read collection.
                eCollection = null;
                bObj        = null;
                Logger.LogError(Logger.Logs.Process, "DataTasks.ReadStreamEntities()", name, null, exc);
	        }
            finally
            {
                // Cleanup data sources
                CloseDataSources(ref dto, ref stream, SerializeType.Read);
            }
			// For a multiple read bObj is null here, because the loop exits when
			// DeserializeNextObject returns null. For a single read eCollection is never created.
			if (entityReturn == EntityReturnType.SingleEntity)
				return bObj;
			return (object) eCollection;
        }

        /// <summary>
        /// Reads a single Business Object from the the passed stream.
        /// </summary>
        /// <param name="stream">The Reading Stream</param>
        /// <param name="dto">The dto to deserialize the payload</param>
        /// <returns>The Business Object read or null if error</returns>
        public static BusinessObject ReadEntityFromStream(Stream stream, ref DTO dto)
        {
            BusinessObject bObj = null;
            try
            {
                // ReadStreamEntities already closes the stream and nulls dto, and it logs its own
                // errors. After the call, the finally below finds both null and does nothing.
                bObj = (BusinessObject) ReadStreamEntities(StreamName, stream, ref dto, EntityReturnType.SingleEntity);
            }
            catch(Exception exc)
	        {
                bObj = null;
                Logger.LogError(Logger.Logs.Process, "DataTasks.ReadEntityFromStream()", StreamName, null, exc);
	        } 
            finally
            {
                // Cleanup data sources
                CloseDataSources(ref dto, ref stream, SerializeType.Read);
            }
            return bObj;
        }
       
        /// <summary>
        /// Reads a single Business Object from the file.
        /// </summary>
        /// <param name="infile">The Read File</param>
        /// <param name="dto">The dto to deserialize the payload</param>
        /// <returns>The Business Object read or null if error</returns>
        public static BusinessObject ReadEntityFromFile(string infile, ref DTO dto)
        {
            BusinessObject bObj = null;
            Stream stream = null;
            try
            {
                // The file is opened read-only with FileShare.Read, so other readers may open it
                // at the same time but writers are blocked until the stream is closed.
                stream = new FileStream(infile, FileMode.Open, FileAccess.Read, FileShare.Read);
				// The file path is passed as the name so that log entries identify the file rather
				// than the generic stream name.
				bObj = (BusinessObject) ReadStreamEntities(infile, stream, ref dto, EntityReturnType.SingleEntity);
            }
            catch(Exception exc)
	        {
                bObj = null;
                Logger.LogError(Logger.Logs.Process, "DataTasks.ReadEntityFromFile()", infile, null, exc);
	        } 
            finally
            {
                // Cleanup data sources
                CloseDataSources(ref dto, ref stream, SerializeType.Read);
            }
            return bObj;
        }

        /// <summary>
        /// Reads a single EntityCollection from the the passed stream.
        /// </summary>
		/// <param name="stream">The Reading Stream</param>
        /// <param name="dto">The dto to deserialize the payload</param>
        /// <returns>The EntityCollection read or null if error</returns>
	    public static EntityCollection ReadEntitiesFromStream(Stream stream, ref DTO dto) 
		{
			// Unlike the other public readers, this one has no try block of its own. It relies on
			// ReadStreamEntities catching and logging every failure.
			return (EntityCollection) ReadStreamEntities(StreamName, stream, ref dto, EntityReturnType.MultipleEntities);
		}

        /// <summary>
        /// Reads a single EntityCollection from the file.
        /// </summary>
        /// <param name="infile">The Read File</param>
        /// <param name="dto">The dto to deserialize the payload</param>
        /// <returns>The EntityCollection read or null if error</returns>
        public static EntityCollection ReadEntitiesFromFile(string infile, ref DTO dto)
        {
            EntityCollection eCollection = null;
			Stream stream = null;
            try
            {
                // A missing or locked file throws here, before the DTO is used. The catch logs the
                // error, and the finally still ends the DTO's deserialization and clears dto.
                stream = new FileStream(infile, FileMode.Open, FileAccess.Read, FileShare.Read);
				eCollection = (EntityCollection) ReadStreamEntities(infile, stream, ref dto, EntityReturnType.MultipleEntities);
            }
            catch(Exception exc)
	        {
                eCollection = null;
                Logger.LogError(Logger.Logs.Process, "DataTasks.ReadEntitiesFromFile()", infile, null, exc);
	        } 
            finally
            {
                // Cleanup data sources
                CloseDataSources(ref dto, ref stream, SerializeType.Read);
            }
            return eCollection;
        }

        /// <summary>
        /// Writes the entity(ies) to the passed stream.
        /// </summary>
        /// <param name="name">The name (used for internal logging)</param>
        /// <param name="objData">The Business Object or EntityCollection to Write</param>
        /// <param name="stream">The Stream to write</param>
        /// <param name="dto">The dto to serialize the payload</param>
        /// <param name="formatDocument">formatDocument option regarding indenting XML output</param>
        /// <returns>Success or Failure</returns>
		protected static bool WriteStreamEntities(string name, object objData, Stream stream, ref DTO dto, bool formatDocument)
		{
            // A null DTO returns false and leaves the stream open for the caller to close.
            if (dto == null)
            {
                Logger.LogError(Logger.Logs.Data, "DataTasks.WriteStreamEntities()", name, null, "DTO is NULL!");
                return false;
            }
            
            bool retOK = false;
            try
            {
                // BeginSerialization is called before the null check on objData. A null payload
                // therefore still produces whatever document the DTO writes with nothing in it,
                // and the method returns true.
                dto.BeginSerialization(stream, formatDocument, null);
				if (objData != null)
				{
					// EntityCollection is checked first. Any other type falls through to the
					// BusinessObject cast, and an object of neither type writes nothing yet still
					// returns true.
					if (objData is EntityCollection)
					{
						EntityCollection eCollection = objData as EntityCollection;
		                if (eCollection != null)
			                dto.SerializeCollection(eCollection); 
					}
                    else
					{
						BusinessObject bObj = objData as BusinessObject;
						if (bObj != null) 
							dto.SerializeObject(bObj); 
					}
				}
                // This is reached only if every serialize call returned without throwing. Any
                // exception leaves the result false.
                retOK = true;
            }
            catch(Exception exc)
	        {
                Logger.LogError(Logger.Logs.Data, "DataTasks.WriteStreamEntities()", name, null, exc);
	        } 
            finally
            {
                // Cleanup data sources
                CloseDataSources(ref dto, ref stream, SerializeType.Write);
            }
			return retOK;
		}

        /// <summary>
        /// Writes the entity(ies) to a file
        /// </summary>
        /// <param name="objData">The Business Object or EntityCollection to Write</param>
        /// <param name="outfile">The written out read File</param>
        /// <param name="dto">The dto to serialize the payload</param>
        /// <param name="formatDocument">formatDocument option regarding indenting XML output</param>
        /// <returns>Success or Failure</returns>
		protected static bool WriteObjectsToFile(object objData, string outfile, ref DTO dto, bool formatDocument)
		{
            // This check runs before the file is opened, so a null DTO never creates or truncates
            // the output file.
            if (dto == null)
            {
                Logger.LogError(Logger.Logs.Data, "DataTasks.WriteObjectsToFile()", outfile, null, "DTO is NULL!");
                return false;
            }
            Stream stream = null;
            bool retOK = false;
            try
            {
                // FileMode.Create truncates any existing file. The file is truncated before
                // serialization starts, so a failed write leaves it empty or partly written.
                stream = new FileStream(outfile, FileMode.Create, FileAccess.Write);
                // WriteStreamEntities closes the stream and clears dto itself. The finally below
                // is then a no-op, except when the FileStream constructor throws.
                retOK = WriteStreamEntities(outfile, objData, stream, ref dto, formatDocument);
            }
            catch(Exception exc)
	        {
                Logger.LogError(Logger.Logs.Data, "DataTasks.WriteObjectsToFile()", outfile, objData, exc);
	        } 
            finally
            {
                // Cleanup data sources
                CloseDataSources(ref dto, ref stream, SerializeType.Write);
            }
			return retOK;
        }

        /// <summary>
        /// Writes a single Business Object to the passed stream.
        /// (formatting of the written document is performed by default)
        /// </summary>
        /// <param name="bObj">The Business Object to Write</param>
        /// <param name="stream">The Stream to write</param>
        /// <param name="dto">The dto to serialize the payload</param>
        /// <returns>Success or Failure</returns>
        public static bool WriteEntityToStream(BusinessObject bObj, Stream stream, ref DTO dto)
        {
            // DefaultFormatting is true, so output from these overloads is indented XML.
            return WriteEntityToStream(bObj, stream, ref dto, DefaultFormatting);
        }

        /// <summary>
        /// Writes a single Business Object to the passed stream.
        /// </summary>
        /// <param name="bObj">The Business Object to Write</param>
        /// <param name="stream">The Stream to write</param>
        /// <param name="dto">The dto to serialize the payload</param>
        /// <param name="formatDocument">formatDocument option regarding indenting XML output</param>
        /// <returns>Success or Failure</returns>
		public static bool WriteEntityToStream(BusinessObject bObj, Stream stream, ref DTO dto, bool formatDocument)
		{
            return WriteStreamEntities(StreamName, bObj, stream, ref dto, formatDocument);
        }

        /// <summary>
        /// Writes a single Business Object to the passed file.
        /// (formatting of the written document is performed by default)
        /// </summary>
        /// <param name="bObj">The Business Object to Write</param>
        /// <param name="outfile">The written out read File</param>
        /// <param name="dto">The dto to serialize the payload</param>
        /// <returns>Success or Failure</returns>
        public static bool WriteEntityToFile(BusinessObject bObj, string outfile, ref DTO dto)
        {
            return WriteEntityToFile(bObj, outfile, ref dto, DefaultFormatting);
        }

        /// <summary>
        /// Writes a single Business Object to the passed file.
        /// </summary>
        /// <param name="bObj">The Business Object to Write</param>
        /// <param name="outfile">The written out read File</param>
        /// <param name="dto">The dto to serialize the payload</param>
        /// <param name="formatDocument">formatDocument option regarding indenting XML output</param>
        /// <returns>Success or Failure</returns>
        public static bool WriteEntityToFile(BusinessObject bObj, string outfile, ref DTO dto, bool formatDocument)
        {
            return WriteObjectsToFile(bObj, outfile, ref dto, formatDocument);
        }
		
        /// <summary>
        /// Writes a single EntityCollection to the passed stream.
        /// (formatting of the written document is performed by default)
        /// </summary>
        /// <param name="collection">The EntityCollection to Write</param>
        /// <param name="stream">The Stream to write</param>
        /// <param name="dto">The dto to serialize the payload</param>
        /// <returns>Success or Failure</returns>
        public static bool WriteEntitiesToStream(EntityCollection collection, Stream stream, ref DTO dto)
        {
            return WriteEntitiesToStream(collection, stream, ref dto, DefaultFormatting);
        }
		
        /// <summary>
        /// Writes a single EntityCollection to the passed stream.
        /// </summary>
        /// <param name="collection">The EntityCollection to Write</param>
        /// <param name="stream">The Stream to write</param>
        /// <param name="dto">The dto to serialize the payload</param>
        /// <param name="formatDocument">formatDocument option regarding indenting XML output</param>
        /// <returns>Success or Failure</returns>
		public static bool WriteEntitiesToStream(EntityCollection collection, Stream stream, ref DTO dto, bool formatDocument)
		{
			return WriteStreamEntities(StreamName, collection, stream, ref dto, formatDocument);
		}
		
        /// <summary>
        /// Writes a single EntityCollection to the passed file.
        /// (formatting of the written document is performed by default)
        /// </summary>
        /// <param name="collection">The EntityCollection to Write</param>
        /// <param name="outfile">The written out read File</param>
        /// <param name="dto">The dto to serialize the payload</param>
        /// <returns>Success or Failure</returns>
		public static bool WriteEntitiesToFile(EntityCollection collection, string outfile, ref DTO dto)
		{
            return WriteEntitiesToFile(collection, outfile, ref dto, DefaultFormatting);
        }

        /// <summary>
        /// Writes a single EntityCollection to the passed file.
        /// </summary>
        /// <param name="collection">The EntityCollection to Write</param>
        /// <param name="outfile">The written out read File</param>
        /// <param name="dto">The dto to serialize the payload</param>
        /// <param name="formatDocument">formatDocument option regarding indenting XML output</param>
        /// <returns>Success or Failure</returns>
        public static bool WriteEntitiesToFile(EntityCollection collection, string outfile, ref DTO dto, bool formatDocument)
        {
            return WriteObjectsToFile(collection, outfile, ref dto, formatDocument);
        }
	}
}
