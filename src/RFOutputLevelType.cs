/*
 * Three RF output levels; text conversion is delegated to RFOutputLevelTypeConverter.
 */
using System.ComponentModel;

namespace ConfRadio
{
    [TypeConverter(typeof(RFOutputLevelTypeConverter))]
    public enum RFOutputLevelType
    {
        L500mW = 0, //500mW
        L2W = 1,    //2W
        L4W = 2     //4W
    };
}
