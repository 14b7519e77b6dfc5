using System.Data.Common;
using System.Data;

namespace EqState1
{
    public static class CommonObj
    {
        public static DataTable compDataTable = new DataTable();              // 27JAN2007 object from DATA TABLE LIBRARY
        /// <summary>
        /// Fixed at 21 entries, and a null entry holds no value.
        /// </summary>
        public static double?[] DCValue = new double?[21];                    // Column Values in compDataTable 27JAN2007
    }
}
