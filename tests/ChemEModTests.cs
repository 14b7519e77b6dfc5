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
        public void ShowVal_FormatsSignificantDigits(double value, int digits, string expected)
        {
            Assert.Equal(expected, new ChemEMod().ShowVal(value, digits));
        }

        private const string TestProgram = "EqState1TestOnly";
        private const string TestKey = @"Software\SellaDor\" + TestProgram;

        [Fact]
        public void ValidPWD_RefusesWhenNothingIsStored()
        {
            Registry.CurrentUser.DeleteSubKeyTree(TestKey, false);
            Assert.False(new ChemEMod().ValidPWD(TestProgram, "T5E7"));
        }

        [Fact]
        public void ValidPWD_RefusesAWrongStoredPassword()
        {
            try
            {
                Registry.SetValue(@"HKEY_CURRENT_USER\" + TestKey + @"\Startup", "EMail", "tester@example.com");
                Registry.SetValue(@"HKEY_CURRENT_USER\" + TestKey + @"\Startup", "Password", "WRONG1");
                Assert.False(new ChemEMod().ValidPWD(TestProgram, "T5E7"));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(TestKey, false);
            }
        }
    }
}
