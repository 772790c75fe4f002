-- Tables of the travel-budget transfer pages, the menu permissions, and the overspending check.

CREATE TABLE sysMenuBase (
    smbMenuID   varchar(20) PRIMARY KEY,
    smbMenuName varchar(100) NOT NULL
);

-- The mode (smuMode) that a user has on a menu; no row: the user may not open it.
CREATE TABLE sysMenuUser (
    smuMenuID    varchar(20) REFERENCES sysMenuBase,
    smuUserSysNo smallint,
    smuMode      varchar(10) NOT NULL,
    PRIMARY KEY (smuMenuID, smuUserSysNo)
);

-- Travel plans of a year (codCodeVer), each under a work plan (plnPlanCode) and of a case kind.
CREATE TABLE codTrlPlanCode (
    codCodeVer     smallint,
    plnTrlPlanCode varchar(100),
    plnTrlPlanName varchar(150) NOT NULL,
    plnPlanCode    varchar(30) NOT NULL,
    plnTrlKind     varchar(10) NOT NULL,
    bgtDepCode     varchar(20) NOT NULL,
    PRIMARY KEY (codCodeVer, plnTrlPlanCode)
);

-- Meetings of a year, each of one travel plan.
CREATE TABLE actPlanApproval (
    acmYear        smallint,
    plnTrlAppCode  int,
    plnTrlAppName  varchar(150) NOT NULL,
    plnTrlPlanCode varchar(100) NOT NULL,
    PRIMARY KEY (acmYear, plnTrlAppCode)
);

CREATE TABLE codDepBiz (
    dpzYear    smallint,
    dpzDepCode varchar(20),
    dpzBizCode varchar(20) NOT NULL,
    PRIMARY KEY (dpzYear, dpzDepCode)
);

CREATE TABLE bgtTrlBudgetSet (
    bgsYear smallint,
    bgsNo   smallint,
    bgsDate timestamp,
    bgsMemo varchar(255),
    PRIMARY KEY (bgsYear, bgsNo)
);

CREATE TABLE bgtBudgetSet (
    bgsYear          smallint,
    bgsNo            smallint,
    bgsDate          timestamp,
    bgsMemo          varchar(255),
    bgsBgtSourceCode varchar(30),
    bgsKind          varchar(1),
    PRIMARY KEY (bgsYear, bgsNo)
);

CREATE TABLE bgtTrlBudget (
    bgtYear        smallint,
    bgtNo          int,
    bgsNo          smallint NOT NULL,
    bgtMoney       numeric(38, 2) NOT NULL,
    bgtOutlayYear  smallint,
    bgtTrlPlanCode varchar(100),
    bgtTrlAppCode  int,
    bgtKind        varchar(1),
    CreateUser     varchar(60),
    CreateDTime    timestamp,
    ModifyUser     varchar(60),
    ModifyDTime    timestamp,
    PassFlag       varchar(1),
    PassDTime      timestamp,
    PassUser       varchar(60),
    PRIMARY KEY (bgtYear, bgtNo)
);

CREATE TABLE bgtBudget (
    bgtYear          smallint,
    bgtNo            int,
    bgsNo            smallint NOT NULL,
    bgtMoney         numeric(38, 2) NOT NULL,
    bgtOutlayYear    smallint,
    bgtPlanCode      varchar(30),
    bgtOutlayCode    varchar(10),
    bgtDepCode       varchar(20),
    bgtBizCode       varchar(20),
    bgtAccKind       varchar(1),
    bgtKind          varchar(1),
    bgtBgtSourceCode varchar(30),
    bgtMarkUnitNo    varchar(7),
    bgtDate          timestamp,
    CreateUser       varchar(60),
    CreateDTime      timestamp,
    ModifyUser       varchar(60),
    ModifyDTime      timestamp,
    PassFlag         varchar(1),
    PassDTime        timestamp,
    PassUser         varchar(60),
    PRIMARY KEY (bgtYear, bgtNo)
);

-- "" while the balance of the travel plan (of that meeting, when appNo > 0) is not below zero;
-- else a message naming the plan, the meeting and the shortfall.
CREATE FUNCTION fn_GetTrlPlanAppOverCheckBudget(planYear int, planCode varchar, appYear int, appNo int)
RETURNS varchar AS $$
DECLARE
    balance  numeric;
    planName varchar;
    appName  varchar;
BEGIN
    SELECT COALESCE(SUM(bgtMoney), 0) INTO balance FROM bgtTrlBudget
     WHERE bgtYear = planYear AND bgtTrlPlanCode = planCode
       AND (appNo <= 0 OR (bgtYear = appYear AND bgtTrlAppCode = appNo));
    IF balance >= 0 THEN
        RETURN '';
    END IF;
    SELECT plnTrlPlanName INTO planName FROM codTrlPlanCode WHERE codCodeVer = planYear AND plnTrlPlanCode = planCode;
    SELECT plnTrlAppName INTO appName FROM actPlanApproval WHERE acmYear = appYear AND plnTrlAppCode = appNo;
    RETURN '計畫【' || planCode || '】' || COALESCE(planName, '')
        || COALESCE(' 會議【' || appNo || '】' || appName, '')
        || ' 預算不足 ' || TRIM(TO_CHAR(-balance, 'FM999,999,999,990')) || ' 元。';
END
$$ LANGUAGE plpgsql;
