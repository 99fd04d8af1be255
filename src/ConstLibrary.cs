using System.Windows;

namespace RoomReservationSystemForAccess
{
    /// <summary>
    /// 各画面からメッセージボックスを表示するための共通処理
    /// </summary>
    public static class ConstLibrary
    {
        public static void ShowErrorMessage(string message, string caption)
        {
            MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public static void ShowInfoMessage(string message, string caption)
        {
            MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }
}
