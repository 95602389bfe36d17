/*
 * Checks the FlashLink.Util helpers with no device attached: number validation, signed big-endian
 * decoding, trimming of padded byte fields, language-dependent enum descriptions, RSA round trips,
 * and JSON settings files. Tests that change static state, such as the current language or the
 * settings path, save it first and restore it in a finally block, so later tests see the original
 * values.
 */
using FlashLink.config;
using FlashLink.Model;
using FlashLink.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace FlashLink.Tests
{
    public class UtilTests
    {
        [Theory]
        [InlineData("12", true)]
        [InlineData("-3.5", true)]
        [InlineData("3276.7", true)]
        [InlineData("1.25", false)]
        [InlineData("abc", false)]
        [InlineData("1.", false)]
        [InlineData("", false)]
        public void IsValidNumberTakesAtMostOneDecimal(string value, bool valid)
        {
            // At most one decimal digit is accepted. "3276.7" times ten is 32767, the top of a
            // signed 16-bit value, and it still passes; "1." and "" are rejected.
            Assert.Equal(valid, value.IsValidNumber());
        }

        [Fact]
        public void BytesToIntReadsSignedBigEndian()
        {
            // The bytes form a two's-complement 16-bit value: 0x8001 is 32769 − 65536 = -32767,
            // and 0xFFF4 is 65524 − 65536 = -12.
            Assert.Equal(-32767, new List<byte> { 0x80, 0x01 }.BytesToInt());
            Assert.Equal(-12, new List<byte> { 0xFF, 0xF4 }.BytesToInt());
            Assert.Equal(300, new List<byte> { 0x01, 0x2C }.BytesToInt());
            Assert.Equal(32000, new List<byte> { 0x00, 0x00, 0x7D, 0x00 }.BytesToInt());
        }

        [Fact]
        public void GetValidByteArrayStopsAtPadding()
        {
            // Both 0x00 and 0xFF end the field, and any bytes after the first one, such as 0x43
            // here, are dropped.
            Assert.Equal(new byte[] { 0x41, 0x42 }, new List<byte> { 0x41, 0x42, 0x00, 0x43 }.GetValidByteArray());
            Assert.Equal(new byte[] { 0x41 }, new List<byte> { 0x41, 0xFF, 0xFF }.GetValidByteArray());
        }

        [Fact]
        public void GetDescriptionFollowsTheLanguage()
        {
            var language = LanguageResourceHelper.CurrentLanguage;
            try
            {
                LanguageResourceHelper.CurrentLanguage = GlobalConstants.LanguageEnglish;
                Assert.Equal("Stop by number", EnumStopWay.StopByTimes.GetDescription());
                // Under English, EnumStopWay.None still yields the Chinese text.
                Assert.Equal("无数据", EnumStopWay.None.GetDescription());
                LanguageResourceHelper.CurrentLanguage = GlobalConstants.LanguageChinese;
                Assert.Equal("按记录次数停止", EnumStopWay.StopByTimes.GetDescription());
            }
            finally
            {
                LanguageResourceHelper.CurrentLanguage = language;
            }
        }

        [Fact]
        public void RsaRoundTripsTextLongerThanOneBlock()
        {
            // One hundred JSON entries, including non-ASCII text, make the plaintext longer than
            // one RSA block, so the encryption has to split it into blocks.
            var text = "{\"DataList\":[" + string.Join(",", Enumerable.Range(0, 100).Select(i => "{\"Chain1Value\":" + i + ",\"Remark\":\"温度\"}")) + "]}";

            var encrypted = RSAHelper.RsaEncrypt(text);

            Assert.DoesNotContain("Chain1Value", encrypted);
            Assert.Equal(text, RSAHelper.RsaDecrypt(encrypted));
        }

        [Fact]
        public void RsaRefusesTextItDidNotWrite()
        {
            // 256 bytes of 7 decode from Base64 but were not made by RsaEncrypt, so decryption
            // must throw.
            Assert.ThrowsAny<Exception>(() => RSAHelper.RsaDecrypt(Convert.ToBase64String(Enumerable.Repeat((byte)7, 256).ToArray())));
        }

        [Fact]
        public void SettingHelperSavesAndReadsBack()
        {
            // The GUID folder does not exist yet, so a successful read-back shows that SaveSetting
            // creates the missing folder.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "commonSetting.json");

            SettingHelper.SaveSetting(new CommonSetting { Language = GlobalConstants.LanguageEnglish, AutoDownload = true }, path);
            var setting = SettingHelper.GetSetting<CommonSetting>(path);

            Assert.Equal(GlobalConstants.LanguageEnglish, setting.Language);
            Assert.True(setting.AutoDownload);
        }

        [Fact]
        public void SettingHelperFallsBackToTheShippedDefaultsAndSavesToTheUserFile()
        {
            var userPath = SettingHelper.CommonSettingPath;
            try
            {
                var path = SettingHelper.CommonSettingPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "commonSetting.json");

                // There is no file at the new path, so the settings come from the defaults in the
                // config folder under the base directory.
                var setting = SettingHelper.GetSetting<CommonSetting>(SettingHelper.CommonSettingPath);

                Assert.Equal(GlobalConstants.LanguageChinese, setting.Language);
                Assert.False(setting.AutoDownload);
                Assert.Equal(path, SettingHelper.CommonSettingPath);

                setting.AutoDownload = true;
                SettingHelper.SaveSetting(setting, SettingHelper.CommonSettingPath);

                Assert.True(SettingHelper.GetSetting<CommonSetting>(path).AutoDownload);
                // Saving wrote only to the user path; the default file in the base directory still
                // holds AutoDownload false.
                Assert.False(SettingHelper.GetSetting<CommonSetting>(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config", "commonSetting.json")).AutoDownload);
            }
            finally
            {
                SettingHelper.CommonSettingPath = userPath;
            }
        }
    }
}
