/*
 * Turns a LogonType value into a fixed name string, with one switch case per member. Any value
 * without a case, such as an integer cast to LogonType that matches no member, ends in an
 * ArgumentException instead of a numeric text.
 */
using System;

namespace LogonReporter
{
    public class EnumProcessor
    {
        public static string GetName(LogonType value)
        {
            switch (value)
            {
                case LogonType.Batch:
                    return "Batch";
                case LogonType.CachedInteractive:
                    return "CachedInteractive";
                case LogonType.Interactive:
                    return "Interactive";
                case LogonType.Network:
                    return "Network";
                case LogonType.NetworkCleartext:
                    return "NetworkCleartext";
                case LogonType.NewCredentials:
                    return "NewCredentials";
                case LogonType.Service:
                    return "Service";
                case LogonType.Unlock:
                    return "Unlock";
                case LogonType.RemoteInteractive:
                    return "RemoteInteractive";
                case LogonType.CachedRemoteInteractive:
                    return "CachedRemoteInteractive";
                case LogonType.CachedUnlock:
                    return "CachedUnlock";
                default:
                    // A LogonType member added without a case here makes GetName throw for that
                    // member.
                    throw new ArgumentException("Unknown type of argument");
            }
        }
    }
}
