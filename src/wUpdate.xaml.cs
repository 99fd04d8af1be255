/*
 * Edits or deletes one existing room reservation in an Access database through OLE DB.
 * Window_Loaded reads the reservation row passed in through Tag, fills the room list for that
 * row's company, copies the row's values into the form controls, and stores the company and
 * reservation IDs in fields. The update button runs CheckUserInputData, then CheckUser, then an
 * overlap query against other reservations of the same room, and only then the UPDATE. The delete
 * button runs only CheckUser before the DELETE. Both buttons disable the window while they work
 * and re-enable it on every path out.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Data;

namespace RoomReservationSystemForAccess
{
	/// <summary>
	/// wUpdate.xaml の相互作用ロジック
	/// </summary>
	public partial class wUpdate : Window
	{
		/// <summary>
		/// Filled in Window_Loaded with R_ID and RoomName rows; its DefaultView is the room combo
		/// box source, so the combo box's SelectedValue yields an R_ID.
		/// </summary>
		DataTable _dt = new DataTable();			//コンボボックスのデータソース
		/// <summary>
		/// RL_ID of the row being edited, set in Window_Loaded; it is the WHERE key for UPDATE and
		/// DELETE and excludes the row itself from the overlap check.
		/// </summary>
		int _id = -1;								//ID
		/// <summary>
		/// Company of the reservation, set from the same row; it scopes the overlap query and the
		/// administrator lookup in CheckUser.
		/// </summary>
		int _CompanyID = -1;

		#region コンストラクタ
		public wUpdate()
		{
			InitializeComponent();
		}
		#endregion

		#region ウィンドウのローディングイベント
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// The caller must put a ReservationData in Tag before the window loads, since its _dr
			// row supplies every initial value below; the cast throws if Tag holds another type.
			ReservationData r = (ReservationData)this.Tag;

			#region コンボボックス
			//色コンボボックスに値を設定する
			cbColor.ItemsSource = typeof(System.Windows.Media.Colors).GetProperties();
			#endregion

			#region 部屋コンボボックスの初期化
			//コンボボックスの選択肢の値を設定する。
			string strConn = Properties.Settings.Default.AccessConnectionString;
			System.Data.OleDb.OleDbDataAdapter sda = new System.Data.OleDb.OleDbDataAdapter();
			try
			{
				using (System.Data.OleDb.OleDbConnection cn = new System.Data.OleDb.OleDbConnection(strConn))
				using (System.Data.OleDb.OleDbCommand cm = new System.Data.OleDb.OleDbCommand())
				{
					cm.Connection = cn;
					// Lists only rooms of the reservation's company whose Visible field is -1,
					// which is how Access stores True, ordered by R_ID.
					cm.CommandText = "SELECT R_ID, RoomName FROM " + Properties.Resources.CONST_TBL_ROOM + " WHERE CompanyID = ? AND Visible = -1 ORDER BY R_ID";
					System.Data.OleDb.OleDbParameter p1 = new System.Data.OleDb.OleDbParameter("p1", r._dr["CompanyID"].ToString());
					cm.Parameters.Add(p1);
					sda.SelectCommand = cm;
					// Fill opens and closes the connection itself when it is closed, so no Open
					// call is needed here.
					sda.Fill(_dt);
				}
			}
			catch(Exception ex)
			{
				ConstLibrary.ShowErrorMessage(ex.Message, "");
				// If the room list cannot be loaded, the remaining controls stay unfilled and _id
				// and _CompanyID keep their -1 defaults.
				return;
			}

			cbRoomName.ItemsSource = _dt.DefaultView;

			//表示するカラムを決める。
			cbRoomName.DisplayMemberPath = "RoomName";

			//value属性
			cbRoomName.SelectedValuePath = "R_ID";
			#endregion

			//ホスト情報
			_CompanyID = int.Parse(r._dr["CompanyID"].ToString());
			_id = int.Parse(r._dr["RL_ID"].ToString());

			txtLeader.Text		= r._dr["LeaderName"].ToString();
			pbDelete.Password	= r._dr["DeletePassword"].ToString();

			string[] arr;
			string strSource;
			
			strSource = r._dr["ReservationTime"].ToString();
			arr = strSource.Split(':');
			// Only the first two colon-separated parts are kept, so text such as "09:30:00" is
			// shown as "09:30".
			txtTime.Text = arr[0] + ":" + arr[1];

			strSource = r._dr["TimeSpan"].ToString();
			arr = strSource.Split(':');
			txtTimeSpan.Text = arr[0] + ":" + arr[1];

			// Setting SelectedDate raises SelectedDatesChanged, which fills txtDate.
			// btnUpdate_Click later reads the date from txtDate, not from the calendar.
			calReservationDate.SelectedDate = DateTime.Parse(r._dr["ReservationDate"].ToString());
			cbColor.Text				= r._dr["ColorName"].ToString();
			cbRoomName.SelectedValue	= r._dr["RoomID"].ToString();

			//カラーの選択
			for (int i = 0; i < cbColor.Items.Count; i++)
			{
				// Each item is a PropertyInfo from Colors, whose text is the type and the property
				// name separated by a space, for example "System.Windows.Media.Color Red". arr[1]
				// is therefore the color name, which is compared with ColorName.
				arr = cbColor.Items[i].ToString().Split(' ');
				if(arr[1] == (r._dr["ColorName"].ToString()))
				{
					cbColor.SelectedIndex = i;
					break;
				}
			}
		}
		#endregion

		#region カレンダーイベント
		/// <summary>
		/// SelectedDateプロパティは、プログラムで設定値を取得できる。<br/>
		/// 特に、ユーザがカレンダーを操作したときでもテキストボックスへの表示が更新されるよう、
		/// SelectedDatesChangedイベントを利用して取得する。
		/// </summary>
		private void calReservation_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
		{
			if (this.calReservationDate.SelectedDate != null)
			{
				// This yyyy/MM/dd text is joined with txtTime to form the start for the overlap
				// check, and it is written as ReservationDate by the update.
				this.txtDate.Text = calReservationDate.SelectedDate.Value.ToString("yyyy/MM/dd");
			}
		}
		#endregion

		#region 閉じるボタンクリックイベント
		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}
		#endregion

		#region 更新のクリックイベント
		/// <summary>
		/// 更新ボタンをクリックしたときのイベント
		/// </summary>
		private void btnUpdate_Click(object sender, RoutedEventArgs e)
		{
			//中断できないように
			this.IsEnabled = false;

			// Validation runs before any database work. Each early exit re-enables the window
			// itself because the finally block further down is not reached from here.
			if (!CheckUserInputData())
			{
				this.IsEnabled = true;
				return;
			}

			//ユーザー名やパスワードなどをチェックする。
			if (!CheckUser())
			{
				this.IsEnabled = true;
				return;
			}

			// CheckUserInputData has already rejected an empty room selection, so SelectedValue
			// holds an R_ID here.
			int room = int.Parse(this.cbRoomName.SelectedValue.ToString());

			string strConn = Properties.Settings.Default.AccessConnectionString;
			try
			{
				using (System.Data.OleDb.OleDbConnection cn = new System.Data.OleDb.OleDbConnection(strConn))
				using (System.Data.OleDb.OleDbCommand cm = new System.Data.OleDb.OleDbCommand())
				{
					System.Data.OleDb.OleDbDataAdapter sda = new System.Data.OleDb.OleDbDataAdapter();
					System.Data.DataTable dtTable = new DataTable();

					//開始時刻の作成
					string strStart = this.txtDate.Text + " " + txtTime.Text;

					#region 同時間帯での予約件数を調べる。
					cm.Connection = cn;
					// Counts the row as a conflict when the new start lies less than the existing
					// duration after the existing start, and the existing start lies less than the
					// new duration after the new start. For example, an existing 10:00 for 1:00
					// and a new 10:30 for 0:30 give 30 < 60 and -30 < 30, so they conflict. A new
					// 11:00 gives 60 < 60, which is false, so back-to-back bookings are allowed.
					cm.CommandText =
						"SELECT * FROM "
						+ Properties.Resources.CONST_TBL_RESERVATION_LIST
						+ " WHERE DATEDIFF('n', CStr(ReservationDate) & ' ' & CStr(ReservationTime),CStr(?))  < Hour(TimeSpan) * 60 + Minute(TimeSpan)"
						+ " AND DATEDIFF('n', ?, CStr(ReservationDate) + ' ' + CStr(ReservationTime)) < Hour(?) * 60 + Minute(?)"
						+ " AND CompanyID = ?"
						+ " AND RoomID = ?"
						+ " AND RL_ID <> ?";

					// OLE DB binds ? placeholders by position, so the Add order below must follow
					// the order of the ? marks in the SQL. The names p1 to p7 play no part in
					// binding.
					System.Data.OleDb.OleDbParameter if1 = new System.Data.OleDb.OleDbParameter("p1", strStart);
					System.Data.OleDb.OleDbParameter if2 = new System.Data.OleDb.OleDbParameter("p2", strStart);
					System.Data.OleDb.OleDbParameter if3 = new System.Data.OleDb.OleDbParameter("p3", this.txtTimeSpan.Text);
					System.Data.OleDb.OleDbParameter if4 = new System.Data.OleDb.OleDbParameter("p4", this.txtTimeSpan.Text);
					System.Data.OleDb.OleDbParameter if5 = new System.Data.OleDb.OleDbParameter("p5", _CompanyID);
					System.Data.OleDb.OleDbParameter if6 = new System.Data.OleDb.OleDbParameter("p6", room);
					// Excluding the row's own RL_ID keeps the reservation from conflicting with
					// its own current slot.
					System.Data.OleDb.OleDbParameter if7 = new System.Data.OleDb.OleDbParameter("p7", _id);
					cm.Parameters.Add(if1);
					cm.Parameters.Add(if2);
					cm.Parameters.Add(if3);
					cm.Parameters.Add(if4);
					cm.Parameters.Add(if5);
					cm.Parameters.Add(if6);
					cm.Parameters.Add(if7);
					sda.SelectCommand = cm;
					sda.Fill(dtTable);
					#endregion

					if (dtTable.Rows.Count > 0)
					{
						// Any overlapping row cancels the update. This return still passes through
						// finally, which re-enables the window.
						ConstLibrary.ShowErrorMessage("予約時間が重なっている件数が、" + dtTable.Rows.Count + "件あります。", "");
						return;
					}

					#region 予約情報の更新
					cm.Connection = cn;
					cm.CommandText =
						"UPDATE " + Properties.Resources.CONST_TBL_RESERVATION_LIST
						+ " SET RoomID = ?,"
						+ " ReservationDate = ?,"
						+ " ReservationTime = ?,"
						+ " TimeSpan = ?,"
						+ " ColorName = ?"
						+ " WHERE RL_ID = ?";

					System.Data.OleDb.OleDbParameter up1 = new System.Data.OleDb.OleDbParameter("p1", room);
					System.Data.OleDb.OleDbParameter up2 = new System.Data.OleDb.OleDbParameter("p2", this.txtDate.Text);
					System.Data.OleDb.OleDbParameter up3 = new System.Data.OleDb.OleDbParameter("p3", this.txtTime.Text);
					System.Data.OleDb.OleDbParameter up4 = new System.Data.OleDb.OleDbParameter("p4", this.txtTimeSpan.Text);
					// SelectedValue is the PropertyInfo item, so the second space-separated part
					// is the bare color name that Window_Loaded matched against ColorName.
					System.Data.OleDb.OleDbParameter up5 = new System.Data.OleDb.OleDbParameter("p5", this.cbColor.SelectedValue.ToString().Split(' ')[1]);
					System.Data.OleDb.OleDbParameter up6 = new System.Data.OleDb.OleDbParameter("p6", _id);

					//上で使用したパラメータを削除してから新しくアップデートコード用に
					//追加しなおす
					cm.Parameters.Clear();
					cm.Parameters.Add(up1);
					cm.Parameters.Add(up2);
					cm.Parameters.Add(up3);
					cm.Parameters.Add(up4);
					cm.Parameters.Add(up5);
					cm.Parameters.Add(up6);

					// Unlike Fill, ExecuteNonQuery needs the connection to be opened explicitly.
					cn.Open();
					cm.ExecuteNonQuery();
					cn.Close();
#endregion

					ConstLibrary.ShowInfoMessage("変更できました。", "");
				}
			}
			catch (Exception ex)
			{
				// Covers failures in both the overlap query and the UPDATE. The form keeps its
				// values, so the user can retry.
				ConstLibrary.ShowErrorMessage("更新できませんでした。\n\n" + ex.Message, "");
				return;
			}
			finally
			{
				this.IsEnabled = true;
			}
		}
		#endregion

		#region 削除ボタンクリックイベント
		private void btnDelete_Click(object sender, RoutedEventArgs e)
		{
			this.IsEnabled = false;

			//ユーザー名やパスワードなどをチェックする。
			if (!CheckUser())
			{
				this.IsEnabled = true;
				return;
			}

			string strConn = Properties.Settings.Default.AccessConnectionString;
			try
			{
				using (System.Data.OleDb.OleDbConnection cn = new System.Data.OleDb.OleDbConnection(strConn))
				using (System.Data.OleDb.OleDbCommand cm = new System.Data.OleDb.OleDbCommand())
				{
					cm.Connection = cn;
					cm.CommandText =
						"DELETE FROM " + Properties.Resources.CONST_TBL_RESERVATION_LIST
						+ " WHERE RL_ID = ?";
					System.Data.OleDb.OleDbParameter d1 = new System.Data.OleDb.OleDbParameter("p1", _id);
					cm.Parameters.Add(d1);
					cn.Open();
					cm.ExecuteNonQuery();
					cn.Close();
					ConstLibrary.ShowInfoMessage("削除されました。", "");
				}
			}
			catch(Exception ex)
			{
				ConstLibrary.ShowErrorMessage("削除できませんでした。\n\n" + ex.Message, "");
				// On failure the method returns before Close, leaving the window open; finally
				// still re-enables it.
				return;
			}
			finally
			{
				this.IsEnabled = true;
			}
			// Reached only after the DELETE succeeded.
			this.Close();
		}
		#endregion

		#region 入力チェック
		/// <summary>
		/// 入力値が正しいかどうかを調べます。
		/// </summary>
		/// <returns>入力値が正しければtrue</returns>
		bool CheckUserInputData()
		{
			if (this.cbRoomName.SelectedIndex == -1)
			{
				ConstLibrary.ShowErrorMessage("部屋名が選択されていません。", "");
				return false;
			}

			if (this.cbColor.SelectedIndex == -1)
			{
				ConstLibrary.ShowErrorMessage("色が選択されていません。", "");
				return false;
			}

			#region 図の使用時間のチェック
			// Both variables are reused for the start time and then for the duration.
			int hour = -1;
			int minute = -1;

			//開始時間
			if(txtTime.Text.Length == 0)
			{
				ConstLibrary.ShowErrorMessage("開始時間が無効な値です。", "");
				return false;
			}
			// Parts after the second are ignored, so "9:30:00" passes as 9 hours 30 minutes.
			string[] timeArr = txtTime.Text.Split(':');
			if(timeArr.Length < 2)
			{
				ConstLibrary.ShowErrorMessage("開始時間が無効な値です。", "");
				return false;
			}
			
			if(!int.TryParse(timeArr[0], out hour))
			{
				ConstLibrary.ShowErrorMessage("開始時間が無効な値です。", "");
				return false;
			}
			if(hour < 0 || hour > 23)
			{
				ConstLibrary.ShowErrorMessage("開始時間が無効な値です。", "");
				return false;
			}
			if(!int.TryParse(timeArr[1], out minute))
			{
				ConstLibrary.ShowErrorMessage("開始時間が無効な値です。", "");
				return false;
			}
			if(minute < 0 || minute > 59)
			{
				ConstLibrary.ShowErrorMessage("開始時間が無効な値です。", "");
				return false;
			}

			//使用時間
			if(txtTimeSpan.Text.Length == 0)
			{
				ConstLibrary.ShowErrorMessage("予約時間が無効な値です。", "");
				return false;
			}
			timeArr = txtTimeSpan.Text.Split(':');
			if(timeArr.Length < 2)
			{
				ConstLibrary.ShowErrorMessage("予約時間が無効な値です。", "");
				return false;
			}
			
			if(!int.TryParse(timeArr[0], out hour))
			{
				ConstLibrary.ShowErrorMessage("予約時間が無効な値です。", "");
				return false;
			}
			// The duration uses the same 0–23 hour and 0–59 minute limits as the start time, so
			// the longest span allowed is 23:59.
			if(hour < 0 || hour > 23)
			{
				ConstLibrary.ShowErrorMessage("予約時間が無効な値です。", "");
				return false;
			}
			if(!int.TryParse(timeArr[1], out minute))
			{
				ConstLibrary.ShowErrorMessage("予約時間が無効な値です。", "");
				return false;
			}
			if(minute < 0 || minute > 59)
			{
				ConstLibrary.ShowErrorMessage("予約時間が無効な値です。", "");
				return false;
			}

			// After the range checks, this rejects only a zero duration such as "00:00" or "0:0".
			if(hour == 0 && minute == 0)
			{
				ConstLibrary.ShowErrorMessage("予約時間が0分です。", "");
				return false;
			}
			#endregion

			return true;
		}

		/// <summary>
		/// 管理者名などが正しくチェックする
		/// </summary>
		bool CheckUser()
		{
			string strConn = Properties.Settings.Default.AccessConnectionString;

			//管理者が入力されていないとき
			if (this.txtAdmin.Text.Trim().Length == 0)
			{
				// With no administrator name entered, the reservation's stored DeletePassword must
				// equal the confirm box text exactly, compared as plain strings.
				ReservationData r = (ReservationData)this.Tag;
				if (r._dr["DeletePassword"].ToString() != this.pbConfirm.Password)
				{
					ConstLibrary.ShowErrorMessage("登録パスワードと確認パスワードが一致しませんでした。", "");
					return false;
				}
			}
			else
			{
				System.Data.OleDb.OleDbDataAdapter sda = new System.Data.OleDb.OleDbDataAdapter();
				System.Data.DataTable dtTable = new DataTable();

				try
				{
					using (System.Data.OleDb.OleDbConnection cn = new System.Data.OleDb.OleDbConnection(strConn))
					using (System.Data.OleDb.OleDbCommand cm = new System.Data.OleDb.OleDbCommand())
					{
						cm.Connection = cn;
						// AdminFlag = -1 limits the lookup to administrators of this company.
						// Several rows can share a name, and the password may match any one of
						// them.
						cm.CommandText = "SELECT M_Password FROM " + Properties.Resources.CONST_TBL_MEMBER + " WHERE CompanyID = ? AND M_Name = ? AND AdminFlag = -1";
						System.Data.OleDb.OleDbParameter aps1 = new System.Data.OleDb.OleDbParameter("p1", _CompanyID);
						System.Data.OleDb.OleDbParameter aps2 = new System.Data.OleDb.OleDbParameter("p2", this.txtAdmin.Text);
						cm.Parameters.Add(aps1);
						cm.Parameters.Add(aps2);
						sda.SelectCommand = cm;
						sda.Fill(dtTable);
					}

					//保存されたハッシュのどれとも一致しなければエラー
					if (!Array.Exists(dtTable.Select(), row => ConstLibrary.VerifyPassword(this.pbAdminPassword.Password, row["M_Password"].ToString())))
					{
						// Reached both when no administrator row matched the name and when no
						// stored hash accepted the password, so the two cases give the same
						// message.
						ConstLibrary.ShowErrorMessage("管理者名または管理者パスワードが違います。", "");
						return false;
					}
				}
				catch(Exception ex)
				{
					ConstLibrary.ShowErrorMessage(ex.Message, "");
					// A database failure counts as a failed check, so the caller stops.
					return false;
				}
			}
			return true;
		}
#endregion
	}
}
