CREATE TABLE T_Company (
    C_ID COUNTER PRIMARY KEY,
    CompanyName TEXT(255)
);

CREATE TABLE T_Member (
    M_ID COUNTER PRIMARY KEY,
    CompanyID LONG,
    M_Name TEXT(255),
    M_Password TEXT(255),
    AdminFlag YESNO
);

CREATE TABLE T_Room (
    R_ID COUNTER PRIMARY KEY,
    CompanyID LONG,
    RoomName TEXT(255),
    Visible YESNO
);

CREATE TABLE T_ReservationList (
    RL_ID COUNTER PRIMARY KEY,
    CompanyID LONG,
    LeaderName TEXT(255),
    DeletePassword TEXT(255),
    RoomID LONG,
    ReservationDate DATETIME,
    ReservationTime DATETIME,
    TimeSpan DATETIME,
    ColorName TEXT(255)
);
