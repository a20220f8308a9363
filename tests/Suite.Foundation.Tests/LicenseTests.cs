using System;
using System.Globalization;
using System.IO;
using Suite.Foundation;
using Suite.Foundation.Converters;
using Xunit;

namespace Suite.Foundation.Tests
{
    public class LicenseTests : IDisposable
    {
        private readonly LicenseFileScope _scope = new LicenseFileScope();

        public void Dispose() => _scope.Dispose();

        private static void RegisterTrialDaysAgo(int days)
        {
            TrialHandler.RegisterTrial();
            LicenseFileHandler.SetValue("TimeIdentifier",
                UnixTimeConverter.ToDBTime(DateTime.Now.AddDays(-days)).ToString(CultureInfo.InvariantCulture));
        }

        [Fact]
        public void TrialRegisteredNowIsValidForFourteenDays()
        {
            Assert.False(TrialHandler.IsTrialRegistered());

            TrialHandler.RegisterTrial();

            Assert.True(TrialHandler.IsTrialRegistered());
            Assert.Equal(14, TrialHandler.GetTrialDaysLeft());
            Assert.True(TrialHandler.IsTrialStillValid());
        }

        [Fact]
        public void TrialRegisteredFifteenDaysAgoHasExpired()
        {
            RegisterTrialDaysAgo(15);

            Assert.True(TrialHandler.IsTrialRegistered());
            Assert.Equal(-1, TrialHandler.GetTrialDaysLeft());
            Assert.False(TrialHandler.IsTrialStillValid());
        }

        [Fact]
        public void TrialOfOtherHardwareIsInvalid()
        {
            TrialHandler.RegisterTrial();
            LicenseFileHandler.SetValue("HardwareId", "another machine");

            Assert.Equal(14, TrialHandler.GetTrialDaysLeft());
            Assert.False(TrialHandler.IsTrialStillValid());
        }

        [Fact]
        public void LicenseFileValuesRoundTripEncrypted()
        {
            LicenseFileHandler.SetValue("Key", "first");
            LicenseFileHandler.SetValue("Key", "second");
            LicenseFileHandler.SetValue("Other", "kept");

            var stored = File.ReadAllText(LicenseFileHandler.LicenseFilePath);
            Assert.DoesNotContain("second", stored);
            Assert.Equal("<Data><Key>second</Key><Other>kept</Other></Data>", Cryptography.Decrypt(stored));
            Assert.Equal("second", LicenseFileHandler.GetValue("Key"));

            LicenseFileHandler.RemoveValue("Key");

            Assert.Null(LicenseFileHandler.GetValue("Key"));
            Assert.Equal("<Data><Other>kept</Other></Data>", Cryptography.Decrypt(File.ReadAllText(LicenseFileHandler.LicenseFilePath)));
        }

        [Fact]
        public void RefusedKeyLeavesLicenceToTheTrial()
        {
            const string key = "ABCDE-FGHIJKL";
            Assert.False(License.CheckLicenseKey(key));
            License.AddLicenseValue(key);

            Assert.True(License.IsSerialKeyEntered);
            Assert.Equal(key, License.GetDecryptedLicense());
            Assert.False(License.IsLicenseInternal);
            Assert.False(License.IsProductLicenced);
            Assert.False(License.CheckForLicensedProductProfile);

            TrialHandler.RegisterTrial();
            Assert.True(License.IsProductLicenced);
            Assert.True(License.CheckForLicensedProductProfile);
            Assert.True(License.CheckForLicensedProductRate);
            Assert.True(License.CheckForLicensedProductField);

            RegisterTrialDaysAgo(15);
            Assert.False(License.IsProductLicenced);
            Assert.False(License.CheckForLicensedProductRate);

            License.RemoveLicenseValue();
            Assert.False(License.IsSerialKeyEntered);
            Assert.Equal("User has no license", License.GetDecryptedLicense());
        }
    }
}
