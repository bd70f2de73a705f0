-- The web example's own rows, beside the shipped schema (sql/Landeria.sql): product 2 with its web
-- menus, two users (admin holds the right WEB_USERS, guest holds none) and their groups.
-- Global.asax runs this once, when tUser is still empty; tests/WebTests.cs runs it too.
INSERT INTO dbo.tProduct (fOrder, fName, fIsLicensed, fDescription) VALUES (2, N'Web示例', 0, N'web example');
INSERT INTO dbo.tRightCode (fRightCode, fName, fProductID, fRightCat, fOrder) VALUES (N'WEB_USERS', N'用户管理', 2, N'Web', 1);
INSERT INTO dbo.tUser (fLoginName, fNickName, fPassword) VALUES (N'admin', N'管理员', N'admin123');
INSERT INTO dbo.tUser (fLoginName, fNickName, fPassword) VALUES (N'guest', N'访客', N'guest123');
INSERT INTO dbo.tUserGroup (fName, fParentID) VALUES (N'管理员组', 0);
INSERT INTO dbo.tUserGroup (fName, fParentID) VALUES (N'访客组', 0);
INSERT INTO dbo.tUserGroupMap (fUserID, fGroupID, fLoginName, fGroupCode)
    SELECT u.fID, g.fID, u.fLoginName, g.fName FROM dbo.tUser u, dbo.tUserGroup g WHERE u.fLoginName = N'admin' AND g.fName = N'管理员组';
INSERT INTO dbo.tUserGroupMap (fUserID, fGroupID, fLoginName, fGroupCode)
    SELECT u.fID, g.fID, u.fLoginName, g.fName FROM dbo.tUser u, dbo.tUserGroup g WHERE u.fLoginName = N'guest' AND g.fName = N'访客组';
INSERT INTO dbo.tUserGroupRightMap (fUserGroupID, fRightCodeID, fGroupCode, fRightCode)
    SELECT g.fID, c.fID, g.fName, c.fRightCode FROM dbo.tUserGroup g, dbo.tRightCode c WHERE g.fName = N'管理员组' AND c.fRightCode = N'WEB_USERS';
-- Menus of product 2: root 示例 > 页面 > two pages, and root 管理 (right WEB_USERS) > 用户.
INSERT INTO dbo.tMenu (fName, fURL, fProductID, fParentID, fLevel, fTarget, fOrder, fHasChild, fIsShow, fRightCode) VALUES (N'示例', N'#', 2, 0, 1, N'_self', 1, 1, 1, N'');
INSERT INTO dbo.tMenu (fName, fURL, fProductID, fParentID, fLevel, fTarget, fOrder, fHasChild, fIsShow, fRightCode) VALUES (N'管理', N'#', 2, 0, 1, N'_self', 2, 1, 1, N'WEB_USERS');
INSERT INTO dbo.tMenu (fName, fURL, fProductID, fParentID, fLevel, fTarget, fOrder, fHasChild, fIsShow, fRightCode)
    SELECT N'页面', N'#', 2, fID, 2, N'_self', 1, 1, 1, N'' FROM dbo.tMenu WHERE fProductID = 2 AND fName = N'示例';
INSERT INTO dbo.tMenu (fName, fURL, fProductID, fParentID, fLevel, fTarget, fOrder, fHasChild, fIsShow, fRightCode, fDescription)
    SELECT N'菜单一览', N'~/Default.aspx', 2, fID, 3, N'_self', 1, 0, 1, N'', N'LanderiaDataGrid' FROM dbo.tMenu WHERE fProductID = 2 AND fName = N'页面';
INSERT INTO dbo.tMenu (fName, fURL, fProductID, fParentID, fLevel, fTarget, fOrder, fHasChild, fIsShow, fRightCode, fDescription)
    SELECT N'用户与菜单树', N'~/Tree.aspx', 2, fID, 3, N'_self', 2, 0, 1, N'WEB_USERS', N'GridView, LanderiaTreeView' FROM dbo.tMenu WHERE fProductID = 2 AND fName = N'页面';
INSERT INTO dbo.tMenu (fName, fURL, fProductID, fParentID, fLevel, fTarget, fOrder, fHasChild, fIsShow, fRightCode, fDescription)
    SELECT N'用户', N'~/Tree.aspx', 2, fID, 2, N'_self', 1, 0, 1, N'WEB_USERS', N'GridView, LanderiaTreeView' FROM dbo.tMenu WHERE fProductID = 2 AND fName = N'管理';
