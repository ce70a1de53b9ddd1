CREATE TABLE TestUser (
    UserID       INTEGER PRIMARY KEY,
    UserNO       VARCHAR(50)  NOT NULL,
    UserName     VARCHAR(50)  NOT NULL DEFAULT '',
    UserPSW      VARCHAR(32)  NOT NULL DEFAULT '',
    UserPower    INTEGER      NOT NULL DEFAULT 2,
    PowerDetail  TEXT         NOT NULL DEFAULT '',
    UserSex      VARCHAR(10)  NOT NULL DEFAULT '',
    Birthday     VARCHAR(50)  NOT NULL DEFAULT '',
    UserTel      VARCHAR(50)  NOT NULL DEFAULT '',
    UserAddress  VARCHAR(200) NOT NULL DEFAULT '',
    IsLock       TEXT         NOT NULL DEFAULT 'FALSE',
    UserKindID   INTEGER      NOT NULL DEFAULT 1,
    OfficeID     INTEGER      NOT NULL DEFAULT 1,
    DutyID       INTEGER      NOT NULL DEFAULT 1,
    UserIdCard   VARCHAR(50)  DEFAULT '',
    IsOnline     TEXT         NOT NULL DEFAULT 'FALSE',
    LoginTime    TEXT         DEFAULT '',
    LoginIP      VARCHAR(50)  DEFAULT '',
    RefreshTime  TEXT         DEFAULT '',
    LastUrl      TEXT         DEFAULT ''
);
CREATE UNIQUE INDEX IX_TestUser_UserNO ON TestUser(UserNO);
CREATE TABLE UserKind (
    UserKindID INTEGER PRIMARY KEY,
    UserKind   VARCHAR(50) NOT NULL UNIQUE,
    SortID     INTEGER NOT NULL DEFAULT 0
);
CREATE TABLE Office (
    OfficeID INTEGER PRIMARY KEY,
    Office   VARCHAR(100) NOT NULL UNIQUE,
    SortID   INTEGER NOT NULL DEFAULT 0
);
CREATE TABLE Duty (
    DutyID INTEGER PRIMARY KEY,
    Duty   VARCHAR(100) NOT NULL UNIQUE,
    SortID INTEGER NOT NULL DEFAULT 0
);
CREATE TABLE UserSetting (
    UserSettingID        INTEGER PRIMARY KEY,
    IsTrainTestNeedLogin TEXT NOT NULL DEFAULT 'FALSE',
    ShowTestAnswer       TEXT NOT NULL DEFAULT 'TRUE',
    TKOpenPercent        VARCHAR(50) DEFAULT '',
    Version              VARCHAR(50) DEFAULT '',
    VersionContent       TEXT DEFAULT ''
);
CREATE TABLE TKClass (
    TKClassID INTEGER PRIMARY KEY,
    Class     VARCHAR(100) NOT NULL,
    Sortid    INTEGER NOT NULL DEFAULT 0
);
CREATE TABLE TK (
    TKID      INTEGER PRIMARY KEY,
    TKName    VARCHAR(100) NOT NULL,
    TKClassID INTEGER NOT NULL DEFAULT 1,
    Sortid    INTEGER NOT NULL DEFAULT 0,
    AppEName  VARCHAR(100) NOT NULL,
    Version   VARCHAR(50)  NOT NULL DEFAULT '',
    DbKind    INTEGER NOT NULL DEFAULT 1
);
CREATE TABLE ExamLog (
    ExamLogID        INTEGER PRIMARY KEY,
    TKFileName       VARCHAR(100) DEFAULT '',
    ExamName         VARCHAR(200) NOT NULL,
    TestNum          INTEGER NOT NULL DEFAULT 0,
    Score            REAL    NOT NULL DEFAULT 0,
    ExamStartTime    TEXT    NOT NULL DEFAULT '',
    ExamEndTime      TEXT    NOT NULL DEFAULT '',
    ExamMinutes      INTEGER NOT NULL DEFAULT 0,
    IsExamEnd        TEXT    NOT NULL DEFAULT 'FALSE',
    AddUserID        INTEGER NOT NULL DEFAULT 0,
    AddTime          TEXT    DEFAULT '',
    ReadMe           TEXT    DEFAULT '',
    IsOpenScore      TEXT    NOT NULL DEFAULT 'FALSE',
    IsConfuse        TEXT    NOT NULL DEFAULT 'FALSE',
    IsViewDetailTest TEXT    NOT NULL DEFAULT 'FALSE',
    IsExamLimitIP    TEXT    NOT NULL DEFAULT 'FALSE',
    ExamLimitIP      TEXT    DEFAULT '',
    TKID             INTEGER DEFAULT -1,
    AllTestIDs       TEXT    DEFAULT ''
);
CREATE TABLE ExamReplyLog (
    ExamReplyLogID INTEGER PRIMARY KEY,
    ExamLogID      INTEGER NOT NULL,
    UserID         INTEGER NOT NULL,
    UserNO         VARCHAR(50) DEFAULT '',
    UserName       VARCHAR(50) DEFAULT '',
    LoginIP        VARCHAR(50) DEFAULT '',
    UserLoginIP    VARCHAR(50) DEFAULT '',
    ReplyStartTime TEXT DEFAULT '',
    ReplyEndTime   TEXT DEFAULT '',
    UserScore      REAL NOT NULL DEFAULT 0,
    ReplyDate      TEXT DEFAULT '',
    NOExamReason   TEXT DEFAULT '',
    IsReplyEnd     TEXT NOT NULL DEFAULT 'FALSE'
);
CREATE INDEX IX_ExamReplyLog ON ExamReplyLog(ExamLogID, UserID);
CREATE TABLE RandExamLog (
    RandExamLogID    INTEGER PRIMARY KEY,
    ExamName         VARCHAR(200) NOT NULL,
    ExamStartTime    TEXT    NOT NULL DEFAULT '',
    ExamEndTime      TEXT    NOT NULL DEFAULT '',
    ExamMinutes      INTEGER NOT NULL DEFAULT 0,
    IsExamEnd        TEXT    NOT NULL DEFAULT 'FALSE',
    AddUserID        INTEGER NOT NULL DEFAULT 0,
    AddTime          TEXT    DEFAULT '',
    ReadMe           TEXT    DEFAULT '',
    IsOpenScore      TEXT    NOT NULL DEFAULT 'FALSE',
    IsViewDetailTest TEXT    NOT NULL DEFAULT 'FALSE',
    IsExamLimitIP    TEXT    NOT NULL DEFAULT 'FALSE',
    ExamLimitIP      TEXT    DEFAULT '',
    TestNum          INTEGER NOT NULL DEFAULT 0,
    Score            REAL    NOT NULL DEFAULT 0,
    AllTestIDs       TEXT    DEFAULT ''
);
CREATE TABLE RandExamReplyLog (
    RandExamReplyLogID INTEGER PRIMARY KEY,
    RandExamLogID      INTEGER NOT NULL,
    TKFileName         VARCHAR(100) DEFAULT '',
    UserID             INTEGER NOT NULL,
    UserNO             VARCHAR(50) DEFAULT '',
    UserName           VARCHAR(50) DEFAULT '',
    LoginIP            VARCHAR(50) DEFAULT '',
    UserLoginIP        VARCHAR(50) DEFAULT '',
    ReplyStartTime     TEXT DEFAULT '',
    ReplyEndTime       TEXT DEFAULT '',
    UserScore          REAL NOT NULL DEFAULT 0,
    ReplyDate          TEXT DEFAULT '',
    NOExamReason       TEXT DEFAULT '',
    IsReplyEnd         TEXT NOT NULL DEFAULT 'FALSE',
    TestNum            INTEGER NOT NULL DEFAULT 0,
    Score              REAL NOT NULL DEFAULT 0
);
CREATE INDEX IX_RandExamReplyLog ON RandExamReplyLog(RandExamLogID, UserID);
CREATE TABLE RandExamRange (
    RandExamRangeID INTEGER PRIMARY KEY,
    RandExamLogID   INTEGER NOT NULL,
    Sbjid           INTEGER NOT NULL DEFAULT -1,
    Styleid         INTEGER NOT NULL,
    TestNum         INTEGER NOT NULL DEFAULT 0,
    Cptid           INTEGER NOT NULL DEFAULT -1,
    TKID            INTEGER NOT NULL,
    Style           VARCHAR(40)  DEFAULT '',
    Explain         VARCHAR(400) DEFAULT '',
    Type            VARCHAR(20)  DEFAULT '',
    Sortid          REAL DEFAULT 0,
    Score           REAL DEFAULT 0
);
CREATE TABLE AdminLogin (
    AdminLoginID INTEGER PRIMARY KEY,
    UserID       INTEGER NOT NULL,
    LoginTime    TEXT DEFAULT '',
    OnTime       VARCHAR(50) DEFAULT ''
);
CREATE TABLE AdminOperateLog (
    AdminOperateLogID INTEGER PRIMARY KEY,
    UserID         INTEGER NOT NULL,
    UserNO         VARCHAR(50) DEFAULT '',
    UserName       VARCHAR(50) DEFAULT '',
    OperateContent TEXT DEFAULT '',
    OperateUrl     TEXT DEFAULT '',
    OperateSQL     TEXT DEFAULT '',
    OperateTime    TEXT DEFAULT ''
);
CREATE TABLE MyTemp         (MyTempID INTEGER PRIMARY KEY);
CREATE TABLE ReplyLog       (ReplyLogID INTEGER PRIMARY KEY);
CREATE TABLE ReplyDetailLog (ReplyDetailLogID INTEGER PRIMARY KEY);
CREATE TABLE ExamReplyDetailLog (
    ExamReplyDetailLogID INTEGER PRIMARY KEY,
    ExamReplyLogID INTEGER NOT NULL,
    AllTestid      INTEGER NOT NULL,
    TableName      VARCHAR(20) NOT NULL,
    TableID        INTEGER NOT NULL,
    ChildTableID   INTEGER NOT NULL,
    SelectOrder    VARCHAR(6) NOT NULL,
    Answer         TEXT NOT NULL,
    Reply          TEXT,
    Score          REAL NOT NULL,
    UserScore      REAL NOT NULL DEFAULT 0,
    IsRight        TEXT NOT NULL DEFAULT 'FALSE',
    IsGrade        TEXT NOT NULL DEFAULT 'FALSE',
    StyleID        INTEGER NOT NULL
);
CREATE UNIQUE INDEX UI_ExamReplyDetailLog ON ExamReplyDetailLog (ExamReplyLogID,AllTestid,TableName,TableID,ChildTableID);
INSERT INTO UserSetting (UserSettingID, IsTrainTestNeedLogin, ShowTestAnswer, TKOpenPercent, Version, VersionContent)
VALUES (1, 'FALSE', 'TRUE', '', '4.1.1', '');
INSERT INTO UserKind (UserKindID, UserKind, SortID) VALUES (1, '管理员', 0);
INSERT INTO Office   (OfficeID,   Office,   SortID) VALUES (1, '默认科室', 0);
INSERT INTO Duty     (DutyID,     Duty,     SortID) VALUES (1, '默认职务', 0);
INSERT INTO TestUser (UserID, UserNO, UserName, UserPSW, UserPower, PowerDetail, UserSex, Birthday, UserTel,
                      UserAddress, IsLock, UserKindID, OfficeID, DutyID, UserIdCard, IsOnline)
VALUES (1, 'admin', '管理员', '21232f297a57a5a743894a0e4a801fc3', 1, '', '', '', '', '', 'FALSE', 1, 1, 1, '', 'FALSE');
INSERT INTO TKClass (TKClassID, Class, Sortid) VALUES (1, '医学基础', 1);
INSERT INTO TK (TKID, TKName, TKClassID, Sortid, AppEName, Version, DbKind) VALUES (1, '医学基础题库', 1, 1, 'YXJC', '', 1);
