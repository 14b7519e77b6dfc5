using System.Data.SqlClient;
using System.Windows;

namespace EqState1 {
    /// <summary>
    /// Interaction logic for DbInstructions.xaml
    /// </summary>
    public partial class DbInstructions : Window {
        /// <summary>
        /// Window with an empty grid. The Instructions button in Window2 shows it.
        /// </summary>
        public DbInstructions() { InitializeComponent(); }
    }
}
