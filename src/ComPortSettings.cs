/*
 * Holds serial port settings, copies them from and to a SerialPort, and shows them as properties
 * that a property grid can edit. The TypeConverter attributes link each property to a nested
 * converter. That converter gives a fixed drop-down list, and the shared base class turns the
 * chosen text back into the property's type. A static list of Bluetooth serial port names is
 * shared by all instances. SearchBluetoothPortNames rebuilds it from the registry, and
 * BluetoothPortNames reads it, so the list stays empty until a search has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;
using System.ComponentModel;
using System.Globalization;
using Microsoft.Win32;
using System.Text.RegularExpressions;

namespace ConfRadio
{
    /// <summary>
    /// Serial port settings
    /// </summary>
    public class ComPortSettings
    {
        /// <summary>
        /// Port name such as COM1
        /// </summary>
        private string portName = "COM1";

        /// <summary>
        /// Baud rate like 9600 or 19200
        /// </summary>
        private int baudRate = 19200;

        /// <summary>
        /// Has no initializer, so it starts as Parity.None, the enum's zero value, which matches
        /// the DefaultValue on the Parity property.
        /// </summary>
        private Parity parity;

        private int dataBits = 8;

        private StopBits stopBits = StopBits.One;

        /// <summary>
        /// Construct from a serial port instance
        /// </summary>
        /// <param name="serialPort"></param>
        public ComPortSettings(SerialPort serialPort)
        {
            // This is the only constructor, so the port's values always replace the field
            // initializers.
            portName = serialPort.PortName;
            baudRate = serialPort.BaudRate;
            parity = serialPort.Parity;
            dataBits = serialPort.DataBits;
            stopBits = serialPort.StopBits;
        }

        /// <summary>
        /// Apply the parameters to a serial port
        /// </summary>
        /// <param name="serialPort"></param>
        public void ApplyTo(SerialPort serialPort)
        {
            // SerialPort throws if PortName is changed while the port is open, so this must run
            // before the port is opened.
            serialPort.PortName = portName;
            serialPort.BaudRate = baudRate;
            serialPort.Parity = parity;
            serialPort.DataBits = dataBits;
            serialPort.StopBits = stopBits;
        }

        /// <summary>
        /// Static and shared by every instance. SearchBluetoothPortNames is the only code shown
        /// that fills it.
        /// </summary>
        static List<string> bluetoothPortNames = new List<string>();

        public static bool SearchBluetoothPortNames()
        {
            // The list is cleared first. If an exception occurs later, the list holds only the
            // names added before it.
            bluetoothPortNames.Clear();

            // Any exception, for example from reading the registry, ends the search with false. A
            // missing registry key is not an error: the result is true and the list stays empty.
            try
            {
                using (RegistryKey subkey = Registry.LocalMachine.OpenSubKey("HARDWARE\\DEVICEMAP\\SERIALCOMM"))
                {
                    if (subkey != null)
                    {
                        foreach (var valueName in subkey.GetValueNames())
                        {
                            // Matches value names such as "\Device\BtPort0", ignoring case. The
                            // data of each matching value is stored, not its name.
                            Regex BTregex = new Regex(@"^\\Device\\BtPort[0-9]+$", RegexOptions.IgnoreCase);

                            if (BTregex.IsMatch(valueName))
                                bluetoothPortNames.Add(subkey.GetValue(valueName).ToString());
                        }
                        subkey.Close();
                    }
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// List of all available bluetooth port names
        /// </summary>
        public static List<string> BluetoothPortNames
        {
            // Returns the live list, not a copy, so a later search changes what callers already
            // hold.
            get
            {
                return bluetoothPortNames;
            }
        }

        /// <summary>
        /// The property grid builds this drop-down from the port names present on the machine when
        /// it opens.
        /// </summary>
        [TypeConverter(typeof(PortNameValuesConverter))]
        [DisplayName("Port"), DefaultValue("COM1")]
        public string PortName
        {
            get { return portName; }
            set { portName = value; }
        }

        [TypeConverter(typeof(BaudRateValuesConverter))]
        [DisplayName("Speed"), DefaultValue(19200)]
        public int BaudRate
        {
            get { return baudRate; }
            set { baudRate = value; }
        }

        /// <summary>
        /// Parity has no DisplayName, so the grid shows the property name itself.
        /// </summary>
        [TypeConverter(typeof(ParityValuesConverter))]
        [DefaultValue(Parity.None)]
        public Parity Parity
        {
            get { return parity; }
            set { parity = value; }
        }

        [TypeConverter(typeof(DataBitsValuesConverter))]
        [DisplayName("Data bits"), DefaultValue(8)]
        public int DataBits
        {
            get { return dataBits; }
            set { dataBits = value; }
        }

        [TypeConverter(typeof(StopBitsValuesConverter))]
        [DisplayName("Stop bits"), DefaultValue(StopBits.One)]
        public StopBits StopBits
        {
            get { return stopBits; }
            set { stopBits = value; }
        }

        public class StandardValuesConverter : TypeConverter
        {
            /// <summary>
            /// Both overrides return true, so the grid offers a drop-down list and does not allow
            /// free typing.
            /// </summary>
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                return true;
            }

            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
            {
                return true;
            }

            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                if (sourceType == typeof(string))
                    return true;
                return base.CanConvertFrom(context, sourceType);
            }

            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            {
                if (value is string)
                {
                    // The conversion depends on the edited property's type, which comes from
                    // context.PropertyDescriptor.
                    if (context.PropertyDescriptor.PropertyType == typeof(string))
                        return value as string;
                    else if (context.PropertyDescriptor.PropertyType == typeof(Parity))
                    {
                        foreach (Parity val in Enum.GetValues(typeof(Parity)))
                        {
                            // Text must equal the enum name exactly, including case. For example,
                            // "Odd" becomes Parity.Odd, while "odd" matches nothing and falls
                            // through to the base converter.
                            if (val.ToString() == value as string)
                                return val;
                        }
                    }
                    else if (context.PropertyDescriptor.PropertyType == typeof(StopBits))
                    {
                        foreach (StopBits val in Enum.GetValues(typeof(StopBits)))
                        {
                            if (val.ToString() == value as string)
                                return val;
                        }

                    }
                    else if (context.PropertyDescriptor.PropertyType == typeof(int))
                        return int.Parse(value as string);
                }
                return base.ConvertFrom(context, culture, value);
            }
        }

        public class PortNameValuesConverter : StandardValuesConverter
        {
            public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                List<string> portnames = new List<string>(SerialPort.GetPortNames());

                // The default string sort compares character by character, so "COM10" comes before
                // "COM2".
                portnames.Sort();

                return new TypeConverter.StandardValuesCollection(portnames);
            }
        }

        public class BaudRateValuesConverter : StandardValuesConverter
        {
            /// <summary>
            /// These are the only baud rates the grid offers.
            /// </summary>
            public static readonly int[] StandardValues ={
                300,
                1200,
                2400,
                4800,
                9600,
                19200,
                38400,
                57600,
                115200
            };

            public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                return new TypeConverter.StandardValuesCollection(StandardValues);
            }
        }

        public class DataBitsValuesConverter : StandardValuesConverter
        {
            /// <summary>
            /// Only 7 and 8 data bits can be chosen.
            /// </summary>
            public static readonly int[] StandardValues ={
                7,
                8
            };

            public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                return new TypeConverter.StandardValuesCollection(StandardValues);
            }
        }

        public class ParityValuesConverter : StandardValuesConverter
        {
            /// <summary>
            /// Mark and Space are left out of the choices.
            /// </summary>
            public static readonly Parity[] StandardValues ={
                Parity.None,
                Parity.Odd,
                Parity.Even
            };

            public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                return new TypeConverter.StandardValuesCollection(StandardValues);
            }
        }

        public class StopBitsValuesConverter : StandardValuesConverter
        {
            /// <summary>
            /// StopBits.None and StopBits.OnePointFive are left out of the choices.
            /// </summary>
            public static readonly StopBits[] StandardValues ={
                StopBits.One,
                StopBits.Two
            };

            public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                return new TypeConverter.StandardValuesCollection(StandardValues);
            }
        }

    }
}
