/*
 * Stores and checks a per-program unlock password in the current user's registry, collects an
 * e-mail and password through a modal WPF input dialog to upgrade, and formats doubles to a fixed
 * count of significant digits. ValidPWD reads the stored e-mail and password and passes them to
 * GoodPWD, which rebuilds the expected six-character password from the e-mail and ProgID. UpGrade
 * gathers both values through two InputBox dialogs, checks them with GoodPWD, and writes the
 * registry only on a match, so later ValidPWD calls succeed. InputBox builds its window in the
 * constructor, and that window can only be closed through its OK button with non-empty text.
 */
using System;
using Microsoft.Win32;
using System.Windows;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Controls;
using System.Globalization;

namespace EqState1
{
    public class ChemEMod
    {
        /// <summary>
        /// ProgName and "\Startup" are appended, so each program gets its own subkey under this
        /// root.
        /// </summary>
        private const string keyName = @"HKEY_CURRENT_USER\Software\SellaDor\";

        public bool ValidPWD(string ProgName, string ProgID)
        {
            var IsValid = false;
            // GetValue yields "None" when the value name is absent but null when the key itself is
            // absent, so both cases are tested below.
            string Password = (string)Registry.GetValue(keyName + ProgName + @"\Startup", "Password", "None");
            string EMail = (string)Registry.GetValue(keyName + ProgName + @"\Startup", "EMail", "None");

            if ((Password == null || Password == "None") || (EMail == null || EMail == "None"))
                return false;

            if (GoodPWD(ProgID, Password, EMail))
            {
                IsValid = true;
            }
            return IsValid;
        }   // End ValidPWD

        /// <summary>
        /// Builds six characters that alternate letter and digit: "% 26 + 65" maps to 'A'..'Z' and
        /// "% 10 + 48" maps to '0'..'9'. EMail needs an '@' with at least two characters after it,
        /// and ProgID needs at least four characters, or indexing throws. Lowercasing makes the
        /// e-mail case-insensitive, but the final comparison is case-sensitive.
        /// </summary>
        private bool GoodPWD(string ProgID, string Password, string EMail)
        {
            var IsValid = false;
            var eMailParts = EMail.ToLower().Split('@');
            // Guarantees index 1 of the local part exists for ChNum3; an empty local part becomes
            // "az". The padded length also feeds ChNum, e.g. "jo" becomes "joaz" with length 4, so
            // 'j' (106) + 4 = 110, and 110 % 10 gives '0'.
            if (eMailParts[0].Length < 3)
                eMailParts[0] += "az";                                            // force at least 2-letter for person name
            char ChStr = (char)((eMailParts[1][0] + eMailParts[1].Length) % 26 + 65);       // skip email and possible PWD
            char ChNum = (char)((eMailParts[0][0] + eMailParts[0].Length) % 10 + 48);       // use emails only, No program name in PWD p7
            char ChStr2 = (char)((eMailParts[1][0] + ProgID[0]) % 26 + 65);
            char ChNum2 = (char)((eMailParts[0][0] + ProgID[1]) % 10 + 48);
            char ChStr3 = (char)((eMailParts[1][1] + ProgID[2]) % 26 + 65);
            char ChNum3 = (char)((eMailParts[0][1] + ProgID[3]) % 10 + 48);

            string PWDStr = "";
            PWDStr += ChStr.ToString();
            PWDStr += ChNum.ToString();
            PWDStr += ChStr2.ToString();
            PWDStr += ChNum2.ToString();
            PWDStr += ChStr3.ToString();
            PWDStr += ChNum3.ToString();

            if (Password == PWDStr)
                IsValid = true;

            return IsValid;
        }   // End GoodPWD

        public bool UpGrade(string ProgName, string ProgID)
        {
            bool UpOK = false;
            string PWDStr;

            MessageBoxResult MBResult;

            // Cancel skips the block and returns UpOK, which stays false.
            MBResult = MessageBox.Show("Upgrade at www.licence-shop.example to receive VALID Password\n"
                + @"to unlock FULL functionality of " + ProgName.ToUpper() + " application.\n"
                + "Password will be e-mailed after payment received via PayPal.\n"
                + "Press 'OK' to Enter Password, or 'Cancel' to use FREE version",
                "ENTER Password to Upgrade",
                MessageBoxButton.OKCancel);

            if (MBResult == MessageBoxResult.OK)
            {
                InputBox NewReactors = new InputBox("Enter E-Mail Address");
                string EMailStr = NewReactors.ShowDialog();

                // Only the presence of '@' is checked here; GoodPWD relies on the rest of the
                // e-mail's shape.
                if (EMailStr.IndexOf("@") < 0)
                {
                    MessageBox.Show("Invalid E-mail Address. Cannot send\n"
                        + "PASSWORD from www.licence-shop.example\n",
                        "E-Mail Address ERROR", MessageBoxButton.OK);
                    return false;
                }

                InputBox NewReactors2 = new InputBox("Enter Upgrade PASSWORD");
                PWDStr = NewReactors2.ShowDialog();

                // GoodPWD always produces exactly six characters, so any other length cannot
                // match.
                if (PWDStr.Length != 6)
                {
                    MessageBox.Show("Invalid PASSWORD. Check password\n"
                            + "received from www.licence-shop.example\n",
                            "Valid Password ERROR", MessageBoxButton.OK);
                    return false;
                }
                                
                if (GoodPWD(ProgID,PWDStr, EMailStr))
                {
                    // The e-mail is stored as typed; GoodPWD lowercases it again on each ValidPWD
                    // check.
                    Registry.SetValue(keyName + ProgName + @"\Startup", "EMail", EMailStr);
                    Registry.SetValue(keyName + ProgName + @"\Startup", "Password", PWDStr);
                    return true;
                }
                else
                {
                    MessageBox.Show("Invalid Password for " + ProgName.ToUpper() + " App Upgrade.\n"
                        + "Check Password from www.licence-shop.example sent to:\n"
                        + EMailStr, "Upgrade ERROR", MessageBoxButton.OK);
                    return false;
                }
            }   // endif(MBResult == MessageBoxResult.OK)

            return UpOK;
        }   // End UpGrade

        /// <summary>
        /// Returns Val rounded to SDigits places after its leading digit. The text is zero-padded
        /// and capped at six characters unless the integer part is longer. NaN gives an empty
        /// string.
        /// </summary>
        public string ShowVal(double Val, int SDigits)
        {
            if (double.IsNaN(Val))
                return "";

            bool NegFlag = false;
            float OrigVal, OrigFact, Showa;
            int nOnes;

            // The sign is removed here and prefixed again after padding, so the padding counts
            // only digits.
            if (Val < 0) NegFlag = true;
                OrigVal = (float)System.Math.Abs(Val);
            
            // Decimal exponent of the value, e.g. 1234.56 gives 3 and 0.05 gives -2; zero uses 0
            // to avoid Log10 of 0.
            nOnes = OrigVal > 0 ? (int)Math.Floor(Math.Log10(OrigVal)) : 0;
            // Rounding 10^nOnes to |nOnes| decimals trims binary error from powers such as 0.01.
            // Above 15, the power is used unrounded.
            OrigFact = (float)(Math.Abs(nOnes) > 15 ? Math.Pow(10, nOnes) : Math.Round(Math.Pow(10, nOnes), Math.Abs(nOnes)));
            // For 1234.56 with SDigits 3: 1.23456 rounds to 1.235, times 1000 gives 1235.
            Showa = (float)Math.Round(OrigVal / OrigFact, SDigits) * OrigFact;

            string ShowStr = Showa.ToString();
            int lenStr = ShowStr.Length;
            string DecSep = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
            bool Expo = ShowStr.IndexOf("E") > -1;      // exponent text is neither padded nor cut

            // Pads a fractional result to the width its exponent needs, e.g. 0.05 with SDigits 3
            // gives "0.05", and the target 3 + 2 + 1 = 6 makes it "0.0500".
            if (!Expo & ShowStr.IndexOf(DecSep) > -1 & lenStr < SDigits - nOnes + (nOnes < 0 ? 1 : 0))
            do
            {
                    ShowStr += "0";
            } while (ShowStr.Length < SDigits - nOnes + (nOnes < 0 ? 1 : 0));
            // A whole result gets a separator and zeros, e.g. 2 with SDigits 3 becomes "2.00",
            // length SDigits + 1.
            if (!Expo & ShowStr.IndexOf(DecSep) == -1 & lenStr < SDigits)
            {
                ShowStr += DecSep;
                do
                {
                    ShowStr += "0";
                } while (ShowStr.Length < SDigits + 1);
            }//endif

            if (NegFlag)
                ShowStr = "-" + ShowStr;
            
            // Cuts without rounding, and the sign counts toward the six, e.g. "-0.0500" becomes
            // "-0.050".
            if (!Expo & ShowStr.Length > 6 & ShowStr.IndexOf(DecSep) > -1)
                return ShowStr.Substring(0, Math.Max(6, ShowStr.IndexOf(DecSep)));      // integer digits stay
            else
                return ShowStr;

        }   // End Function ShowVal

        // Message Box Dialog Class =============================================================

        public class InputBox
        {
            Window Box = new Window();      // Text Box with input line and OK button
            FontFamily font = new FontFamily("Tahoma");
            int FontSize = 18;
            StackPanel sp1 = new StackPanel();      // Dialog text, input line, and OK button
            string title = "Upgrade Password";
            /// <summary>
            /// defaulttext is empty, so OK_Click rejects an unchanged, empty input line.
            /// </summary>
            string boxcontent, defaulttext = "", errormessage = "Invalid answer", errortitle = "Error";
            Brush BoxBackgroundColor = Brushes.Aquamarine, InputBackgroundColor = Brushes.Ivory;
            TextBox input = new TextBox();
            Button ok = new Button();
            /// <summary>
            /// clicked is true only while OK_Click runs, and Box_Closing uses it to allow closing;
            /// inputreset limits clearing the default text to once.
            /// </summary>
            bool clicked = false, inputreset = false;
            
            public InputBox(string content)
            {
                try
                {
                    boxcontent = content;
                }
                catch
                {
                    boxcontent = "Error!";
                }
                // The window is built here so ShowDialog can be called directly. A WPF window
                // cannot be shown again after it closes, so each prompt needs a new InputBox.
                Windowdef();
            }   // End Constructor InputBox

            private void Windowdef()
            {
                Box.Height = 200;
                Box.Width = 300;
                Box.Background = BoxBackgroundColor;
                Box.Title = title;
                Box.Content = sp1;
                Box.Closing += new CancelEventHandler(Box_Closing);

                TextBlock t1 = new TextBlock();
                t1.TextWrapping = TextWrapping.Wrap;
                t1.Background = null;
                t1.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                t1.Text = boxcontent;
                t1.FontFamily = font;
                t1.FontSize = FontSize;
                sp1.Children.Add(t1);

                input.Background = InputBackgroundColor;
                input.FontFamily = font;
                input.FontSize = FontSize;
                input.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                input.Text = defaulttext;
                input.MinWidth = 200;
                // This fires on MouseEnter rather than a click: the first time the pointer enters,
                // the default text is cleared.
                input.MouseEnter += new System.Windows.Input.MouseEventHandler(Input_MouseDown);
                sp1.Children.Add(input);

                ok.Width = 70;
                ok.Height = 30;
                ok.Click += new RoutedEventHandler(OK_Click);
                // okbuttontext is declared further down, but field initializers run before the
                // constructor, so it is already "OK" here.
                ok.Content = okbuttontext;
                ok.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                sp1.Children.Add(ok);
            }   // End Function Windowdef

            /// <summary>
            /// Cancels every close not started from OK_Click, including the title-bar close button.
            /// </summary>
            private void Box_Closing(object sender, CancelEventArgs e)
            {
                if (clicked == false)
                {
                    e.Cancel = true;
                }
            }   // End Function Box_Closing

            private void Input_MouseDown(object sender, System.Windows.Input.MouseEventArgs e)
            {
                if (((TextBox)sender).Text == defaulttext && inputreset == false)
                {
                    ((TextBox)sender).Text = null;
                    inputreset = true;
                }
            }   // End function Input_Mousedown

            private string okbuttontext = "OK";

            /// <summary>
            /// Close raises Closing synchronously, so clicked must be true around Box.Close() and
            /// is reset afterwards.
            /// </summary>
            private void OK_Click(object sender, RoutedEventArgs e)
            {
                clicked = true;
                if (input.Text == defaulttext || input.Text == "")
                {
                    MessageBox.Show(errormessage, errortitle);
                }
                else
                {
                    Box.Close();
                }
                clicked = false;
            }   // End Function OK_Click

            /// <summary>
            /// Blocks until the window closes, which happens only through OK with non-empty text,
            /// then returns that text.
            /// </summary>
            public string ShowDialog()
            {
                Box.ShowDialog();
                return input.Text;
            }   // End Function ShowDialog
        }   // End Class InputBox
    }   // End Class ChemEMod
}
