/*
 * Loads database, server and instance names from an XML file laid out as configuration, then
 * production, then database, with databaseName, serverName and instanceName children. Read streams
 * the file forward, skipping sibling subtrees until each expected element is found, and reports
 * success only when both the database and server names were found.
 */
using System;
using System.Xml;

namespace GARLAVEX.Platform
{

	public class RMSSecuredConfig
	{
		private string _database;
		private string _server;
		private string _instance;

		#region Properties

		public string Database
		{
			get { return _database; }
			set { _database = value; }
		}

		public string Server
		{
			get { return _server; }
			set { _server = value; }
		}

		public string Instance
		{
			get { return _instance; }
			set { _instance = value; }
		}

		#endregion Properties

		public RMSSecuredConfig()
		{
		}
				
		public bool Read(string fileName)
		{
			//
			// Read the RMS Config file
			//

			_database = "";
			// The fields are reset before reading, so a failed read leaves empty strings rather
			// than values from an earlier call.
			_server = "";
			_instance = "";

			XmlTextReader tr = null;
			try
			{
				// Load XML file 
				tr = new XmlTextReader(fileName);
				if (tr == null)
				{
					return false;
				}

				// Do not resolve external entities
				tr.XmlResolver = null;

				// Ignore whitespace in the stream
				tr.WhitespaceHandling = WhitespaceHandling.Significant;

				// Move to configuration node
				tr.Read();
				// Read steps into the current element's children, and Skip passes over a whole
				// non-matching subtree; if an element is missing the reader reaches EOF, the later
				// loops do nothing, and Read returns false.
				while (!tr.EOF)
				{
					if ((tr.NodeType == XmlNodeType.Element) && (tr.Name == "configuration"))
					{
						break;
					}
					tr.Skip();
				}

				// Move to environment node
				tr.Read();
				while (!tr.EOF)
				{
					if ((tr.NodeType == XmlNodeType.Element) && (tr.Name == "production"))
					{
						break;
					}
					tr.Skip();
				}

				// Move to database node
				tr.Read();
				while (!tr.EOF)
				{
					if ((tr.NodeType == XmlNodeType.Element) && (tr.Name == "database"))
					{
						break;
					}
					tr.Skip();
				}

				// Get environmental variables
				tr.Read();
				while (!tr.EOF)
				{
					if ((tr.NodeType == XmlNodeType.Element))
					{
						switch (tr.Name)
						{
							case "databaseName":
								// For a non-empty element the reader moves to its first child, and
								// only a Text node is taken, so a leading comment or CDATA section
								// leaves the value unchanged.
								if (!tr.IsEmptyElement) tr.Read();
								if (tr.NodeType == XmlNodeType.Text)
								{
									_database = tr.Value;
								}
								break;

							case "instanceName":
								if (!tr.IsEmptyElement) tr.Read();
								if (tr.NodeType == XmlNodeType.Text)
								{
									_instance = tr.Value;
								}
								break;

							case "serverName":
								if (!tr.IsEmptyElement) tr.Read();
								if (tr.NodeType == XmlNodeType.Text)
								{
									_server = tr.Value;
								}
								break;
						}
					}
					else if ((tr.NodeType == XmlNodeType.EndElement) && (tr.Name == "database"))
					{
						break;
					}
					tr.Skip();
				}
			}
			catch (Exception)
			{
				// Any read or parse error returns false, but values already read stay in the
				// fields.
				return false;
			}
			finally
			{
				if (tr != null)
				{
					tr.Close();
				}
			}

			// The instance name is optional; only the database and server names decide success.
			return ((_database.Length > 0) && (_server.Length > 0));
		}
	}
}
