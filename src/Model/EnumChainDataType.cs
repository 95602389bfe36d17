using System.ComponentModel;

namespace FlashLink.Model
{
    /// <summary>
    /// 路数数据类型|Chain number data type
    /// </summary>
    public enum EnumChainDataType
    {
        /// <summary>
        /// 无数据
        /// </summary>
        [Description(" ")]
        None = 0,
        /// <summary>
        /// 温度
        /// </summary>
        [Description("温度|Temperature")]
        Temperature = 1,
        /// <summary>
        /// 湿度
        /// </summary>
        [Description("湿度|Humidity")]
        Humidity = 2,
        /// <summary>
        /// PH值。|PH
        /// </summary>
        [Description("PH值|PH")]
        PH = 3,
        /// <summary>
        /// 光照
        /// </summary>
        [Description("光照|Light")]
        Light = 4,
        /// <summary>
        /// 压力/差压
        /// </summary>
        [Description("压力/差压|Pressure")]
        Pressure = 5,
        /// <summary>
        /// 直流电压。|DC voltage
        /// </summary>
        [Description("电压DC|Voltage_DC")]
        Voltage_DC = 6,
        /// <summary>
        /// 交流电压
        /// </summary>
        [Description("电压AC")]
        Voltage_AC = 7,

        /// <summary>
        /// 直流电流
        /// </summary>
        [Description("电流DC")]
        Electricity_DC = 8,
        /// <summary>
        /// 交流电流
        /// </summary>
        [Description("电流AC")]
        Electricity_AC = 9,
        /// <summary>
        /// 脉冲
        /// </summary>
        [Description("脉冲")]
        Pulse = 10,
        /// <summary>
        /// 计数
        /// </summary>
        [Description("计数")]
        Count = 11,
        /// <summary>
        /// 开关量
        /// </summary>
        [Description("开关量")]
        SwitchingValue = 12,
        /// <summary>
        /// Co2。|Co2
        /// </summary>
        [Description("Co2")]
        Co2 = 13,
        /// <summary>
        /// 雨量
        /// </summary>
        [Description("雨量")]
        Rainfall = 14,
        /// <summary>
        /// 风速
        /// </summary>
        [Description("风速")]
        WindSpeed = 15,
        /// <summary>
        /// 风向
        /// </summary>
        [Description("风向")]
        WindDirection = 16,
        /// <summary>
        /// 噪声
        /// </summary>
        [Description("噪音")]
        Noise = 17,
        /// <summary>
        /// 氨
        /// </summary>
        [Description("氨")]
        Ammonia = 18,
        /// <summary>
        /// EC
        /// </summary>
        [Description("EC")]
        EC = 19,
        /// <summary>
        /// PPB
        /// </summary>
        [Description("PPB")]
        PPB = 20,
        /// <summary>
        /// 电功率。|Electric power
        /// </summary>
        [Description("功率")]
        Power = 21,
        /// <summary>
        /// CO
        /// </summary>
        [Description("CO")]
        CO = 22,
        /// <summary>
        /// O2
        /// </summary>
        [Description("O2")]
        O2 = 23,
        /// <summary>
        /// 气压。|Gas Pressure
        /// </summary>
        [Description("气压")]
        Gas_Pressure = 24,
        /// <summary>
        /// 土壤水分。|Soil moisture
        /// </summary>
        [Description("土壤水分")]
        Soil_Moisture = 25,
    }
}
