using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel;

namespace GARLAVEX.Platform.Serialization
{
	public class Serialize
	{
		/// <summary>
		/// Invoked by CreateXMLStream only after serialization succeeds, while the stream is still
		/// open.
		/// </summary>
		public delegate void StreamCallback(Stream stream);

		// Copyright statement for files written by GARLAVEX Platform
		public const string Namespace = "http://www.data.example/2005/1/Data";
		/// <summary>
		/// Written as an XML comment at the head of every stream CreateXMLStream produces, before
		/// the root element.
		/// </summary>
		public const string Copyright = "Copyright (c) 2005-2006 GARLAVEX Solutions, Inc.  All Rights Reserved.";

		/// <summary>
		/// Returns the deserialized object when fRead is true and null when writing. fTransfer
		/// carries the result of ReadFile or CreateFile, and a missing file on read leaves it false
		/// rather than throwing.
		/// </summary>
		public static object SerializeObjects(out bool fTransfer, string strDir, string strFile, bool fRead, object p_rgObjects, Type p_type, string p_strRoot)
		{
			fTransfer = false;
			string strFullPath = strDir;
			// A backslash is added only when a directory is given: "C:\data" and "a.xml" give
			// "C:\data\a.xml", while an empty directory leaves just "a.xml".
			if (strFullPath.Length > 0)
				strFullPath += @"\";
			strFullPath += strFile;

			// Only reached when both parts are empty; a file name alone is accepted and resolved
			// against the working directory.
			if (strFullPath.Length == 0)
			{
				string strMsg = "Serialize.SerializeObjects() - Directory and File are Empty!";
				throw new Exception(strMsg);
			}

			object rgObjects = null;
			if (fRead)
				fTransfer = ReadFile(strFullPath, out rgObjects, p_type, p_strRoot);
			else
				fTransfer = CreateFile(strFullPath, p_rgObjects, p_type, p_strRoot);

			return rgObjects;
		}

		/// <summary>
		/// Builds a serializer for p_type whose root element is named p_strRoot in the Namespace
		/// constant. The override set and extra type list are empty, so the type's own XML
		/// attributes govern everything else.
		/// </summary>
		protected static XmlSerializer CreateXmlSerializer(Type p_type, string p_strRoot)
		{
			XmlSerializer serializer = null;
			try
			{
				XmlAttributes attributes = new XmlAttributes();
				XmlAttributeOverrides overrides = new XmlAttributeOverrides();
				System.Type[] extraClasses = new Type[0];
				XmlRootAttribute xmlRootAttribute = new XmlRootAttribute(p_strRoot);
				serializer = new XmlSerializer(p_type, overrides, extraClasses, xmlRootAttribute, Namespace);
			}
			catch (Exception ex)
			{
				string strMsg = string.Format("Serialize.CreateXmlSerializer() - Creating Serializer of Type {0} caused Exception {1}",
					p_type.ToString(), ex.ToString());
				throw new Exception(strMsg);
			}
			if (serializer == null)
			{
				string strMsg = string.Format("Serialize.CreateXmlSerializer() - Creating Serializer of Type {0} Failed!",
					p_type.ToString());
				throw new Exception(strMsg);
			}
			return serializer;
		}

		public static bool CreateFile(string p_strPath, object p_rgObjects, Type p_type, string p_strRoot)
		{
			bool fTransfer = false;
			FileStream stream = null;
			try
			{
				// FileMode.Create truncates an existing file or makes a new one, so any earlier
				// file at this path is replaced before serialization starts.
				stream = new FileStream(p_strPath, FileMode.Create, FileAccess.ReadWrite);
				fTransfer = CreateXMLStream(stream, p_rgObjects, p_type, p_strRoot);
			}
			catch (Exception ex)
			{
				string strMsg = string.Format("Serialize.CreateFile() - File {0} of Type {1} caused Exception {2}", p_strPath, p_type.ToString(), ex.ToString());
				throw new Exception(strMsg);
			}
			finally
			{
				// Runs on success and on failure, after CreateXMLStream has finished with the
				// stream.
				if (stream != null)
				{
					stream.Close();
					stream = null;
				}
			}
			return fTransfer;
		}

		public static bool CreateXMLStream(Stream stream, object p_rgObjects, Type p_type, string p_strRoot)
		{
			return CreateXMLStream(stream, p_rgObjects, p_type, p_strRoot, null);
		}

		public static bool CreateXMLStream(Stream stream, object p_rgObjects, Type p_type, string p_strRoot, StreamCallback streamCallback)
		{
			bool fTransfer = false;
			try
			{

				// Thrown inside the outer try, so the outer catch rewraps it and the message also
				// names the type.
				if (stream == null)
				{
					string strMsg = "Stream is NULL!";
					throw new Exception(strMsg);
				}

				XmlSerializer serializer = CreateXmlSerializer(p_type, p_strRoot);

				UTF8Encoding encoding = new UTF8Encoding();
				// Indented output using the depth-based indentation below. UTF8Encoding built with
				// no arguments writes no byte order mark.
				XmlIndentTextWriter writer = new XmlIndentTextWriter(stream, encoding);
				try
				{
					writer.WriteComment(Copyright);
					serializer.Serialize(writer, p_rgObjects);
					// Set before the callback, but an exception from the callback still goes to
					// the catch and ends in a throw, so the method returns true only when both
					// steps succeed.
					fTransfer = true;
					
					// Callback allows stream to be opened and used after object was serialized and written to the stream.
					// The stream will remain open during the callback -- and the stream will be managed by the caller.
					if (streamCallback != null)
						streamCallback(stream);
				}
				catch (Exception e)
				{
					// Wrapped here and again by the outer catch, whose message embeds the full
					// text of this chain.
					string strMsg = "Caught Inner Exception!";
					throw new Exception(strMsg, e);
				}
				finally
				{
					if (writer != null)
					{
						// Runs after the callback returns, so the callback sees the stream before
						// the writer is closed.
						writer.Close();
						writer = null;
					}
				}
			}
			catch (Exception ex)
			{
				string strMsg = string.Format("Serialize.CreateXMLStream() - Type {0} caused Exception {1}", p_type.ToString(), ex.ToString());
				throw new Exception(strMsg);
			}
			return fTransfer;
		}

        
        /// <summary>
        /// Reads a file and deserializes its contents.
        /// </summary>
        /// <param name="p_strPath">Path to the file.</param>
        /// <param name="p_rgObjects">Object Container.</param>
        /// <param name="p_type">The type of Serializer to Use.</param>
        /// <param name="p_strRoot">Name of Root Element.</param>
		public static bool ReadFile(string p_strPath, out object p_rgObjects, Type p_type, string p_strRoot)
		{
			bool fTransfer = false;
			p_rgObjects = null;
			// A missing file is the one case that returns false without throwing; every other
			// failure ends in an exception.
			if (!File.Exists(p_strPath))
				return fTransfer;

			try
			{
				XmlSerializer serializer = CreateXmlSerializer(p_type, p_strRoot);
				FileStream fodStream = new FileStream(p_strPath, FileMode.Open, FileAccess.Read, FileShare.Read);
				XmlTextReader reader = new XmlTextReader(fodStream);
				// With a null resolver, external DTDs and entities referenced by the file are not
				// fetched.
				reader.XmlResolver = null;
				try
				{
					// CanDeserialize checks that the root element matches p_strRoot in the
					// Namespace constant. A mismatch leaves fTransfer false and leads to the throw
					// below.
					if (serializer.CanDeserialize(reader))
					{
						p_rgObjects = serializer.Deserialize(reader);
						fTransfer = true;
					}
				}
				catch (Exception e)
				{
					string strMsg = "Serialize.ReadFile() - Caught Inner Exception!";
					throw new Exception(strMsg, e);
				}
				finally
				{
					// The reader is closed first, then the stream it reads from.
					if (reader != null)
					{
						reader.Close();
						reader = null;
					}
					if (fodStream != null)
					{
						fodStream.Close();
						fodStream = null;
					}
				}
			}
			catch (Exception ex)
			{
				string strMsg = string.Format("Serialize.ReadFile() - File {0} of Type {1} caused Exception {2}!",
					p_strPath, p_type.ToString(), ex.ToString());
				throw new Exception(strMsg);
			}

			if (!fTransfer)
			{
				string strMsg = string.Format("Serialize.ReadFile() - File {0} of Type {1} Failed Deserialize!",
					p_strPath, p_type.ToString());
				throw new Exception(strMsg);
			}

			return fTransfer;
		}
	}

    /// <summary>
    /// Sets the Indentation width to the current element depth before each start tag and restores
    /// it after each end tag. For example, the root's start tag uses 1 and its child's uses 2, and
    /// balanced calls bring the counter back to 0.
    /// </summary>
    public class XmlIndentTextWriter : XmlTextWriter
    {
        private int iIndent = 0;

        public XmlIndentTextWriter(Stream w, Encoding encoding)
            : base(w, encoding)
        {
            this.Formatting = Formatting.Indented;
        }

        public override void WriteStartElement(string prefix, string localName, string ns)
        {
            iIndent++;
            this.Indentation = iIndent;
            base.WriteStartElement(prefix, localName, ns);
        }

        public override void WriteEndElement()
        {
            base.WriteEndElement();
            iIndent--;
            this.Indentation = iIndent;
        }
    }

}
