/*
 * Two operating modes; text conversion is delegated to OperationModeTypeConverter.
 */
using System.ComponentModel;

namespace ConfRadio
{
    [TypeConverter(typeof(OperationModeTypeConverter))]
    public enum OperationModeType
    {
        FullModem = 0,   //FullModem
        Repeater = 1    //Repeater
    };
}
