namespace RoomReservationSystemForAccess
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.OleDb;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Resources;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.Versioning;
    using System.Security.Permissions;
    using System.Windows;
    using System.Windows.Controls;
    using Microsoft.Win32;

    public partial class wSetting : Window
    {
        private bool _blResisteredCompany;
        private bool _ValidConnectionString;
        private OleDbDataAdapter sda = new OleDbDataAdapter();
        private string _strFileName = RoomReservationSystemForAccess.Properties.Resources.CONST_CONNECTION_STRING;
        private int _CompanyID = -1;

        public wSetting()
        {
            this.InitializeComponent();
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "(*.accdb)|*.accdb";
            openFileDialog.FileName = "RoomReservationSystem.accdb";
            openFileDialog.CheckPathExists = true;
            openFileDialog.CheckFileExists = true;
            openFileDialog.InitialDirectory = Directory.GetCurrentDirectory();
            bool? nullable = openFileDialog.ShowDialog();
            bool flag = true;
            if ((nullable.GetValueOrDefault() == flag) && nullable.HasValue)
            {
                this.txtSQLServer.Text = openFileDialog.FileName;
            }
        }

        private void btnRegist_Click(object sender, RoutedEventArgs e)
        {
            this.IsEnabled = false;
            if (!this.CheckUserInputData(true))
            {
                this.IsEnabled = true;
            }
            else
            {
                OleDbConnectionStringBuilder builder3 = new OleDbConnectionStringBuilder();
                builder3.DataSource = this.txtSQLServer.Text;
                builder3.Provider = RoomReservationSystemForAccess.Properties.Resources.CONST_PROVIDER;
                if (!this.GetCompanyID(false))
                {
                    ConstLibrary.ShowErrorMessage("データベースへの登録に失敗しました。データベースの指定が正しいか確認してください。\n\n", "");
                    this.IsEnabled = true;
                }
                else
                {
                    try
                    {
                        using (OleDbConnection connection4 = new OleDbConnection(builder3.ConnectionString))
                        {
                            using (OleDbCommand command5 = new OleDbCommand())
                            {
                                command5.Connection = connection4;
                                OleDbParameter parameter7 = new OleDbParameter("p1", this.txtCompanyName.Text);
                                command5.Parameters.Add(parameter7);
                                if (!this._blResisteredCompany)
                                {
                                    command5.CommandText = "INSERT INTO " + RoomReservationSystemForAccess.Properties.Resources.CONST_TBL_COMPANY + "(CompanyName) VALUES(?)";
                                }
                                else
                                {
                                    command5.CommandText = "UPDATE " + RoomReservationSystemForAccess.Properties.Resources.CONST_TBL_COMPANY + " SET CompanyName = ? WHERE C_ID = ?";
                                    OleDbParameter parameter8 = new OleDbParameter("p2", this._CompanyID);
                                    command5.Parameters.Add(parameter8);
                                }
                                connection4.Open();
                                command5.ExecuteNonQuery();
                                connection4.Close();
                                this._blResisteredCompany = true;
                                this._ValidConnectionString = true;
                            }
                        }
                        RoomReservationSystemForAccess.Properties.Settings.Default["AccessConnectionString"] = builder3.ConnectionString;
                        RoomReservationSystemForAccess.Properties.Settings.Default.Save();
                    }
                    catch (Exception exception2)
                    {
                        ConstLibrary.ShowErrorMessage("データベースへの登録に失敗しました。データベースの指定が正しいか確認してください。\n\n" + exception2.Message, "");
                        this.DialogResult = false;
                        this._ValidConnectionString = false;
                        return;
                    }
                    finally
                    {
                        this.IsEnabled = true;
                    }
                    this.DialogResult = true;
                }
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string str = RoomReservationSystemForAccess.Properties.Settings.Default["AccessConnectionString"].ToString();
            if ((str != null) && this.GetCompanyID(true))
            {
                OleDbConnectionStringBuilder builder1 = new OleDbConnectionStringBuilder();
                builder1.ConnectionString = str;
                this.txtSQLServer.Text = builder1.DataSource;
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            wStartup owner = base.Owner as wStartup;
            owner.ValidConnectionString = this._ValidConnectionString;
            base.Close();
        }

        private void btnSaveConnectionInfo_Click(object sender, RoutedEventArgs e)
        {
            this.btnSaveConnectionInfo.IsEnabled = false;
            if (!this.CheckUserInputData(false))
            {
                this.btnSaveConnectionInfo.IsEnabled = true;
            }
            else
            {
                OleDbConnectionStringBuilder builder2 = new OleDbConnectionStringBuilder();
                builder2.DataSource = this.txtSQLServer.Text;
                builder2.Provider = RoomReservationSystemForAccess.Properties.Resources.CONST_PROVIDER;
                if (!this.GetCompanyID(false))
                {
                    ConstLibrary.ShowErrorMessage("Accessデータベースへのパスがおかしくないかご確認ください。", "");
                    this.btnSaveConnectionInfo.IsEnabled = true;
                }
                else
                {
                    RoomReservationSystemForAccess.Properties.Settings.Default["AccessConnectionString"] = builder2.ConnectionString;
                    RoomReservationSystemForAccess.Properties.Settings.Default.Save();
                    this.btnSaveConnectionInfo.IsEnabled = true;
                }
            }
        }

        private bool CheckUserInputData(bool companyName)
        {
            if (((!this._blResisteredCompany && (this.txtCompanyName.Text.Length == 0)) && companyName) != false)
            {
                ConstLibrary.ShowErrorMessage("会社名が入力されていません。", "");
                return false;
            }
            if (this.txtSQLServer.Text.Length == 0)
            {
                ConstLibrary.ShowErrorMessage("Accessデータベースが指定されていません。", "");
                return false;
            }
            return true;
        }

        private bool GetCompanyID(bool blInit)
        {
            string connectionString = string.Empty;
            if (!blInit)
            {
                OleDbConnectionStringBuilder builder1 = new OleDbConnectionStringBuilder();
                builder1.DataSource = this.txtSQLServer.Text;
                builder1.Provider = RoomReservationSystemForAccess.Properties.Resources.CONST_PROVIDER;
                connectionString = builder1.ConnectionString;
            }
            else
            {
                connectionString = RoomReservationSystemForAccess.Properties.Settings.Default["AccessConnectionString"].ToString();
            }
            if ((connectionString != null) && (connectionString.Trim().Length > 0))
            {
                OleDbDataAdapter adapter1 = new OleDbDataAdapter();
                DataTable table1 = new DataTable();
                try
                {
                    using (OleDbConnection connection1 = new OleDbConnection(connectionString))
                    {
                        using (OleDbCommand command1 = new OleDbCommand())
                        {
                            command1.CommandText = "SELECT C_ID, CompanyName FROM " + RoomReservationSystemForAccess.Properties.Resources.CONST_TBL_COMPANY + " AS TC WHERE TC.C_ID = (SELECT MAX(C_ID) FROM " + RoomReservationSystemForAccess.Properties.Resources.CONST_TBL_COMPANY + " )";
                            command1.Connection = connection1;
                            adapter1.SelectCommand = command1;
                            adapter1.Fill(table1);
                            if (table1.Rows.Count > 0)
                            {
                                this._CompanyID = int.Parse(table1.Rows[0]["C_ID"].ToString());
                                if (blInit)
                                {
                                    this.txtCompanyName.Text = table1.Rows[0]["CompanyName"].ToString();
                                }
                                this._blResisteredCompany = true;
                            }
                            else
                            {
                                this._CompanyID = -1;
                                this._blResisteredCompany = false;
                            }
                            this._ValidConnectionString = true;
                        }
                    }
                }
                catch (Exception)
                {
                    this._ValidConnectionString = false;
                    this._blResisteredCompany = false;
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// wInfo.xaml の相互作用ロジック
    /// </summary>
    public partial class wInfo : Window
    {
        public wInfo()
        {
            this.InitializeComponent();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            base.Close();
        }
    }
}
