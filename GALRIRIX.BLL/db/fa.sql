-- Schema and reference rows of the database GALRIRIX.BLL opens (<DB.PATH>/fa.data, an SQLite file).
-- The shipped fa.data is made from this script: sqlite3 fa.data < fa.sql
PRAGMA page_size = 1024;
-- Ids are Guids kept as upper-case text (as the NHibernate.JetDriver stand-in binds them).

CREATE TABLE SystemInfo (Id TEXT PRIMARY KEY, DbVersionMajor INTEGER, DbVersionMinor INTEGER, LTYPE TEXT);

CREATE TABLE BalanceOptions (Id TEXT PRIMARY KEY, Name TEXT, Accounts TEXT, IsFullBalance INTEGER);

CREATE TABLE Parties (Id TEXT PRIMARY KEY, ShortName TEXT, INN TEXT, OGRN TEXT, ZKPO TEXT, Okved TEXT,
  NumberOfEmployees INTEGER, Phone TEXT, Fax TEXT, CelPhone TEXT, Email TEXT,
  RegZipCode TEXT, RegRegion TEXT, RegDistrict TEXT, RegCity TEXT, RegAddressLine TEXT,
  PostZipCode TEXT, PostRegion TEXT, PostDistrict TEXT, PostCity TEXT, PostAddressLine TEXT,
  BalanceOptionId TEXT);

CREATE TABLE FinAnalysis (Id TEXT PRIMARY KEY, Name TEXT, StartDate DATETIME, EndDate DATETIME, DeptorId TEXT,
  FactorUnit INTEGER, Step INTEGER, ProcedureType INTEGER, DateCompilation DATETIME,
  BankrupsyJson TEXT, MassObjectsJson TEXT, Outputs TEXT, Variables TEXT);

CREATE TABLE Periods (Id TEXT PRIMARY KEY, Date DATETIME, FinAnalysisId TEXT, PrevId TEXT, NextId TEXT);

CREATE TABLE FactorValues (Id TEXT PRIMARY KEY, Code INTEGER, Value NUMERIC, PeriodId TEXT);

CREATE TABLE Settings (Id TEXT PRIMARY KEY, IsGlobalReplaceBreakevenOnFactorOfRecoveryOrLossSolvency INTEGER,
  ReplaceBreakevenOnFactorOfRecoveryOrLossSolvency INTEGER);

CREATE TABLE AccountData (Id TEXT PRIMARY KEY, AccountType TEXT, AccountLogin TEXT, AccountPassword TEXT);

CREATE TABLE DocTemplates (Id TEXT PRIMARY KEY, Name TEXT, IsBlank INTEGER, Blank TEXT, Engine TEXT, SysId TEXT, Form TEXT,
  IsCustom INTEGER, IsClonable INTEGER, Notes TEXT, Md5sum TEXT, Elems TEXT);

CREATE INDEX IX_FinAnalysis_DeptorId ON FinAnalysis (DeptorId);
CREATE INDEX IX_Periods_FinAnalysisId ON Periods (FinAnalysisId);
CREATE INDEX IX_FactorValues_PeriodId ON FactorValues (PeriodId);

-- Database version 2.4 (Home.DBVERSION).
INSERT INTO SystemInfo (Id, DbVersionMajor, DbVersionMinor) VALUES ('6B0A2C4E-3F1D-4E8A-9C57-2D41B8E0F001', 2, 4);

-- Balance forms; Accounts as NamesOfBalances.FullAccounts and SimplyAccounts (GALRIRIX.ReportGeneration) list them.
INSERT INTO BalanceOptions (Id, Name, Accounts, IsFullBalance) VALUES ('6B0A2C4E-3F1D-4E8A-9C57-2D41B8E0F002', 'Полный баланс',
  '1110,1120,1130,1140,1150,1160,1170,1180,1190,1100,1210,1220,1230,1240,1250,1260,1200,1600,1310,1320,1340,1350,1360,1370,1300,1410,1420,1430,1450,1400,1510,1520,1530,1540,1550,1500,1700,2110,2120,2100,2210,2220,2200,2310,2320,2330,2340,2350,2300,2410,2421,2430,2450,2460,2400,2510,2520,2500,2900,2910,3001,', 1);
INSERT INTO BalanceOptions (Id, Name, Accounts, IsFullBalance) VALUES ('6B0A2C4E-3F1D-4E8A-9C57-2D41B8E0F003', 'Упрощенный баланс',
  '1150,1110,1210,1250,1230,1600,1300,1410,1450,1510,1520,1550,1700,2110,2120,2330,2340,2350,2410,2400,3001,', 0);

-- Program settings: the choice between breakeven and the recovery (loss) ratio is made per analysis.
INSERT INTO Settings (Id, IsGlobalReplaceBreakevenOnFactorOfRecoveryOrLossSolvency, ReplaceBreakevenOnFactorOfRecoveryOrLossSolvency)
  VALUES ('6B0A2C4E-3F1D-4E8A-9C57-2D41B8E0F004', 0, 0);

-- The list print (GALRIRIX.ZALTARIX.Reports's EGrid, "grid"): Excel opens the HTML table that templates/grid.xls holds.
INSERT INTO DocTemplates (Id, Name, IsBlank, Blank, Engine, SysId, Form, IsCustom, IsClonable, Notes)
  VALUES ('D2818FAC-C489-464E-BA0F-FF4D5DE573BE', 'Печать списка', 0, 'blanks/base_landscape.doc', 'EXCEL', 'grid', 'grid.xls', 0, 0,
  'Список из таблицы на экране: Excel открывает HTML-таблицу');
