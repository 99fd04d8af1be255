/*
 * Lets an administrator add rooms for the registered company and change which of its rooms are
 * visible. Window_Loaded finds the company with the largest C_ID, stores it in _CompanyID and
 * fills _dt, the table bound to the grid, with that company's rooms. btnRegist_Click first checks
 * the administrator name and password through CheckUser, then may insert a new room, writes grid
 * edits to the Visible column back through _sda, and reloads _dt. Each database call opens its own
 * connection from the saved AccessConnectionString setting, so a connection string has to be
 * stored there first.
 */
namespace RoomReservationSystemForAccess
{
    using System;
    using System.Data;
    using System.Data.OleDb;
    using System.Windows;

    public partial class wRoom : Window
    {
        /// <summary>
        /// Set by Window_Loaded; it stays -1 when no company row exists, and CheckUser and the room
        /// queries then use -1 as the company ID.
        /// </summary>
        private int _CompanyID = -1;
        private OleDbDataAdapter _sda = new OleDbDataAdapter();
        /// <summary>
        /// Holds the rooms shown in dgRoom; edits made in the grid change its rows, which
        /// btnRegist_Click later writes back.
        /// </summary>
        private DataTable _dt = new DataTable();

        public wRoom()
        {
            this.InitializeComponent();
        }

        private void btnRegist_Click(object sender, RoutedEventArgs e)
        {
            this.IsEnabled = false;
            // The credentials are checked before anything is written; a failed check only enables
            // the window again.
            if (!this.CheckUser())
            {
                this.IsEnabled = true;
            }
            else
            {
                string accessConnectionString = RoomReservationSystemForAccess.Properties.Settings.Default.AccessConnectionString;
                // A blank room name skips the insert, but the handler still goes on to save
                // visibility edits and reload the list, so the button also serves to save grid
                // changes.
                if (this.txtRoomName.Text.Trim().Length > 0)
                {
                    try
                    {
                        using (OleDbConnection connection = new OleDbConnection(accessConnectionString))
                        {
                            using (OleDbCommand command = new OleDbCommand())
                            {
                                command.Connection = connection;
                                OleDbParameter parameter1 = new OleDbParameter("p1", this._CompanyID);
                                OleDbParameter parameter2 = new OleDbParameter("p2", this.txtRoomName.Text.Trim());
                                // The new row gets the company ID and the trimmed name, and its
                                // Visible value of -1 is written in the SQL text itself.
                                command.CommandText = "INSERT INTO " + RoomReservationSystemForAccess.Properties.Resources.CONST_TBL_ROOM + "(CompanyID, RoomName, Visible) VALUES(?, ?, -1)";
                                command.Parameters.Clear();
                                command.Parameters.Add(parameter1);
                                command.Parameters.Add(parameter2);
                                connection.Open();
                                command.ExecuteNonQuery();
                                connection.Close();
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        // When the insert fails the method returns here, so the visibility edits
                        // are not saved either.
                        ConstLibrary.ShowErrorMessage(exception.Message, "");
                        this.IsEnabled = true;
                        return;
                    }
                }
                try
                {
                    using (OleDbConnection connection = new OleDbConnection(accessConnectionString))
                    {
                        using (OleDbCommand command = new OleDbCommand())
                        {
                            command.Connection = connection;
                            // The adapter fills the two ? placeholders from each changed row in
                            // the order they appear: parameter4 reads the row's Visible column and
                            // parameter5 its R_ID.
                            command.CommandText = "UPDATE " + RoomReservationSystemForAccess.Properties.Resources.CONST_TBL_ROOM + " SET Visible = ? WHERE R_ID = ?";
                            command.Parameters.Clear();
                            OleDbParameter parameter4 = new OleDbParameter("p4", OleDbType.Boolean, 1, "Visible");
                            OleDbParameter parameter5 = new OleDbParameter("p5", OleDbType.Integer, 4, "R_ID");
                            command.Parameters.Add(parameter4);
                            command.Parameters.Add(parameter5);
                            this._sda.UpdateCommand = command;
                            // Update sends the UPDATE only for rows of _dt in the modified state
                            // and then marks them unchanged.
                            this._sda.Update(this._dt);
                            // UpdateCommand is detached because the same command object is
                            // rewritten below into the reload query.
                            this._sda.UpdateCommand = null;
                            // The rows are cleared before refilling because Fill adds rows, so the
                            // reload would otherwise show a second copy of each room.
                            this._dt.Rows.Clear();
                            this.dgRoom.ItemsSource = null;
                            command.CommandText = "SELECT * FROM " + RoomReservationSystemForAccess.Properties.Resources.CONST_TBL_ROOM + " WHERE CompanyID = ?";
                            command.Parameters.Clear();
                            OleDbParameter parameter3 = new OleDbParameter("p3", this._CompanyID);
                            command.Parameters.Add(parameter3);
                            this._sda.SelectCommand = command;
                            this._sda.Fill(this._dt);
                            this.dgRoom.ItemsSource = this._dt.DefaultView;
                        }
                    }
                }
                catch (Exception exception)
                {
                    ConstLibrary.ShowErrorMessage(exception.Message, "");
                    return;
                }
                finally
                {
                    this.IsEnabled = true;
                }
                // Shown only when both the optional insert and the save and reload completed; the
                // finally block has already enabled the window.
                ConstLibrary.ShowInfoMessage("登録されました。", "");
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            base.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Two queries run on one command: first the company ID, then that company's rooms into
            // _dt.
            string accessConnectionString = RoomReservationSystemForAccess.Properties.Settings.Default.AccessConnectionString;
            try
            {
                using (OleDbConnection connection = new OleDbConnection(accessConnectionString))
                {
                    using (OleDbCommand command = new OleDbCommand())
                    {
                        OleDbDataAdapter adapter = new OleDbDataAdapter();
                        DataTable table = new DataTable();
                        command.Connection = connection;
                        // As in the settings window, the company with the largest C_ID is taken.
                        command.CommandText = "SELECT C_ID FROM " + RoomReservationSystemForAccess.Properties.Resources.CONST_TBL_COMPANY + " WHERE C_ID IN (SELECT MAX(C_ID) FROM " + RoomReservationSystemForAccess.Properties.Resources.CONST_TBL_COMPANY + ")";
                        adapter.SelectCommand = command;
                        adapter.Fill(table);
                        if (table.Rows.Count > 0)
                        {
                            this._CompanyID = int.Parse(table.Rows[0][0].ToString());
                        }
                        else
                        {
                            // Without a company row the method stops here, leaving _CompanyID at
                            // -1 and the grid empty.
                            ConstLibrary.ShowErrorMessage("設定より会社名を登録してください。", "");
                            return;
                        }
                        table.Rows.Clear();
                        table.Columns.Clear();
                        command.CommandText = "SELECT * FROM " + RoomReservationSystemForAccess.Properties.Resources.CONST_TBL_ROOM + " WHERE CompanyID = ?";
                        OleDbParameter parameter1 = new OleDbParameter("p1", this._CompanyID);
                        command.Parameters.Add(parameter1);
                        this._sda.SelectCommand = command;
                        // The rooms go into the field _dt so later saves can write edits back from
                        // it; binding the grid to its DefaultView lets the grid change its rows.
                        adapter.Fill(this._dt);
                        this.dgRoom.ItemsSource = this._dt.DefaultView;
                    }
                }
            }
            catch (Exception exception)
            {
                ConstLibrary.ShowErrorMessage(exception.Message, "");
            }
        }

        /// <summary>
        /// Accepts the entered administrator when any member of the current company with that name
        /// and AdminFlag -1 has a stored password that ConstLibrary.VerifyPassword accepts for the
        /// typed password. Returns false with a message for an empty name, no match or a database
        /// error.
        /// </summary>
        private bool CheckUser()
        {
            string accessConnectionString = RoomReservationSystemForAccess.Properties.Settings.Default.AccessConnectionString;
            if (this.txtAdminName.Text.Trim().Length == 0)
            {
                ConstLibrary.ShowErrorMessage("管理者名が入力されていません。", "");
                return false;
            }
            OleDbDataAdapter adapter = new OleDbDataAdapter();
            DataTable table = new DataTable();
            try
            {
                using (OleDbConnection connection = new OleDbConnection(accessConnectionString))
                {
                    using (OleDbCommand command = new OleDbCommand())
                    {
                        command.Connection = connection;
                        command.CommandText = "SELECT M_Password FROM " + RoomReservationSystemForAccess.Properties.Resources.CONST_TBL_MEMBER + " WHERE CompanyID = ? AND M_Name = ? AND AdminFlag = -1";
                        OleDbParameter parameter1 = new OleDbParameter("p1", this._CompanyID);
                        OleDbParameter parameter2 = new OleDbParameter("p2", this.txtAdminName.Text);
                        command.Parameters.Add(parameter1);
                        command.Parameters.Add(parameter2);
                        adapter.SelectCommand = command;
                        adapter.Fill(table);
                    }
                }
                // Select with no filter returns every fetched row; when no member matched, the
                // array is empty and Array.Exists returns false, so an unknown name and a wrong
                // password give the same message.
                if (!Array.Exists(table.Select(), row => ConstLibrary.VerifyPassword(this.pbAdminPassword.Password, row["M_Password"].ToString())))
                {
                    ConstLibrary.ShowErrorMessage("管理者名または管理者パスワードが違います。", "");
                    return false;
                }
            }
            catch (Exception exception)
            {
                ConstLibrary.ShowErrorMessage(exception.Message, "");
                return false;
            }
            return true;
        }
    }
}
