using System.Collections.Generic;
using System.IO;

namespace LogonReporter.EventProcessing
{
    /// <summary>
    /// Joins several omiters: a record fits when it fits every one of them.
    /// </summary>
    public class CompositeEventOmiter : IEventOmiter
    {
        private List<IEventOmiter> _omiters = new List<IEventOmiter>();

        public void AddOmiter(IEventOmiter omiter)
        {
            _omiters.Add(omiter);
        }

        public bool IsOmitListEmpty()
        {
            return _omiters.TrueForAll(omiter => omiter.IsOmitListEmpty());
        }

        public bool IsRecordFit(NLREventRecord record)
        {
            return _omiters.TrueForAll(omiter => omiter.IsRecordFit(record));
        }
    }

    /// <summary>
    /// Omits the event categories listed in a rule file, one number a line; lines starting with #
    /// are comments. A missing file omits nothing.
    /// </summary>
    public class EventOmiter : IEventOmiter
    {
        private List<int> _categories = new List<int>();

        public EventOmiter(string path)
        {
            if (!File.Exists(path))
                return;
            foreach (string line in File.ReadAllLines(path))
            {
                int category;
                if (!line.TrimStart().StartsWith("#") && int.TryParse(line.Trim(), out category))
                    _categories.Add(category);
            }
        }

        public bool IsOmitListEmpty()
        {
            return _categories.Count == 0;
        }

        public bool IsRecordFit(NLREventRecord record)
        {
            return !_categories.Contains(record.EventCategory);
        }
    }
}
