/*
 * Draws one room's row of the day's reservations on MainWindow's canvas. The constructor adds the
 * room-name label, the white 24-hour bar, and hourly ticks with hour numbers. The caller then sets
 * RoomID, RoomName and Data and calls Update, which adds one coloured block per reservation.
 * Clicking a block opens wUpdate modally with that row, then calls the owner's Reload.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace RoomReservationSystemForAccess
{
    /// <summary>
    /// MainWindow の cvsRoot に、1部屋分の 0:00～24:00 の予約を帯で描く
    /// </summary>
    public class TimeBar
    {
        // 帯の左端と1時間あたりの幅（cvsRoot の幅 1500 に収まる）
        private const double BAR_LEFT = 140;
        /// <summary>
        /// 24 hours at 55 gives a bar 1320 wide, running from x=140 to x=1460.
        /// </summary>
        private const double HOUR_WIDTH = 55;
        private const double BAR_HEIGHT = 40;

        private MainWindow _owner;
        private double _top;
        private TextBlock _tbRoomName = new TextBlock();
        private int _RoomID = -1;
        private DataRow[] _Data = new DataRow[0];

        /// <summary>
        /// y は、この部屋の帯の縦方向の中心
        /// </summary>
        public TimeBar(MainWindow owner, int y)
        {
            _owner = owner;
            // For y=100 the bar runs from 80 to 120.
            _top = y - BAR_HEIGHT / 2;

            Canvas.SetLeft(_tbRoomName, 5);
            // The name sits 10 above the centre line so that its text lines up roughly with the
            // bar's middle.
            Canvas.SetTop(_tbRoomName, y - 10);
            _owner.cvsRoot.Children.Add(_tbRoomName);

            Rectangle bar = new Rectangle();
            bar.Width = HOUR_WIDTH * 24;
            bar.Height = BAR_HEIGHT;
            bar.Fill = Brushes.White;
            bar.Stroke = Brushes.Gray;
            Canvas.SetLeft(bar, BAR_LEFT);
            Canvas.SetTop(bar, _top);
            _owner.cvsRoot.Children.Add(bar);

            // 1時間ごとの目盛りと時刻
            for (int hour = 0; hour <= 24; hour++)
            {
                Line line = new Line();
                line.X1 = line.X2 = BAR_LEFT + hour * HOUR_WIDTH;
                line.Y1 = _top;
                line.Y2 = _top + BAR_HEIGHT;
                line.Stroke = Brushes.LightGray;
                _owner.cvsRoot.Children.Add(line);

                TextBlock label = new TextBlock();
                label.Text = hour.ToString();
                Canvas.SetLeft(label, BAR_LEFT + hour * HOUR_WIDTH - 5);
                Canvas.SetTop(label, _top - 18);
                _owner.cvsRoot.Children.Add(label);
            }
        }

        public int RoomID
        {
            get { return _RoomID; }
            set { _RoomID = value; }
        }

        public string RoomName
        {
            get { return _tbRoomName.Text; }
            set { _tbRoomName.Text = value; }
        }

        public DataRow[] Data
        {
            get { return _Data; }
            set { _Data = value; }
        }

        /// <summary>
        /// Data の各予約を、開始時間から予約時間の長さのブロックで描く
        /// </summary>
        public void Update()
        {
            foreach (DataRow dr in _Data)
            {
                // Start and end are minutes from midnight of ReservationDate, so 22:00 with a 3:00
                // span gives 1320 to 1500.
                double start = TimeSpan.Parse(dr["ReservationTime"].ToString()).TotalMinutes;
                double end = start + TimeSpan.Parse(dr["TimeSpan"].ToString()).TotalMinutes;

                // 前日から日をまたぐ予約は 0:00 以降の部分だけ
                if (DateTime.Parse(dr["ReservationDate"].ToString()).Date < _owner.Date.Date)
                {
                    // The 22:00 example on the previous day becomes -120 to 60, which clipping
                    // turns into 0 to 60 and a block 55 wide at x=140. Rows that fall wholly
                    // outside the day end up with end <= start and are skipped.
                    start -= 24 * 60;
                    end -= 24 * 60;
                }
                start = Math.Max(start, 0);
                end = Math.Min(end, 24 * 60);
                if (end <= start)
                {
                    continue;
                }

                TextBlock leader = new TextBlock();
                leader.Text = dr["LeaderName"].ToString();
                leader.VerticalAlignment = VerticalAlignment.Center;

                Border block = new Border();
                // Minutes convert to pixels as minutes times 55/60, so a 9:30 start (570) places
                // the block's left edge at 140 + 522.5 = 662.5.
                block.Width = (end - start) * HOUR_WIDTH / 60;
                block.Height = BAR_HEIGHT;
                // ColorName must be a colour name or hex form that ColorConverter can parse.
                block.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(dr["ColorName"].ToString()));
                block.BorderBrush = Brushes.Black;
                block.BorderThickness = new Thickness(1);
                block.Child = leader;
                // The row kept in Tag is what the click handler hands to wUpdate.
                block.Tag = dr;
                block.Cursor = Cursors.Hand;
                block.MouseLeftButtonUp += Block_MouseLeftButtonUp;
                Canvas.SetLeft(block, BAR_LEFT + start * HOUR_WIDTH / 60);
                Canvas.SetTop(block, _top);
                _owner.cvsRoot.Children.Add(block);
            }
        }

        private void Block_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            wUpdate w = new wUpdate();
            w.Owner = _owner;
            w.Tag = new ReservationData((DataRow)((Border)sender).Tag);
            // ShowDialog blocks until wUpdate closes, so Reload runs only after any change or
            // deletion has been made.
            w.ShowDialog();
            _owner.Reload(_owner, e);
        }
    }
}
