using System.Data.SqlClient;
using System.Windows;

namespace EqState1 {
    /// <summary>
    /// Interaction logic for EOSInfo.xaml
    /// </summary>
    public partial class EOSInfo : Window {
        /// <summary>
        /// Window with an empty grid. Its constructor only loads the XAML.
        /// </summary>
        public EOSInfo() { InitializeComponent(); }
    }
}
