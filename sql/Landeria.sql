-- Landeria database: the tables, views and function that the framework (009/010) and the Excel
-- report program (005/006) read and write, and the first rows the report program needs.
-- T-SQL for SQL Server; the stand-in in stubs/SqlServer loads this file into an empty database.
-- Flag columns (fIsOwner, fIsLicensed, fHasChild, fIsShow) are int: the models test them as "1".

CREATE TABLE dbo.tProduct (
    fID int identity(1,1) primary key,
    fOrder int NOT NULL DEFAULT 0,
    fName nvarchar(100) NOT NULL,
    fIsLicensed int NOT NULL DEFAULT 0,
    fDescription nvarchar(500) NULL,
    fMemo nvarchar(500) NULL
);
CREATE TABLE dbo.tCatalog (
    fID int identity(1,1) primary key,
    fType nvarchar(50) NOT NULL,
    fName nvarchar(100) NOT NULL,
    fParentID int NOT NULL DEFAULT 0,
    fLevel int NOT NULL DEFAULT 1,
    fOrder int NOT NULL DEFAULT 0,
    fDescription nvarchar(500) NULL,
    fMemo nvarchar(500) NULL
);
CREATE TABLE dbo.tCompanyInfo (
    fID int identity(1,1) primary key,
    fName nvarchar(100) NOT NULL,
    fNameEN nvarchar(100) NULL,
    fAddress nvarchar(200) NULL,
    fPostCode nvarchar(20) NULL,
    fTelephone nvarchar(50) NULL,
    fFax nvarchar(50) NULL,
    fIntro nvarchar(max) NULL,
    fIsOwner int NOT NULL DEFAULT 0,
    fRegCode nvarchar(max) NULL,
    fMemo nvarchar(500) NULL,
    fHomePage nvarchar(200) NULL
);
CREATE TABLE dbo.tMenu (
    fID int identity(1,1) primary key,
    fName nvarchar(100) NOT NULL,
    fURL nvarchar(500) NOT NULL DEFAULT N'#',
    fProductID int NOT NULL DEFAULT 0,
    fParentID int NOT NULL DEFAULT 0,
    fLevel int NOT NULL DEFAULT 1,
    fTarget nvarchar(50) NOT NULL DEFAULT N'',
    fOrder int NOT NULL DEFAULT 0,
    fHasChild int NOT NULL DEFAULT 0,
    fIsShow int NOT NULL DEFAULT 1,
    fRightCode nvarchar(50) NOT NULL DEFAULT N'',
    fDescription nvarchar(500) NULL,
    fMemo nvarchar(500) NULL
);
CREATE TABLE dbo.tRightCode (
    fID int identity(1,1) primary key,
    fRightCode nvarchar(50) NOT NULL,
    fName nvarchar(100) NOT NULL,
    fProductID int NOT NULL DEFAULT 0,
    fRightCat nvarchar(50) NULL,
    fOrder int NOT NULL DEFAULT 0,
    fDescription nvarchar(500) NULL
);
CREATE TABLE dbo.tSetting (
    fID int identity(1,1) primary key,
    fCatalogID int NOT NULL DEFAULT 0,
    fKey nvarchar(100) NOT NULL,
    fValue nvarchar(max) NULL,
    fProductID int NOT NULL DEFAULT 0,
    fDescription nvarchar(500) NULL
);
CREATE TABLE dbo.tUser (
    fID int identity(1,1) primary key,
    fLoginName nvarchar(50) NOT NULL,
    fNickName nvarchar(50) NULL,
    fPassword nvarchar(100) NULL,
    fDepartmentID int NULL,
    fWorkNumber nvarchar(50) NULL,
    fStatus nvarchar(50) NULL,
    fPosition nvarchar(50) NULL,
    fTitle nvarchar(50) NULL,
    fJoinDate datetime NULL,
    fLeaveDate datetime NULL,
    fEMail nvarchar(100) NULL,
    fMobile nvarchar(50) NULL,
    fTelephoneNumberOffice nvarchar(50) NULL,
    fTelephoneNumberHome nvarchar(50) NULL,
    fIM nvarchar(100) NULL,
    fNationality nvarchar(50) NULL,
    fResume nvarchar(max) NULL,
    fMemo nvarchar(500) NULL
);
CREATE TABLE dbo.tUserGroup (
    fID int identity(1,1) primary key,
    fName nvarchar(100) NOT NULL,
    fParentID int NOT NULL DEFAULT 0,
    fDescription nvarchar(500) NULL,
    fMemo nvarchar(500) NULL
);
-- fLoginName/fGroupCode and fGroupCode/fRightCode are the codes 009 UserGroupMap.getUserGroups and
-- UserGroupRightMap.getGroupRights query by and read.
CREATE TABLE dbo.tUserGroupMap (
    fID int identity(1,1) primary key,
    fUserID int NOT NULL,
    fGroupID int NOT NULL,
    fLoginName nvarchar(50) NULL,
    fGroupCode nvarchar(50) NULL
);
CREATE TABLE dbo.tUserGroupRightMap (
    fID int identity(1,1) primary key,
    fUserGroupID int NOT NULL,
    fRightCodeID int NOT NULL,
    fGroupCode nvarchar(50) NULL,
    fRightCode nvarchar(50) NULL
);
CREATE TABLE dbo.tExcelReport_DataCenter (
    fID int identity(1,1) primary key,
    fNumber nvarchar(50) NOT NULL,
    fName nvarchar(100) NOT NULL,
    fType nvarchar(50) NOT NULL,
    fConnString nvarchar(1000) NULL,
    fMemo nvarchar(500) NULL
);
CREATE TABLE dbo.tExcelReport_DataSet (
    fID int identity(1,1) primary key,
    fNumber nvarchar(50) NOT NULL,
    fName nvarchar(100) NOT NULL,
    fCatalogID int NOT NULL DEFAULT 0,
    fServerID int NOT NULL DEFAULT 0,
    fSQL nvarchar(max) NULL,
    fMemo nvarchar(500) NULL
);
CREATE TABLE dbo.tExcelReport_Template (
    fID int identity(1,1) primary key,
    fName nvarchar(100) NOT NULL,
    fCatalogID int NOT NULL DEFAULT 0,
    fExcelFilePath nvarchar(260) NULL,
    fDescription nvarchar(500) NULL,
    fRightCodeID int NOT NULL DEFAULT 0,
    fExcelFileData varbinary(max) NULL
);
GO
CREATE VIEW dbo.vUserGroupRightCodeMap AS
SELECT m.fID, m.fUserGroupID, m.fRightCodeID, c.fRightCode, c.fName, c.fProductID, c.fRightCat, c.fDescription, c.fOrder
FROM dbo.tUserGroupRightMap m JOIN dbo.tRightCode c ON c.fID = m.fRightCodeID
GO
CREATE VIEW dbo.vProductRightCode AS
SELECT p.fID AS fProductID, p.fName AS fProductName, p.fDescription AS fProductDescription, p.fOrder AS fProductOrder,
    c.fID AS fRightCodeID, c.fRightCode, c.fName AS fRightName, c.fRightCat, c.fDescription AS fRightDescription, c.fOrder AS fRightOrder
FROM dbo.tProduct p JOIN dbo.tRightCode c ON c.fProductID = p.fID
GO
-- 1 when the menu needs no right, or one of the user's groups holds it (009 Menu.getMenu).
CREATE FUNCTION dbo.fHasRight(@login nvarchar(50), @rightCode nvarchar(50))
RETURNS int
AS
BEGIN
    RETURN (SELECT CASE WHEN @rightCode IS NULL OR @rightCode = N'' OR EXISTS (
        SELECT 1 FROM dbo.tUser u
        JOIN dbo.tUserGroupMap m ON m.fUserID = u.fID
        JOIN dbo.tUserGroupRightMap g ON g.fUserGroupID = m.fGroupID
        JOIN dbo.tRightCode c ON c.fID = g.fRightCodeID
        WHERE u.fLoginName = @login AND c.fRightCode = @rightCode) THEN 1 ELSE 0 END)
END
GO

-- First rows. The product is fID 1 (config ProductID=1); the report catalogs have fType
-- N'ExcelReport' (config ExcelCatalogType=ExcelReport). The owner company has no licence code.
INSERT INTO dbo.tProduct (fOrder, fName, fIsLicensed, fDescription) VALUES (1, N'Excel报表', 0, N'Excel report program');
INSERT INTO dbo.tCompanyInfo (fName, fIsOwner, fRegCode, fHomePage) VALUES (N'Landeria', 1, NULL, N'');
INSERT INTO dbo.tCatalog (fType, fName, fParentID, fLevel, fOrder) VALUES (N'ExcelReport', N'报表', 0, 1, 1);
INSERT INTO dbo.tSetting (fCatalogID, fKey, fValue, fProductID, fDescription) VALUES (0, N'Landeria_Framework_License_ExpireWarning', N'15', 0, N'days before expiry to warn');
INSERT INTO dbo.tSetting (fCatalogID, fKey, fValue, fProductID, fDescription) VALUES (0, N'Landeria_Framework_License_UserCountWarning', N'1', 0, N'users left before warning');
-- Menu bar of product 1: two top-level menus (fID 1 and 2), then the items under them (targets UserControl, WinForm and Shell, as 003 MainForm.Item_Click handles them).
INSERT INTO dbo.tMenu (fName, fURL, fProductID, fParentID, fLevel, fTarget, fOrder, fHasChild, fIsShow) VALUES (N'报表管理', N'#', 1, 0, 1, N'', 1, 1, 1);
INSERT INTO dbo.tMenu (fName, fURL, fProductID, fParentID, fLevel, fTarget, fOrder, fHasChild, fIsShow) VALUES (N'工具', N'#', 1, 0, 1, N'', 2, 1, 1);
INSERT INTO dbo.tMenu (fName, fURL, fProductID, fParentID, fLevel, fTarget, fOrder, fHasChild, fIsShow) VALUES (N'数据中心', N'DataCenterManager', 1, 1, 2, N'UserControl', 1, 0, 1);
INSERT INTO dbo.tMenu (fName, fURL, fProductID, fParentID, fLevel, fTarget, fOrder, fHasChild, fIsShow) VALUES (N'查询集', N'DataSetManager', 1, 1, 2, N'UserControl', 2, 0, 1);
INSERT INTO dbo.tMenu (fName, fURL, fProductID, fParentID, fLevel, fTarget, fOrder, fHasChild, fIsShow) VALUES (N'目录', N'CatalogManager', 1, 1, 2, N'UserControl', 3, 0, 1);
INSERT INTO dbo.tMenu (fName, fURL, fProductID, fParentID, fLevel, fTarget, fOrder, fHasChild, fIsShow) VALUES (N'报表模板', N'TemplateManager', 1, 1, 2, N'UserControl', 4, 0, 1);
INSERT INTO dbo.tMenu (fName, fURL, fProductID, fParentID, fLevel, fTarget, fOrder, fHasChild, fIsShow) VALUES (N'SQL查询', N'SQLQuery', 1, 2, 2, N'UserControl', 1, 0, 1);
INSERT INTO dbo.tMenu (fName, fURL, fProductID, fParentID, fLevel, fTarget, fOrder, fHasChild, fIsShow) VALUES (N'注册', N'RegisterManager', 1, 2, 2, N'WinForm', 2, 0, 1);
INSERT INTO dbo.tMenu (fName, fURL, fProductID, fParentID, fLevel, fTarget, fOrder, fHasChild, fIsShow) VALUES (N'模板文件夹', N'TemplateFile', 1, 2, 2, N'Shell', 3, 0, 1);
GO
