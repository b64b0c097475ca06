/*
 * Defines the XDL model as an ADL variant. It keeps all of ADL's PM500 parsing, protocol codes,
 * FEC and power rules and its PortName. Only the model name and the band table returned by
 * RFBandTable change.
 */
namespace ConfRadio
{
    class XDL : ADL
    {
        protected RFBand[] XDLrfBandTable = new RFBand[] { 
            new RFBand(0, 390.0, 430.0), 
            new RFBand(1, 430.0, 470.0), 
            new RFBand(0, 390.0, 430.0), 
            new RFBand(1, 430.0, 470.0),
            new RFBand(2, 410.0, 430.0),
            new RFBand(3, 430.0, 450.0),
            new RFBand(4, 450.0, 470.0),
            new RFBand(5, 150.0, 174.0),
            new RFBand(6, 220.0, 235.0),
            new RFBand(7, 390.0, 470.0)
        };

        /// <summary>
        /// ADL's constructor runs first, so only RadioModel is replaced here.
        /// </summary>
        public XDL()
        {
            RadioModel = "XDL";
        }

        /// <summary>
        /// Gets the table of RF bands available for this radio.
        /// </summary>
        public override RFBand[] RFBandTable
        {
            get
            {
                return XDLrfBandTable;
            }
        }
    }
}
