/*
 * Queries Active Directory over LDAP for computer accounts. It can return the names under a path
 * built from an OU string, or a domain's computers tagged as workstation, server or domain
 * controller. FilterComputersByType narrows the output of GetDomainComputers, which joins the
 * directory API's controller list with an LDAP search and classifies each hit by substrings of its
 * distinguished name. Each public method catches its own exceptions, logs them with
 * Trace.TraceError, and returns what it has gathered or an empty string. The TRACE define keeps
 * those Trace calls compiled in.
 */
#define TRACE
using LogonReporter;
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;

using Trace = System.Diagnostics.Trace;

#region AD Utils

static class ComputerLookup
{
    /// <summary>
    /// An entry passes when every bit of its Kind is also set in compType, so a combined flag value
    /// selects several kinds at once. Names are de-duplicated with a linear Contains. A null or
    /// empty domain returns an empty list without touching the directory.
    /// </summary>
    public static List<string> FilterComputersByType(string domain, ComputerType compType)
    {
        List<string> resComputerNames = new List<string>();

        if (String.IsNullOrEmpty(domain))
            return resComputerNames;

        try
        {
            foreach (ComputerEntry comp in GetDomainComputers(domain))
            {
                if ((compType & comp.Kind) == comp.Kind)
                    if (!resComputerNames.Contains(comp.Name))
                        resComputerNames.Add(comp.Name);
            }
        }

        catch (Exception ex)
        {
            Trace.TraceError(ex.ToString());
        }

        return resComputerNames;
    }

    /// <summary>
    /// Reads the slash-separated segments right to left: each segment after the first becomes one
    /// DC= component, and the first is split on dots into one DC= per label. For example,
    /// "ad.local/branch" gives "DC=branch,DC=ad,DC=local".
    /// </summary>
    private static string GetDomainDn(string domain)
    {  
        char[] splitSymbol = new char[] { '/' };
        string[] domainLevels = domain.Split(splitSymbol, StringSplitOptions.RemoveEmptyEntries);

        // A bare name such as "ad.local" has one segment and throws here; GetComputerNamesInOu
        // catches this and returns an empty list.
        if (domainLevels.Length < 2)
            throw new FormatException();

        string domainDn = string.Empty;

        for (int i = domainLevels.Length - 1; i >= 0; i--)
        {
            if (i == 0)
            {
                string[] netbiosParts = domainLevels[i].Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);

                for (int j = 0; j < netbiosParts.Length; j++)
                {
                    domainDn += "DC=" + netbiosParts[j] + (j == netbiosParts.Length - 1 ? string.Empty : ",");
                }
            }
            else
                domainDn += "DC=" + domainLevels[i] + ",";
        }

        return domainDn;
    }

    /// <summary>
    /// Returns the upper-cased name of every computer object beneath the path from GetDomainDn, in
    /// search order and without removing duplicates. Any failure, including a malformed ou, is
    /// logged, and the names read so far are returned.
    /// </summary>
    public static List<string> GetComputerNamesInOu(string ou)
    {
        string domainDn = null;
        DirectoryEntry entry = null;

        //Domain dn is required for DirectoryEntry path parameter 
        List<string> res = new List<string>();
        
        try
        {

            domainDn = GetDomainDn(ou);
            entry = new DirectoryEntry(@"LDAP://" + domainDn);

            using (entry)
            using (DirectorySearcher search = new DirectorySearcher(entry))
            {
                search.Filter = "(objectClass=computer)";
                search.PropertiesToLoad.Add("name");

                search.PageSize = 1000; // # of responses at a time.

                using (SearchResultCollection src = search.FindAll())
                {
                    foreach (SearchResult result in src)
                    {
                        if (result.Properties.Contains("name"))
                            res.Add(result.Properties["name"][0].ToString().ToUpper());

                    }
                }

                entry.Close();
            }
        }

        catch (Exception ex)
        {
            Trace.TraceError(ex.ToString());
        }

        return res;
    }
  
    /// <summary>
    /// Works in two passes: first it records each domain controller's short name with a
    /// not-yet-seen flag, then a paged LDAP search classifies every computer object. Names in the
    /// result are upper-cased. On an exception, the entries collected so far are returned.
    /// </summary>
    public static List<ComputerEntry> GetDomainComputers(string domain)
    {
        if (Program.TraceLevel > 3)
            Trace.TraceInformation("  Computers retrieving from domain {0} ...", domain);

        if (String.IsNullOrEmpty(domain))
            return new List<ComputerEntry>();

        List<ComputerEntry> ret = new List<ComputerEntry>();

        try
        {
            List<string> dcs = new List<string>();
            Dictionary<string, bool> dcsScanFlag = new Dictionary<string, bool>();

            DirectoryContext dctx = new DirectoryContext(DirectoryContextType.Domain, domain);
            foreach (DomainController dc in Domain.GetDomain(dctx).DomainControllers)
            {
                // Controller names are fully qualified; their first label, upper-cased like the
                // search results' short names, lets the Contains and dictionary lookups below match.
                string dcName = dc.Name.Split('.')[0].ToUpper();
                dcs.Add(dcName);
                lock (dcsScanFlag)
                {
                    if (!dcsScanFlag.ContainsKey(dcName))
                        dcsScanFlag.Add(dcName, false);
                }
                if (Program.TraceLevel > 3)
                    Trace.TraceInformation("  DC fetched: {0} ...", dcName);
            }

            DirectoryEntry de = new DirectoryEntry() { Path = @"LDAP://" + domain };
            if (Program.TraceLevel > 3)
                Trace.TraceInformation("  entry path for machines list: {0} ", de.Path);

            using (de)
            using (DirectorySearcher ds = new DirectorySearcher(de))
            {
                ds.Filter = "(objectClass=computer)";
                ds.PropertiesToLoad.Add("distinguishedName");
                ds.PropertiesToLoad.Add("name");
                ds.PageSize = 1000; // # of responses at a time.

                using (SearchResultCollection src = ds.FindAll())
                {
                    if (Program.TraceLevel > 3)
                        Trace.TraceInformation("  machines fetched: {0} ...", src.Count);

                    foreach (SearchResult res in src)
                        if (res.Properties.Contains("distinguishedName") && res.Properties.Contains("name"))
                        {
                            string distinguishedName = res.Properties["distinguishedName"][0].ToString();
                            string computerName = res.Properties["name"][0].ToString().ToUpper();

                            if (Program.TraceLevel > 3)
                                Trace.TraceInformation("  computerName: {0} ...", computerName);
                            if (Program.TraceLevel > 3)
                                Trace.TraceInformation("  distinguishedName: {0} ...", distinguishedName);

                            // Only distinguished names passing IsWindowsMachine are kept. Among
                            // those, an IsServer match is a DomainController when its name is in
                            // the controller list and a Server otherwise; all others are
                            // Workstations.
                            if (IsWindowsMachine(distinguishedName))
                            {
                                ComputerType compType = ComputerType.None;

                                if (IsServer(distinguishedName))
                                {
                                    if (dcs.Contains(computerName))
                                    {
                                        compType = ComputerType.DomainController;
                                        dcsScanFlag[computerName] = true;
                                    }
                                    else
                                        compType = ComputerType.Server;
                                }
                                else
                                    compType = ComputerType.Workstation;

                                if (Program.TraceLevel > 3)
                                    Trace.TraceInformation("  computer type: {0} ...", compType.ToString());

                                ret.Add(new ComputerEntry(computerName, compType));
                            }
                            else
                                if (Program.TraceLevel > 3)
                                    Trace.TraceInformation("   is not a windows machine - omitted...");
                        }
                }

                de.Close();

                // Controllers the search never classified, for example because their distinguished
                // name failed IsWindowsMachine, are appended here. As a result, each controller
                // reported by the directory API appears at least once.
                foreach (KeyValuePair<string, bool> kvp in dcsScanFlag)
                    if (!kvp.Value)
                        ret.Add(new ComputerEntry(kvp.Key, ComputerType.DomainController));

            }
        }

        catch (Exception ex)
        {
            Trace.TraceError(ex.ToString());
        }

        return ret;
    }

    /// <summary>
    /// Requires an OU=Computers component preceded by a comma and followed by another OU component,
    /// so a Computers OU placed directly under the domain's DC components does not match.
    /// </summary>
    private static bool IsWindowsMachine(string distinguishedName)
    {
        if (!String.IsNullOrEmpty(distinguishedName))
            return distinguishedName.Contains(",OU=Computers,OU=");
        return false;
    }

    /// <summary>
    /// Same test as IsWindowsMachine, for a Domain Controllers OU that must itself sit under
    /// another OU.
    /// </summary>
    private static bool IsServer(string distinguishedName)
    {
        if (!String.IsNullOrEmpty(distinguishedName))
            return distinguishedName.Contains(",OU=Domain Controllers,OU=");
        return false;
    }

    /// <summary>
    /// Backslash is replaced first; doing it later would re-escape the backslashes added by the
    /// other replacements. For example, a*b becomes a\2ab. Null or empty input is returned
    /// unchanged.
    /// </summary>
    private static string EscapeLdapFilterValue(string value)
    {
        if (String.IsNullOrEmpty(value))
            return value;
        return value.Replace("\\", @"\5c").Replace("*", @"\2a").Replace("(", @"\28").Replace(")", @"\29").Replace("\0", @"\00");
    }

    /// <summary>
    /// Returns the stored name of the first user-class object whose name equals shortName, or an
    /// empty string on no match or failure. Escaping makes any wildcard in shortName match
    /// literally.
    /// </summary>
    public static string FindComputerName(string shortName, string server)
    {
        try
        {
            using (DirectoryEntry de = new DirectoryEntry())
            {
                de.Path = @"LDAP://" + server;
                using (DirectorySearcher ds = new DirectorySearcher(de))
                {
                    ds.Filter = string.Format("(&(ObjectClass=user)(name={0}))", EscapeLdapFilterValue(shortName));
                    ds.PropertiesToLoad.Add("name");
                    ds.PageSize = 1000;
                    SearchResult res = ds.FindOne();
                    if (res != null && res.Properties.Contains("name"))
                        return res.Properties["name"][0].ToString();
                }
            }
        }

        catch (Exception ex)
        {
            Trace.TraceError(ex.ToString());
        }

        return string.Empty;

    }
}
#endregion
