/*
 * Checks a folder's write access by walking its ACL for the current user, and converts NT-style
 * path names to DOS paths by inspecting leading characters.
 */
using Microsoft.Win32;
using System;
using System.Security.AccessControl;
using System.Security.Principal;
using System.IO;

namespace BridaRex.Utils
{
    public class FileUtils
    {
        /// <summary>
        /// Counts only rules whose SID is the current user or one of the user's groups and that
        /// include WriteData. Any matching deny rule overrides every allow. With no matching allow,
        /// the result is false. An UnauthorizedAccessException while reading the ACL gives false,
        /// and other exceptions propagate.
        /// </summary>
        public static bool hasWriteAccessToFolder(string folderPath)
        {
            try
            {
                var directroyInfo = Directory.GetAccessControl(folderPath);
                var rules = directroyInfo.GetAccessRules(true, true, typeof(SecurityIdentifier));
                var identity = WindowsIdentity.GetCurrent();
                bool allowed = false, denied = false;
                foreach (FileSystemAccessRule rule in rules)
                {
                    var sid = rule.IdentityReference as SecurityIdentifier;
                    // Rules that are not SID-based, or that belong to other principals, are
                    // skipped.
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
        /// Convert the Nt path name to Dos path name.
        /// </summary>
        /// <param name="wszNtPathName">Nt path name.</param>
        /// <returns>Dos path name.</returns>
        public static string NtPathNameToDosPathName(string wszNtPathName)
        {
            // Returned empty when a recognised prefix is followed by an unexpected character, for
            // example a backslash, question mark and x. The input must be long enough for each
            // index tested: an empty string throws.
            string wszDosPathName = "";

            if (wszNtPathName[0] == '\\')
            {
                if (wszNtPathName[1] == '\\')
                {
                    if (wszNtPathName[2] == '?')
                    {
                        if (wszNtPathName[3] == '\\')
                        {
                            if ((wszNtPathName[4] == 'U')
                                && (wszNtPathName[5] == 'N')
                                && (wszNtPathName[6] == 'C')
                                && (wszNtPathName[7] == '\\'))
                            {
                                // \\?\UNC\srv\share becomes \\srv\share, and \\?\C:\x becomes
                                // C:\x.
                                wszDosPathName = "\\\\" + wszNtPathName.Substring(8);
                            }
                            else
                            {
                                wszDosPathName = wszNtPathName.Substring(4);
                            }
                        }
                    }
                    else if (wszNtPathName[2] == '.')
                    {
                        if ((wszNtPathName[3] == '\\')
                            )
                        {
                            wszDosPathName = wszNtPathName.Substring(4);
                        }
                    }
                    else
                    {
                        // A UNC path that has no ? or . prefix is returned unchanged.
                        wszDosPathName = wszNtPathName;
                    }
                }
                else if (wszNtPathName[1] == '?')
                {
                    if ((wszNtPathName[2] == '?')
                        && (wszNtPathName[3] == '\\'))
                    {
                        if ((wszNtPathName[4] == 'U')
                            && (wszNtPathName[5] == 'N')
                            && (wszNtPathName[6] == 'C')
                            && (wszNtPathName[7] == '\\'))
                        {
                            // \??\UNC\srv\share becomes \\srv\share, and \??\C:\x becomes C:\x.
                            wszDosPathName = "\\\\" + wszNtPathName.Substring(8);
                        }
                        else
                        {
                            wszDosPathName = wszNtPathName.Substring(4);
                        }
                    }
                } // if
                else if (wszNtPathName.ToLowerInvariant().StartsWith("\\systemroot"))
                {
                    // Substring(11) removes the 11 characters of the \SystemRoot prefix, so
                    // \SystemRoot\System32\a becomes the WINDIR value followed by \System32\a.
                    wszDosPathName = Environment.ExpandEnvironmentVariables("%WINDIR%") + wszNtPathName.Substring(11);
                }
                else
                {
                    // Any other rooted path takes the drive letter of the current directory: with
                    // D:\app, \Windows\a becomes D:\Windows\a.
                    wszDosPathName = Environment.CurrentDirectory[0].ToString() + ":" + wszNtPathName;
                }
            }
            else if (wszNtPathName.ToLowerInvariant().StartsWith("system32"))
            {
                // Only when this length check holds is the path joined under WINDIR. Otherwise the
                // result stays empty.
                if (Environment.ExpandEnvironmentVariables("%WINDIR%").Length <= wszNtPathName.Length + 260)
                {
                    wszDosPathName = Environment.ExpandEnvironmentVariables("%WINDIR%") + "\\" + wszNtPathName;
                }
            }
            else
            {
                // Anything else, including paths that already begin with a drive letter, is
                // returned unchanged.
                wszDosPathName = wszNtPathName;
            }

            return wszDosPathName;
        }
    }
}
