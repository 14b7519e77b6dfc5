/*
 * xUnit tests for ChemEMod: ShowVal is checked on NaN, negative, small, whole, long, large and
 * tiny values and under a German culture, and ValidPWD is checked to refuse when the registry
 * holds no password or a wrong one. Registry tests work under the current user and delete their
 * key afterwards.
 */
using System.Globalization;
using System.Threading;
using Microsoft.Win32;
using Xunit;

namespace EqState1.Tests
{
    public class ChemEModTests
    {
        [Theory]
        [InlineData(double.NaN, 3, "")]         // no value: empty text
        [InlineData(-2.5, 2, "-2.5")]           // negative value keeps its sign
        [InlineData(0.05, 3, "0.0500")]         // decimal text padded with zeros
        [InlineData(25.0, 3, "25.0")]           // whole number gets a point and a zero
        [InlineData(123.456789, 6, "123.45")]   // long text cut to 6 characters
        [InlineData(1234567.0, 3, "1235000")]   // integer digits are never cut
        [InlineData(2.5e-16, 3, "2.5E-16")]     // below 1e-15: exponent text, neither padded nor cut
        public void ShowVal_FormatsSignificantDigits(double value, int digits, string expected)
        {
            // A fresh instance per row, so one case's state cannot leak into another.
            Assert.Equal(expected, new ChemEMod().ShowVal(value, digits));
        }

        [Fact]
        public void ShowVal_UsesTheCulturesDecimalSeparator()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // The finally block restores the thread's culture, so later tests on this thread keep
            // their own decimal separator.
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                Assert.Equal("2,50", new ChemEMod().ShowVal(2.5, 4));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        private const string TestProgram = "EqState1TestOnly";
        /// <summary>
        /// A test-only program name keeps these writes apart from real settings.
        /// </summary>
        private const string TestKey = @"Software\SellaDor\" + TestProgram;

        [Fact]
        public void ValidPWD_RefusesWhenNothingIsStored()
        {
            // Passing false means no exception when the key is already absent.
            Registry.CurrentUser.DeleteSubKeyTree(TestKey, false);
            Assert.False(new ChemEMod().ValidPWD(TestProgram, "T5E7"));
        }

        [Fact]
        public void ValidPWD_RefusesAWrongStoredPassword()
        {
            try
            {
                // SetValue creates the Startup subkey if it does not exist.
                Registry.SetValue(@"HKEY_CURRENT_USER\" + TestKey + @"\Startup", "EMail", "tester@example.com");
                Registry.SetValue(@"HKEY_CURRENT_USER\" + TestKey + @"\Startup", "Password", "WRONG1");
                Assert.False(new ChemEMod().ValidPWD(TestProgram, "T5E7"));
            }
            finally
            {
                // Runs even when the assertion fails.
                Registry.CurrentUser.DeleteSubKeyTree(TestKey, false);
            }
        }
    }
}
