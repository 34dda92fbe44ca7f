/*
 * Holds the criteria of one event filter: log, time span, event ID, type, category, source, user,
 * computer, flags and insertion strings, with defaults set on creation. Identity rests on the GUID
 * alone. Equals compares only the GUID, and Clone keeps it while giving the copy its own list, so
 * an edited clone still matches the original. FilterConverter reads these properties to build
 * native filters.
 */
using System;
using System.Collections.Generic;
using NetWrixLib;

namespace LogonReporter
{
    /// <summary>
    /// Component of the filter
    /// </summary>
    [Serializable]
    public class Filter :IEquatable<Filter>, ICloneable 
    {
        Guid _guid = Guid.NewGuid();
        /// <summary>
        /// Defaults come from StringDecoder lookups; source, user and computer share one looked-up
        /// value.
        /// </summary>
        string _name = StringDecoder.LookupString(732152160);
        string _description = StringDecoder.LookupString(732152147);
        string _eventLog;
        string _timeWritten; // -- time period (from 1.1.1970) in the Hex value
        string _source = StringDecoder.LookupString(732140267);
        string _user = StringDecoder.LookupString(732140267);
        string _computer = StringDecoder.LookupString(732140267);
        FilterFlags _flags;
        int _eventID;
        EventType _eventType;
        int _eventCategory;
        List<InsertionString> _insersionStrings;

        /// <summary>
        /// Each new filter gets a fresh GUID and an empty insertion-string list.
        /// </summary>
        public Filter()
        {
            _guid = Guid.NewGuid();
            _insersionStrings = new List<InsertionString>();
        }
        public Guid GUID { get { return _guid; } }
        public string Name { get { return _name; } set {_name = value; } }
        public string Description { get { return _description; } set { _description = value; } }
        public string EventLog { get { return _eventLog; } set { _eventLog = value; } }
        public string TimeWritten { get { return _timeWritten; } set { _timeWritten = value; }  }
        public FilterFlags Flags { get { return _flags; } set { _flags = value; } }
        public int EventID { get { return _eventID; } set { _eventID = value; } }
        public EventType EventType { get { return _eventType; } set { _eventType = value; } }
        public int EventCategory { get { return _eventCategory; } set { _eventCategory = value; } }
        public string Source { get { return _source; } set { _source = value; } }
        public string User { get { return _user; } set { _user = value; } }
        public string Computer { get { return _computer; } set { _computer = value; } }
        public List<InsertionString> InsersionStrings { get { return _insersionStrings; } set { _insersionStrings = value; } }

        #region IEquatable<Filter> Members

        /// <summary>
        /// Two filters are equal when their GUIDs are; no other field is compared. A null argument
        /// throws NullReferenceException.
        /// </summary>
        public bool Equals(Filter other)
        {
            return (other.GUID.Equals(this.GUID));            
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Copies every field, the GUID included, so the copy Equals the original. The insertion
        /// strings go into a new list, so adding to or removing from one list leaves the other
        /// alone. If InsersionStrings was set to null, this throws ArgumentNullException.
        /// </summary>
        public object Clone()
        {
            Filter result = new Filter();
            result._computer = this._computer;
            result._description = this._description;
            result._eventCategory = this._eventCategory;
            result._eventID = this._eventID;
            result._eventLog = this._eventLog;
            result._eventType = this._eventType;
            result._flags = this._flags;
            result._guid = this._guid;
            result._insersionStrings = new List<InsertionString>(this._insersionStrings);
            result._name = this._name;
            result._source = this._source;
            result._timeWritten = this._timeWritten;
            result._user = this._user;
            return result;
        }

        #endregion
    }
}
