/*
 * Shows one company's visible rooms for a chosen day. Window_Loaded reads the date and company
 * from the owning startup window and queries the Access database for the rooms and for their
 * reservations. It draws one TimeBar per room on the canvas and lists the reservation rows in the
 * grid. The same method is rerun as the reload path after the new-reservation dialog closes. wNew
 * reads the date and company back through the Date and CompanyID properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.OleDb;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace RoomReservationSystemForAccess
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// One TimeBar per visible room; each reload clears the list and builds it again.
        /// </summary>
        public List<TimeBar> tb = new List<TimeBar>();
        /// <summary>
        /// Shared adapter: both queries in Window_Loaded set its SelectCommand before filling.
        /// </summary>
        public OleDbDataAdapter sda = new OleDbDataAdapter();
        /// <summary>
        /// Holds the reservation rows of the current load; the grid and each TimeBar's Data are
        /// taken from it.
        /// </summary>
        private DataTable _dt = new DataTable();
        private int _CompanyID = -1;
        private DateTime _date = DateTime.Today;

        public MainWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Window_Loaded also serves as the reload path, so earlier rows, canvas children and
            // the grid binding and the TimeBar list are reset first.
            _dt.Clear();
            tb.Clear();
            this.cvsRoot.Children.Clear();
            dgList.ItemsSource = null;

            DataTable dtRoot = new DataTable();

            TimeBar timeBar = null;

            // The owner must be a wStartup, as set in wStartup.btnReservation_Click; any other
            // owner gives a null reference here.
            _date = (this.Owner as wStartup).Date;

            int CompanyID = (this.Owner as wStartup).CompanyID;
            _CompanyID = CompanyID;
            try
            {
                using (OleDbConnection ole_cnct = new OleDbConnection(global::RoomReservationSystemForAccess.Properties.Settings.Default.AccessConnectionString))
                {
                    using (OleDbCommand ole_Cmd = new OleDbCommand())
                    {
                        ole_Cmd.Connection = ole_cnct;
                        // Visible = -1 matches how Access stores a Yes/No field set to True, so
                        // rooms not marked visible are left out.
                        ole_Cmd.CommandText = @"SELECT * FROM " + global::RoomReservationSystemForAccess.Properties.Resources.CONST_TBL_ROOM +
                                              @" WHERE CompanyID = ? AND Visible = -1";
                        OleDbParameter ole_p1 = new OleDbParameter("p1", CompanyID);
                        ole_Cmd.Parameters.Add(ole_p1);
                        sda.SelectCommand = ole_Cmd;
                        sda.Fill(dtRoot);

                        // 抽出された部屋の予約一覧　転記
                        ole_Cmd.CommandText = @"SELECT TRL.RL_ID, TRL.CompanyID, LeaderName, DeletePassword, RoomID, Format(TRL.ReservationDate,'yyyy/mm/dd') AS ReservationDate, Format(TRL.ReservationTime,'hh:nn') AS ReservationTime, Format(TRL.TimeSpan,'hh:nn') AS TimeSpan, ColorName, TR.RoomName" +
                                              " FROM " + global::RoomReservationSystemForAccess.Properties.Resources.CONST_TBL_RESERVATION_LIST + " AS TRL" +
                                              " RIGHT OUTER JOIN " + global::RoomReservationSystemForAccess.Properties.Resources.CONST_TBL_ROOM + " AS TR" +
                                              " ON TRL.RoomID = TR.R_ID" +
                                              " WHERE TRL.CompanyID = TR.CompanyID" +
                                              " AND TR.CompanyID = ?" +
                                              " AND TR.Visible = -1" +
                                              " AND (ReservationDate = ?" +
                                              " OR (ReservationDate = ? AND DATEDIFF('n', CStr(?) & ' ' & CStr(ReservationTime), CStr(?) & ' 00:00:00') < Hour(TimeSpan) * 60 + Minute(TimeSpan)))" +
                                              " ORDER BY RoomID, ReservationTime";
                        OleDbParameter ole_p2 = new OleDbParameter("p2", _date.ToString("yyyy/MM/dd"));
                        // The previous-day clause keeps bookings that start the day before and run
                        // past midnight. For a 23:00 start with a 02:00 span, DATEDIFF gives 60
                        // minutes to midnight, which is less than 120, so the row is kept. A 21:00
                        // start with the same span gives 180 and is dropped.
                        OleDbParameter ole_p3 = new OleDbParameter("p3", _date.AddDays(-1).ToString("yyyy/MM/dd"));
                        OleDbParameter ole_p4 = new OleDbParameter("p4", _date.AddDays(-1).ToString("yyyy/MM/dd"));
                        OleDbParameter ole_p5 = new OleDbParameter("p5", _date.ToString("yyyy/MM/dd"));
                        // OLE DB binds the ? markers by position, not by name, so these Add calls
                        // must follow the marker order: company, day, previous day twice, day.
                        ole_Cmd.Parameters.Clear();
                        ole_Cmd.Parameters.Add(ole_p1);
                        ole_Cmd.Parameters.Add(ole_p2);
                        ole_Cmd.Parameters.Add(ole_p3);
                        ole_Cmd.Parameters.Add(ole_p4);
                        ole_Cmd.Parameters.Add(ole_p5);
                        sda.SelectCommand = ole_Cmd;
                        sda.Fill(_dt);
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure the canvas and grid stay empty because they were cleared at the
                // start.
                ConstLibrary.ShowErrorMessage(ex.Message, "");
                return;
            }

            //cvsRootの高さは部屋数（横軸）に比例
            cvsRoot.Height = dtRoot.Rows.Count * 100;

            for (int idx = 0; idx < dtRoot.Rows.Count; idx++)
            {
                // Rooms are 100 units apart and each bar is placed in the middle of its slot: room
                // index 2 gets position 250, inside a canvas of room count × 100.
                timeBar = new TimeBar(this, (idx * 100) + 50);
                timeBar.RoomID = int.Parse(dtRoot.Rows[idx]["R_ID"].ToString());
                timeBar.RoomName = dtRoot.Rows[idx]["RoomName"].ToString();
                tb.Add(timeBar);

                //在席情報をセット
                timeBar.Data = _dt.Select("RoomID = " + timeBar.RoomID.ToString());
                // Update runs only for rooms that have reservation rows in this load.
                if (timeBar.Data.Length > 0)
                {
                    timeBar.Update();
                }
            }

            // Bound last, after every TimeBar has taken its rows.
            dgList.ItemsSource = _dt.DefaultView;
        }

        public DateTime Date
        {
            get { return _date; }
        }

        public int CompanyID
        {
            get { return _CompanyID; }
        }

        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            wNew frm = new wNew();
            frm.Owner = this;
            frm.ShowDialog();
            // Reloads whether or not a reservation was saved, so the view matches the database
            // once the dialog closes.
            Reload(this, e);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        public void Reload(object sender, RoutedEventArgs e)
        {
            // Reuses the full load, which clears, requeries and redraws.
            Window_Loaded(this, e);
        }

    }
}
