using System.ComponentModel;

namespace FlashLink.Model
{
    /// <summary>
    /// 路数单位|Chain number unit
    /// </summary>
    public enum EnumChainUnit
    {
        /// <summary>
        /// 无数据
        /// </summary>
        [Description(" ")]
        None = 0,
        /// <summary>
        /// ℃
        /// </summary>
        [Description("℃")]
        Celsius = 1,
        /// <summary>
        /// ℃*100。|℃*100
        /// </summary>
        [Description("℃*100")]
        Celsius100= 2,
        /// <summary>
        /// ℃*1000。|℃*1000
        /// </summary>
        [Description("℃*1000")]
        Celsius1000 = 3,
        /// <summary>
        /// ℉
        /// </summary>
        [Description("℉")]
        Fahrenheit = 4,
        /// <summary>
        /// RH%
        /// </summary>
        [Description("RH%")]
        RH = 5,
        /// <summary>
        /// PH
        /// </summary>
        [Description("PH")]
        PH = 6,
        /// <summary>
        /// KLUX
        /// </summary>
        [Description("KLUX")]
        LUX1000 = 7,
        /// <summary>
        /// LUX*10
        /// </summary>
        [Description("LUX*10")]
        LUX10 = 8,
        /// <summary>
        /// LUX
        /// </summary>
        [Description("LUX")]
        LUX = 9,
        /// <summary>
        /// MPa
        /// </summary>
        [Description("MPa")]
        MPa = 10,
        /// <summary>
        /// KPa
        /// </summary>
        [Description("KPa")]
        KPa = 11,
        /// <summary>
        /// Pa
        /// </summary>
        [Description("Pa")]
        Pa = 12,
        /// <summary>
        /// KV
        /// </summary>
        [Description("KV")]
        KV_DC = 13,
        /// <summary>
        /// V
        /// </summary>
        [Description("V")]
        V_DC = 14,
        /// <summary>
        /// mV。|mV
        /// </summary>
        [Description("mV")]
        mV_DC = 15,
        /// <summary>
        /// KV
        /// </summary>
        [Description("KV")]
        KV_AC = 16,
        /// <summary>
        /// V。|V
        /// </summary>
        [Description("V")]
        V_AC = 17,
        /// <summary>
        /// mV
        /// </summary>
        [Description("mV")]
        mV_AC = 18,
        /// <summary>
        /// A
        /// </summary>
        [Description("A")]
        A_DC = 19,
        /// <summary>
        /// mA
        /// </summary>
        [Description("mA")]
        mA_DC = 20,
        /// <summary>
        /// A
        /// </summary>
        [Description("A")]
        A_AC = 21,
        /// <summary>
        /// mA
        /// </summary>
        [Description("mA")]
        ma_AC = 22,
        /// <summary>
        /// 次数
        /// </summary>
        [Description("次数|Times")]
        Times = 23,
        /// <summary>
        /// PPM
        /// </summary>
        [Description("PPM")]
        PPM = 24,
        /// <summary>
        /// 10PPM
        /// </summary>
        [Description("10PPM")]
        PPM10 = 25,
        /// <summary>
        /// KPPM
        /// </summary>
        [Description("KPPM")]
        PPM1000 = 26,
        /// <summary>
        /// m3/h
        /// </summary>
        [Description("立方米/小时|CubicMetersPerHour")]
        CubicMetersPerHour = 27,
        /// <summary>
        /// m/s
        /// </summary>
        [Description("米/秒")]
        MetersPerSecond = 28,
        /// <summary>
        /// 弧度|Radian
        /// </summary>
        [Description("弧度|Radian")]
        Radian = 29,
        /// <summary>
        /// db
        /// </summary>
        [Description("分贝|db")]
        db = 30,
        /// <summary>
        /// us/cm2
        /// </summary>
        [Description("us/cm2")]
        UsPerCM = 31,
        /// <summary>
        /// x10 us/cm2
        /// </summary>
        [Description("x10 us/cm2")]
        UsPerCM10 = 32,
        /// <summary>
        /// PPB
        /// </summary>
        [Description("PPB")]
        PPB = 33,
        /// <summary>
        /// W
        /// </summary>
        [Description("W")]
        W = 34,
        /// <summary>
        /// KW
        /// </summary>
        [Description("KW")]
        KW = 35,
        /// <summary>
        /// x10KW
        /// </summary>
        [Description("x10KW")]
        KW10 = 36,
        /// <summary>
        /// MW
        /// </summary>
        [Description("MW")]
        MW = 37,
        /// <summary>
        /// %
        /// </summary>
        [Description("%")]
        Pencentage = 38,
        /// <summary>
        /// hpa
        /// </summary>
        [Description("hpa")]
        hpa = 39
    }
}
