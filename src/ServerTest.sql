create table DeviceInfo (
    ID int identity(1,1) primary key,
    MAC nvarchar(50),
    IP nvarchar(50),
    DeviceID nvarchar(50),
    DevicePwd nvarchar(50),
    VersionInfo nvarchar(50) not null,
    DeviceType nvarchar(50),
    DeviceState int,
    InRelayStatus int,
    InPutStatus int,
    ProbeIndex int,
    LimitTemp float,
    LowerTemp float
);

create table ProbeInfo (
    ID int identity(1,1) primary key,
    ProbeId nvarchar(50) not null,
    ProbeName nvarchar(50) not null,
    ProbeState int not null,
    ProbeType nvarchar(50) not null,
    Temp float,
    Calibrate float,
    DeviceID int not null
);

create table RoleInfo (
    RoleId int identity(1,1) primary key,
    RoleName nvarchar(50) not null,
    RoleDesc nvarchar(200) not null,
    DisCount int not null,
    IsDelete bit not null
);

create table SysFun (
    NodeId int identity(1,1) primary key,
    DisplayName nvarchar(50) not null,
    NodeURL nvarchar(200) not null,
    DisplayOrder int not null,
    ParentNodeId int not null
);

create table RoleRight (
    RoleRightId int identity(1,1) primary key,
    RoleId int not null,
    NodeId int not null
);

create table UserInfo (
    UserID int identity(1,1) primary key,
    LoginID nvarchar(50) not null,
    LoginPwd nvarchar(50) not null,
    Loginstate int not null,
    UserName nvarchar(50) not null,
    Gender bit not null,
    UserRole int not null,
    CompanvName nvarchar(100) not null,
    Email nvarchar(100) not null,
    UserState int not null,
    IsDelete bit not null,
    BeginTime datetime,
    EndTime datetime
);

create table UserDevice (
    ID int identity(1,1) primary key,
    UserID int not null,
    DeviceID int not null,
    SpreadField nvarchar(200)
);
