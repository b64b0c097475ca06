using System;

namespace ConfRadio
{
    class MB500
    {
        #region Methods



        /// <summary>
        /// Reads the firmware version from the PM500 'READ_ALL' answer.
        /// </summary>
        /// <param name="source">Answer received by the PM500 for 'READ_ALL' command</param>
        /// <param name="version">Version that will be set</param>
        /// <returns>True if succeeded</returns>
        public static bool ReadFirmwareVersion(string source, ref string version)
        {
            version = string.Empty;
            source = PM500.CheckResponse(source);
            if (source == null) return false;

            // Commas split the reply, and the carriage return is already removed by CheckResponse.
            string[] fields = source.Split(new char[] {','});
            // we should have 4 fields, CR is already removed
            if (fields.Length < 4) return false;

            // The third and fourth fields are joined with a space to make the version text.
            version = fields[2] + " " + fields[3];
            return true;
        }


        #endregion
    }
}
