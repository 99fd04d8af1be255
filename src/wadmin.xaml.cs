/*
 * Registers a new administrator for the current company and binds that company's members to a
 * grid. Window_Loaded takes the company ID from the owning wStartup window, so the window must be
 * shown with such an Owner, and then calls Reload. The register button inserts a row with a hashed
 * password and AdminFlag -1, the flag that wUpdate's CheckUser looks for, and closes the window on
 * success.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Data;

namespace RoomReservationSystemForAccess
{
	/// <summary>
	/// wadmin.xaml の相互作用ロジック
	/// </summary>
	public partial class wAdmin : Window
	{
		/// <summary>
		/// Company whose members are listed and to which a new administrator is added; it is set
		/// from the owner in Window_Loaded.
		/// </summary>
		int _CompanyID = -1;

		#region コンストラクタ
		public wAdmin()
		{
			InitializeComponent();
		}
		#endregion

		#region ウィンドウのローディングイベント
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			//ホスト情報
			wStartup ws = this.Owner as wStartup;
			_CompanyID = ws.CompanyID;

			//最新状態に更新する。
			this.Reload();
		}
		#endregion

		#region 取消クリックイベント
		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}
		#endregion

		#region 登録クリックイベント
		private void btnRegister_Click(object sender, RoutedEventArgs e)
		{
			this.IsEnabled = false;
			// Only the name is checked here; an empty password box is hashed and stored as is.
			if(this.txtAdmin.Text.Trim().Length == 0)
			{
				ConstLibrary.ShowErrorMessage("管理者名が入力されていません。", "");
				this.IsEnabled = true;
				return;
			}

			string strConn = Properties.Settings.Default["AccessConnectionString"].ToString();

			try
			{
				using (System.Data.OleDb.OleDbConnection cn = new System.Data.OleDb.OleDbConnection(strConn))
				using (System.Data.OleDb.OleDbCommand cm = new System.Data.OleDb.OleDbCommand())
				{
					cm.Connection = cn;
					System.Data.OleDb.OleDbParameter rCompanyID = new System.Data.OleDb.OleDbParameter("p1", _CompanyID);
					System.Data.OleDb.OleDbParameter rName = new System.Data.OleDb.OleDbParameter("p2", this.txtAdmin.Text.Trim());
					// Only the result of ConstLibrary.HashPassword is stored, and CheckUser in
					// wUpdate checks entered passwords against it with
					// ConstLibrary.VerifyPassword.
					System.Data.OleDb.OleDbParameter rPassword = new System.Data.OleDb.OleDbParameter("p3", ConstLibrary.HashPassword(this.pbPassword.Password));
					System.Data.OleDb.OleDbParameter rAdminFlag = new System.Data.OleDb.OleDbParameter("p4", -1);
					cm.CommandText = "INSERT INTO " + Properties.Resources.CONST_TBL_MEMBER + " (CompanyID, M_Name, M_Password, AdminFlag) VALUES(?, ?, ?, ?)";
					cm.Parameters.Add(rCompanyID);
					cm.Parameters.Add(rName);
					cm.Parameters.Add(rPassword);
					cm.Parameters.Add(rAdminFlag);
					cn.Open();
					cm.ExecuteNonQuery();
					cn.Close();
				}
			}
			catch(Exception ex)
			{
				ConstLibrary.ShowErrorMessage(ex.Message, "");
				// On failure the window stays open for correction; finally re-enables it in either
				// case.
				return;
			}
			finally
			{
				this.IsEnabled = true;
			}
			ConstLibrary.ShowInfoMessage("登録されました。", "");
			this.Close();
		}
		#endregion

		#region データの取得
		/// <summary>
		/// データを取得して、画面の表示を最新にします。
		/// </summary>
		/// <returns>取得できればtrue</returns>
		bool Reload()
		{
			string strConn = Properties.Settings.Default.AccessConnectionString;
			System.Data.OleDb.OleDbDataAdapter sda = new System.Data.OleDb.OleDbDataAdapter();
			System.Data.DataTable dtTable = new DataTable();
			try
			{
				using (System.Data.OleDb.OleDbConnection cn = new System.Data.OleDb.OleDbConnection(strConn))
				using(System.Data.OleDb.OleDbCommand cm = new System.Data.OleDb.OleDbCommand())
				{
					cm.Connection = cn;
					// Lists all members of the company, administrators and others, in M_ID order.
					cm.CommandText = "SELECT M_ID, M_Name, AdminFlag FROM " + Properties.Resources.CONST_TBL_MEMBER + " WHERE CompanyID = ? ORDER BY M_ID";
					System.Data.OleDb.OleDbParameter adp1 = new System.Data.OleDb.OleDbParameter("p1", _CompanyID);
					cm.Parameters.Add(adp1);
					sda.SelectCommand = cm;
					sda.Fill(dtTable);
					// The DataTable keeps its filled rows after the connection is disposed, so the
					// grid binding stays valid outside the using block.
					this.dgList.ItemsSource = dtTable.DefaultView;
				}
			}
			catch(Exception ex)
			{
				ConstLibrary.ShowErrorMessage(ex.Message, "");
				return false;
			}
			return true;
		}
		#endregion
	}
}
