using System;
using System.Linq;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace BridaRex.Utils
{
    /// <summary>
    /// Static helpers for folder access checks and for turning native and extended path forms into
    /// ordinary drive or UNC paths.
    /// </summary>
    public class FileUtils
    {
        /// <summary>
        /// Returns true only when the folder's access control list grants the current user write
        /// access and denies it nowhere. Any exception other than UnauthorizedAccessException, for
        /// example a missing folder, propagates to the caller.
        /// </summary>
        public static bool hasWriteAccessToFolder(string folderPath)
        {
            try
            {
                // Attempt to get a list of security permissions from the folder. 
                // This will raise an exception if the path is read only or do not have access to view the permissions. 
                System.Security.AccessControl.DirectorySecurity ds = Directory.GetAccessControl(folderPath);
                var rules = ds.GetAccessRules(true, true, typeof(SecurityIdentifier));
                var identity = WindowsIdentity.GetCurrent();
                bool allowed = false, denied = false;
                foreach (FileSystemAccessRule rule in rules)
                {
                    var sid = rule.IdentityReference as SecurityIdentifier;
                    if (sid == null || (!sid.Equals(identity.User) && (identity.Groups == null || !identity.Groups.Contains(sid))))
                        continue;
                    if ((rule.FileSystemRights & FileSystemRights.WriteData) == 0)
                        continue;
                    if (rule.AccessControlType == AccessControlType.Deny)
                        denied = true;
                    else
                        allowed = true;
                }
                return allowed && !denied;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>
        /// Converts a native or extended path to an ordinary path by stripping known prefixes. For
        /// example "\\?\C:\x" becomes "C:\x" and "\??\UNC\srv\share" becomes "\\srv\share". The input
        /// needs at least eight characters whenever it starts with "\\?\" or "\??\", or indexing
        /// throws. An empty string also throws.
        /// </summary>
        public static String NtPathNameToDosPathName(String wszNtPathName)
        {
            // Stays empty for prefixes that match no branch, such as "\\?" without a following
            // backslash.
            String wszDosPathName = "";

            if ('\\' == wszNtPathName[0])
            {
                if ('\\' == wszNtPathName[1])
                {
                    if ('?' == wszNtPathName[2])
                    {
                        if ('\\' == wszNtPathName[3])
                        {
                            // \\?\????
                            if ('U' == wszNtPathName[4] &&
                               'N' == wszNtPathName[5] &&
                               'C' == wszNtPathName[6] &&
                               '\\' == wszNtPathName[7])
                            {
                                    /* \\?\UNC\????????\?????\?????... */

                                wszDosPathName = @"\\" + wszNtPathName.Substring(8);
                            }
                            else
                            {
                                    /* \\?\?????????\???????... */
                                wszDosPathName = wszNtPathName.Substring(4);
                            }
                        }
                    }
                    else if( '.' == wszNtPathName[2] )
                    {
                        if( '\\' == wszNtPathName[3] )
                        {
                                /* \\.\????????*/

                            wszDosPathName = wszNtPathName.Substring(4);
                        }
                    }
                    else
                    {
                        // Two leading backslashes with no '?' or '.' is already a UNC path, so it
                        // is returned unchanged.
                        wszDosPathName = wszNtPathName;
                    }
                }
                else
                {
                    if('?' == wszNtPathName[1])
                    {
                        if ('?' == wszNtPathName[2])
                        {
                            if ('\\' == wszNtPathName[3])
                            {
                                // \??\????????
                                if ('U' == wszNtPathName[4] &&
                                   'N' == wszNtPathName[5] &&
                                   'C' == wszNtPathName[6] &&
                                   '\\' == wszNtPathName[7] )
                                {
                                    // As in the "\\?\UNC\" branch, the leading double backslash
                                    // is restored here, so the result is a UNC path.
                                    wszDosPathName = @"\\" + wszNtPathName.Substring(8);
                                }
                                else
                                {
                                    wszDosPathName = wszNtPathName.Substring(4);
                                }
                            }
                        }
                    }
                    else
                    {
                        // "\systemroot" is 11 characters long, which is why Substring(11) keeps
                        // everything after it. For example "\SystemRoot\System32\x.sys" becomes
                        // "%WINDIR%\System32\x.sys" with WINDIR expanded.
                        if (wszNtPathName.ToLowerInvariant().StartsWith(@"\systemroot"))
                        {
                            wszDosPathName = (System.Environment.ExpandEnvironmentVariables(@"%WINDIR%") + wszNtPathName.Substring(11));
                        }
                        else
                        {
                            // Any other rooted path gets the drive letter of the current
                            // directory, so "\Windows\x" becomes "C:\Windows\x" when running from
                            // drive C.
                            wszDosPathName = (System.Environment.CurrentDirectory)[0] + ":" + wszNtPathName;
                        }
                    }
                }
            }
            else
            {
                // The comparison is case-insensitive, so "System32\..." matches as well as
                // "system32\...".
                if (wszNtPathName.ToLowerInvariant().StartsWith("system32"))
                {
                    if (System.Environment.ExpandEnvironmentVariables("%WINDIR%").Length <= wszNtPathName.Length + 260)
                    {
                        wszDosPathName = System.Environment.ExpandEnvironmentVariables("%WINDIR%") + @"\" + wszNtPathName;
                    }
                }
                else
                {
                    // Relative paths and paths that already have a drive letter pass through
                    // unchanged.
                    wszDosPathName = wszNtPathName;
                }
            }
            return wszDosPathName;
        }
    }
}
