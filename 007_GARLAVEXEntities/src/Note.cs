/*
 * Stores a titled note with its creation time as an entity. NotesHistoryDTO, through its
 * attributes, maps a Notes element holding Note items with Title, Message and Created values onto
 * NoteHistory objects.
 */
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;
using GARLAVEX.Platform.Data;
using System.Xml.Serialization;
using System;

namespace GARLAVEX.Entities
{
	/// <summary>
	/// Summary description for Note.
	/// </summary>
	public class NoteHistory : Entity
	{
        #region Private Members

        BusinessString _title;
        BusinessString _message;

        #endregion //Private Members

        #region Constructors

        public NoteHistory() { }

        public NoteHistory(string title, string message)
        {
            // Stamps local time.
            Created = DateTime.Now;
            Title = new BusinessString(title);
            Message = new BusinessString(message);
        }
        #endregion //Constructors

        /// <summary>
        /// Tells the XML serializer to write the value as a string-typed element.
        /// </summary>
        [XmlElement(typeof(string))]
        public BusinessString Title
        {
            get { return _title; }
            set { _title = value; }
        }

        [XmlElement(typeof(string))]
        public BusinessString Message
        {
            get { return _message; }
            set { _message = value; }
        }
    }

    [DTOXmlElement("Notes", "[]", typeof(NoteHistory), "Note")]
    [DTOXmlMap(typeof(NoteHistory), null, "Title", "Title")]
    [DTOXmlMap(typeof(NoteHistory), null, "Message", "Message")]
    [DTOXmlMap(typeof(NoteHistory), null, "Created", "Created")]
    [DTOXmlElement(null, null, null, "Notes")]
    [DTOXmlNamespace]
    public class NotesHistoryDTO : DTO { }

}
