/*
 * Loads component property rows from a SQL Server table and computes molar volume, compressibility
 * factor and density at a typed temperature (°C) and pressure (bar) using a series of equations of
 * state. Picking a component copies fourteen numeric columns into CData. The temperature and
 * pressure focus handlers use the critical temperature and Antoine coefficients to set the phase
 * flags AboveTc, VapState and LiqState, and each equation method reads those flags to choose a
 * vapor root, a liquid root or both. Solve runs three equations, plus six more only when Upgrd is
 * true. Each method iterates a damped fixed-point loop against PrecLim and writes its results
 * straight into named text boxes.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Media;
using Microsoft.Win32;

namespace EqState1
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// ProgramName and ProgramID are passed together to ChemEMod.ValidPWD in the constructor
        /// and to ChemEMod.UpGrade in BtnUpgrd_Click, and the bool returned decides Upgrd.
        /// </summary>
        private const string ProgramName = "EqState1";
        private const string ProgramID = "T5E7";
        /// <summary>
        /// When false, Btn_Solve stops after the virial, Van der Waals and Redlich-Kwong methods,
        /// ClearData skips the extended rows, Btn_EqCal does nothing, and Press_LostFocus skips
        /// phase detection.
        /// </summary>
        private bool Upgrd;
        /// <summary>
        /// Gas constant in cm³·bar/(mol·K), which matches pressure in bar, temperature in Kelvin
        /// and molar volume in cm³/mol throughout the equations.
        /// </summary>
        private const double GasR = 83.14;
        /// <summary>
        /// Set by TempFunction for temperatures below -187 °C. While true, Btn_Solve and Btn_EqCal
        /// return without doing anything.
        /// </summary>
        private bool OutRange;
        /// <summary>
        /// Set in ComboBox_Changed when CData[0] is NaN. Every method then prints "no MW" in place
        /// of a density.
        /// </summary>
        private bool MissingMW;
        private bool MissingAC;
        /// <summary>
        /// AboveTc, VapState and LiqState are phase flags written by TempFunction and
        /// PressFunction. Btn_EqCal, the focus handlers and a checked HTHP box clear VapState and
        /// LiqState. LiqState replaces the vapor cells (columns 3–5) with "Liquid". AboveTc or
        /// VapState makes the two-parameter cubic methods skip their liquid root.
        /// </summary>
        private bool AboveTc;
        private bool VapState;
        private bool LiqState;
        /// <summary>
        /// EquilTemp and EquilPress are shared. Btn_EqCal can write both, TempFunction writes
        /// EquilPress, and PressFunction writes EquilTemp but compares the pressure against
        /// whatever EquilPress was stored last.
        /// </summary>
        private double EquilTemp;
        private double EquilPress;
        /// <summary>
        /// Relative convergence tolerance: a loop stops once |vNew − vPrev| / vNew drops to this
        /// value.
        /// </summary>
        private readonly double PrecLim = Properties.Settings.Default.PrecLim;
        /// <summary>
        /// Iteration cap for every volume loop. Some loops test it in the while condition and
        /// others test it in the body to report "NC".
        /// </summary>
        private readonly int IterLim = 600;
        /// <summary>
        /// Read from configuration when the window is created. Window_Loaded tries this string
        /// before it asks the user for a database file.
        /// </summary>
        private string dbcon = ConfigurationManager.ConnectionStrings["EqState1.Properties.Settings.CompConnString"].ConnectionString;
        private SqlDataAdapter CompsDataAdapt = new SqlDataAdapter();
        /// <summary>
        /// Holds the selected component's values, from table columns 2–15. Index 0 is molecular
        /// weight, 4 critical temperature (K), 5 critical pressure, 6 critical volume, 7 acentric
        /// factor, 8–10 Stryjek-Vera correction factors, and 11–13 Antoine coefficients. A database
        /// null becomes NaN.
        /// </summary>
        private double[] CData = new double[14];

        public MainWindow()
        {
            InitializeComponent();
            ChemEMod module = new ChemEMod();
            // ValidPWD's result is stored before Upgrd_Form runs, so the upgraded controls are
            // enabled from the start only when the check passes.
            Upgrd = module.ValidPWD(ProgramName, ProgramID);
            if (Upgrd)
            {
                Upgrd_Form();
            }
        }

        /// <summary>
        /// Fills CommonObj.compDataTable and binds the component combo box to it. If the configured
        /// connection throws for any reason, the user picks an .mdf file, the settings are
        /// refreshed, and DbConnect runs again with the new string. An exception from that second
        /// attempt is not caught here.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                DbConnect(dbcon);
            }
            catch
            {
                // DbOpen never returns null. It returns either a connection string built from the
                // picked file or a default LocalDB string.
                string connString = DbOpen();
                Properties.Settings.Default["CompConnString"] = connString;
                ConfigurationManager.RefreshSection("connectionStrings");
                Properties.Settings.Default.Reload();
                // The string returned by DbOpen is used directly, so this retry does not depend on
                // the reloaded settings.
                DbConnect(connString);
            }
            finally
            {
                // The finally block binds the table and selects the first row even when loading
                // failed. An empty table therefore leaves the selection with no row to read.
                EOSCombo.DataContext = CommonObj.compDataTable;
                EOSComboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Opens the given connection and fills the shared table with every column of tbl_Comps.
        /// The using block disposes the connection even if Open or Fill throws.
        /// </summary>
        private void DbConnect(string DbConnection)
        {
            using (SqlConnection connection = new SqlConnection(DbConnection))
            {
                connection.Open();
                CompsDataAdapt = new SqlDataAdapter("SELECT * FROM tbl_Comps", connection);
                // Fill adds the query's rows to CommonObj.compDataTable. ComboBox_Changed reads
                // that table by row index and column position.
                CompsDataAdapt.Fill(CommonObj.compDataTable);
                connection.Close();
            }
        }

        /// <summary>
        /// Asks the user for an .mdf file and turns it into a LocalDB connection string that
        /// attaches that file with Windows authentication.
        /// </summary>
        private string DbOpen()
        {
            MessageBox.Show("Connect to Component Database File");
            OpenFileDialog dialog = new OpenFileDialog
            {
                FileName = "Components",
                DefaultExt = ".mdf",
                Filter = "SQL Server DB Files (.mdf)|*.mdf"
            };
            if (dialog.ShowDialog() == true)
            {
                string fileName = dialog.FileName;
                // The file path is wrapped in quotes so that paths containing spaces stay one
                // AttachDbFilename value.
                return "Data Source=(LocalDB)\\MSSQLLocalDB;AttachDbFilename=\"" + fileName + "\";Integrated Security=True;Connect Timeout=30";
            }
            // Returned when the dialog is cancelled. It points at Components.mdf under the
            // |DataDirectory| substitution folder.
            return "Data Source = (LocalDB)\\MSSQLLocalDB; AttachDbFilename =|DataDirectory|\\Components.mdf; Integrated Security = True; Connect Timeout = 30";
        }

        /// <summary>
        /// Show opens Window2 without blocking, so this window stays usable while it is open.
        /// </summary>
        private void Btn_DBConn(object sender, RoutedEventArgs e)
        {
            Window2 window = new Window2();
            window.Show();
        }

        /// <summary>
        /// Reloads CData from the newly selected row and clears the previous results. Column col+2
        /// of the row goes into CData[col], so CData[4] comes from column 6.
        /// </summary>
        private void ComboBox_Changed(object sender, RoutedEventArgs e)
        {
            ClearData();
            int index = EOSComboBox.SelectedIndex;
            Notification1.Text = "New Calculation, Click SOLVE for Equation Of State Values";
            try
            {
                for (int col = 0; col <= 13; col++)
                {
                    // Nulls become NaN so that each equation method can test for a missing value
                    // with double.IsNaN.
                    if (CommonObj.compDataTable.Rows[index].IsNull(col + 2))
                    {
                        CData[col] = double.NaN;
                    }
                    else
                    {
                        CData[col] = Convert.ToDouble(CommonObj.compDataTable.Rows[index][col + 2]);
                    }
                }
            }
            catch
            {
                // If a read throws partway through, the entries after the failing column keep the
                // previous component's values.
                MessageBox.Show("Component Selection ERROR");
            }
            finally
            {
                // These flags are set in finally, so they reflect CData even after a read error.
                if (double.IsNaN(CData[0]))
                {
                    MissingMW = true;
                    Notification2.Text = "Molecular Weight Missing, CANNOT calculate Densities";
                }
                else
                {
                    MissingMW = false;
                }
                // All three Antoine coefficients are needed. One missing value is enough to set
                // the flag and show the warning.
                if (double.IsNaN(CData[11]) || double.IsNaN(CData[12]) || double.IsNaN(CData[13]))
                {
                    MissingAC = true;
                    Notification3.Text = "Antoine Equation Co-efficients Missing, CANNOT calculate State of Equilibrium";
                }
                else
                {
                    MissingAC = false;
                }
            }
        }

        /// <summary>
        /// Validates the inputs, converts Celsius to Kelvin and runs each equation method in turn.
        /// Each method catches its own errors, so a failure in one does not stop the rest.
        /// </summary>
        private void Btn_Solve(object sender, RoutedEventArgs e)
        {
            // OutRange comes from TempFunction. An invalid temperature blocks the solve silently,
            // and the notification text set at that time is the only feedback.
            if (OutRange)
            {
                return;
            }
            // The empty check runs before ClearData, so the previous results stay visible when
            // input is missing.
            if (Temp.Text == "" || Press.Text == "")
            {
                MessageBox.Show("Need Temperature and Pressure of State", "ERROR of State");
                return;
            }
            string component = EOSComboBox.Text;
            Notification1.Text = "Calculated Properties for Component:  " + component;
            // Notification1 is set first because ClearData clears only Notification3 and
            // Notification4.
            ClearData();
            double temperature, pressure;
            if (!double.TryParse(Temp.Text, out temperature) || !double.TryParse(Press.Text, out pressure))
            {
                MessageBox.Show("Need Temperature and Pressure of State", "ERROR of State");
                return;
            }
            // Temp.Text is in Celsius, and every equation works in Kelvin. For example, 25 becomes
            // 298.15.
            temperature += 273.15;
            // A checked HTHP box clears both phase flags. Every method then attempts its vapor
            // root, and the cubic methods also attempt their liquid root unless AboveTc is set.
            if (HTHPCb.IsChecked.Value)
            {
                VapState = false;
                LiqState = false;
            }
            VirEq(temperature, pressure);
            VDWEq(temperature, pressure);
            RKEq(temperature, pressure);
            // Without the upgrade, the SRK, PR, PRSV, ESD and Dieterici rows are left blank by
            // ClearData.
            if (!Upgrd)
            {
                return;
            }
            SRKEq(temperature, pressure);
            PREq(temperature, pressure);
            PRSV1Eq(temperature, pressure);
            PRSV2Eq(temperature, pressure);
            ESDEq(temperature, pressure);
            DEOSEq(temperature, pressure);
        }

        /// <summary>
        /// Truncated virial equation with coefficients estimated from the critical volume alone. It
        /// solves only the vapor root by damped substitution, starting from the ideal-gas volume.
        /// </summary>
        private void VirEq(double Temperature, double Pressure)
        {
            try
            {
                // Without a critical volume, B and C cannot be formed. VE1 is made visible and all
                // three cells show "NC".
                if (double.IsNaN(CData[6]))
                {
                    VE1.Visibility = Visibility.Visible;
                    VE3.Text = "NC";
                    VE4.Text = "NC";
                    VE5.Text = "NC";
                    Notification4.Text = "Critical Volume Needed for Virial Eq. Calculation";
                    return;
                }
                VE1.Visibility = Visibility.Hidden;
                // With LiqState set, no vapor volume is computed.
                if (LiqState)
                {
                    VE3.Text = "Liquid";
                    VE4.Text = "Liquid";
                    VE5.Text = "Liquid";
                }
                else
                {
                    // Both coefficients come from Vc = CData[6]: B = −Vc and C = Vc²/9. For
                    // example, Vc = 90 gives B = −90 and C = 900.
                    double virialB = -CData[6];
                    double virialC = CData[6] * CData[6] / 9.0;
                    double vOld;
                    double vPrev = 0.0;
                    double vNew = GasR * Temperature / Pressure;
                    int iter = 0;
                    do
                    {
                        vOld = vPrev;
                        vPrev = vNew;
                        // Fixed-point form v = (RT/P)(1 + B/v − C/v²), evaluated at the previous
                        // iterate.
                        vNew = GasR * Temperature / Pressure * (1.0 + virialB / vPrev - virialC / (vPrev * vPrev));
                        // If the new value lies closer to the iterate from two steps back than to
                        // the last one, the sequence is oscillating, and the last two are
                        // averaged. For example, vOld = 100, vPrev = 120, vNew = 104 gives 16 > 4,
                        // so vNew becomes 112.
                        if (Math.Abs(vNew - vPrev) > Math.Abs(vNew - vOld))
                        {
                            vNew = (vPrev + vNew) / 2.0;
                        }
                        // A volume below half the ideal-gas volume is treated as a failed vapor
                        // solution unless HTHP is checked. With HTHP checked, the loop carries on
                        // until it converges or reaches IterLim.
                        if (vNew < GasR * Temperature / Pressure / 2.0 && HTHPCb.IsChecked == false)
                        {
                            VE3.Text = "NC";
                            VE4.Text = "NC";
                            VE5.Text = "NC";
                            return;
                        }
                        iter++;
                    } while (Math.Abs((vNew - vPrev) / vNew) > PrecLim && iter < IterLim);
                    // The volume is printed with no decimals, the compressibility factor Z =
                    // Pv/(RT) with four, and the density as MW/v × 1000 with three.
                    VE3.Text = vNew.ToString("F0");
                    // Example: v = 24000 cm³/mol at 1 bar and 300 K gives Z = 24000 / (300 ×
                    // 83.14) = 24000 / 24942 ≈ 0.9622.
                    VE4.Text = (vNew * Pressure / Temperature / GasR).ToString("F4");
                    if (MissingMW)
                    {
                        VE5.Text = "no MW";
                    }
                    else
                    {
                        VE5.Text = (CData[0] / vNew * 1000.0).ToString("F3");
                    }
                }
            }
            catch
            {
                MessageBox.Show("Virial Equation Calculation Error, Check Data", "Calculation ERROR");
            }
        }

        /// <summary>
        /// Van der Waals. The vapor root fills cells 3–5 and the liquid root fills cells 1–2. Each
        /// root has its own damped substitution loop, and the liquid loop is skipped above Tc or
        /// when only vapor applies.
        /// </summary>
        private void VDWEq(double Temperature, double Pressure)
        {
            try
            {
                // Tc and Pc are required. The method leaves its cells blank and explains why in
                // the notifications.
                if (double.IsNaN(CData[4]) || double.IsNaN(CData[5]))
                {
                    Notification3.Text = "Critical Temperature and/or Pressure MISSING for Component";
                    Notification4.Text = "Enter and UPDATE Required Data in Database";
                    return;
                }
                // Example: Tc = 300 K and Pc = 50 bar give b = 83.14 × 300 / 400 ≈ 62.36 cm³/mol
                // and a = 27 × 83.14² × 300² / 3200 ≈ 5.25 × 10⁶.
                double aParam = 27.0 * GasR * GasR * CData[4] * CData[4] / (64.0 * CData[5]);
                double bParam = GasR * CData[4] / (8.0 * CData[5]);
                double vOld;
                double vPrev = 0.0;
                double vNew = GasR * Temperature / Pressure;
                // RT/P + b is constant for the vapor loop, so it is computed once. In the loop, v
                // = RT/P + b − a(v − b)/(P v²).
                double vIdealPlusB = vNew + bParam;
                int iter = 0;
                if (LiqState)
                {
                    VW3.Text = "Liquid";
                    VW4.Text = "Liquid";
                    VW5.Text = "Liquid";
                }
                else
                {
                    bool vaporFailed = false;
                    do
                    {
                        vOld = vPrev;
                        vPrev = vNew;
                        vNew = vIdealPlusB - aParam * (vPrev - bParam) / (Pressure * vPrev * vPrev);
                        if (Math.Abs(vNew - vPrev) > Math.Abs(vNew - vOld))
                        {
                            vNew = (vPrev + vNew) / 2.0;
                        }
                        // An iterate below b/2 is reported as "NC" unless HTHP is checked. The
                        // break, together with vaporFailed, skips writing the vapor results but
                        // still lets the liquid root be attempted.
                        if (vNew < bParam / 2.0 && HTHPCb.IsChecked == false)
                        {
                            VW3.Text = "NC";
                            VW4.Text = "NC";
                            VW5.Text = "NC";
                            vaporFailed = true;
                            break;
                        }
                        iter++;
                    } while (Math.Abs((vNew - vPrev) / vNew) > PrecLim && iter < IterLim);
                    if (!vaporFailed)
                    {
                        VW3.Text = vNew.ToString("F0");
                        VW4.Text = (vNew * Pressure / GasR / Temperature).ToString("F4");
                        if (MissingMW)
                        {
                            VW5.Text = "no MW";
                        }
                        else
                        {
                            VW5.Text = (CData[0] / vNew * 1000.0).ToString("F3");
                        }
                    }
                }
                // Above the critical temperature no liquid root is reported. VapState makes the
                // liquid cells say "Vapor" in the same way.
                if (AboveTc)
                {
                    VW1.Text = "NA >Tc";
                    VW2.Text = "NA >Tc";
                    return;
                }
                if (VapState)
                {
                    VW1.Text = "Vapor";
                    VW2.Text = "Vapor";
                    return;
                }
                // The liquid loop starts at b, the smallest meaningful volume, so it moves toward
                // the smallest root of the cubic rather than the vapor one.
                vPrev = 0.0;
                vNew = bParam;
                iter = 0;
                do
                {
                    vOld = vPrev;
                    vPrev = vNew;
                    // Rearranges v³ − (b + RT/P)v² + (a/P)v − ab/P = 0 to solve for the linear v
                    // term: v = (−v³ + (RT/P + b)v² + ab/P) · P/a.
                    vNew = (Math.Pow(-vPrev, 3.0) + (GasR * Temperature / Pressure + bParam) * vPrev * vPrev + aParam * bParam / Pressure) * Pressure / aParam;
                    if (Math.Abs(vNew - vPrev) > Math.Abs(vNew - vOld))
                    {
                        vNew = (vPrev + vNew) / 2.0;
                    }
                    // A liquid iterate above twice the ideal volume, or one that
                    // exceeds the iteration bound, is reported as "NC". This loop has no bound in
                    // its while condition, so this check is the only thing that stops it.
                    if (vNew > 2.0 * GasR * Temperature / Pressure || iter > IterLim)
                    {
                        VW1.Text = "NC";
                        VW2.Text = "NC";
                        return;
                    }
                    iter++;
                } while (Math.Abs((vNew - vPrev) / vNew) > PrecLim);
                // Liquid volume gets two decimals. The liquid density below is MW/v with no × 1000
                // factor, unlike the vapor cells.
                VW2.Text = vNew.ToString("F2");
                if (MissingMW)
                {
                    VW1.Text = "no MW";
                }
                else
                {
                    VW1.Text = (CData[0] / vNew).ToString("F3");
                }
            }
            catch
            {
                MessageBox.Show("Van der Waals Calculation Error, Check Data", "Calculation ERROR");
            }
        }

        /// <summary>
        /// Redlich-Kwong. It has the same two-root layout and damping as VDWEq, but its attraction
        /// term is divided by √T and has (v + b) in the denominator.
        /// </summary>
        private void RKEq(double Temperature, double Pressure)
        {
            try
            {
                if (double.IsNaN(CData[4]) || double.IsNaN(CData[5]))
                {
                    Notification3.Text = "Critical Temperature and/or Pressure MISSING for Component";
                    Notification4.Text = "Enter and UPDATE Required Data in Database";
                    return;
                }
                double vOld;
                // Here a scales with Tc^2.5, and the iterations divide it by √T. For example, T =
                // Tc = 300 K with Pc = 50 bar gives b = 0.08664 × 83.14 × 300 / 50 ≈ 43.2.
                double aParam = 0.42748 * GasR * GasR * Math.Pow(CData[4], 2.5) / CData[5];
                double bParam = 0.08664 * GasR * CData[4] / CData[5];
                double vPrev = 0.0;
                double vNew = GasR * Temperature / Pressure;
                double vIdealPlusB = vNew + bParam;
                int iter = 0;
                double liquidDenom;
                if (LiqState)
                {
                    RK3.Text = "Liquid";
                    RK4.Text = "Liquid";
                    RK5.Text = "Liquid";
                }
                else
                {
                    bool vaporFailed = false;
                    do
                    {
                        vOld = vPrev;
                        vPrev = vNew;
                        // Vapor form: v = RT/P + b − a(v − b)/(√T P v(v + b)).
                        vNew = vIdealPlusB - aParam * (vPrev - bParam) / (Math.Sqrt(Temperature) * Pressure * vPrev * (vPrev + bParam));
                        if (Math.Abs(vNew - vPrev) > Math.Abs(vNew - vOld))
                        {
                            vNew = (vPrev + vNew) / 2.0;
                        }
                        if (vNew < bParam / 2.0 && HTHPCb.IsChecked == false)
                        {
                            RK3.Text = "NC";
                            RK4.Text = "NC";
                            RK5.Text = "NC";
                            vaporFailed = true;
                            break;
                        }
                        iter++;
                    } while (Math.Abs((vNew - vPrev) / vNew) > PrecLim && iter < IterLim);
                    if (!vaporFailed)
                    {
                        RK3.Text = vNew.ToString("F0");
                        RK4.Text = (vNew * Pressure / GasR / Temperature).ToString("F4");
                        if (MissingMW)
                        {
                            RK5.Text = "no MW";
                        }
                        else
                        {
                            RK5.Text = (CData[0] / vNew * 1000.0).ToString("F3");
                        }
                    }
                }
                if (AboveTc)
                {
                    RK1.Text = "NA >Tc";
                    RK2.Text = "NA >Tc";
                    return;
                }
                if (VapState)
                {
                    RK1.Text = "Vapor";
                    RK2.Text = "Vapor";
                    return;
                }
                // Coefficient of the linear term of the cubic v³ − (RT/P)v² + (a/(P√T) − bRT/P −
                // b²)v − ab/(P√T) = 0, with its sign changed. It does not depend on v, so it is
                // computed once before the liquid loop.
                liquidDenom = bParam * bParam + bParam * GasR * Temperature / Pressure - aParam / Pressure / Math.Sqrt(Temperature);
                vPrev = 0.0;
                vNew = bParam;
                iter = 0;
                do
                {
                    vOld = vPrev;
                    vPrev = vNew;
                    // Solving that cubic for its linear v term gives v = (v³ − RT v²/P − ab/(P√T))
                    // / liquidDenom. The loop starts at b.
                    vNew = (Math.Pow(vPrev, 3.0) - GasR * Temperature * vPrev * vPrev / Pressure - aParam * bParam / (Pressure * Math.Sqrt(Temperature))) / liquidDenom;
                    if (Math.Abs(vNew - vPrev) > Math.Abs(vNew - vOld))
                    {
                        vNew = (vPrev + vNew) / 2.0;
                    }
                    if (vNew > 2.0 * GasR * Temperature / Pressure || iter > IterLim)
                    {
                        RK1.Text = "NC";
                        RK2.Text = "NC";
                        return;
                    }
                    iter++;
                } while (Math.Abs((vNew - vPrev) / vNew) > PrecLim);
                RK2.Text = vNew.ToString("F2");
                if (MissingMW)
                {
                    RK1.Text = "no MW";
                }
                else
                {
                    RK1.Text = (CData[0] / vNew).ToString("F3");
                }
            }
            catch
            {
                MessageBox.Show("Redlich-Kwong Calculation Error, Check Data", "Calculation ERROR");
            }
        }

        /// <summary>
        /// Soave-Redlich-Kwong. It uses Redlich-Kwong's a and b, but with a scaled by Tc² and
        /// multiplied by a temperature function alpha built from the acentric factor in place of
        /// the 1/√T term.
        /// </summary>
        private void SRKEq(double Temperature, double Pressure)
        {
            try
            {
                if (double.IsNaN(CData[4]) || double.IsNaN(CData[5]))
                {
                    Notification3.Text = "Critical Temperature and/or Pressure MISSING for Component";
                    Notification4.Text = "Enter and UPDATE Required Data in Database";
                    return;
                }
                // A missing acentric factor is replaced by 0, and the vapor cells are tinted pink
                // to mark the result as estimated.
                if (double.IsNaN(CData[7]))
                {
                    Notification3.Text = "Acentric Factor (Soave Mod) MISSING for Component";
                    Notification4.Text = "Value of 0.00 used for Calculation, UPDATE Database for Correction";
                    // CData[7] itself is overwritten, so later methods in the same solve see 0.0
                    // rather than NaN until another component is selected.
                    CData[7] = 0.0;
                    SR3.Background = Brushes.Pink;
                    SR4.Background = Brushes.Pink;
                    SR5.Background = Brushes.Pink;
                }
                double vOld;
                double aParam = 0.42748 * GasR * GasR * Math.Pow(CData[4], 2.0) / CData[5];
                double bParam = 0.08664 * GasR * CData[4] / CData[5];
                // alpha = (1 + m(1 − √(T/Tc)))², with m a quadratic in ω. For example, ω = 0 gives
                // m = 0.48508, and T/Tc = 0.81 gives 1 + 0.48508 × 0.1 = 1.0485, so alpha ≈
                // 1.0994.
                double alpha = Math.Pow(1.0 + (0.48508 + 1.55171 * CData[7] - 0.15613 * CData[7] * CData[7]) * (1.0 - Math.Sqrt(Temperature / CData[4])), 2.0);
                double vPrev = 0.0;
                double vNew = GasR * Temperature / Pressure;
                double vIdealPlusB = vNew + bParam;
                int iter = 0;
                double liquidDenom;
                if (LiqState)
                {
                    SR3.Text = "Liquid";
                    SR4.Text = "Liquid";
                    SR5.Text = "Liquid";
                }
                else
                {
                    bool vaporFailed = false;
                    do
                    {
                        vOld = vPrev;
                        vPrev = vNew;
                        vNew = vIdealPlusB - alpha * aParam * (vPrev - bParam) / (Pressure * vPrev * (vPrev + bParam));
                        if (Math.Abs(vNew - vPrev) > Math.Abs(vNew - vOld))
                        {
                            vNew = (vPrev + vNew) / 2.0;
                        }
                        if (vNew < bParam / 2.0 && HTHPCb.IsChecked == false)
                        {
                            SR3.Text = "NC";
                            SR4.Text = "NC";
                            SR5.Text = "NC";
                            vaporFailed = true;
                            break;
                        }
                        iter++;
                    } while (Math.Abs((vNew - vPrev) / vNew) > PrecLim && iter < IterLim);
                    if (!vaporFailed)
                    {
                        SR3.Text = vNew.ToString("F0");
                        SR4.Text = (vNew * Pressure / GasR / Temperature).ToString("F4");
                        if (MissingMW)
                        {
                            SR5.Text = "no MW";
                        }
                        else
                        {
                            SR5.Text = (CData[0] / vNew * 1000.0).ToString("F3");
                        }
                    }
                }
                if (AboveTc)
                {
                    SR1.Text = "NA >Tc";
                    SR2.Text = "NA >Tc";
                    return;
                }
                if (VapState)
                {
                    SR1.Text = "Vapor";
                    SR2.Text = "Vapor";
                    return;
                }
                // The same cubic as RK with alpha·a in place of a/√T, multiplied through by P.
                // This is the sign-changed coefficient of the linear v term.
                liquidDenom = Pressure * bParam * bParam + bParam * GasR * Temperature - aParam * alpha;
                vPrev = 0.0;
                vNew = bParam;
                iter = 0;
                do
                {
                    vOld = vPrev;
                    vPrev = vNew;
                    // v = (P v³ − RT v² − abα) / liquidDenom, iterated from b. Both numerator and
                    // denominator carry the extra factor of P.
                    vNew = (Pressure * Math.Pow(vPrev, 3.0) - GasR * Temperature * vPrev * vPrev - aParam * bParam * alpha) / liquidDenom;
                    if (Math.Abs(vNew - vPrev) > Math.Abs(vNew - vOld))
                    {
                        vNew = (vPrev + vNew) / 2.0;
                    }
                    if (vNew > 2.0 * GasR * Temperature / Pressure || iter > IterLim)
                    {
                        SR1.Text = "NC";
                        SR2.Text = "NC";
                        return;
                    }
                    iter++;
                } while (Math.Abs((vNew - vPrev) / vNew) > PrecLim);
                SR2.Text = vNew.ToString("F2");
                if (MissingMW)
                {
                    SR1.Text = "no MW";
                }
                else
                {
                    SR1.Text = (CData[0] / vNew).ToString("F3");
                }
            }
            catch
            {
                MessageBox.Show("Soave-Redlich-Kwong Calculation Error, Check Data", "Calculation ERROR");
            }
        }

        /// <summary>
        /// Peng-Robinson. It uses its own a and b constants and the vapor denominator v² + 2bv −
        /// b², with a kappa correlation that depends on the acentric factor.
        /// </summary>
        private void PREq(double Temperature, double Pressure)
        {
            try
            {
                if (double.IsNaN(CData[4]) || double.IsNaN(CData[5]))
                {
                    Notification3.Text = "Critical Temperature and/or Pressure MISSING for Component";
                    Notification4.Text = "Enter and UPDATE Required Data in Database";
                    return;
                }
                // This branch runs only while CData[7] is still NaN at this point in the solve.
                if (double.IsNaN(CData[7]))
                {
                    Notification3.Text = "Acentric Factor (Soave Mod) MISSING for Component";
                    Notification4.Text = "Value of 0.00 used for Calculation, UPDATE Database for Correction";
                    CData[7] = 0.0;
                    PR3.Background = Brushes.Pink;
                    PR4.Background = Brushes.Pink;
                    PR5.Background = Brushes.Pink;
                }
                double vOld, kappa;
                double aParam = 0.457235 * GasR * GasR * Math.Pow(CData[4], 2.0) / CData[5];
                double bParam = 0.077796 * GasR * CData[4] / CData[5];
                // Acentric factors above 0.49 use the cubic kappa correlation, and others use the
                // quadratic one. For example, ω = 0.2 gives kappa = 0.37464 + 0.30845 − 0.01080 ≈
                // 0.6723.
                if (CData[7] > 0.49)
                {
                    kappa = 0.379642 + 1.48503 * CData[7] - 0.164423 * CData[7] * CData[7] + 0.016666 * Math.Pow(CData[7], 3.0);
                }
                else
                {
                    kappa = 0.37464 + 1.54226 * CData[7] - 0.26992 * CData[7] * CData[7];
                }
                double alpha = Math.Pow(1.0 + kappa * (1.0 - Math.Sqrt(Temperature / CData[4])), 2.0);
                double vPrev = 0.0;
                double vNew = GasR * Temperature / Pressure;
                double vIdealPlusB = vNew + bParam;
                int iter = 0;
                double liquidDenom;
                if (LiqState)
                {
                    PR3.Text = "Liquid";
                    PR4.Text = "Liquid";
                    PR5.Text = "Liquid";
                }
                else
                {
                    bool vaporFailed = false;
                    do
                    {
                        vOld = vPrev;
                        vPrev = vNew;
                        // Vapor form: v = RT/P + b − αa(v − b)/(P(v² + 2bv − b²)).
                        vNew = vIdealPlusB - alpha * aParam * (vPrev - bParam) / (Pressure * (vPrev * vPrev + 2.0 * bParam * vPrev - bParam * bParam));
                        if (Math.Abs(vNew - vPrev) > Math.Abs(vNew - vOld))
                        {
                            vNew = (vPrev + vNew) / 2.0;
                        }
                        if (vNew < bParam / 2.0 && HTHPCb.IsChecked == false)
                        {
                            PR3.Text = "NC";
                            PR4.Text = "NC";
                            PR5.Text = "NC";
                            vaporFailed = true;
                            break;
                        }
                        iter++;
                    } while (Math.Abs((vNew - vPrev) / vNew) > PrecLim && iter < IterLim);
                    if (!vaporFailed)
                    {
                        PR3.Text = vNew.ToString("F0");
                        PR4.Text = (vNew * Pressure / GasR / Temperature).ToString("F4");
                        if (MissingMW)
                        {
                            PR5.Text = "no MW";
                        }
                        else
                        {
                            PR5.Text = (CData[0] / vNew * 1000.0).ToString("F3");
                        }
                    }
                }
                if (AboveTc)
                {
                    PR1.Text = "NA >Tc";
                    PR2.Text = "NA >Tc";
                    return;
                }
                if (VapState)
                {
                    PR1.Text = "Vapor";
                    PR2.Text = "Vapor";
                    return;
                }
                // The Peng-Robinson cubic is v³ + (b − RT/P)v² + (αa/P − 3b² − 2bRT/P)v + (b³ +
                // b²RT/P − αab/P) = 0. This is its linear coefficient with the sign changed.
                liquidDenom = 3.0 * bParam * bParam + 2.0 * bParam * GasR * Temperature / Pressure - aParam * alpha / Pressure;
                vPrev = 0.0;
                vNew = bParam;
                iter = 0;
                do
                {
                    vOld = vPrev;
                    vPrev = vNew;
                    // Solving that cubic for its v term gives this update, iterated from b and
                    // stopped by the size and count test below.
                    vNew = (Math.Pow(vPrev, 3.0) + (bParam - GasR * Temperature / Pressure) * vPrev * vPrev + (Math.Pow(bParam, 3.0) + bParam * bParam * GasR * Temperature / Pressure - alpha * aParam * bParam / Pressure)) / liquidDenom;
                    if (Math.Abs(vNew - vPrev) > Math.Abs(vNew - vOld))
                    {
                        vNew = (vPrev + vNew) / 2.0;
                    }
                    if (vNew > 2.0 * GasR * Temperature / Pressure || iter > IterLim)
                    {
                        PR1.Text = "NC";
                        PR2.Text = "NC";
                        return;
                    }
                    iter++;
                } while (Math.Abs((vNew - vPrev) / vNew) > PrecLim);
                PR2.Text = vNew.ToString("F2");
                if (MissingMW)
                {
                    PR1.Text = "no MW";
                }
                else
                {
                    PR1.Text = (CData[0] / vNew).ToString("F3");
                }
            }
            catch
            {
                MessageBox.Show("Peng-Robinson Calculation Error, Check Data", "Calculation ERROR");
            }
        }

        /// <summary>
        /// PRSV-1. It uses Peng-Robinson's a, b, alpha form, vapor and liquid iterations, with
        /// kappa extended by a single temperature-dependent correction factor CData[8].
        /// </summary>
        private void PRSV1Eq(double Temperature, double Pressure)
        {
            try
            {
                if (double.IsNaN(CData[4]) || double.IsNaN(CData[5]))
                {
                    Notification3.Text = "Critical Temperature and/or Pressure MISSING for Component";
                    Notification4.Text = "Enter and UPDATE Required Data in Database";
                    return;
                }
                if (double.IsNaN(CData[7]))
                {
                    Notification3.Text = "Acentric Factor (Soave Mod) MISSING for Component";
                    Notification4.Text = "Value of 0.00 used for Calculation, UPDATE Database for Correction";
                    CData[7] = 0.0;
                    PS3.Background = Brushes.Pink;
                    PS4.Background = Brushes.Pink;
                    PS5.Background = Brushes.Pink;
                }
                // A missing correction factor is set to 0, which removes the extra kappa term, and
                // the cells are tinted pink.
                if (double.IsNaN(CData[8]))
                {
                    Notification4.Text = "First Correction Factor (Stryjek-Vera) Missing for Component";
                    CData[8] = 0.0;
                    PS3.Background = Brushes.Pink;
                    PS4.Background = Brushes.Pink;
                    PS5.Background = Brushes.Pink;
                }
                double vOld;
                double aParam = 0.457235 * GasR * GasR * Math.Pow(CData[4], 2.0) / CData[5];
                double bParam = 0.077796 * GasR * CData[4] / CData[5];
                // kappa = cubic in ω + κ1(1 + √Tr)(0.7 − Tr) with Tr = T/Tc. The correction term
                // vanishes at Tr = 0.7 and whenever κ1 = 0.
                double kappa = 0.378893 + 1.4897153 * CData[7] - 0.17131848 * CData[7] * CData[7] + 0.0196554 * Math.Pow(CData[7], 3.0) + CData[8] * (1.0 + Math.Sqrt(Temperature / CData[4])) * (0.7 - Temperature / CData[4]);
                double alpha = Math.Pow(1.0 + kappa * (1.0 - Math.Sqrt(Temperature / CData[4])), 2.0);
                double vPrev = 0.0;
                double vNew = GasR * Temperature / Pressure;
                double vIdealPlusB = vNew + bParam;
                int iter = 0;
                double liquidDenom;
                if (LiqState)
                {
                    PS3.Text = "Liquid";
                    PS4.Text = "Liquid";
                    PS5.Text = "Liquid";
                }
                else
                {
                    bool vaporFailed = false;
                    do
                    {
                        vOld = vPrev;
                        vPrev = vNew;
                        vNew = vIdealPlusB - alpha * aParam * (vPrev - bParam) / (Pressure * (vPrev * vPrev + 2.0 * bParam * vPrev - bParam * bParam));
                        if (Math.Abs(vNew - vPrev) > Math.Abs(vNew - vOld))
                        {
                            vNew = (vPrev + vNew) / 2.0;
                        }
                        if (vNew < bParam / 2.0 && HTHPCb.IsChecked == false)
                        {
                            PS3.Text = "NC";
                            PS4.Text = "NC";
                            PS5.Text = "NC";
                            vaporFailed = true;
                            break;
                        }
                        iter++;
                    } while (Math.Abs((vNew - vPrev) / vNew) > PrecLim && iter < IterLim);
                    if (!vaporFailed)
                    {
                        PS3.Text = vNew.ToString("F0");
                        PS4.Text = (vNew * Pressure / GasR / Temperature).ToString("F4");
                        if (MissingMW)
                        {
                            PS5.Text = "no MW";
                        }
                        else
                        {
                            PS5.Text = (CData[0] / vNew * 1000.0).ToString("F3");
                        }
                    }
                }
                if (AboveTc)
                {
                    PS1.Text = "NA >Tc";
                    PS2.Text = "NA >Tc";
                    return;
                }
                if (VapState)
                {
                    PS1.Text = "Vapor";
                    PS2.Text = "Vapor";
                    return;
                }
                liquidDenom = 3.0 * bParam * bParam + 2.0 * bParam * GasR * Temperature / Pressure - aParam * alpha / Pressure;
                vPrev = 0.0;
                vNew = bParam;
                iter = 0;
                do
                {
                    vOld = vPrev;
                    vPrev = vNew;
                    vNew = (Math.Pow(vPrev, 3.0) + (bParam - GasR * Temperature / Pressure) * vPrev * vPrev + (Math.Pow(bParam, 3.0) + bParam * bParam * GasR * Temperature / Pressure - alpha * aParam * bParam / Pressure)) / liquidDenom;
                    if (Math.Abs(vNew - vPrev) > Math.Abs(vNew - vOld))
                    {
                        vNew = (vPrev + vNew) / 2.0;
                    }
                    if (vNew > 2.0 * GasR * Temperature / Pressure || iter > IterLim)
                    {
                        PS1.Text = "NC";
                        PS2.Text = "NC";
                        return;
                    }
                    iter++;
                } while (Math.Abs((vNew - vPrev) / vNew) > PrecLim);
                PS2.Text = vNew.ToString("F2");
                if (MissingMW)
                {
                    PS1.Text = "no MW";
                }
                else
                {
                    PS1.Text = (CData[0] / vNew).ToString("F3");
                }
            }
            catch
            {
                MessageBox.Show("PRSV-1 Calculation Error, Check Data", "Calculation ERROR");
            }
        }

        /// <summary>
        /// PRSV-2. It matches PRSV1Eq except that the kappa correction also uses CData[9] and
        /// CData[10].
        /// </summary>
        private void PRSV2Eq(double Temperature, double Pressure)
        {
            try
            {
                if (double.IsNaN(CData[4]) || double.IsNaN(CData[5]))
                {
                    Notification3.Text = "Critical Temperature and/or Pressure MISSING for Component";
                    Notification4.Text = "Enter and UPDATE Required Data in Database";
                    return;
                }
                if (double.IsNaN(CData[7]))
                {
                    Notification3.Text = "Acentric Factor (Soave Mod) MISSING for Component";
                    Notification4.Text = "Value of 0.00 used for Calculation, UPDATE Database for Correction";
                    CData[7] = 0.0;
                    PV3.Background = Brushes.Pink;
                    PV4.Background = Brushes.Pink;
                    PV5.Background = Brushes.Pink;
                }
                // If any one of the three correction factors is missing, all three are zeroed. A
                // valid κ1 is then discarded too, and the cells are tinted pink.
                if (double.IsNaN(CData[8]) || double.IsNaN(CData[9]) || double.IsNaN(CData[10]))
                {
                    Notification4.Text = "Correction Factors (Stryjek-Vera 2nd mod) Missing for Component";
                    CData[8] = 0.0;
                    CData[9] = 0.0;
                    CData[10] = 0.0;
                    PV3.Background = Brushes.Pink;
                    PV4.Background = Brushes.Pink;
                    PV5.Background = Brushes.Pink;
                }
                double vOld;
                double aParam = 0.457235 * GasR * GasR * Math.Pow(CData[4], 2.0) / CData[5];
                double bParam = 0.077796 * GasR * CData[4] / CData[5];
                // The correction multiplier is κ1 + κ2(κ3 − Tr)(1 − √Tr), applied to (1 + √Tr)(0.7
                // − Tr). With κ2 = 0 this reduces to the PRSV-1 kappa.
                double kappa = 0.378893 + 1.4897153 * CData[7] - 0.17131848 * CData[7] * CData[7] + 0.0196554 * Math.Pow(CData[7], 3.0) + (CData[8] + CData[9] * (CData[10] - Temperature / CData[4]) * (1.0 - Math.Sqrt(Temperature / CData[4]))) * (1.0 + Math.Sqrt(Temperature / CData[4])) * (0.7 - Temperature / CData[4]);
                double alpha = Math.Pow(1.0 + kappa * (1.0 - Math.Sqrt(Temperature / CData[4])), 2.0);
                double vPrev = 0.0;
                double vNew = GasR * Temperature / Pressure;
                double vIdealPlusB = vNew + bParam;
                int iter = 0;
                double liquidDenom;
                if (LiqState)
                {
                    PV3.Text = "Liquid";
                    PV4.Text = "Liquid";
                    PV5.Text = "Liquid";
                }
                else
                {
                    bool vaporFailed = false;
                    do
                    {
                        vOld = vPrev;
                        vPrev = vNew;
                        vNew = vIdealPlusB - alpha * aParam * (vPrev - bParam) / (Pressure * (vPrev * vPrev + 2.0 * bParam * vPrev - bParam * bParam));
                        if (Math.Abs(vNew - vPrev) > Math.Abs(vNew - vOld))
                        {
                            vNew = (vPrev + vNew) / 2.0;
                        }
                        if (vNew < bParam / 2.0 && HTHPCb.IsChecked == false)
                        {
                            PV3.Text = "NC";
                            PV4.Text = "NC";
                            PV5.Text = "NC";
                            vaporFailed = true;
                            break;
                        }
                        iter++;
                    } while (Math.Abs((vNew - vPrev) / vNew) > PrecLim && iter < IterLim);
                    if (!vaporFailed)
                    {
                        PV3.Text = vNew.ToString("F0");
                        PV4.Text = (vNew * Pressure / GasR / Temperature).ToString("F4");
                        if (MissingMW)
                        {
                            PV5.Text = "no MW";
                        }
                        else
                        {
                            PV5.Text = (CData[0] / vNew * 1000.0).ToString("F3");
                        }
                    }
                }
                if (AboveTc)
                {
                    PV1.Text = "NA >Tc";
                    PV2.Text = "NA >Tc";
                    return;
                }
                if (VapState)
                {
                    PV1.Text = "Vapor";
                    PV2.Text = "Vapor";
                    return;
                }
                liquidDenom = 3.0 * bParam * bParam + 2.0 * bParam * GasR * Temperature / Pressure - aParam * alpha / Pressure;
                vPrev = 0.0;
                vNew = bParam;
                iter = 0;
                do
                {
                    vOld = vPrev;
                    vPrev = vNew;
                    vNew = (Math.Pow(vPrev, 3.0) + (bParam - GasR * Temperature / Pressure) * vPrev * vPrev + (Math.Pow(bParam, 3.0) + bParam * bParam * GasR * Temperature / Pressure - alpha * aParam * bParam / Pressure)) / liquidDenom;
                    if (Math.Abs(vNew - vPrev) > Math.Abs(vNew - vOld))
                    {
                        vNew = (vPrev + vNew) / 2.0;
                    }
                    if (vNew > 2.0 * GasR * Temperature / Pressure || iter > IterLim)
                    {
                        PV1.Text = "NC";
                        PV2.Text = "NC";
                        return;
                    }
                    iter++;
                } while (Math.Abs((vNew - vPrev) / vNew) > PrecLim);
                PV2.Text = vNew.ToString("F2");
                if (MissingMW)
                {
                    PV1.Text = "no MW";
                }
                else
                {
                    PV1.Text = (CData[0] / vNew).ToString("F3");
                }
            }
            catch
            {
                MessageBox.Show("PRSV-2 Error, Check Data", "Calculation ERROR");
            }
        }

        /// <summary>
        /// Elliott-Suresh-Donohue. It iterates v = Z·RT/P with Z = 1 + repulsive term − attractive
        /// term, both functions of a reduced density eta. It fills only the vapor cells 3–5 and
        /// never reads AboveTc or VapState.
        /// </summary>
        private void ESDEq(double Temperature, double Pressure)
        {
            try
            {
                if (double.IsNaN(CData[4]) || double.IsNaN(CData[5]))
                {
                    Notification3.Text = "Critical Temperature and/or Pressure MISSING for Component";
                    Notification4.Text = "Enter and UPDATE Required Data in Database";
                    return;
                }
                if (double.IsNaN(CData[7]))
                {
                    Notification3.Text = "Acentric Factor (Soave Mod) MISSING for Component";
                    Notification4.Text = "Value of 0.00 used for Calculation, UPDATE Database for Correction";
                    CData[7] = 0.0;
                    ES3.Background = Brushes.Pink;
                    ES4.Background = Brushes.Pink;
                    ES5.Background = Brushes.Pink;
                }
                if (LiqState)
                {
                    ES3.Text = "Liquid";
                    ES4.Text = "Liquid";
                    ES5.Text = "Liquid";
                }
                else
                {
                    double shapeFactor, eta, zRep, zAtt, shapeDev, z1Coef, k1Coef, k2Coef, qCoef, bRatio, yFactor, qFactor;
                    double vOld, vPrev, vNew;
                    int iter;
                    // A checked EScb fixes the shape factor at 1. Every (shapeFactor − 1) term
                    // then vanishes, giving bRatio = 0.0312, qFactor = 1 and energyRatio =
                    // 1/1.023.
                    if (EScb.IsChecked == true)
                    {
                        shapeFactor = 1.0;
                    }
                    else
                    {
                        // Otherwise the shape factor is 1 + 3.535ω + 0.533ω². For example, ω = 0.2
                        // gives 1 + 0.707 + 0.0213 ≈ 1.728.
                        shapeFactor = 1.0 + 3.535 * CData[7] + 0.533 * CData[7] * CData[7];
                    }
                    shapeDev = shapeFactor - 1.0;
                    z1Coef = 9.49 * Math.Pow(shapeFactor, 1.0 / 3.0);
                    k1Coef = 1.7745 * Math.Pow(shapeFactor, 1.0 / 3.0);
                    k2Coef = 1.0617 * Math.Pow(shapeFactor, 1.0 / 3.0);
                    qCoef = 1.90475;
                    // Both ratios are quotients of quadratics in shapeDev. energyRatio enters
                    // yFactor through exp(energyRatio · Tc / T), so yFactor grows as the
                    // temperature falls.
                    double energyRatio = (1.0 + 0.945 * shapeDev + 0.134 * shapeDev * shapeDev) / (1.023 + 2.225 * shapeDev + 0.478 * shapeDev * shapeDev);
                    bRatio = (0.0312 + 0.087 * shapeDev + 0.008 * shapeDev * shapeDev) / (1.0 + 2.455 * shapeDev + 0.732 * shapeDev * shapeDev);
                    // yFactor depends only on T and the component, so it is computed once outside
                    // the loop.
                    yFactor = Math.Exp(energyRatio * CData[4] / Temperature) - k2Coef;
                    qFactor = 1.0 + qCoef * shapeDev;
                    vPrev = 0.0;
                    vNew = GasR * Temperature / Pressure;
                    iter = 0;
                    do
                    {
                        vOld = vPrev;
                        vPrev = vNew;
                        // eta = bRatio · (RTc/Pc) / v, a reduced density that shrinks as the
                        // volume grows, so the ideal-gas start gives a small eta.
                        eta = GasR * CData[4] / CData[5] * bRatio / vPrev;
                        // The repulsive term 4c·eta/(1 − 1.9 eta) is singular at eta = 1/1.9.
                        // Smaller volumes raise it sharply.
                        zRep = 4.0 * shapeFactor * eta / (1.0 - 1.9 * eta);
                        zAtt = z1Coef * qFactor * yFactor * eta / (1.0 + k1Coef * yFactor * eta);
                        vNew = (1.0 + zRep - zAtt) * GasR * Temperature / Pressure;
                        if (Math.Abs(vNew - vPrev) > Math.Abs(vNew - vOld))
                        {
                            vNew = (vPrev + vNew) / 2.0;
                        }
                        // This loop has no HTHP or b/2 collapse test. Exceeding IterLim is its
                        // only "NC" exit, and the count is checked here rather than in the while
                        // condition.
                        if (iter > IterLim)
                        {
                            ES3.Text = "NC";
                            ES4.Text = "NC";
                            ES5.Text = "NC";
                            return;
                        }
                        iter++;
                    } while (Math.Abs((vNew - vPrev) / vNew) > PrecLim);
                    ES3.Text = vNew.ToString("F0");
                    ES4.Text = (vNew * Pressure / GasR / Temperature).ToString("F4");
                    if (MissingMW)
                    {
                        ES5.Text = "no MW";
                    }
                    else
                    {
                        ES5.Text = (CData[0] / vNew * 1000.0).ToString("F3");
                    }
                }
            }
            catch
            {
                MessageBox.Show("Elliot-Suresh-Donohue Calculation Error, Check Data", "Calculation ERROR");
            }
        }

        /// <summary>
        /// Dieterici. It solves v = (RT/P)·exp(−a/(RTv)) + b for the vapor root only, with a and b
        /// taken from Tc and Pc.
        /// </summary>
        private void DEOSEq(double Temperature, double Pressure)
        {
            try
            {
                if (double.IsNaN(CData[4]) || double.IsNaN(CData[5]))
                {
                    Notification3.Text = "Critical Temperature and/or Pressure MISSING for Component";
                    Notification4.Text = "Enter and UPDATE Required Data in Database";
                    return;
                }
                if (LiqState)
                {
                    DT3.Text = "Liquid";
                    DT4.Text = "Liquid";
                    DT5.Text = "Liquid";
                }
                else
                {
                    // a = 4(RTc)²/(Pc e²) and b = a/(4RTc). For example, Tc = 300 K and Pc = 50
                    // bar give a ≈ 6.74 × 10⁶ and b ≈ 67.5.
                    double aParam = 4.0 * Math.Pow(GasR * CData[4], 2.0) / CData[5] / Math.Exp(2.0);
                    double bParam = aParam / (4.0 * GasR * CData[4]);
                    double vOld;
                    double vPrev = 0.0;
                    double vNew = GasR * Temperature / Pressure;
                    int iter = 0;
                    do
                    {
                        vOld = vPrev;
                        vPrev = vNew;
                        vNew = GasR * Temperature / Pressure * Math.Exp(-aParam / (GasR * Temperature * vPrev)) + bParam;
                        if (Math.Abs(vNew - vPrev) > Math.Abs(vNew - vOld))
                        {
                            vNew = (vPrev + vNew) / 2.0;
                        }
                        // As in VirEq, an iterate below half the ideal-gas volume ends the method
                        // with "NC" unless HTHP is checked.
                        if (vNew < GasR * Temperature / Pressure / 2.0 && HTHPCb.IsChecked == false)
                        {
                            DT3.Text = "NC";
                            DT4.Text = "NC";
                            DT5.Text = "NC";
                            return;
                        }
                        iter++;
                    } while (Math.Abs((vNew - vPrev) / vNew) > PrecLim && iter < IterLim);
                    DT3.Text = vNew.ToString("F0");
                    DT4.Text = (vNew * Pressure / GasR / Temperature).ToString("F4");
                    if (MissingMW)
                    {
                        DT5.Text = "no MW";
                    }
                    else
                    {
                        DT5.Text = (CData[0] / vNew * 1000.0).ToString("F3");
                    }
                }
            }
            catch
            {
                MessageBox.Show("Dieterici EOS Calculation Error, Check Data", "Calculation ERROR");
            }
        }

        /// <summary>
        /// Resets the results, the option boxes and the notifications, while keeping the
        /// temperature, pressure and selected component. The phase flags are not reset here.
        /// </summary>
        private void Btn_Clear(object sender, RoutedEventArgs e)
        {
            ClearData();
            rb1Opt.IsChecked = false;
            rb2Opt.IsChecked = false;
            EqStCb.IsChecked = false;
            HTHPCb.IsChecked = false;
            string component = EOSComboBox.Text;
            Notification1.Text = "Component:  " + component + "  Selected";
            Notification2.Text = "";
            Notification3.Text = "";
            Notification4.Text = "";
        }

        /// <summary>
        /// Blanks the result cells and Notification3 and Notification4, and turns pink highlights
        /// back to white. The extended rows are cleared only when Upgrd is true, which matches the
        /// rows Btn_Solve fills.
        /// </summary>
        private void ClearData()
        {
            VE1.Visibility = Visibility.Hidden;
            VE3.Text = "";
            VE4.Text = "";
            VE5.Text = "";
            VW1.Text = "";
            VW2.Text = "";
            VW3.Text = "";
            VW4.Text = "";
            VW5.Text = "";
            RK1.Text = "";
            RK2.Text = "";
            RK3.Text = "";
            RK4.Text = "";
            RK5.Text = "";
            // The first three rows are cleared for everyone because Btn_Solve always fills them.
            if (!Upgrd)
            {
                return;
            }
            SR1.Text = "";
            SR2.Text = "";
            SR3.Text = "";
            SR4.Text = "";
            SR5.Text = "";
            SR3.Background = Brushes.White;
            SR4.Background = Brushes.White;
            SR5.Background = Brushes.White;
            PR1.Text = "";
            PR2.Text = "";
            PR3.Text = "";
            PR4.Text = "";
            PR5.Text = "";
            PR3.Background = Brushes.White;
            PR4.Background = Brushes.White;
            PR5.Background = Brushes.White;
            PS1.Text = "";
            PS2.Text = "";
            PS3.Text = "";
            PS4.Text = "";
            PS5.Text = "";
            PS3.Background = Brushes.White;
            PS4.Background = Brushes.White;
            PS5.Background = Brushes.White;
            PV1.Text = "";
            PV2.Text = "";
            PV3.Text = "";
            PV4.Text = "";
            PV5.Text = "";
            PV3.Background = Brushes.White;
            PV4.Background = Brushes.White;
            PV5.Background = Brushes.White;
            ES3.Text = "";
            ES4.Text = "";
            ES5.Text = "";
            ES3.Background = Brushes.White;
            ES4.Background = Brushes.White;
            ES5.Background = Brushes.White;
            DT3.Text = "";
            DT4.Text = "";
            DT5.Text = "";
            Notification3.Text = "";
            Notification4.Text = "";
        }

        /// <summary>
        /// Computes the two-phase equilibrium point from the Antoine equation and writes the result
        /// back into the missing input box. It then clears the phase flags so the next solve
        /// computes both vapor and liquid roots.
        /// </summary>
        private void Btn_EqCal(object sender, RoutedEventArgs e)
        {
            if (!Upgrd)
            {
                return;
            }
            if (OutRange)
            {
                return;
            }
            // The equilibrium checkbox and one of the two option buttons must be set. The option
            // buttons choose whether temperature or pressure is the given value.
            if (EqStCb.IsChecked == false)
            {
                MessageBox.Show("Check Box for Equlibrium State Calculations", "Calculation WARNING");
                return;
            }
            if (!rb1Opt.IsChecked.Value && !rb2Opt.IsChecked.Value)
            {
                MessageBox.Show("Click on Temperature or Pressure to SET State", "Calculation WARNING");
                return;
            }
            if (double.IsNaN(CData[11]) || double.IsNaN(CData[12]) || double.IsNaN(CData[13]))
            {
                MessageBox.Show("Antoine Equation co-efficients Needed for Calculation", "Parameter ERROR");
                Notification3.Text = "CANNOT Calculate Equilibrium Conditions, Antoine Equation co-efficients Needed";
                Notification4.Text = "UPDATE Database Antoine Equation co-efficients.";
                return;
            }
            // rb1Opt and rb2Opt are tested separately, so each checked option runs its own branch
            // in turn.
            if (rb1Opt.IsChecked.Value)
            {
                if (double.TryParse(Temp.Text, out EquilTemp))
                {
                    // P = 0.01·exp(A − B/(T + C)) with T in °C. For example, A = 16, B = 3000, C =
                    // 230 and T = 70 give exp(6)·0.01 ≈ 4.03 bar.
                    EquilPress = 0.01 * Math.Exp(CData[11] - CData[12] / (EquilTemp + CData[13]));
                    Press.Text = EquilPress.ToString("F2");
                    Notification1.Text = "Equilibrium Pressure calculated -> " + EquilPress.ToString("F2") + " bar";
                    Notification2.Text = "TWO Phase Conditions VAPOR and LIQUID Properties Calculated";
                }
                else
                {
                    MessageBox.Show("State Temperature Needed for Calculation", "Parameter ERROR");
                }
            }
            if (rb2Opt.IsChecked.Value)
            {
                double pressValue;
                if (double.TryParse(Press.Text, out pressValue))
                {
                    EquilPress = pressValue;
                    // The inverse form T = B/(A − ln(100P)) − C. With the same coefficients, P =
                    // 4.0343 gives ln(403.43) = 6 and T = 3000/10 − 230 = 70 °C.
                    EquilTemp = CData[12] / (CData[11] - Math.Log(100.0 * EquilPress)) - CData[13];
                    Temp.Text = EquilTemp.ToString("F2");
                    Notification1.Text = "Equilibrium Temperature calculated -> " + EquilTemp.ToString("F2") + " C";
                    Notification2.Text = "TWO Phase Conditions VAPOR and LIQUID Properties Calculated";
                }
                else
                {
                    MessageBox.Show("State Pressure Needed for Calculation", "Parameter ERROR");
                }
            }
            // Clearing both flags here overrides any vapor-only or liquid-only choice made on
            // focus loss, so both roots are computed at the equilibrium point.
            LiqState = false;
            VapState = false;
            Notification3.Text = "";
            Notification4.Text = "";
        }

        private void Btn_Instruct(object sender, RoutedEventArgs e)
        {
            // Window1 and EOSInfo are opened with Show, so they do not block this window.
            Window1 window = new Window1();
            window.Show();
        }

        private void Btn_Info(object sender, RoutedEventArgs e)
        {
            EOSInfo window = new EOSInfo();
            window.Show();
        }

        /// <summary>
        /// Runs the ChemEMod upgrade with the same name and ID used in the constructor. Upgrd_Form
        /// enables the extra controls only when it returns true.
        /// </summary>
        private void BtnUpgrd_Click(object sender, RoutedEventArgs e)
        {
            ChemEMod module = new ChemEMod();
            Upgrd = module.UpGrade(ProgramName, ProgramID);
            if (Upgrd)
            {
                Upgrd_Form();
            }
        }

        /// <summary>
        /// Enables the equilibrium and HTHP controls, sets the extended rows' backgrounds to white,
        /// and hides the upgrade button so it cannot be pressed again.
        /// </summary>
        private void Upgrd_Form()
        {
            EqStCb.IsEnabled = true;
            rb1Opt.IsEnabled = true;
            rb2Opt.IsEnabled = true;
            btn_StPh.IsEnabled = true;
            HTHPCb.IsEnabled = true;
            SR1.Background = Brushes.White;
            SR2.Background = Brushes.White;
            SR3.Background = Brushes.White;
            SR4.Background = Brushes.White;
            SR5.Background = Brushes.White;
            PR1.Background = Brushes.White;
            PR2.Background = Brushes.White;
            PR3.Background = Brushes.White;
            PR4.Background = Brushes.White;
            PR5.Background = Brushes.White;
            PS1.Background = Brushes.White;
            PS2.Background = Brushes.White;
            PS3.Background = Brushes.White;
            PS4.Background = Brushes.White;
            PS5.Background = Brushes.White;
            PV1.Background = Brushes.White;
            PV2.Background = Brushes.White;
            PV3.Background = Brushes.White;
            PV4.Background = Brushes.White;
            PV5.Background = Brushes.White;
            ES3.Background = Brushes.White;
            ES4.Background = Brushes.White;
            ES5.Background = Brushes.White;
            EScb.Background = Brushes.White;
            DT3.Background = Brushes.White;
            DT4.Background = Brushes.White;
            DT5.Background = Brushes.White;
            btnUpgrd.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Leaving the temperature box clears all notifications and both phase flags, then
        /// recomputes them from the new value. Unparseable text leaves the flags cleared.
        /// </summary>
        private void Temp_LostFocus(object sender, RoutedEventArgs e)
        {
            Notification1.Text = "";
            Notification2.Text = "";
            Notification3.Text = "";
            Notification4.Text = "";
            VapState = false;
            LiqState = false;
            double tempValue;
            if (!double.TryParse(Temp.Text, out tempValue))
            {
                return;
            }
            TempFunction(tempValue);
        }

        /// <summary>
        /// Classifies the state from a Celsius temperature. It sets OutRange and AboveTc, and when
        /// Antoine data exist it compares the entered pressure with the equilibrium pressure to
        /// pick vapor only, liquid only or both.
        /// </summary>
        private void TempFunction(double Temperature)
        {
            try
            {
                // The OutRange guard returns before AboveTc or either phase flag is touched, so
                // those keep their earlier values.
                if (Temperature < -187.0)
                {
                    OutRange = true;
                    Notification3.Text = "Temperature BELOW -187 C Invalid Calculation Conditions";
                    Notification4.Text = "Enter Temperature conditons where Component is Liquid.";
                    return;
                }
                OutRange = false;
                // CData[4] is in Kelvin, so it is converted to Celsius for the comparison. For
                // example, Tc = 400 K means any temperature above 126.85 °C is vapor only.
                if (Temperature > CData[4] - 273.15)
                {
                    Notification2.Text = "State Temperature ABOVE Critical Temperature (" + (CData[4] - 273.15).ToString() + "C); VAPOR Phase only";
                    VapState = true;
                    AboveTc = true;
                }
                else
                {
                    Notification1.Text = "State Temperature BELOW Critical Temperature; TWO Phase possible";
                    AboveTc = false;
                    // Without the upgrade, no equilibrium pressure is computed and only AboveTc is
                    // decided.
                    if (!Upgrd)
                    {
                        return;
                    }
                    if (double.IsNaN(CData[11]) || double.IsNaN(CData[12]) || double.IsNaN(CData[13]))
                    {
                        Notification3.Text = "CANNOT Calculate Equilibrium conditions - MISSING Antoine EQ. constants";
                        Notification4.Text = "UPDATE Database to Input constants if available.";
                        return;
                    }
                    // The EquilPress stored here is also what PressFunction later compares
                    // against.
                    EquilPress = 0.01 * Math.Exp(CData[11] - CData[12] / (Temperature + CData[13]));
                    Notification2.Text = "TWO Phase Equilibrium Pressure: " + EquilPress.ToString("F2") + " bar";
                    if (Press.Text == "")
                    {
                        return;
                    }
                    // There is a ±0.6 % band around EquilPress. With EquilPress = 10 bar, below
                    // 9.94 is vapor only, above 10.06 is liquid only, and between gives both.
                    // Non-numeric pressure text throws here and is reported as a temperature
                    // error.
                    if (Convert.ToDouble(Press.Text) < 0.994 * EquilPress)
                    {
                        VapState = true;
                        Notification3.Text = "Pressure LESS than 99.4% of Equilibrium Pressure";
                        Notification4.Text = "Calculation for VAPOR Phase only.";
                    }
                    else if (Convert.ToDouble(Press.Text) > 1.006 * EquilPress)
                    {
                        LiqState = true;
                        Notification3.Text = "Pressure GREATER than 100.6% of Equilibrium Pressure";
                        Notification4.Text = "Calculation for LIQUID Phase only.";
                    }
                    else
                    {
                        Notification3.Text = "Pressure within 0.6% of Equilibrium Pressure";
                        Notification4.Text = "Calculation for both VAPOR(supercooled?) and LIQUID(superheated?) Phases";
                    }
                }
            }
            catch
            {
                Notification1.Text = "State Temperature ERROR";
                MessageBox.Show("Temperature ERROR");
            }
        }

        /// <summary>
        /// Leaving the pressure box always clears both phase flags. They are recomputed only when
        /// the upgrade is active and the text parses.
        /// </summary>
        private void Press_LostFocus(object sender, RoutedEventArgs e)
        {
            VapState = false;
            LiqState = false;
            if (!Upgrd)
            {
                return;
            }
            double pressValue;
            if (!double.TryParse(Press.Text, out pressValue))
            {
                return;
            }
            PressFunction(pressValue);
        }

        /// <summary>
        /// Sets EquilTemp from the Antoine inverse for the given pressure, and sets AboveTc if
        /// either the entered temperature or that equilibrium temperature reaches Tc. Otherwise it
        /// sets the vapor or liquid flag from the ±0.6 % band.
        /// </summary>
        private void PressFunction(double Pressure)
        {
            try
            {
                if (double.IsNaN(CData[11]) || double.IsNaN(CData[12]) || double.IsNaN(CData[13]))
                {
                    return;
                }
                // Uses the same inverse Antoine form as Btn_EqCal, with the pressure in bar scaled
                // by 100 inside the logarithm.
                EquilTemp = CData[12] / (CData[11] - Math.Log(100.0 * Pressure)) - CData[13];
                double tempValue;
                // Temperatures are in Celsius and Tc is in Kelvin, hence the +273.15 on both
                // sides. Returning here leaves VapState unset, unlike the above-Tc path in
                // TempFunction.
                if ((double.TryParse(Temp.Text, out tempValue) && tempValue + 273.15 >= CData[4]) || EquilTemp + 273.15 >= CData[4])
                {
                    AboveTc = true;
                    return;
                }
                AboveTc = false;
                if (!Upgrd)
                {
                    return;
                }
                Notification3.Text = "TWO Phase Equilibrium Temperature: " + EquilTemp.ToString("F2") + " C";
                if (Temp.Text == "")
                {
                    return;
                }
                // The band is measured against EquilPress as last stored by TempFunction or
                // Btn_EqCal, not against a pressure derived from this call.
                if (Pressure < 0.994 * EquilPress)
                {
                    VapState = true;
                }
                if (Pressure > 1.006 * EquilPress)
                {
                    // With HTHP checked, a pressure above the band does not set LiqState, so the
                    // vapor root is still attempted.
                    if (!HTHPCb.IsChecked.Value)
                    {
                        LiqState = true;
                    }
                }
            }
            catch
            {
                Notification1.Text = "State Pressure ERROR";
                MessageBox.Show("Pressure ERROR");
            }
        }

        /// <summary>
        /// Checking HTHP clears both phase flags. Unchecking it re-derives them from the current
        /// inputs.
        /// </summary>
        private void HTHP_Clicked(object sender, RoutedEventArgs e)
        {
            if (HTHPCb.IsChecked.Value)
            {
                VapState = false;
                LiqState = false;
                return;
            }
            double tempValue, pressValue;
            if (!double.TryParse(Temp.Text, out tempValue))
            {
                return;
            }
            // TempFunction must run first, because it stores the EquilPress that PressFunction's
            // band test reads.
            TempFunction(tempValue);
            if (!double.TryParse(Press.Text, out pressValue))
            {
                return;
            }
            PressFunction(pressValue);
        }
    }
}
