using System;
using ConfRadio.Resources;

namespace ConfRadio
{
    /// <summary>
    /// Define the GNSS Receivers used with CONF-Radio
    /// </summary>
    public class GNSSUnit
    {
        #region Private declarations
        private GNSSUnitType type = GNSSUnitType.PM500;   // The type of GNSS unit
        private string serialNumber = "";                 // Serial number of the GNSS
        private string firmwareVersion = "";              // Firmware version of the GNSS
        #endregion

        #region Properties
        /// <summary>
        /// Creates a GNSS unit semi-constant
        /// </summary>
        /// <param name="type">The type of GNSS unit</param>
        private GNSSUnit(GNSSUnitType type)
        {
            this.type = type;
        }

        /// <summary>
        /// The type of GNSS unit
        /// </summary>
        public GNSSUnitType Type
        {
            get { return type; }
        }

        /// <summary>
        /// The serial number of the GNSS
        /// </summary>
        public string SerialNumber
        {
            get { return serialNumber; }
            set { serialNumber = value; }
        }

        /// <summary>
        /// The firmware version of the GNSS
        /// </summary>
        public string FirmwareVersion
        {
            get { return firmwareVersion; }
            set { firmwareVersion = value; }
        }
        #endregion


        /// <summary>
        /// Shared instances: any code that sets SerialNumber or FirmwareVersion on one of these
        /// changes it for every user of that instance.
        /// </summary>
        public static GNSSUnit PM500 = new GNSSUnit(GNSSUnitType.PM500);
        public static GNSSUnit PM800 = new GNSSUnit(GNSSUnitType.PM800);
        public static GNSSUnit PF500 = new GNSSUnit(GNSSUnitType.PF500);
        public static GNSSUnit PF800 = new GNSSUnit(GNSSUnitType.PF800);
        public static GNSSUnit PFLite = new GNSSUnit(GNSSUnitType.PFLite);
        public static GNSSUnit DirectToRadio = new GNSSUnit(GNSSUnitType.None);


        /// <summary>
        /// Display names for the grid and lists; the direct-to-radio entry comes from localized
        /// resources.
        /// </summary>
        public override string ToString()
        {
            switch (type)
            {
                case GNSSUnitType.PM500:
                    return "ProMark 500";
                case GNSSUnitType.PM800:
                    return "ProMark 800";
                case GNSSUnitType.PF500:
                    return "ProFlex 500";
                case GNSSUnitType.PF800:
                    return "ProFlex 800";
                case GNSSUnitType.PFLite:
                    return "ProFlex Lite";
                case GNSSUnitType.None:
                    return Resources.Global.DirectToRadio;

                default:
                    return base.ToString();
            }
        }

        /// <summary>
        /// Retreives the blocked frequencies file name corresponding to the GNSS type.
        /// </summary>
        /// <returns>The blocked frequencies file name.</returns>
        public string GetBlockedFrequenciesFileName()
        {
            // Only these four types have a blocked frequencies file, for example
            // "PM800BlockedFrequencies.txt"; PFLite and None fall through to the empty string.
            switch (Type)
            {
                case GNSSUnitType.PM500:
                case GNSSUnitType.PM800:
                case GNSSUnitType.PF500:
                case GNSSUnitType.PF800:
                    return this.type.ToString() + "BlockedFrequencies.txt";
                case GNSSUnitType.None:
                default:
                    break;
            }
            // An empty string means no blocked frequencies file applies.
            return "";
        }
    }
}
