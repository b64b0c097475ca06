/*
 * Works out the current user's access level from a license value stored in the current user's
 * registry hive, and exposes it through one shared User instance. Level is recomputed on every
 * read. For each UserLevelEnum value it builds the expected three-byte license from PM500
 * checksums, and it returns the first level whose bytes match the stored value exactly. When
 * nothing matches, it falls back to EndUser.
 */
using System;
using System.Text;
using Microsoft.Win32;
using System.Windows.Forms;

namespace ConfRadio
{
    public class User
    {
        #region Current user
        private static User currentUser = new User();

        public static User CurrentUser
        {
            get { return currentUser; }
        }

        public UserLevelEnum Level
        {
            get
            {
                try
                {
                    // The path depends on Application.CompanyName, so changing the assembly's
                    // company attribute points the lookup at a different key.
                    string registryPath = string.Format(@"Software\{0}\ConfRadio\User", Application.CompanyName.Trim());
                    RegistryKey key = Registry.CurrentUser.OpenSubKey(registryPath);

                    if (key != null)
                    {
                        // The default 0 is a boxed int rather than byte[], so a missing value
                        // skips the comparison and ends at EndUser.
                        object value = key.GetValue("License", 0);
                        if (value is byte[])
                        {
                            byte[] license = value as byte[];
                            // Enum.GetValues returns values in ascending order, so if two levels
                            // ever produced identical bytes, the lower-valued level would win.
                            foreach (UserLevelEnum level in Enum.GetValues(typeof(UserLevelEnum)))
                            {
                                byte[] validation = GetLicenseBytes(level);
                                if (IsValid(license, validation))
                                    return level;
                            }
                        }
                    }
                }
                catch
                {
                }
                // Registry or checksum exceptions are swallowed and also end here.
                return UserLevelEnum.EndUser;
            }
        }

        public override string ToString()
        {
            return ConfRadio.Resources.Global.ResourceManager.GetString(Level.ToString());
        }

        private static byte[] GetLicenseBytes(UserLevelEnum level)
        {
            byte[] licenseBytes = new byte[3];

            licenseBytes[0] = PM500.GetCheckSum(string.Format("Level={0}", (int)level));
            licenseBytes[1] = PM500.GetCheckSum(string.Format("User={0}", level.ToString()));
            // The third byte checksums the first two written as two-digit lowercase hex; for
            // example, bytes 0x0A and 0xFF hash the text "0aff".
            licenseBytes[2] = PM500.GetCheckSum(licenseBytes[0].ToString("x2") + licenseBytes[1].ToString("x2"));
            return licenseBytes;
        }

        private static bool IsValid(byte[] license, byte[] validation)
        {
            int count = validation.Length;
            // A stored value of a different length never matches, whatever its contents.
            if (license.Length != count)
                return false;
            for (int i = 0; i < count; i++)
            {
                if (license[i] != validation[i])
                    return false;
            }
            return true;
        }
        #endregion
    }
}
