using System.Windows;

namespace EqState1 {
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : Window {
        /// <summary>
        /// Window with an empty grid. The Instructions button in the main window shows it.
        /// </summary>
        public Window1() { InitializeComponent(); }
    }
}
