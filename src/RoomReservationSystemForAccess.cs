/*
 * Sets which Access database the application uses and records the company name stored in it.
 * wSetting checks a chosen .accdb file through GetCompanyID, which reads the company row with the
 * largest C_ID and sets the shared fields _CompanyID, _blRegisteredCompany and
 * _ValidConnectionString. The register and save handlers call it before they write anything, and
 * the load handler calls it on the saved connection string. A connection string that passed is
 * saved in application settings under AccessConnectionString, and on close the validity flag is
 * handed to the owning wStartup window. wInfo is a window that only closes itself.
 */
namespace RoomReservationSystemForAccess
{
    using System;
    using System.Data;
    using System.Data.OleDb;
    using System.IO;
    using System.Windows;
    using Microsoft.Win32;

    public partial class wSetting : Window
    {
        /// <summary>
        /// True when the company table already has a row; btnRegist_Click uses it to choose UPDATE
        /// over INSERT, and CheckUserInputData stops requiring a company name once it is set.
        /// </summary>
        private bool _blRegisteredCompany;
        /// <summary>
        /// Whether the last query or write against the database succeeded; btnClose_Click passes it
        /// to the owner window.
        /// </summary>
        private bool _ValidConnectionString;
        private OleDbDataAdapter sda = new OleDbDataAdapter();
        private string _strFileName = RoomReservationSystemForAccess.Properties.Resources.CONST_CONNECTION_STRING;
        /// <summary>
        /// C_ID of the company row with the largest ID, as read by GetCompanyID; -1 when no row has
        /// been found.
        /// </summary>
        private int _CompanyID = -1;

        public wSetting()
        {
            this.InitializeComponent();
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            // The filter admits only .accdb files, and CheckFileExists makes the dialog reject a
            // name that does not exist, so the path box changes only when the user confirms an
            // existing file.
            openFileDialog.Filter = "(*.accdb)|*.accdb";
            openFileDialog.FileName = "RoomReservationSystem.accdb";
            openFileDialog.CheckPathExists = true;
            openFileDialog.CheckFileExists = true;
            openFileDialog.InitialDirectory = Directory.GetCurrentDirectory();
            if (openFileDialog.ShowDialog() == true)
            {
                this.txtAccessFile.Text = openFileDialog.FileName;
            }
        }

        private void btnRegist_Click(object sender, RoutedEventArgs e)
        {
            // The whole window is disabled while the database is used so the handler cannot run
            // twice at once; each return path below enables it again, the write path through the
            // finally block.
            this.IsEnabled = false;
            if (!this.CheckUserInputData(true))
            {
                this.IsEnabled = true;
            }
            else
            {
                OleDbConnectionStringBuilder builder = new OleDbConnectionStringBuilder();
                builder.DataSource = this.txtAccessFile.Text;
                builder.Provider = RoomReservationSystemForAccess.Properties.Resources.CONST_PROVIDER;
                // Querying the chosen file first reloads _CompanyID and _blRegisteredCompany from
                // that file, so the INSERT or UPDATE choice below matches its contents rather than
                // a database loaded earlier.
                if (!this.GetCompanyID(false))
                {
                    ConstLibrary.ShowErrorMessage("データベースへの登録に失敗しました。データベースの指定が正しいか確認してください。\n\n", "");
                    this.IsEnabled = true;
                }
                else
                {
                    try
                    {
                        using (OleDbConnection connection = new OleDbConnection(builder.ConnectionString))
                        {
                            using (OleDbCommand command = new OleDbCommand())
                            {
                                command.Connection = connection;
                                // OLE DB binds ? placeholders by position, so the name parameter
                                // is added first: it fills the single placeholder of the INSERT or
                                // the SET clause of the UPDATE, and the C_ID parameter added later
                                // fills the WHERE clause.
                                OleDbParameter parameter1 = new OleDbParameter("p1", this.txtCompanyName.Text);
                                command.Parameters.Add(parameter1);
                                if (!this._blRegisteredCompany)
                                {
                                    command.CommandText = "INSERT INTO " + RoomReservationSystemForAccess.Properties.Resources.CONST_TBL_COMPANY + "(CompanyName) VALUES(?)";
                                }
                                else
                                {
                                    command.CommandText = "UPDATE " + RoomReservationSystemForAccess.Properties.Resources.CONST_TBL_COMPANY + " SET CompanyName = ? WHERE C_ID = ?";
                                    OleDbParameter parameter2 = new OleDbParameter("p2", this._CompanyID);
                                    command.Parameters.Add(parameter2);
                                }
                                connection.Open();
                                command.ExecuteNonQuery();
                                connection.Close();
                                // After a successful write a company row exists, so a second click
                                // in the same window takes the UPDATE branch.
                                this._blRegisteredCompany = true;
                                this._ValidConnectionString = true;
                            }
                        }
                        // The connection string is saved only after the write succeeded, so a file
                        // that failed the write here is not stored in the settings.
                        RoomReservationSystemForAccess.Properties.Settings.Default["AccessConnectionString"] = builder.ConnectionString;
                        RoomReservationSystemForAccess.Properties.Settings.Default.Save();
                    }
                    catch (Exception exception)
                    {
                        ConstLibrary.ShowErrorMessage("データベースへの登録に失敗しました。データベースの指定が正しいか確認してください。\n\n" + exception.Message, "");
                        // Assigning DialogResult closes a window opened with ShowDialog; the
                        // finally block still runs on this return and enables the window again.
                        this.DialogResult = false;
                        this._ValidConnectionString = false;
                        return;
                    }
                    finally
                    {
                        this.IsEnabled = true;
                    }
                    // Reached only after both the write and the settings save succeeded.
                    this.DialogResult = true;
                }
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // On open, the saved connection string is checked again with GetCompanyID(true), which
            // also fills the company name box; only when that succeeds is the file path taken out
            // of the string and put back into the path box.
            string str = RoomReservationSystemForAccess.Properties.Settings.Default["AccessConnectionString"].ToString();
            if ((str != null) && this.GetCompanyID(true))
            {
                OleDbConnectionStringBuilder builder = new OleDbConnectionStringBuilder();
                builder.ConnectionString = str;
                this.txtAccessFile.Text = builder.DataSource;
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // The owner is cast to wStartup and receives whether the connection was last found
            // valid.
            wStartup owner = base.Owner as wStartup;
            owner.ValidConnectionString = this._ValidConnectionString;
            base.Close();
        }

        private void btnSaveConnectionInfo_Click(object sender, RoutedEventArgs e)
        {
            // Unlike registration, this saves the database location without writing a company, so
            // CheckUserInputData is called with false and an empty company name is accepted.
            this.btnSaveConnectionInfo.IsEnabled = false;
            if (!this.CheckUserInputData(false))
            {
                this.btnSaveConnectionInfo.IsEnabled = true;
            }
            else
            {
                OleDbConnectionStringBuilder builder = new OleDbConnectionStringBuilder();
                builder.DataSource = this.txtAccessFile.Text;
                builder.Provider = RoomReservationSystemForAccess.Properties.Resources.CONST_PROVIDER;
                if (!this.GetCompanyID(false))
                {
                    ConstLibrary.ShowErrorMessage("Accessデータベースへのパスがおかしくないかご確認ください。", "");
                    this.btnSaveConnectionInfo.IsEnabled = true;
                }
                else
                {
                    // The settings are written only when GetCompanyID could query the company
                    // table in the chosen file.
                    RoomReservationSystemForAccess.Properties.Settings.Default["AccessConnectionString"] = builder.ConnectionString;
                    RoomReservationSystemForAccess.Properties.Settings.Default.Save();
                    this.btnSaveConnectionInfo.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// The company name is required only when the caller asks for it and no company row is
        /// known yet; for example, after GetCompanyID has found an existing row, registration
        /// passes with an empty name box. The database path is required in every case.
        /// </summary>
        private bool CheckUserInputData(bool companyName)
        {
            if (!this._blRegisteredCompany && this.txtCompanyName.Text.Length == 0 && companyName)
            {
                ConstLibrary.ShowErrorMessage("会社名が入力されていません。", "");
                return false;
            }
            if (this.txtAccessFile.Text.Length == 0)
            {
                ConstLibrary.ShowErrorMessage("Accessデータベースが指定されていません。", "");
                return false;
            }
            return true;
        }

        /// <summary>
        /// With blInit true it uses the saved connection string and also copies the company name
        /// into its text box; with false it builds a string from the path box and the provider
        /// resource. It returns false only when the query throws, after clearing both flags; a
        /// blank connection string returns true without querying or changing any field.
        /// </summary>
        private bool GetCompanyID(bool blInit)
        {
            string connectionString = string.Empty;
            if (!blInit)
            {
                OleDbConnectionStringBuilder builder = new OleDbConnectionStringBuilder();
                builder.DataSource = this.txtAccessFile.Text;
                builder.Provider = RoomReservationSystemForAccess.Properties.Resources.CONST_PROVIDER;
                connectionString = builder.ConnectionString;
            }
            else
            {
                connectionString = RoomReservationSystemForAccess.Properties.Settings.Default["AccessConnectionString"].ToString();
            }
            if ((connectionString != null) && (connectionString.Trim().Length > 0))
            {
                OleDbDataAdapter adapter = new OleDbDataAdapter();
                DataTable table = new DataTable();
                try
                {
                    using (OleDbConnection connection = new OleDbConnection(connectionString))
                    {
                        using (OleDbCommand command = new OleDbCommand())
                        {
                            // The subquery picks the largest C_ID, so when several companies exist
                            // only the row with the highest ID is used.
                            command.CommandText = "SELECT C_ID, CompanyName FROM " + RoomReservationSystemForAccess.Properties.Resources.CONST_TBL_COMPANY + " AS TC WHERE TC.C_ID = (SELECT MAX(C_ID) FROM " + RoomReservationSystemForAccess.Properties.Resources.CONST_TBL_COMPANY + " )";
                            command.Connection = connection;
                            adapter.SelectCommand = command;
                            adapter.Fill(table);
                            if (table.Rows.Count > 0)
                            {
                                this._CompanyID = int.Parse(table.Rows[0]["C_ID"].ToString());
                                if (blInit)
                                {
                                    this.txtCompanyName.Text = table.Rows[0]["CompanyName"].ToString();
                                }
                                this._blRegisteredCompany = true;
                            }
                            else
                            {
                                // An empty company table still counts as a valid connection: the
                                // ID goes back to -1 and the next registration will INSERT.
                                this._CompanyID = -1;
                                this._blRegisteredCompany = false;
                            }
                            this._ValidConnectionString = true;
                        }
                    }
                }
                catch (Exception)
                {
                    // Any failure, such as a missing file, an unusable provider or a missing
                    // table, marks the connection invalid.
                    this._ValidConnectionString = false;
                    this._blRegisteredCompany = false;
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

        /// <summary>
        /// Only closes the window; wInfo keeps no state.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            base.Close();
        }
    }
}
