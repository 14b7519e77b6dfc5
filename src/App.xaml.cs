using System.Windows;

namespace EqState1 {
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application { }
}
