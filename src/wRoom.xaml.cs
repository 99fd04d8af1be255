namespace RoomReservationSystemForAccess
{
    using System;
    using System.Data;
    using System.Data.OleDb;
    using System.Runtime.CompilerServices;
    using System.Windows;

    public partial class wRoom : Window
    {
        private int _CompanyID = -1;
        private OleDbDataAdapter _sda = new OleDbDataAdapter();
        private DataTable _dt = new DataTable();

        public wRoom()
        {
            this.InitializeComponent();
        }

        private void btnRegist_Click(object sender, RoutedEventArgs e)
        {
            this.IsEnabled = false;
            if (!this.CheckUser())
            {
                this.IsEnabled = true;
            }
            else
            {
                string accessConnectionString = RoomReservationSystemForAccess.Properties.Settings.Default.AccessConnectionString;
                if (this.txtRoomName.Text.Trim().Length > 0)
                {
                    try
                    {
                        using (OleDbConnection connection7 = new OleDbConnection(accessConnectionString))
                        {
                            using (OleDbCommand command9 = new OleDbCommand())
                            {
                                command9.Connection = connection7;
                                OleDbParameter parameter11 = new OleDbParameter("p1", this._CompanyID);
                                OleDbParameter parameter12 = new OleDbParameter("p2", this.txtRoomName.Text.Trim());
                                command9.CommandText = "INSERT INTO " + RoomReservationSystemForAccess.Properties.Resources.CONST_TBL_ROOM + "(CompanyID, RoomName, Visible) VALUES(?, ?, -1)";
                                command9.Parameters.Clear();
                                command9.Parameters.Add(parameter11);
                                command9.Parameters.Add(parameter12);
                                connection7.Open();
                                command9.ExecuteNonQuery();
                                connection7.Close();
                            }
                        }
                    }
                    catch (Exception exception5)
                    {
                        ConstLibrary.ShowErrorMessage(exception5.Message, "");
                        this.IsEnabled = true;
                        return;
                    }
                }
                try
                {
                    using (OleDbConnection connection8 = new OleDbConnection(accessConnectionString))
                    {
                        using (OleDbCommand command10 = new OleDbCommand())
                        {
                            command10.Connection = connection8;
                            command10.CommandText = "UPDATE " + RoomReservationSystemForAccess.Properties.Resources.CONST_TBL_ROOM + " SET Visible = ? WHERE R_ID = ?";
                            command10.Parameters.Clear();
                            OleDbParameter parameter14 = new OleDbParameter("p4", OleDbType.Boolean, 1, "Visible");
                            OleDbParameter parameter15 = new OleDbParameter("p5", OleDbType.Integer, 4, "R_ID");
                            command10.Parameters.Add(parameter14);
                            command10.Parameters.Add(parameter15);
                            this._sda.UpdateCommand = command10;
                            this._sda.Update(this._dt);
                            this._sda.UpdateCommand = null;
                            this._dt.Rows.Clear();
                            this.dgRoom.ItemsSource = null;
                            command10.CommandText = "SELECT * FROM " + RoomReservationSystemForAccess.Properties.Resources.CONST_TBL_ROOM + " WHERE CompanyID = ?";
                            command10.Parameters.Clear();
                            OleDbParameter parameter16 = new OleDbParameter("p3", this._CompanyID);
                            command10.Parameters.Add(parameter16);
                            this._sda.SelectCommand = command10;
                            this._sda.Fill(this._dt);
                            this.dgRoom.ItemsSource = this._dt.DefaultView;
                        }
                    }
                }
                catch (Exception exception6)
                {
                    ConstLibrary.ShowErrorMessage(exception6.Message, "");
                    return;
                }
                finally
                {
                    this.IsEnabled = true;
                }
                ConstLibrary.ShowInfoMessage("登録されました。", "");
            }
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            base.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string accessConnectionString = RoomReservationSystemForAccess.Properties.Settings.Default.AccessConnectionString;
            try
            {
                using (OleDbConnection connection1 = new OleDbConnection(accessConnectionString))
                {
                    using (OleDbCommand command1 = new OleDbCommand())
                    {
                        OleDbDataAdapter adapter1 = new OleDbDataAdapter();
                        DataTable table1 = new DataTable();
                        command1.Connection = connection1;
                        command1.CommandText = "SELECT C_ID FROM " + RoomReservationSystemForAccess.Properties.Resources.CONST_TBL_COMPANY + " WHERE C_ID IN (SELECT MAX(C_ID) FROM " + RoomReservationSystemForAccess.Properties.Resources.CONST_TBL_COMPANY + ")";
                        adapter1.SelectCommand = command1;
                        adapter1.Fill(table1);
                        if (table1.Rows.Count > 0)
                        {
                            this._CompanyID = int.Parse(table1.Rows[0][0].ToString());
                        }
                        else
                        {
                            ConstLibrary.ShowErrorMessage("設定より会社名を登録してください。", "");
                            return;
                        }
                        table1.Rows.Clear();
                        table1.Columns.Clear();
                        command1.CommandText = "SELECT * FROM " + RoomReservationSystemForAccess.Properties.Resources.CONST_TBL_ROOM + " WHERE CompanyID = ?";
                        OleDbParameter parameter1 = new OleDbParameter("p1", this._CompanyID);
                        command1.Parameters.Add(parameter1);
                        this._sda.SelectCommand = command1;
                        adapter1.Fill(this._dt);
                        this.dgRoom.ItemsSource = this._dt.DefaultView;
                    }
                }
            }
            catch (Exception exception)
            {
                ConstLibrary.ShowErrorMessage(exception.Message, "");
            }
        }

        private bool CheckUser()
        {
            string accessConnectionString = RoomReservationSystemForAccess.Properties.Settings.Default.AccessConnectionString;
            if (this.txtAdminName.Text.Trim().Length == 0)
            {
                ConstLibrary.ShowErrorMessage("管理者名が入力されていません。", "");
                return false;
            }
            OleDbDataAdapter adapter1 = new OleDbDataAdapter();
            DataTable table1 = new DataTable();
            try
            {
                using (OleDbConnection connection1 = new OleDbConnection(accessConnectionString))
                {
                    using (OleDbCommand command1 = new OleDbCommand())
                    {
                        command1.Connection = connection1;
                        command1.CommandText = "SELECT M_Password FROM " + RoomReservationSystemForAccess.Properties.Resources.CONST_TBL_MEMBER + " WHERE CompanyID = ? AND M_Name = ? AND AdminFlag = -1";
                        OleDbParameter parameter1 = new OleDbParameter("p1", this._CompanyID);
                        OleDbParameter parameter2 = new OleDbParameter("p2", this.txtAdminName.Text);
                        command1.Parameters.Add(parameter1);
                        command1.Parameters.Add(parameter2);
                        adapter1.SelectCommand = command1;
                        adapter1.Fill(table1);
                    }
                }
                if (!Array.Exists(table1.Select(), row => ConstLibrary.VerifyPassword(this.pbAdminPassword.Password, row["M_Password"].ToString())))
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
