/*
 * Holds the one user setting for this transmitter: its center frequency. The stored value is
 * nullable. UserCenterFrequency exposes it as is for the property grid and XML, while
 * CenterFrequency falls back to the MGL default when it is empty. Clear resets it to the default,
 * and Set copies it only from another object of this type.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.ComponentModel;

namespace ConfRadio
{
    [DefaultProperty("UserCenterFrequency")]
    public class MGLTXRadioParameters : RadioParameters
    {
        #region Attribs

        /// <summary>
        /// Null means the user has not entered a value, and it is read back as
        /// MGL.DefaultCenterFrequency through CenterFrequency.
        /// </summary>
        protected Double? centerFrequency = null;

        #endregion

        #region Constructor and other members

        public MGLTXRadioParameters() : base()
        {
        }

        public override void Clear()
        {
            this.centerFrequency = MGL.DefaultCenterFrequency;
        }

        /// <summary>
        /// Update values from another object
        /// </summary>
        /// <param name="values"></param>
        public override void Set(RadioParameters values)
        {
            // Values of any other parameter type are ignored, leaving the current frequency
            // unchanged.
            if (values is MGLTXRadioParameters)
            {
                MGLTXRadioParameters tmp = values as MGLTXRadioParameters;
                this.UserCenterFrequency = tmp.UserCenterFrequency;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Hidden from XML and the grid, so the value is only saved and edited through
        /// UserCenterFrequency.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public override double CenterFrequency
        {
            get
            {
                if (!this.centerFrequency.HasValue)
                    return MGL.DefaultCenterFrequency;
                return this.centerFrequency.Value;
            }
            set
            {
                this.centerFrequency = value;
            }
        }

        [Description("Please check the label on your UHF transmitter and enter here the value of frequency (MHz)")]
        [DefaultValue(MGL.DefaultCenterFrequency)]
        [DisplayName("Center Frequency")]
        public Double? UserCenterFrequency
        {
            get
            {
                return this.centerFrequency;
            }
            set
            {
                this.centerFrequency = value;
            }
        }

        #endregion
    }
}
