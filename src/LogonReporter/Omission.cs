using System.Collections.Generic;
using System.IO;
using EllaVanLib;

namespace LogonReporter
{
    /// <summary>
    /// Errors and warnings that are not reported: the rule file holds one wildcard pattern a line,
    /// and lines starting with # are comments. A missing file omits nothing.
    /// </summary>
    public class Omission
    {
        private List<string> _patterns = new List<string>();

        public Omission(string path)
        {
            if (!File.Exists(path))
                return;
            foreach (string line in File.ReadAllLines(path))
            {
                string pattern = line.Trim();
                if (pattern.Length > 0 && !pattern.StartsWith("#"))
                    _patterns.Add(pattern);
            }
        }

        public bool IsOmitErrOrWarning(string text)
        {
            return _patterns.Exists(pattern => AD_Utils.IsInWildcards(text, pattern));
        }
    }
}
