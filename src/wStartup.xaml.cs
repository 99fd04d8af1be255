/*
 * Start window that finds the company to work with and opens the other windows. GetCompanyID reads
 * the connection string from settings and takes the highest C_ID from the company table. It then
 * enables or disables the admin, room and reservation buttons to match. The company and the
 * calendar date are kept here and exposed through the CompanyID and Date properties.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Data.OleDb;
using System.Data;

namespace RoomReservationSystemForAccess
{
    public partial class wStartup : Window
    {
        /// <summary>
        /// Day shown by MainWindow; it is today until the calendar changes it.
        /// </summary>
        private DateTime _date = DateTime.Today;
        /// <summary>
        /// -1 while GetCompanyID finds no row; the windows that use it read it through the CompanyID
        /// property.
        /// </summary>
        private int _CompanyID = -1;
        /// <summary>
        /// Set true once a company query runs without error, and false when one throws.
        /// </summary>
        private bool _ValidConnectionString = false;
        public wStartup()
        {
            InitializeComponent();
        }

        private void btnReservation_Click(object sender, RoutedEventArgs e)
        {
            // The Owner link is needed: MainWindow casts its owner to wStartup to read Date and
            // CompanyID.
            MainWindow w = new MainWindow();
            w.Owner = this;
            w.ShowDialog();
        }

        private void btnAdmin_Click(object sender, RoutedEventArgs e)
        {
            wAdmin w = new wAdmin();
            w.Owner = this;
            w.ShowDialog();
        }

        private void btnCompany_Click(object sender, RoutedEventArgs e)
        {
            wSetting w = new wSetting();
            w.Owner = this;
            // The company is read again when the settings dialog returns true or an earlier
            // connection already worked; a cancelled dialog with no working connection changes
            // nothing.
            if (w.ShowDialog() == true || ValidConnectionString == true)
            {
                if (GetCompanyID() == true)
                {
                    btnAdmin.IsEnabled = true;
                    btnRoom.IsEnabled = true;
                    btnReservation.IsEnabled = true;
                }
                else
                {
                    btnAdmin.IsEnabled = false;
                    btnRoom.IsEnabled = false;
                    btnReservation.IsEnabled = false;
                }
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The result is ignored here; GetCompanyID sets the buttons itself when its query
            // runs.
            GetCompanyID();
        }

        private void btnRoom_Click(object sender, RoutedEventArgs e)
        {
            wRoom w = new wRoom();
            w.ShowDialog();
        }

        private void calReservationDate_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            if (calReservationDate.SelectedDate != null)
            {
                // Only the stored date changes; MainWindow picks it up the next time it loads.
                _date = calReservationDate.SelectedDate.Value;
            }
        }

        /// <summary>
        /// Returns true only when a company was found. A failed connection, an empty connection
        /// string (the buttons are left as they are) or a database with no company rows (the
        /// buttons are disabled) returns false.
        /// </summary>
        private bool GetCompanyID()
        {
            // When this setting is blank nothing is queried, and the returned value depends on
            // whatever _CompanyID already held.
            string strConn = global::RoomReservationSystemForAccess.Properties.Settings.Default["AccessConnectionString"].ToString();

            if (strConn != null && strConn.Trim().Length > 0)
            {
                OleDbDataAdapter sda = new OleDbDataAdapter();
                DataTable dt = new DataTable();
                try
                {
                    using (OleDbConnection ole_cnct = new OleDbConnection(strConn))
                    {
                        using (OleDbCommand ole_Cmd = new OleDbCommand())
                        {
                            // Selects the row whose C_ID equals the table's maximum, so with
                            // several companies only the one with the largest ID is used.
                            ole_Cmd.CommandText = "SELECT C_ID FROM " + global::RoomReservationSystemForAccess.Properties.Resources.CONST_TBL_COMPANY +
                                                  " WHERE C_ID IN (SELECT MAX(C_ID) FROM " + global::RoomReservationSystemForAccess.Properties.Resources.CONST_TBL_COMPANY + " )";
                            ole_Cmd.Connection = ole_cnct;
                            sda.SelectCommand = ole_Cmd;
                            sda.Fill(dt);

                            if (dt.Rows.Count > 0)
                            {
                                _CompanyID = int.Parse(dt.Rows[0]["C_ID"].ToString());
                                btnAdmin.IsEnabled = true;
                                btnRoom.IsEnabled = true;
                                btnReservation.IsEnabled = true;
                            }
                            else
                            {
                                _CompanyID = -1;
                                btnAdmin.IsEnabled = false;
                                btnRoom.IsEnabled = false;
                                btnReservation.IsEnabled = false;
                            }

                            // Marked valid even when no company row exists, because the query
                            // itself succeeded.
                            ValidConnectionString = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    ConstLibrary.ShowErrorMessage("Accessデータベースへの接続情報がおかしくないかご確認ください。\n\n" + ex.Message, "");
                    // _CompanyID keeps its earlier value when the query fails.
                    ValidConnectionString = false;
                    return false;
                }
            }

            return _CompanyID != -1;
        }

        public DateTime Date
        {
            get { return _date; }
        }

        public int CompanyID
        {
            get { return _CompanyID; }
        }

        public bool ValidConnectionString
        {
            get { return _ValidConnectionString; }
            set { _ValidConnectionString = value; }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnInfo_Click(object sender, RoutedEventArgs e)
        {
            wInfo w = new wInfo();
            w.ShowDialog();
        }
    }
}
