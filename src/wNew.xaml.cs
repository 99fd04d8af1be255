/*
 * Dialog for booking a room. On load it takes the company and date from its MainWindow owner and
 * fills the room list and a list of the named WPF colours. btnInsert_Click checks the inputs, then
 * asks the database for reservations in the same room whose time range overlaps the new one. It
 * inserts the new row only when none is found. The window stays open after a save; the owner
 * reloads its view once the dialog closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Data.OleDb;
using System.Data;

namespace RoomReservationSystemForAccess
{
    public partial class wNew : Window
    {
        /// <summary>
        /// Room rows for the room combo box, filled when the window loads.
        /// </summary>
        private DataTable _dt = new DataTable();
        private int _CompanyID = -1;
        private DateTime _date = DateTime.Today;
        public wNew()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            OleDbDataAdapter sda = new OleDbDataAdapter();

            // The owner must be a MainWindow, as set in MainWindow.btnNew_Click; the company ID
            // and date come from it.
            MainWindow Parent = (MainWindow)this.Owner;
            _CompanyID = Parent.CompanyID;
            _date = Parent.Date;

            // The calendar starts on the owner's day; calReservation_SelectedDatesChanged writes
            // the date text whenever the selection changes.
            calReservationDate.SelectedDate = _date;

            string strConn = global::RoomReservationSystemForAccess.Properties.Settings.Default.AccessConnectionString;

            try
            {
                using (OleDbConnection ole_cnct = new OleDbConnection(strConn))
                {
                    using (OleDbCommand ole_Cmd = new OleDbCommand())
                    {
                        ole_Cmd.Connection = ole_cnct;
                        ole_Cmd.CommandText = @"SELECT R_ID, RoomName FROM " + global::RoomReservationSystemForAccess.Properties.Resources.CONST_TBL_ROOM +
                                              @" WHERE CompanyID = ? AND Visible = -1 ORDER BY R_ID";
                        OleDbParameter ole_p1 = new OleDbParameter("p1", _CompanyID);
                        ole_Cmd.Parameters.Add(ole_p1);

                        sda.SelectCommand = ole_Cmd;
                        sda.Fill(_dt);
                    }
                }
            }
            catch (Exception ex)
            {
                ConstLibrary.ShowErrorMessage(ex.Message, "");
                return;
            }

            cbRoomName.ItemsSource = _dt.DefaultView;
            cbRoomName.DisplayMemberPath = "RoomName";
            // SelectedValue then yields the room's R_ID, which btnInsert_Click parses as the room
            // number.
            cbRoomName.SelectedValuePath = "R_ID";

            // Each item is a PropertyInfo for one static Colors property; cbColor_SelectionChanged
            // and the insert both depend on that item type.
            cbColor.ItemsSource = typeof(System.Windows.Media.Colors).GetProperties();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnInsert_Click(object sender, RoutedEventArgs e)
        {
            // The window stays disabled while the click is handled, so every early return before
            // the try re-enables it by hand; returns inside the try rely on the finally block
            // instead.
            this.IsEnabled = false;

            int H, M;

            if (cbRoomName.SelectedIndex == -1)
            {
                ConstLibrary.ShowErrorMessage("部屋が選択されていません。", "");
                this.IsEnabled = true;
                return;
            }

            if (txtLeader.Text.Trim().Length==0)
            {
                ConstLibrary.ShowErrorMessage("代表者名が入力されていません。", "");
                this.IsEnabled = true;
                return;
            }

            if (cbColor.SelectedIndex == -1)
            {
                ConstLibrary.ShowErrorMessage("色が選択されていません。", "");
                this.IsEnabled = true;
                return;
            }

            //Validation：開始時間、予約時間

            if (txtTime.Text.Length == 0)
            {
                ConstLibrary.ShowErrorMessage("開始時間が無効な値です。", "");
                this.IsEnabled = true; return;
            }
            // Times are read as H:M split on the colon. Only the first two parts are checked, so
            // 9:05 passes, and so does text with a third part such as 9:05:00.
            string[] TimeArray = txtTime.Text.Split(':');
            if (TimeArray.Length < 2 || !int.TryParse(TimeArray[0], out H))
            {
                ConstLibrary.ShowErrorMessage("開始時間が無効な値です。", "");
                this.IsEnabled = true;
                return;
            }
            if (H < 0 || H > 23) 
            {
                ConstLibrary.ShowErrorMessage("開始時間が無効な値です。", "");
                this.IsEnabled = true;
                return;
            }
            if (!int.TryParse(TimeArray[1], out M))
            {
                ConstLibrary.ShowErrorMessage("開始時間が無効な値です。", "");
                this.IsEnabled = true;
                return;
            }
            if (M < 0 || M > 59)
            {
                ConstLibrary.ShowErrorMessage("開始時間が無効な値です。", "");
                this.IsEnabled = true;
                return;
            }

            if (txtTimeSpan.Text.Length == 0)
            {
                ConstLibrary.ShowErrorMessage("予約時間が無効な値です。", "");
                this.IsEnabled = true; return;
            }
            // The span follows the same rules as the start time, 0–23 hours and 0–59 minutes; H
            // and M are reused and end up holding the span.
            TimeArray = txtTimeSpan.Text.Split(':');
            if (TimeArray.Length < 2 || !int.TryParse(TimeArray[0], out H))
            {
                ConstLibrary.ShowErrorMessage("予約時間が無効な値です。", "");
                this.IsEnabled = true;
                return;
            }
            if (H < 0 || H > 23)
            {
                ConstLibrary.ShowErrorMessage("予約時間が無効な値です。", "");
                this.IsEnabled = true;
                return;
            }
            if (!int.TryParse(TimeArray[1], out M))
            {
                ConstLibrary.ShowErrorMessage("予約時間が無効な値です。", "");
                this.IsEnabled = true;
                return;
            }
            if (M < 0 || M > 59)
            {
                ConstLibrary.ShowErrorMessage("予約時間が無効な値です。", "");
                this.IsEnabled = true;
                return;
            }

            // A 00:00 span is refused; the largest span accepted is 23:59.
            if (H == 0 && M == 0)
            {
                ConstLibrary.ShowErrorMessage("予約時間が0分です。", "");
                this.IsEnabled = true;
                return;
            }

            // DB SELECT開始

            OleDbDataAdapter sda = new OleDbDataAdapter();
            DataTable dt = new DataTable();

            string strConn = Properties.Settings.Default.AccessConnectionString;
            // Start as date text, a space and time text, passed as text for the database to
            // convert.
            string newTime = txtDate.Text + " " + txtTime.Text;
            // The room combo's selected value is R_ID, as set in Window_Loaded.
            int RoomFieldValue = int.Parse(cbRoomName.SelectedValue.ToString());
            try
            {
                using (OleDbConnection cnct = new OleDbConnection(strConn))
                {
                    using (OleDbCommand cmd = new OleDbCommand())
                    {
                        cmd.Connection = cnct;
                        // A stored reservation clashes when two things hold: the new start falls
                        // less than the stored span after the stored start, and the stored start
                        // falls less than the new span after the new start. Take a stored 10:00
                        // booking with a 01:00 span. A new 10:30 booking for 00:30 gives 30 < 60
                        // and −30 < 30, so it clashes. A new 11:00 booking gives 60 < 60, which is
                        // false, so bookings that only touch at their ends are allowed.
                        cmd.CommandText = @"SELECT * FROM " + Properties.Resources.CONST_TBL_RESERVATION_LIST +
                                          " WHERE DATEDIFF('n', " +
                                          "CStr(ReservationDate) & ' ' & CStr(ReservationTime),CStr(?))" +
                                          "  < Hour(TimeSpan) * 60 + Minute(TimeSpan)" +
                                          " AND DATEDIFF('n', ?, CStr(ReservationDate) + ' ' + CStr(ReservationTime)) < Hour(?) * 60 + Minute(?)" +
                                          " AND CompanyID = ?" +
                                          " AND RoomID = ?"
                                          ;
                        // Positional binding in marker order: the start twice, the span text twice
                        // for Hour and Minute, then company and room.
                        OleDbParameter p1 = new OleDbParameter("p1", newTime);
                        OleDbParameter p2 = new OleDbParameter("p2", newTime);
                        OleDbParameter p3 = new OleDbParameter("p3", txtTimeSpan.Text);
                        OleDbParameter p4 = new OleDbParameter("p4", txtTimeSpan.Text);
                        OleDbParameter p5 = new OleDbParameter("p5", _CompanyID);
                        OleDbParameter p6 = new OleDbParameter("p6", RoomFieldValue);

                        cmd.Parameters.Add(p1);
                        cmd.Parameters.Add(p2);
                        cmd.Parameters.Add(p3);
                        cmd.Parameters.Add(p4);
                        cmd.Parameters.Add(p5);
                        cmd.Parameters.Add(p6);

                        sda.SelectCommand = cmd;
                        sda.Fill(dt);
                        if (dt.Rows.Count > 0)
                        {
                            //すでに予約済み
                            ConstLibrary.ShowErrorMessage("予約時間が重なっている件数が、" + dt.Rows.Count.ToString() + "件あります。", "");
                            // Leaving here still runs the finally block, which re-enables the
                            // window.
                            return;
                        }

                        cmd.CommandText = @"INSERT INTO " + Properties.Resources.CONST_TBL_RESERVATION_LIST +
                                          "(CompanyID, LeaderName, DeletePassword, RoomID, ReservationDate, ReservationTime, TimeSpan, ColorName)" +
                                          " VALUES(?,?,?,?,?,?,?,?)"
                                          ;
                        p1 = new OleDbParameter("p1", _CompanyID);
                        p2 = new OleDbParameter("p2", txtLeader.Text.Trim());
                        p3 = new OleDbParameter("p3", pbDelete.Password);
                        p4 = new OleDbParameter("p4", RoomFieldValue);
                        p5 = new OleDbParameter("p5", txtDate.Text);
                        p6 = new OleDbParameter("p6", txtTime.Text);
                        OleDbParameter p7 = new OleDbParameter("p7", txtTimeSpan.Text);
                        // With no SelectedValuePath the value is the PropertyInfo itself. Its text
                        // is the property type, a space and the property name, so part 1 is the
                        // colour name stored in ColorName.
                        string[] strEx = cbColor.SelectedValue.ToString().Split(' ');
                        OleDbParameter p8 = new OleDbParameter("p8", strEx[1]);
                        // The SELECT's six values must be cleared, or they would be bound ahead of
                        // these eight.
                        cmd.Parameters.Clear();
                        cmd.Parameters.Add(p1);
                        cmd.Parameters.Add(p2);
                        cmd.Parameters.Add(p3);
                        cmd.Parameters.Add(p4);
                        cmd.Parameters.Add(p5);
                        cmd.Parameters.Add(p6);
                        cmd.Parameters.Add(p7);
                        cmd.Parameters.Add(p8);

                        // Fill opened and closed the connection by itself, but ExecuteNonQuery
                        // needs it open, so it is opened here.
                        cnct.Open();
                        cmd.ExecuteNonQuery();
                        cnct.Close();

                        ConstLibrary.ShowInfoMessage("部屋は予約されました。", "");
                    }
                }
            }
            catch (Exception ex)
            {
                // Database errors only show their message; the finally block re-enables the
                // window.
                ConstLibrary.ShowErrorMessage(ex.Message, "");
                return;
            }
            finally
            {
                this.IsEnabled = true;
            }
        }

        private void cbColor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Paints the label beside the box with the chosen Colors property's value.
            System.Reflection.PropertyInfo color = (System.Reflection.PropertyInfo)cbColor.SelectedItem;
            // GetValue with a null target reads the static property, giving the Color value.
            lblSelectedColor.Background = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)color.GetValue(null, null));
        }

        private void calReservation_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            if (calReservationDate.SelectedDate != null)
            {
                // This text is the reservation date used by both the overlap check and the insert.
                txtDate.Text = calReservationDate.SelectedDate.Value.ToString("yyyy/MM/dd");
            }
        }

    }
}
