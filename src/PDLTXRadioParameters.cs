/*
 * Adds CSMA monitoring and a call sign, shown in the property grid with their defaults, to the
 * receiver parameter set. Clear resets them along with the inherited fields, and Set copies them
 * only from another transmitter set.
 */
using System;
using System.ComponentModel;

namespace ConfRadio {
    /// <summary>
    /// Transmitter settings: the receiver settings plus CSMA and the call sign.
    /// </summary>
    public class PDLTXRadioParameters : PDLRXRadioParameters {
        #region protected members
        protected OnOff csma = OnOff.Off;
        protected string callSign = "";
        #endregion

        #region attributes

        [DisplayName("CSMA Monitoring")]
        [DefaultValue(OnOff.Off)]
        [Browsable(true)]
        public override OnOff CSMA {
            get { return csma; }
            set { csma = value; }
        }

        [DisplayName("Call Sign")]
        [DefaultValue("")]
        [Browsable(true)]
        public override string CallSign {
            get { return callSign; }
            set { callSign = value; }
        }
        #endregion

        #region methods
        public override void Clear() {
            base.Clear();
            csma = OnOff.Off;
            callSign = "";
        }

        public override void Set(RadioParameters values) {
            base.Set(values);
            // Values of any other parameter type leave CSMA and the call sign as they were, while
            // the base part is still copied.
            if (values is PDLTXRadioParameters) {
                CSMA = values.CSMA;
                CallSign = values.CallSign;
            }
        }
        #endregion
    }
}
