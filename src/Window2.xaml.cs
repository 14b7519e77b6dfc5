/*
 * Lets the user browse, add and edit rows of the shared component table CommonObj.compDataTable
 * through 21 numeric text boxes, and saves the table to a SQL Server table. Choosing a row in the
 * combo box loads its columns into the boxes through FillData, and RowIndex then marks the row
 * that Update_Click writes back. Adding a record appends a blank row, sets newRec and swaps the
 * combo box for a name box. Update_Click then checks the name, copies the parsed boxes into the
 * row and sends every pending change in the table through a SqlDataAdapter. The boxes can also be
 * copied into the shared CommonObj.DCValue array without touching the table.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Controls;
using System.Data.OleDb;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.Configuration;

namespace EqState1 {
    /// <summary>
    /// Interaction logic for CompData.xaml
    /// </summary>
    public partial class Window2 : Window {
        /// <summary>
        /// True from AddButton_Click until Update_Click finishes or deletes the new row; while it
        /// is set, combo selection changes do not reload the boxes and Update_Click checks the name
        /// typed in NewCompText.
        /// </summary>
        private bool newRec;
        /// <summary>
        /// Index in compDataTable of the row the boxes belong to and the row Update_Click writes;
        /// it starts at 0, matching the first row shown on load.
        /// </summary>
        private int RowIndex;

        public Window2() { InitializeComponent(); }

        private void Window2_Loaded(object sender, RoutedEventArgs e) {
            // Gives the panel's bindings the shared table as their source.
            WinStack.DataContext = CommonObj.compDataTable;
            ComponentComboBox.SelectedIndex = 0;      // diplay first record
            // Rows[0] requires the table to hold at least one row; an empty table makes this call
            // throw.
            FillData(0);
        }
        /// <summary>
        /// Slots 0..20 follow the same field order as dbValue in Update_Click. A blank box leaves
        /// that slot's earlier value in place, and non-numeric text stops the copy at that box with
        /// a message.
        /// </summary>
        private void DataCopy_Click(object sender, RoutedEventArgs e) {
            try {
                if (molWtTextBox.Text != "") CommonObj.DCValue[0] = Convert.ToDouble(molWtTextBox.Text);
                if (specGravTextBox.Text != "") CommonObj.DCValue[1] = Convert.ToDouble(specGravTextBox.Text);
                if (meltPtTextBox.Text != "") CommonObj.DCValue[2] = Convert.ToDouble(meltPtTextBox.Text);
                if (boilPtTextBox.Text != "") CommonObj.DCValue[3] = Convert.ToDouble(boilPtTextBox.Text);
                if (critTempTextBox.Text != "") CommonObj.DCValue[4] = Convert.ToDouble(critTempTextBox.Text);
                if (critPressTextBox.Text != "") CommonObj.DCValue[5] = Convert.ToDouble(critPressTextBox.Text);
                if (critVolTextBox.Text != "") CommonObj.DCValue[6] = Convert.ToDouble(critVolTextBox.Text);
                if (acentricTextBox.Text != "") CommonObj.DCValue[7] = Convert.ToDouble(acentricTextBox.Text);
                if (k1TextBox.Text != "") CommonObj.DCValue[8] = Convert.ToDouble(k1TextBox.Text);
                if (k2TextBox.Text != "") CommonObj.DCValue[9] = Convert.ToDouble(k2TextBox.Text);
                if (k3TextBox.Text != "") CommonObj.DCValue[10] = Convert.ToDouble(k3TextBox.Text);
                if (AntATextBox.Text != "") CommonObj.DCValue[11] = Convert.ToDouble(AntATextBox.Text);
                if (AntBTextBox.Text != "") CommonObj.DCValue[12] = Convert.ToDouble(AntBTextBox.Text);
                if (AntCTextBox.Text != "") CommonObj.DCValue[13] = Convert.ToDouble(AntCTextBox.Text);
                if (FormHeatTextBox.Text != "") CommonObj.DCValue[14] = Convert.ToDouble(FormHeatTextBox.Text);
                if (FusHeatTextBox.Text != "") CommonObj.DCValue[15] = Convert.ToDouble(FusHeatTextBox.Text);
                if (VapHeatTextBox.Text != "") CommonObj.DCValue[16] = Convert.ToDouble(VapHeatTextBox.Text);
                if (CpATextBox.Text != "") CommonObj.DCValue[17] = Convert.ToDouble(CpATextBox.Text);
                if (CpBTextBox.Text != "") CommonObj.DCValue[18] = Convert.ToDouble(CpBTextBox.Text);
                if (CpCTextBox.Text != "") CommonObj.DCValue[19] = Convert.ToDouble(CpCTextBox.Text);
                if (CpDTextBox.Text != "") CommonObj.DCValue[20] = Convert.ToDouble(CpDTextBox.Text);
            } catch { System.Windows.MessageBox.Show("Copy Data Failed"); }
        }

        /// <summary>
        /// Empties the name fields and all 21 boxes so a new record starts blank; no row of the
        /// table is changed here.
        /// </summary>
        private void ClearData() {
            ComponentComboBox.Text = "";
            NewCompText.Text = "";
            molWtTextBox.Clear();
            specGravTextBox.Clear();
            meltPtTextBox.Clear();
            boilPtTextBox.Clear();
            critPressTextBox.Clear();
            critTempTextBox.Clear();
            critVolTextBox.Clear();
            acentricTextBox.Clear();
            k1TextBox.Clear();
            k2TextBox.Clear();
            k3TextBox.Clear();
            AntATextBox.Clear();
            AntBTextBox.Clear();
            AntCTextBox.Clear();
            FormHeatTextBox.Clear();
            FusHeatTextBox.Clear();
            VapHeatTextBox.Clear();
            CpATextBox.Clear();
            CpBTextBox.Clear();
            CpCTextBox.Clear();
            CpDTextBox.Clear();
        }

        private void ComponentComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            var index = ComponentComboBox.SelectedIndex;
            // -1 means no item is selected and would address no row; while newRec is set, a
            // selection change must not overwrite the boxes being filled in for the new row.
            if (index == -1 || newRec)
                return;
            FillData(index);
            // Set only after FillData, so an index that fails to load leaves RowIndex unchanged.
            RowIndex = index;
        }
        /// <summary>
        /// DBNull columns come out as empty text, which Update_Click and DataCopy_Click then treat
        /// as "leave unchanged"; row must be a valid index into compDataTable.Rows.
        /// </summary>
        private void FillData(int row) {
            molWtTextBox.Text = CommonObj.compDataTable.Rows[row]["MolWt"].ToString();
            specGravTextBox.Text = CommonObj.compDataTable.Rows[row]["SpecGrav"].ToString();
            meltPtTextBox.Text = CommonObj.compDataTable.Rows[row]["MeltPt"].ToString();
            boilPtTextBox.Text = CommonObj.compDataTable.Rows[row]["BoilPt"].ToString();
            critTempTextBox.Text = CommonObj.compDataTable.Rows[row]["CritTemp"].ToString();
            critPressTextBox.Text = CommonObj.compDataTable.Rows[row]["CritPress"].ToString();
            critVolTextBox.Text = CommonObj.compDataTable.Rows[row]["CritVol"].ToString();
            acentricTextBox.Text = CommonObj.compDataTable.Rows[row]["Acentric"].ToString();
            k1TextBox.Text = CommonObj.compDataTable.Rows[row]["K1"].ToString();
            k2TextBox.Text = CommonObj.compDataTable.Rows[row]["K2"].ToString();
            k3TextBox.Text = CommonObj.compDataTable.Rows[row]["K3"].ToString();
            AntATextBox.Text = CommonObj.compDataTable.Rows[row]["AntA"].ToString();
            AntBTextBox.Text = CommonObj.compDataTable.Rows[row]["AntB"].ToString();
            AntCTextBox.Text = CommonObj.compDataTable.Rows[row]["AntC"].ToString();
            FormHeatTextBox.Text = CommonObj.compDataTable.Rows[row]["FormHeat"].ToString();
            FusHeatTextBox.Text = CommonObj.compDataTable.Rows[row]["FusHeat"].ToString();
            VapHeatTextBox.Text = CommonObj.compDataTable.Rows[row]["VapHeat"].ToString();
            CpATextBox.Text = CommonObj.compDataTable.Rows[row]["CpA"].ToString();
            CpBTextBox.Text = CommonObj.compDataTable.Rows[row]["CpB"].ToString();
            CpCTextBox.Text = CommonObj.compDataTable.Rows[row]["CpC"].ToString();
            CpDTextBox.Text = CommonObj.compDataTable.Rows[row]["CpD"].ToString();
        }
        private void AddButton_Click(object sender, RoutedEventArgs e) {
            try {
                newRec = true;
                ComponentComboBox.Visibility = Visibility.Collapsed;
                NewCompText.Visibility = Visibility.Visible;
                // NewRow gives a row with the table's schema and no values set; once added it is
                // in the Added state, so the adapter inserts it on the next update.
                DataRow row = CommonObj.compDataTable.NewRow();
                CommonObj.compDataTable.Rows.Add(row);
                // Taken after Rows.Add, so in a table of 5 rows the new row sits at index 5.
                RowIndex = CommonObj.compDataTable.Rows.Count - 1;      // Index of new Row
                // An empty name keeps the duplicate check in Update_Click, which also scans this
                // row, from matching it, because an empty NewCompText is rejected before that
                // check runs.
                row["Component"] = "";
                ClearData();
                txtAdd.Visibility = Visibility.Visible;
                NewCompText.Focus();
            } catch { System.Windows.MessageBox.Show("New Record Failed"); }
        }
        private void Update_Click(object sender, RoutedEventArgs e) {
            if (newRec) {
                // Counts the new row too: with 5 saved rows plus the new one, nRows is 6 and the
                // suggested placeholder is "New Record 6".
                int nRows = CommonObj.compDataTable.Rows.Count;
                if (NewCompText.Text == "") {
                    if (System.Windows.Forms.MessageBox.Show("Invalid Component NAME, DELETE Record?", "Component Name ERROR",
                        MessageBoxButtons.OKCancel) == System.Windows.Forms.DialogResult.OK) {
                        newRec = false;
                        // Delete on a row still in the Added state removes it from the table
                        // outright, so nothing for it reaches the database.
                        CommonObj.compDataTable.Rows[RowIndex].Delete();
                        txtAdd.Visibility = Visibility.Hidden;
                        NewCompText.Visibility = Visibility.Collapsed;
                        ComponentComboBox.Visibility = Visibility.Visible;
                        ComponentComboBox.SelectedIndex = 0;
                        return;
                    } else {
                        // Cancel keeps the record and offers a placeholder name; returning leaves
                        // newRec set, so the user can edit the name and press Update again.
                        NewCompText.Text = "New Record " + nRows.ToString();
                        NewCompText.Focus();
                        return;
                    }
                }
                // Exact, case-sensitive comparison against every row, including the new one whose
                // name is still "".
                for (int i = 0; i < nRows; i++) {        // Check for duplicate names
                    if (NewCompText.Text == CommonObj.compDataTable.Rows[i]["Component"].ToString()) {
                        if (System.Windows.Forms.MessageBox.Show("Duplicate Component NAME, DELETE Record?", "Duplicate Component Name ERROR",
                        MessageBoxButtons.OKCancel) == System.Windows.Forms.DialogResult.OK) {
                            newRec = false;
                            CommonObj.compDataTable.Rows[RowIndex].Delete();
                            txtAdd.Visibility = Visibility.Hidden;
                            NewCompText.Visibility = Visibility.Collapsed;
                            ComponentComboBox.Visibility = Visibility.Visible;
                            ComponentComboBox.SelectedIndex = 0;
                            return;
                        } else {
                            NewCompText.Text = "New Record " + nRows.ToString();
                            NewCompText.Focus();
                            return;
                        }
                    }
                }
            }
            try {
                // Nullable so that an empty box stays null and its column keeps its current value;
                // every box is parsed before any column is written, so a non-numeric entry throws
                // before the row is changed.
                double?[] dbValue = new double?[21];                                // dbValue =  data value 0 = molwt .... 20 = CpD
                if (molWtTextBox.Text != "") dbValue[0] = Convert.ToDouble(molWtTextBox.Text);
                if (specGravTextBox.Text != "") dbValue[1] = Convert.ToDouble(specGravTextBox.Text);
                if (meltPtTextBox.Text != "") dbValue[2] = Convert.ToDouble(meltPtTextBox.Text);
                if (boilPtTextBox.Text != "") dbValue[3] = Convert.ToDouble(boilPtTextBox.Text);
                if (critTempTextBox.Text != "") dbValue[4] = Convert.ToDouble(critTempTextBox.Text);
                if (critPressTextBox.Text != "") dbValue[5] = Convert.ToDouble(critPressTextBox.Text);
                if (critVolTextBox.Text != "") dbValue[6] = Convert.ToDouble(critVolTextBox.Text);
                if (acentricTextBox.Text != "") dbValue[7] = Convert.ToDouble(acentricTextBox.Text);
                if (k1TextBox.Text != "") dbValue[8] = Convert.ToDouble(k1TextBox.Text);
                if (k2TextBox.Text != "") dbValue[9] = Convert.ToDouble(k2TextBox.Text);
                if (k3TextBox.Text != "") dbValue[10] = Convert.ToDouble(k3TextBox.Text);
                if (AntATextBox.Text != "") dbValue[11] = Convert.ToDouble(AntATextBox.Text);
                if (AntBTextBox.Text != "") dbValue[12] = Convert.ToDouble(AntBTextBox.Text);
                if (AntCTextBox.Text != "") dbValue[13] = Convert.ToDouble(AntCTextBox.Text);
                if (FormHeatTextBox.Text != "") dbValue[14] = Convert.ToDouble(FormHeatTextBox.Text);
                if (FusHeatTextBox.Text != "") dbValue[15] = Convert.ToDouble(FusHeatTextBox.Text);
                if (VapHeatTextBox.Text != "") dbValue[16] = Convert.ToDouble(VapHeatTextBox.Text);
                if (CpATextBox.Text != "") dbValue[17] = Convert.ToDouble(CpATextBox.Text);
                if (CpBTextBox.Text != "") dbValue[18] = Convert.ToDouble(CpBTextBox.Text);
                if (CpCTextBox.Text != "") dbValue[19] = Convert.ToDouble(CpCTextBox.Text);
                if (CpDTextBox.Text != "") dbValue[20] = Convert.ToDouble(CpDTextBox.Text);

                // An existing row takes whatever text the combo box shows, so editing that text
                // renames the row.
                if (newRec) CommonObj.compDataTable.Rows[RowIndex]["Component"] = NewCompText.Text;
                else CommonObj.compDataTable.Rows[RowIndex]["Component"] = ComponentComboBox.Text;
                // Column i receives slot i - 2: i = 2 writes dbValue[0] from the molecular weight
                // box and i = 22 writes dbValue[20] from the CpD box, so the table's columns 2 to
                // 22 must follow the box order.
                for (int i = 2; i < 23; i++)
                    if (dbValue[i - 2] != null) CommonObj.compDataTable.Rows[RowIndex][i] = dbValue[i - 2];

                // The connection string is read by name from the application configuration, and
                // the using block disposes the connection even when an exception skips Close.
                using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["EqState1.Properties.Settings.CompConnString"].ConnectionString)) {
                    conn.Open();
                    // The SELECT text gives SqlCommandBuilder the table schema from which it
                    // derives the INSERT and UPDATE statements; building the UPDATE needs a
                    // primary key or unique column in that result.
                    SqlDataAdapter adapt = new SqlDataAdapter("SELECT * FROM tbl_Comps", conn);
                    if (newRec) {
                        SqlCommandBuilder build = new SqlCommandBuilder(adapt);
                            adapt.InsertCommand = build.GetInsertCommand();
                    }
                    var builder = new SqlCommandBuilder(adapt);
                    adapt.UpdateCommand = builder.GetUpdateCommand();

                    // Update sends every row whose state is Added, Modified or Deleted, not only
                    // the row at RowIndex, each through the command that matches its state.
                    adapt.Update(CommonObj.compDataTable);
                    conn.Close();
                }
                // Marks every row Unchanged so the same edits are not sent again on the next
                // Update.
                CommonObj.compDataTable.AcceptChanges();
                txtAdd.Visibility = Visibility.Hidden;
            } catch { System.Windows.MessageBox.Show("Update Failed"); }

            finally {
                // The finally block runs after success or failure, so the window always returns to
                // combo mode; SelectedIndex is set while newRec is still true, so the selection
                // handler returns early and the boxes keep the values just entered.
                NewCompText.Visibility = Visibility.Collapsed;
                ComponentComboBox.Visibility = Visibility.Visible;
                ComponentComboBox.SelectedIndex = RowIndex;
                newRec = false;
            }
        }
        private void Btn_DbInstruct(object sender, RoutedEventArgs e) {
            // Show opens the instructions window without blocking, so this window stays usable
            // alongside it.
            DbInstructions dbInstr = new DbInstructions();
            dbInstr.Show();
        }
    }
}
