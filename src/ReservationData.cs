using System.Data;

namespace RoomReservationSystemForAccess
{
    /// <summary>
    /// wUpdate の Tag に渡す、変更・削除する予約の行
    /// </summary>
    public class ReservationData
    {
        public DataRow _dr;

        public ReservationData(DataRow dr)
        {
            _dr = dr;
        }
    }
}
