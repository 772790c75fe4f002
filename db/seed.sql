-- Seed for the default year (psql variable defyear, the DefYear of Web.config).
-- User 1 may open menu TRL0301, user 2 may not.
INSERT INTO sysMenuBase VALUES ('TRL0301', '出國預算流用');
INSERT INTO sysMenuUser VALUES ('TRL0301', 1, 'A');

-- Travel plans of two work plans (P1, P2) and two case kinds (1, 2).
INSERT INTO codTrlPlanCode VALUES
    (:defyear, 'T01', '海外研習計畫甲', 'P1', '1', 'D01'),
    (:defyear, 'T02', '海外研習計畫乙', 'P1', '1', 'D02'),
    (:defyear, 'T03', '國際會議參與計畫', 'P1', '2', 'D01'),
    (:defyear, 'T04', '國際交流訪問計畫', 'P2', '1', 'D03');

INSERT INTO actPlanApproval VALUES
    (:defyear, 1, '甲案第一次審查會議', 'T01'),
    (:defyear, 2, '甲案第二次審查會議', 'T01'),
    (:defyear, 3, '乙案第一次審查會議', 'T02'),
    (:defyear, 4, '國際會議審查會議', 'T03'),
    (:defyear, 5, '交流訪問審查會議', 'T04'),
    (:defyear, 6, '乙案第二次審查會議', 'T02');

INSERT INTO codDepBiz VALUES (:defyear, 'D01', 'B01'), (:defyear, 'D02', 'B02');

-- Opening allocations (set 1, kind 1), one a meeting; meeting 6 has none.
CREATE TEMP TABLE seed_alloc (no int, plan varchar, app int, money numeric);
INSERT INTO seed_alloc VALUES (1, 'T01', 1, 100000), (2, 'T01', 2, 50000), (3, 'T02', 3, 80000),
    (4, 'T03', 4, 60000), (5, 'T04', 5, 70000);

-- Transfers (sets 2 to 8, kind 4). Set 8 spends what set 7 brought to meeting 6.
CREATE TEMP TABLE seed_transfer (no int, out_plan varchar, out_app int, in_plan varchar, in_app int, money numeric, memo varchar, day date);
INSERT INTO seed_transfer VALUES
    (2, 'T01', 1, 'T02', 3, 10000, '乙案經費不足', '2026-02-03'),
    (3, 'T02', 3, 'T01', 2, 5000, '甲案增加名額', '2026-02-17'),
    (4, 'T01', 2, 'T02', 3, 3000, '乙案機票漲價', '2026-03-02'),
    (5, 'T01', 1, 'T01', 2, 2000, '甲案會議間調整', '2026-03-20'),
    (6, 'T02', 3, 'T01', 1, 1000, '乙案結餘移回', '2026-04-08'),
    (7, 'T01', 1, 'T02', 6, 6000, '乙案第二梯次', '2026-05-11'),
    (8, 'T02', 6, 'T01', 2, 5000, '乙案第二梯次結餘', '2026-06-15');

INSERT INTO bgtTrlBudgetSet VALUES (:defyear, 1, '2026-01-05', '年度分配');
INSERT INTO bgtBudgetSet VALUES (:defyear, 1, '2026-01-05', '年度分配', '10', '1');
INSERT INTO bgtTrlBudgetSet SELECT :defyear, no, day, memo FROM seed_transfer;
INSERT INTO bgtBudgetSet SELECT :defyear, no, day, memo, '10', '4' FROM seed_transfer;

-- Budget rows, numbered in step in both tables: allocations 1 to 5, then each transfer's
-- outflow (negative) and inflow (positive) row.
CREATE TEMP VIEW seed_rows AS
    SELECT no AS bgtNo, 1 AS bgsNo, plan, app, money, '1' AS kind, date '2026-01-05' AS day FROM seed_alloc
    UNION ALL SELECT 2 * no + 2, no, out_plan, out_app, -money, '4', day FROM seed_transfer
    UNION ALL SELECT 2 * no + 3, no, in_plan, in_app, money, '4', day FROM seed_transfer;

INSERT INTO bgtTrlBudget (bgtYear, bgtNo, bgsNo, bgtMoney, bgtOutlayYear, bgtTrlPlanCode, bgtTrlAppCode, bgtKind,
        CreateUser, CreateDTime, PassFlag, PassDTime, PassUser)
    SELECT :defyear, bgtNo, bgsNo, money, :defyear, plan, app, kind, 'seed', day, '1', day, 'seed' FROM seed_rows;

INSERT INTO bgtBudget (bgtYear, bgtNo, bgsNo, bgtMoney, bgtOutlayYear, bgtPlanCode, bgtOutlayCode, bgtDepCode, bgtBizCode,
        bgtAccKind, bgtKind, bgtBgtSourceCode, bgtMarkUnitNo, bgtDate, CreateUser, CreateDTime, PassFlag, PassDTime, PassUser)
    SELECT :defyear, r.bgtNo, r.bgsNo, r.money, :defyear, p.plnPlanCode, p.plnTrlKind, p.bgtDepCode, d.dpzBizCode,
        '1', r.kind, '10', 'U0001', r.day, 'seed', r.day, '1', r.day, 'seed'
    FROM seed_rows r
    JOIN codTrlPlanCode p ON p.codCodeVer = :defyear AND p.plnTrlPlanCode = r.plan
    LEFT JOIN codDepBiz d ON d.dpzYear = :defyear AND d.dpzDepCode = p.bgtDepCode;
